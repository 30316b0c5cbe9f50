// A stand-in for the Fusion host's room functions: files, catalogues, objects, cursor, texts,
// customer, VAT, named views and image export, all on the in-memory HostRoom.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FusionHost;

public static unsafe partial class Module1
{
    private static HostRoom R(CfnRoom* room) { return NativeHeap.Get<HostRoom>(room); }

    public static string fnRoomGetFileSpec(CfnRoom* room) { return R(room).FileName; }
    public static string fnRoomGetTitle(CfnRoom* room) { return R(room).Title; }

    public static void fnRoomSave(CfnRoom* room)
    {
        var model = R(room);
        RoomFile.Write(model);
        model.Saved = true;
    }

    public static bool fnRoomIsSaved(CfnRoom* room) { return R(room).Saved; }
    public static void fnRoomMarkChange(CfnRoom* room) { R(room).Changed(); }

    /// <summary>Works every object out again, as the host does after a script's changes.</summary>
    public static void fnRoomDocumentReset(CfnRoom* room)
    {
        foreach (var obj in R(room).Objects)
            obj.ResolveCount++;
    }

    public static CffPPSystem* fnRoomGetSystem(CfnRoom* room) { return NativeHeap.Ptr<CffPPSystem>(R(room).System); }

    public static int fnRoomCountCatRefs(CfnRoom* room) { return R(room).CatRefs.Count; }
    public static CfnCatRef* fnRoomGetNthCatRef(CfnRoom* room, int nth) { return NativeHeap.Ptr<CfnCatRef>(R(room).CatRefs[nth - 1]); }
    public static CfnCatRef* fnRoomGetCatRef(CfnRoom* room, int localId) { return NativeHeap.Ptr<CfnCatRef>(R(room).FindCatRef(localId)); }
    public static CfnCatRef* fnRoomGetMainCatRef(CfnRoom* room) { return NativeHeap.Ptr<CfnCatRef>(R(room).MainCatRef); }

    /// <summary>Uses the library's catalogue of this file name in the room: its local id, 0 when there is none.</summary>
    public static int fnRoomAddCatalogue(CfnRoom* room, string fileName)
    {
        var model = R(room);
        var entry = model.System.Program.Library.Entries.FirstOrDefault(x => string.Equals(Path.GetFileName(x.FileName), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase));
        if (entry == null)
            return 0;
        var catalogue = model.System.OpenCatalogueFile(entry.FileName);
        return catalogue == null ? 0 : model.AddCatalogue(catalogue).LocalId;
    }

    public static CcgSSDLTBlock* fnRoomGetDefaultDLTBlock(CfnRoom* room)
    {
        var main = R(room).MainCatRef;
        return main == null ? null : NativeHeap.Ptr<CcgSSDLTBlock>(main.Blocks.FirstOrDefault());
    }

    public static int fnRoomCountObjects(CfnRoom* room) { return R(room).Objects.Count; }
    public static CfnRoomObj* fnRoomGetNthObject(CfnRoom* room, int nth) { return NativeHeap.Ptr<CfnRoomObj>(R(room).Objects[nth - 1]); }
    public static CfnRoomObj* fnRoomGetObjectByRef(CfnRoom* room, int objectRef) { return NativeHeap.Ptr<CfnRoomObj>(R(room).FindObject(objectRef)); }
    public static int fnRoomCountSelected(CfnRoom* room) { return R(room).Selected.Count; }
    public static CfnRoomObj* fnRoomGetNthSelected(CfnRoom* room, int nth) { return NativeHeap.Ptr<CfnRoomObj>(R(room).Selected[nth - 1]); }

    public static int fnRoomCreateObject(CfnRoom* room, int localCatId, string unitName, double width, double length, double height, double x, double y, double z, double orientation)
    {
        var model = R(room);
        var catRef = model.FindCatRef(localCatId);
        var unit = catRef == null ? null : catRef.Catalogue.FindUnit(unitName);
        if (unit == null)
            return -1;
        var obj = model.Add(catRef, unit, unit.Name, unit.OrderCode);
        if (width > 0) obj.Width = width;
        if (length > 0) obj.Length = length;
        if (height > 0) obj.Height = height;
        obj.X = x; obj.Y = y; obj.Z = z;
        obj.OrientationZ = orientation;
        return obj.Ref;
    }

    /// <summary>
    /// Adds a non-standard item: from a template unit (by name) when one is given, else a bare item
    /// of an object class. Its reference, 0 when the catalogue or template is missing.
    /// </summary>
    public static int fnRoomAddNonStandard(CfnRoom* room, int localCatId, string templateUnitName, string description, string orderCode, int objectClass, int drawingGroup, int drawingNumber)
    {
        var model = R(room);
        var catRef = model.FindCatRef(localCatId);
        if (catRef == null)
            return 0;
        HostRoomObj obj;
        if (templateUnitName != null)
        {
            var template = catRef.Catalogue.FindUnit(templateUnitName);
            if (template == null)
                return 0;
            obj = model.Add(catRef, template, template.Name, orderCode);
            obj.Unit = null;
            obj.Description = template.Name;
            obj.ObjectClass = template.ObjectClass;
        }
        else
        {
            obj = model.Add(catRef, null, description, orderCode);
            obj.ObjectClass = objectClass;
        }
        obj.DrawingGroup = drawingGroup;
        obj.DrawingNumber = drawingNumber;
        obj.X = model.CursorX; obj.Y = model.CursorY; obj.Z = model.CursorZ;
        obj.OrientationZ = model.CursorOrientation;
        return obj.Ref;
    }

    public static bool fnRoomDeleteObject(CfnRoom* room, int objectRef)
    {
        var model = R(room);
        var obj = model.FindObject(objectRef);
        bool deleted = model.Delete(obj);
        if (deleted)
            NativeHeap.Free(obj);
        return deleted;
    }

    public static double fnRoomGetCursorOrientation(CfnRoom* room) { return R(room).CursorOrientation; }
    public static void fnRoomSetCursorOrientation(CfnRoom* room, double orientation) { R(room).CursorOrientation = orientation; }

    public static void fnRoomGetCursorPosition(CfnRoom* room, double* x, double* y, double* z)
    {
        var model = R(room);
        *x = model.CursorX; *y = model.CursorY; *z = model.CursorZ;
    }

    public static void fnRoomSetCursorPosition(CfnRoom* room, double x, double y, double z)
    {
        var model = R(room);
        model.CursorX = x; model.CursorY = y; model.CursorZ = z;
    }

    /// <summary>The 1-based position of a general text, 0 when there is none.</summary>
    public static int fnRoomFindGeneralText(CfnRoom* room, string title)
    {
        return R(room).GeneralTexts.FindIndex(x => x.Key == title) + 1;
    }

    public static bool fnRoomCreateGeneralText(CfnRoom* room, string title, string value)
    {
        var model = R(room);
        if (fnRoomFindGeneralText(room, title) > 0)
            return false;
        model.GeneralTexts.Add(new KeyValuePair<string, string>(title, value));
        model.Changed();
        return true;
    }

    public static bool fnRoomSetGeneralText(CfnRoom* room, string title, string value)
    {
        var model = R(room);
        int index = fnRoomFindGeneralText(room, title) - 1;
        if (index < 0)
            return false;
        model.GeneralTexts[index] = new KeyValuePair<string, string>(title, value);
        model.Changed();
        return true;
    }

    public static int fnRoomCountGeneralText(CfnRoom* room) { return R(room).GeneralTexts.Count; }

    public static string fnRoomGetNthGeneralText(CfnRoom* room, int nth, bool title)
    {
        var text = R(room).GeneralTexts[nth - 1];
        return title ? text.Key : text.Value;
    }

    public static void fnRoomSetCustomerName(CfnRoom* room, string name) { R(room).CustomerName = name; R(room).Changed(); }
    public static void fnRoomSetCustomerAddressLine(CfnRoom* room, string text, int line) { R(room).CustomerAddress[line] = text; R(room).Changed(); }

    public static string fnRoomGetVATProfileName(CfnRoom* room) { return R(room).VATProfileName; }

    public static bool fnRoomSetVATProfile(CfnRoom* room, string name)
    {
        var model = R(room);
        if (!model.System.VATProfiles.Any(x => x.Name == name))
            return false;
        model.VATProfileName = name;
        model.Changed();
        return true;
    }

    public static int fnRoomCountNamedViews(CfnRoom* room, int viewType)
    {
        return R(room).NamedViews.Count(x => viewType < 0 || x.ViewType == viewType);
    }

    public static string fnRoomGetNthNamedView(CfnRoom* room, int nth, int viewType)
    {
        return R(room).NamedViews.Where(x => viewType < 0 || x.ViewType == viewType).ElementAt(nth - 1).Name;
    }

    public static bool fnRoomAddNamedView(CfnRoom* room, CffSSNamedViewSettings* settings, int viewType)
    {
        var model = R(room);
        var view = NativeHeap.Get<HostNamedView>(settings);
        if (string.IsNullOrEmpty(view.Name) || model.NamedViews.Any(x => x.Name == view.Name))
            return false;
        view.ViewType = viewType;
        model.NamedViews.Add(view);
        model.Changed();
        return true;
    }

    /// <summary>A copy of the dimensions the room preferences define.</summary>
    public static CffSSNamedViewDimensionSettings* fnRoomGetPrefDimensionSettings(CfnRoom* room)
    {
        var prefs = new HostNamedView { Name = "Preferences" };
        prefs.Dimensions.AddRange(R(room).PreferenceDimensions);
        return NativeHeap.Ptr<CffSSNamedViewDimensionSettings>(prefs);
    }

    /// <summary>
    /// Puts the preference dimensions on a view, with the overall, run and height dimensions
    /// when asked; false when there is no view of that name.
    /// </summary>
    public static bool fnRoomApplyDimensionsToNamedView(CfnRoom* room, CffSSNamedViewDimensionSettings* dimensions, string viewName, bool overall, bool runs, bool heights)
    {
        var model = R(room);
        var view = model.NamedViews.FirstOrDefault(x => x.Name == viewName);
        if (view == null)
            return false;
        var prefs = NativeHeap.Get<HostNamedView>(dimensions);
        view.Dimensions.Clear();
        view.Dimensions.AddRange(prefs.Dimensions);
        if (overall) view.Dimensions.Add("Overall");
        if (runs) view.Dimensions.Add("Runs");
        if (heights) view.Dimensions.Add("Heights");
        model.Changed();
        return true;
    }

    /// <summary>Writes a blank PNG of the export size for an existing view.</summary>
    public static bool fnRoomExportNamedView(CfnRoom* room, string viewName, CffSSNamedViewExportSettings* settings)
    {
        var view = R(room).NamedViews.FirstOrDefault(x => x.Name == viewName);
        var export = NativeHeap.Get<HostExportSettings>(settings);
        if (view == null || string.IsNullOrEmpty(export.Location))
            return false;
        BlankPng.Write(export.Location, export.PixelsX, export.PixelsY);
        return true;
    }

    /// <summary>
    /// Saves the screen (1024 by 768 at 100 percent) as a blank image; the screen is always saved
    /// as a .jpeg file beside the name given, as callers expect. 1 on success, 0 otherwise.
    /// </summary>
    public static int fnRoomExportCurrentScreen(CfnRoom* room, string fileName, string title, int view, int sizePercent)
    {
        try
        {
            BlankPng.Write(Path.ChangeExtension(fileName, "jpeg"), 1024 * sizePercent / 100, 768 * sizePercent / 100);
            return 1;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
        {
            return 0;
        }
    }

    public static CfnObjectDimensions* fnCreateObjectDimensions() { return NativeHeap.Ptr<CfnObjectDimensions>(new HostObjectDimensions()); }

    public static void fnObjectDimensionsGet(CfnObjectDimensions* dims, double* length, double* width, double* height)
    {
        var model = NativeHeap.Get<HostObjectDimensions>(dims);
        *length = model.Length; *width = model.Width; *height = model.Height;
    }

    public static void fnObjectDimensionsSet(CfnObjectDimensions* dims, double length, double width, double height)
    {
        var model = NativeHeap.Get<HostObjectDimensions>(dims);
        model.Length = length; model.Width = width; model.Height = height;
    }

    public static int fnCatRefGetLocalId(CfnCatRef* catRef) { return NativeHeap.Get<HostCatRef>(catRef).LocalId; }
    public static CcgSSCatalogue* fnCatRefGetCat(CfnCatRef* catRef) { return NativeHeap.Ptr<CcgSSCatalogue>(NativeHeap.Get<HostCatRef>(catRef).Catalogue); }
    public static int fnCatRefCountBlocks(CfnCatRef* catRef) { return NativeHeap.Get<HostCatRef>(catRef).Blocks.Count; }
    public static CcgSSDLTBlock* fnCatRefGetNthBlock(CfnCatRef* catRef, int nth) { return NativeHeap.Ptr<CcgSSDLTBlock>(NativeHeap.Get<HostCatRef>(catRef).Blocks[nth - 1]); }

    public static CcgSSDLTBlock* fnCatRefDuplicateDefaultBlock(CfnCatRef* catRef)
    {
        var model = NativeHeap.Get<HostCatRef>(catRef);
        var copy = model.Blocks[0].Copy(model.Blocks[0].Name + " " + (model.Blocks.Count + 1));
        model.Blocks.Add(copy);
        model.Room.Changed();
        return NativeHeap.Ptr<CcgSSDLTBlock>(copy);
    }
}

// A stand-in for the Fusion host's catalogue-reading functions: units, types, DLT types, entries
// and blocks, colours, shaders, drawing groups, heights, images and general data.
using System;
using System.Collections.Generic;
using System.Linq;
using FusionHost;

public static unsafe partial class Module1
{
    public const int kCatVersion = 0, kCatBaseId = 1, kCatUnits = 2, kCatPrimaryTypes = 3, kCatSecondaryTypes = 4, kCatDLTTypes = 5,
        kCatDLTSortSequence = 6, kCatPriceSplits = 7, kCatDLTItems = 8, kCatColours = 9, kCatDrawingGroups = 10, kCatDrawings = 11, kCatHeights = 12;

    private static HostCatalogue C(CcgSSCatalogue* catalogue) { return NativeHeap.Get<HostCatalogue>(catalogue); }

    public static int cgCatCount(CcgSSCatalogue* catalogue, int what, int arg)
    {
        var c = C(catalogue);
        switch (what)
        {
            case kCatBaseId: return c.BaseCatalogueFileId;
            case kCatUnits: return c.Units.Count;
            case kCatPrimaryTypes: return c.PrimaryTypes.Count;
            case kCatSecondaryTypes: { var p = c.FindPrimary(arg); return p == null ? 0 : p.Secondary.Count; }
            case kCatDLTTypes: return c.DLTTypes.Count;
            case kCatDLTSortSequence: { var t = c.FindType(arg); return t == null ? 0 : t.SortSequence; }
            case kCatPriceSplits: { var t = c.FindType(arg); return t == null ? 0 : t.PriceSplits.Count; }
            case kCatDLTItems: { var t = c.FindType(arg); return t == null ? 0 : t.Entries.Count; }
            case kCatColours: return c.Colours.Count;
            case kCatDrawingGroups: return c.DrawingGroups.Count;
            case kCatDrawings: { var g = c.DrawingGroups.FirstOrDefault(x => x.Id == arg); return g == null ? 0 : g.Drawings.Count; }
            case kCatHeights: return c.Heights.Count;
            default: throw new ArgumentOutOfRangeException("what");
        }
    }

    public static int cgCatGetNth(CcgSSCatalogue* catalogue, int what, int nth, int arg)
    {
        var c = C(catalogue);
        switch (what)
        {
            case kCatPrimaryTypes: return c.PrimaryTypes[nth - 1].Id;
            case kCatSecondaryTypes: return c.FindPrimary(arg).Secondary[nth - 1].Id;
            case kCatDLTTypes: return c.DLTTypes[nth - 1].Id;
            case kCatDLTItems: return c.FindType(arg).Entries[nth - 1].Id;
            case kCatColours: return c.Colours[nth - 1].Ref;
            case kCatDrawingGroups: return c.DrawingGroups[nth - 1].Id;
            case kCatDrawings: return c.DrawingGroups.First(x => x.Id == arg).Drawings[nth - 1];
            case kCatHeights: return c.Heights[nth - 1].Ref;
            default: throw new ArgumentOutOfRangeException("what");
        }
    }

    public static string cgCatGetText(CcgSSCatalogue* catalogue, int what, int first, int second)
    {
        var c = C(catalogue);
        switch (what)
        {
            case kCatVersion: return c.Version;
            case kCatPrimaryTypes: { var p = c.FindPrimary(first); return p == null ? "" : p.Description; }
            case kCatSecondaryTypes:
            {
                var p = c.FindPrimary(first);
                var s = p == null ? null : p.Secondary.FirstOrDefault(x => x.Id == second);
                return s == null ? "" : s.Description;
            }
            case kCatDLTTypes: { var t = c.FindType(first); return t == null ? "" : t.Description; }
            case kCatPriceSplits: return c.FindType(first).PriceSplits[second - 1];
            default: throw new ArgumentOutOfRangeException("what");
        }
    }

    /// <summary>The base catalogue from the library, or the catalogue itself when it has none.</summary>
    public static CcgSSCatalogue* cgGetBaseCat(CcgSSCatalogue* catalogue)
    {
        var c = C(catalogue);
        HostCatalogue baseCatalogue = null;
        if (c.BaseCatalogueFileId > 0)
            baseCatalogue = HostSystem.Current.PP.OpenLibraryCatalogue(c.BaseCatalogueFileId);
        return NativeHeap.Ptr<CcgSSCatalogue>(baseCatalogue ?? c);
    }

    public static CcgSSUnit* cgGetNthUnit(CcgSSCatalogue* catalogue, int nth) { return NativeHeap.Ptr<CcgSSUnit>(C(catalogue).Units[nth - 1]); }
    public static CcgSSUnit* cgFindUnit(CcgSSCatalogue* catalogue, string name) { return NativeHeap.Ptr<CcgSSUnit>(C(catalogue).FindUnit(name)); }
    public static CcgSSDLTEntry* cgGetDLTEntry(CcgSSCatalogue* catalogue, int typeId, int entryId) { return NativeHeap.Ptr<CcgSSDLTEntry>(C(catalogue).FindEntry(typeId, entryId)); }
    public static int cgCountDLTTypes(CcgSSCatalogue* catalogue) { return C(catalogue).DLTTypes.Count; }

    /// <summary>A colour's description and material, or null when there is no such colour.</summary>
    public static string cgColourGetValue(CcgSSCatalogue* catalogue, int colStrRef, int* materialId)
    {
        var colour = C(catalogue).Colours.FirstOrDefault(x => x.Ref == colStrRef);
        if (colour == null)
            return null;
        *materialId = colour.MaterialId;
        return colour.Description;
    }

    public static CcgColourType* cgGetLinkedColour(CcgSSCatalogue* catalogue, int id) { return NativeHeap.Ptr<CcgColourType>(C(catalogue).LinkedColours.FirstOrDefault(x => x.Id == id)); }
    public static string cgLinkedColourGetDescription(CcgColourType* colour) { return NativeHeap.Get<HostLinkedColour>(colour).Description; }
    public static CcgShader* cgGetShader(CcgSSCatalogue* catalogue, int type, int materialId) { return NativeHeap.Ptr<CcgShader>(C(catalogue).Shaders.FirstOrDefault(x => x.MaterialId == materialId)); }
    public static string cgShaderGetDescription(CcgShader* shader) { return NativeHeap.Get<HostShader>(shader).Description; }

    public static void cgShaderGetRGB(CcgShader* shader, int* r, int* g, int* b)
    {
        var s = NativeHeap.Get<HostShader>(shader);
        *r = s.R; *g = s.G; *b = s.B;
    }

    public static CcgSSDrawingGroup* cgGetDrawingGroup(CcgSSCatalogue* catalogue, int id) { return NativeHeap.Ptr<CcgSSDrawingGroup>(C(catalogue).DrawingGroups.FirstOrDefault(x => x.Id == id)); }
    public static string cgDrawingGroupGetDescription(CcgSSDrawingGroup* group) { return NativeHeap.Get<HostDrawingGroup>(group).Description; }
    public static int cgCountHeights(CcgSSCatalogue* catalogue) { return C(catalogue).Heights.Count; }
    public static CcgSSHeight* cgGetNthHeight(CcgSSCatalogue* catalogue, int nth) { return NativeHeap.Ptr<CcgSSHeight>(C(catalogue).Heights[nth - 1]); }
    public static string cgHeightGetName(CcgSSHeight* height) { return NativeHeap.Get<HostHeight>(height).Name; }

    /// <summary>The height in a series, or in series 0 when the series has none.</summary>
    public static double cgHeightGetHeight(CcgSSHeight* height, int seriesId)
    {
        var h = NativeHeap.Get<HostHeight>(height);
        double value;
        if (h.BySeries.TryGetValue(seriesId, out value) || h.BySeries.TryGetValue(0, out value))
            return value;
        return 0;
    }

    public static CcgImageManager* cgGetImageManager(CcgSSCatalogue* catalogue) { return NativeHeap.Ptr<CcgImageManager>(C(catalogue).Images); }
    public static int cgImageManagerCount(CcgImageManager* manager) { return NativeHeap.Get<List<HostImage>>(manager).Count; }
    public static string cgImageManagerGetNthName(CcgImageManager* manager, int nth) { return NativeHeap.Get<List<HostImage>>(manager)[nth - 1].Name; }
    public static CcgSSImage* cgImageManagerGetImage(CcgImageManager* manager, string name) { return NativeHeap.Ptr<CcgSSImage>(NativeHeap.Get<List<HostImage>>(manager).FirstOrDefault(x => x.Name == name)); }
    public static string cgImageGetName(CcgSSImage* image) { return NativeHeap.Get<HostImage>(image).Name; }

    // ---- units ----

    private static HostUnit U(CcgSSUnit* unit) { return NativeHeap.Get<HostUnit>(unit); }

    public static string cgUnitGetText(CcgSSUnit* unit, int field)
    {
        var u = U(unit);
        return field == 0 ? u.Name : field == 1 ? u.OrderCode : u.GraphicAddFileName;
    }

    public static int cgUnitGetInt(CcgSSUnit* unit, int field)
    {
        var u = U(unit);
        switch (field)
        {
            case 0: return u.PrimaryType;
            case 1: return u.SecondaryType;
            case 2: return u.DLTPriceType;
            case 3: return u.HangDown ? 1 : 0;
            default: throw new ArgumentOutOfRangeException("field");
        }
    }

    /// <summary>1 the maximum, 2 the suggested sizes: length, width, height.</summary>
    public static void cgUnitGetDims(CcgSSUnit* unit, int which, int seriesId, double* length, double* width, double* height)
    {
        var u = U(unit);
        if (which == 1) { *length = u.MaxLength; *width = u.MaxWidth; *height = u.MaxHeight; }
        else { *length = u.SuggestedLength; *width = u.SuggestedWidth; *height = u.SuggestedHeight; }
    }

    public static void cgUnitGetDrawing(CcgSSUnit* unit, int nth, int* group, int* number)
    {
        var u = U(unit);
        if (nth != 1)
            throw new ArgumentOutOfRangeException("nth");
        *group = u.DrawingGroup;
        *number = u.DrawingNumber;
    }

    public static CssGenDataBlock* cgUnitGetGenData(CcgSSUnit* unit)
    {
        var u = U(unit);
        return u.GeneralData.Values.Count == 0 ? null : NativeHeap.Ptr<CssGenDataBlock>(u.GeneralData);
    }

    public static int cgUnitCountDateRanges(CcgSSUnit* unit, int seriesId)
    {
        return U(unit).PriceTables.Where(x => x.SeriesId == seriesId).Select(x => x.DateRange).Distinct().Count();
    }

    public static CcgSSPriceTableList* cgUnitGetPriceTables(CcgSSUnit* unit, int seriesId, int tableType, int stageType, int dateRange)
    {
        var list = U(unit).PriceTables
            .Where(x => x.SeriesId == seriesId && x.TableType == tableType && x.StageType == stageType && (dateRange == 0 || x.DateRange == dateRange))
            .Select(x => x.Table).ToList();
        return NativeHeap.Ptr<CcgSSPriceTableList>(list);
    }

    public static int cgGenDataCount(CssGenDataBlock* block) { return NativeHeap.Get<HostGenData>(block).Values.Count; }

    public static void cgGenDataGetNth(CssGenDataBlock* block, int nth, int* valueType, int* value)
    {
        var v = NativeHeap.Get<HostGenData>(block).Values[nth - 1];
        *valueType = v[0];
        *value = v[1];
    }

    public static int cgGenDataGetValue(CssGenDataBlock* block, int valueType)
    {
        var v = NativeHeap.Get<HostGenData>(block).Values.FirstOrDefault(x => x[0] == valueType);
        return v == null ? 0 : v[1];
    }

    // ---- DLT entries and blocks ----

    private static HostDLTEntry E(CcgSSDLTEntry* entry) { return NativeHeap.Get<HostDLTEntry>(entry); }

    /// <summary>0 id, 1 depend types, 2 nth depend type, 3 depend items, 4 defaults, 5 colour lists, 6 nth colour link.</summary>
    public static int cgEntryGetInt(CcgSSDLTEntry* entry, int what, int nth)
    {
        var e = E(entry);
        switch (what)
        {
            case 0: return e.Id;
            case 1: return e.DependTypes.Count;
            case 2: return e.DependTypes[nth - 1];
            case 3: return e.DependItems.Count;
            case 4: return e.Defaults.Count;
            case 5: return e.ColourLists.Count;
            case 6: return e.ColourLists[nth - 1].Key;
            default: throw new ArgumentOutOfRangeException("what");
        }
    }

    public static string cgEntryGetName(CcgSSDLTEntry* entry) { return E(entry).Name; }
    public static DateTime cgEntryGetAvailableTo(CcgSSDLTEntry* entry) { return E(entry).AvailableTo; }

    public static void cgEntryGetNthDependItem(CcgSSDLTEntry* entry, int nth, int* a, int* b, int* c)
    {
        var item = E(entry).DependItems[nth - 1];
        *a = item[0]; *b = item[1]; *c = item[2];
    }

    public static void cgEntryGetNthDefault(CcgSSDLTEntry* entry, int nth, int* typeId, int* entryId)
    {
        var item = E(entry).Defaults[nth - 1];
        *typeId = item[0];
        *entryId = item[1];
    }

    public static CcgSSDLTColourList* cgEntryGetColourList(CcgSSDLTEntry* entry, int colourLinkId)
    {
        var found = E(entry).ColourLists.FirstOrDefault(x => x.Key == colourLinkId);
        return NativeHeap.Ptr<CcgSSDLTColourList>(found.Value ?? new List<int>());
    }

    public static int cgColourListCount(CcgSSDLTColourList* list) { return NativeHeap.Get<List<int>>(list).Count; }
    public static int cgColourListGetNth(CcgSSDLTColourList* list, int nth) { return NativeHeap.Get<List<int>>(list)[nth - 1]; }

    private static HostDLTBlock B(CcgSSDLTBlock* block) { return NativeHeap.Get<HostDLTBlock>(block); }

    public static string cgBlockGetName(CcgSSDLTBlock* block) { return B(block).Name; }
    public static int cgBlockGetSeries(CcgSSDLTBlock* block) { return B(block).SeriesId; }
    public static int cgBlockCountEntries(CcgSSDLTBlock* block) { return B(block).Entries.Count; }
    public static CcgSSCatalogue* cgBlockGetCat(CcgSSDLTBlock* block) { return NativeHeap.Ptr<CcgSSCatalogue>(B(block).Catalogue); }

    /// <summary>The block's nth type; past its entries, the catalogue's types it has none for.</summary>
    public static int cgBlockGetNthTypeID(CcgSSDLTBlock* block, int nth)
    {
        var b = B(block);
        var ids = b.Entries.Select(x => x.Key).ToList();
        ids.AddRange(b.Catalogue.DLTTypes.Select(x => x.Id).Where(x => !ids.Contains(x)));
        return ids[nth - 1];
    }

    public static CcgSSDLTEntry* cgBlockGetEntry(CcgSSDLTBlock* block, int typeId)
    {
        var b = B(block);
        return NativeHeap.Ptr<CcgSSDLTEntry>(b.Catalogue.FindEntry(typeId, b.EntryFor(typeId)));
    }

    public static void cgBlockSetEntry(CcgSSDLTBlock* block, int typeId, int entryId)
    {
        var b = B(block);
        if (b.Catalogue.FindEntry(typeId, entryId) == null)
            throw new ArgumentException("No entry " + entryId + " of DLT type " + typeId);
        b.SetEntry(typeId, entryId);
    }

    public static int cgBlockCountColourLinks(CcgSSDLTBlock* block, int typeId)
    {
        var b = B(block);
        var entry = b.Catalogue.FindEntry(typeId, b.EntryFor(typeId));
        return entry == null ? 0 : entry.ColourLists.Count;
    }

    public static int cgBlockGetNthColourLink(CcgSSDLTBlock* block, int typeId, int nth)
    {
        var b = B(block);
        return b.Catalogue.FindEntry(typeId, b.EntryFor(typeId)).ColourLists[nth - 1].Key;
    }

    public static int cgBlockGetMaterial(CcgSSDLTBlock* block, int colourLinkId)
    {
        int colour;
        return B(block).Materials.TryGetValue(colourLinkId, out colour) ? colour : 0;
    }

    public static void cgBlockSetMaterial(CcgSSDLTBlock* block, int colourLinkId, int colourId)
    {
        B(block).Materials[colourLinkId] = colourId;
    }

    public static void cgGetCatLibFile(CcgFileLibrary* library, int id, ref string fileName, ref string name, ref int type, ref int parentId, ref bool retired)
    {
        var entry = NativeHeap.Get<HostCatLib>(library).Find(id);
        fileName = entry.FileName;
        name = entry.Name;
        type = entry.Type;
        parentId = entry.ParentId;
        retired = entry.Retired;
    }
}

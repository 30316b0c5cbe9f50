// A stand-in for the Fusion design program's system functions: rooms, VAT profiles, named-view
// and export settings.
using System;
using System.Collections.Generic;
using System.Linq;
using FusionHost;

public static unsafe partial class Module1
{
    private static HostPPSystem P(CffPPSystem* system) { return NativeHeap.Get<HostPPSystem>(system); }

    public static CfnRoom* ffGetEditedRoom(CffPPSystem* system) { return NativeHeap.Ptr<CfnRoom>(P(system).EditedRoom); }
    public static CfnRoom* ffOpenRoomForEditing(CffPPSystem* system, string fileName) { return NativeHeap.Ptr<CfnRoom>(P(system).OpenRoomForEditing(fileName)); }
    public static CfnRoom* ffCreateRoom(CffPPSystem* system, string fileName, List<int> catalogueIds) { return NativeHeap.Ptr<CfnRoom>(P(system).CreateRoom(fileName, catalogueIds)); }
    public static void ffCloseRoom(CffPPSystem* system, CfnRoom* room) { P(system).CloseRoom(NativeHeap.Get<HostRoom>(room)); }
    public static void ffQuit(CffPPSystem* system) { P(system).Quit(); }
    public static List<string> ffGetVATProfileNames(CffPPSystem* system) { return P(system).VATProfiles.Select(x => x.Name).ToList(); }

    public static CffSSNamedViewSettings* ffCreateNamedView(int viewType) { return NativeHeap.Ptr<CffSSNamedViewSettings>(new HostNamedView { ViewType = viewType }); }

    public static void ffNamedViewSet(CffSSNamedViewSettings* view, string setting, object value)
    {
        var model = NativeHeap.Get<HostNamedView>(view);
        if (setting == "Name")
            model.Name = (string)value;
        model.Settings[setting] = value;
    }

    public static string ffNamedViewGetName(CffSSNamedViewSettings* view) { return NativeHeap.Get<HostNamedView>(view).Name; }

    public static CffSSNamedViewExportSettings* ffCreateExportSettings() { return NativeHeap.Ptr<CffSSNamedViewExportSettings>(new HostExportSettings()); }

    /// <summary>Sets 0 the format, 1 the file, 2 the width or 3 the height.</summary>
    public static void ffExportSettingsSet(CffSSNamedViewExportSettings* settings, int what, int number, string text)
    {
        var model = NativeHeap.Get<HostExportSettings>(settings);
        switch (what)
        {
            case 0: model.Type = number; break;
            case 1: model.Location = text; break;
            case 2: model.PixelsX = number; break;
            case 3: model.PixelsY = number; break;
            default: throw new ArgumentOutOfRangeException("what");
        }
    }
}

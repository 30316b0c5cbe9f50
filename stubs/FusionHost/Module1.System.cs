// A stand-in for the Fusion host's system-level functions: object types, palettes, dialogs,
// the customer-database connection.
using System;
using System.Collections.Generic;
using FusionHost;

public static unsafe partial class Module1
{
    /// <summary>
    /// The script object type code of a host object: 1001 room, 1003 room object, 1801 design
    /// system, 5000 catalogue, 6000 database connection, 0 anything else.
    /// </summary>
    public static short ssGetObjectType(CssObject* scriptObj)
    {
        object model = NativeHeap.Find<object>(scriptObj);
        if (model is HostRoom) return 1001;
        if (model is HostRoomObj) return 1003;
        if (model is HostPPSystem) return 1801;
        if (model is HostCatalogue) return 5000;
        if (model is HostConnectDatabase) return 6000;
        return 0;
    }

    public static IntPtr ffCreatePalette(CffPPSystem* system, string name, int id)
    {
        return NativeHeap.AddressOf(NativeHeap.Get<HostPPSystem>(system).CreatePalette(name, id));
    }

    public static CssUserDialog* ffCreateUserDialog(CffPPSystem* system, string title)
    {
        return NativeHeap.Ptr<CssUserDialog>(new HostUserDialog { Title = title });
    }

    public static List<int> ffGetConnectPhoneTypesInUse(CffConnectDatabaseSSOb* database)
    {
        return new List<int>(NativeHeap.Get<HostConnectDatabase>(database).PhoneTypesInUse);
    }

    public static List<int> ffGetConnectEmailTypesInUse(CffConnectDatabaseSSOb* database)
    {
        return new List<int>(NativeHeap.Get<HostConnectDatabase>(database).EmailTypesInUse);
    }

    public static List<int> cgGetNthUnitApplicableWorktops(CcgSSListOfUnits* list, int nth)
    {
        return new List<int>(NativeHeap.Get<HostUnitList>(list).Units[nth - 1].ApplicableWorktops);
    }
}

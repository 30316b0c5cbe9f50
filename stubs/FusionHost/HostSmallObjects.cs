// A stand-in for small Fusion host objects: palettes, user dialogs, the customer-database
// connection, export settings, VAT profiles, unit lists.
using System;
using System.Collections.Generic;

namespace FusionHost
{
    public class HostPalette
    {
        public int Id;
        public string Name;
    }

    public class HostUserDialog
    {
        public string Title;
    }

    public class HostConnectDatabase
    {
        public readonly List<int> PhoneTypesInUse = new List<int>();
        public readonly List<int> EmailTypesInUse = new List<int>();
    }

    /// <summary>The settings a named view is exported with.</summary>
    public class HostExportSettings
    {
        public int Type;
        public string Location;
        public int PixelsX = 1024, PixelsY = 768;
    }

    /// <summary>A VAT profile: the VAT rate (percent) of each VAT category.</summary>
    public class HostVATProfile
    {
        public string Name;
        public readonly Dictionary<int, double> Rates = new Dictionary<int, double>();
    }

    public class HostUnitList
    {
        public readonly List<HostUnit> Units = new List<HostUnit>();
    }
}

// A stand-in for a Fusion catalogue held in memory, loaded from the stand-in's plain catalogue
// file: units, DLT types and entries, colours, shaders, types, drawing groups, heights, images.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FusionHost
{
    public class HostTypeDef
    {
        public int Id;
        public string Description;
        public readonly List<HostTypeDef> Secondary = new List<HostTypeDef>();
    }

    public class HostDLTType
    {
        public int Id;
        public string Description;
        public int SortSequence;
        public readonly List<string> PriceSplits = new List<string>();
        public readonly List<HostDLTEntry> Entries = new List<HostDLTEntry>();
    }

    public class HostDLTEntry
    {
        public HostDLTType Type;
        public int Id;
        public string Name;
        public DateTime AvailableTo;
        /// <summary>Up to three DLT types this entry's choices depend on.</summary>
        public readonly List<int> DependTypes = new List<int>();
        /// <summary>Allowed entry ids, one per depend type (0: any).</summary>
        public readonly List<int[]> DependItems = new List<int[]>();
        public readonly List<int[]> Defaults = new List<int[]>();
        /// <summary>Colour lists by linked-colour id.</summary>
        public readonly List<KeyValuePair<int, List<int>>> ColourLists = new List<KeyValuePair<int, List<int>>>();
    }

    public class HostColourList
    {
        public readonly List<int> Colours = new List<int>();
    }

    public class HostColour
    {
        public int Ref;
        public string Description;
        public int MaterialId;
    }

    public class HostLinkedColour
    {
        public int Id;
        public string Description;
    }

    public class HostShader
    {
        public int MaterialId;
        public string Description;
        public int R, G, B;
    }

    public class HostDrawingGroup
    {
        public int Id;
        public string Description;
        public readonly List<int> Drawings = new List<int>();
    }

    public class HostHeight
    {
        public int Ref;
        public string Name;
        /// <summary>Height in mm by series; series 0 is the default.</summary>
        public readonly Dictionary<int, double> BySeries = new Dictionary<int, double>();
    }

    public class HostImage
    {
        public string Name;
        public int Width, Height;
    }

    public class HostGenData
    {
        public readonly List<int[]> Values = new List<int[]>();
    }

    public partial class HostCatalogue
    {
        public string FileName;
        public bool IsOpen;
        public bool Writable;
        public bool Exclusive;
        public int UniqueId;
        public int ParentId;
        public int BaseCatalogueFileId;
        public string LongName;
        public string Version;
        public int Type;
        public readonly List<HostUnit> Units = new List<HostUnit>();
        public readonly List<HostDLTType> DLTTypes = new List<HostDLTType>();
        public readonly List<HostTypeDef> PrimaryTypes = new List<HostTypeDef>();
        public readonly List<HostColour> Colours = new List<HostColour>();
        public readonly List<HostLinkedColour> LinkedColours = new List<HostLinkedColour>();
        public readonly List<HostShader> Shaders = new List<HostShader>();
        public readonly List<HostDrawingGroup> DrawingGroups = new List<HostDrawingGroup>();
        public readonly List<HostHeight> Heights = new List<HostHeight>();
        public readonly List<HostImage> Images = new List<HostImage>();
        /// <summary>The catalogue's own DLT blocks (styles); the first is the default.</summary>
        public readonly List<HostDLTBlock> Blocks = new List<HostDLTBlock>();

        /// <summary>Writes the catalogue back to its file; false when it is open read-only.</summary>
        public bool Save(bool utf8)
        {
            if (!Writable)
                return false;
            CatalogueFile.Write(this, utf8);
            return true;
        }

        public HostDLTType FindType(int id)
        {
            return DLTTypes.FirstOrDefault(x => x.Id == id);
        }

        public HostDLTEntry FindEntry(int typeId, int entryId)
        {
            var type = FindType(typeId);
            return type == null ? null : type.Entries.FirstOrDefault(x => x.Id == entryId);
        }

        public HostTypeDef FindPrimary(int id)
        {
            return PrimaryTypes.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>A unit by name, or by order code when no name matches.</summary>
        public HostUnit FindUnit(string name)
        {
            return Units.FirstOrDefault(x => x.Name == name) ?? Units.FirstOrDefault(x => x.OrderCode == name);
        }
    }

    public class HostUnitPriceTable
    {
        public int SeriesId;
        public int TableType;
        public int StageType;
        public int DateRange;
        public HostPriceTable Table;
    }

    public class HostUnit
    {
        public HostCatalogue Catalogue;
        public int Id;
        public string Name;
        public string OrderCode;
        public int PrimaryType;
        public int SecondaryType;
        public int DLTPriceType;
        public string GraphicAddFileName = "";
        public double Width, Length, Height;
        public double MaxWidth, MaxLength, MaxHeight;
        public double SuggestedWidth, SuggestedLength, SuggestedHeight;
        public bool HangDown;
        public int DrawingGroup, DrawingNumber;
        public int ObjectClass;
        public double RetailPrice, TradePrice, BasicPrice;
        public double VAT;
        public readonly HostGenData GeneralData = new HostGenData();
        public readonly List<HostUnitPriceTable> PriceTables = new List<HostUnitPriceTable>();
        public readonly List<int> ApplicableWorktops = new List<int>();
    }

    /// <summary>A set of chosen DLT entries and colours (a style).</summary>
    public class HostDLTBlock
    {
        public HostCatalogue Catalogue;
        public string Name;
        public int SeriesId;
        /// <summary>Chosen entry by DLT type, in type order.</summary>
        public readonly List<KeyValuePair<int, int>> Entries = new List<KeyValuePair<int, int>>();
        /// <summary>Chosen colour by linked-colour id.</summary>
        public readonly Dictionary<int, int> Materials = new Dictionary<int, int>();

        public int EntryFor(int typeId)
        {
            foreach (var pair in Entries)
                if (pair.Key == typeId)
                    return pair.Value;
            return 0;
        }

        public void SetEntry(int typeId, int entryId)
        {
            int index = Entries.FindIndex(x => x.Key == typeId);
            if (index >= 0)
                Entries[index] = new KeyValuePair<int, int>(typeId, entryId);
            else
                Entries.Add(new KeyValuePair<int, int>(typeId, entryId));
        }

        public HostDLTBlock Copy(string name)
        {
            var copy = new HostDLTBlock { Catalogue = Catalogue, Name = name, SeriesId = SeriesId };
            copy.Entries.AddRange(Entries);
            foreach (var pair in Materials)
                copy.Materials.Add(pair.Key, pair.Value);
            return copy;
        }
    }
}

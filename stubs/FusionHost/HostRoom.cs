// A stand-in for a Fusion room: the catalogues it uses, its objects, general texts, named views,
// customer details, VAT profile and the cursor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FusionHost
{
    /// <summary>A catalogue as used in a room, under the room's local id.</summary>
    public class HostCatRef
    {
        public HostRoom Room;
        public int LocalId;
        public HostCatalogue Catalogue;
        /// <summary>The room's DLT blocks of this catalogue; the first is its default.</summary>
        public readonly List<HostDLTBlock> Blocks = new List<HostDLTBlock>();
    }

    public class HostNamedView
    {
        public string Name;
        public int ViewType;
        public readonly Dictionary<string, object> Settings = new Dictionary<string, object>();
        public readonly List<string> Dimensions = new List<string>();
    }

    public class HostObjectDimensions
    {
        public double Width, Length, Height;
    }

    public partial class HostRoom
    {
        public HostPPSystem System;
        public string FileName;
        public string Title;
        public bool Saved = true;
        public int ChangeCount;
        public readonly List<HostCatRef> CatRefs = new List<HostCatRef>();
        public readonly List<HostRoomObj> Objects = new List<HostRoomObj>();
        public readonly List<HostRoomObj> Selected = new List<HostRoomObj>();
        public readonly List<KeyValuePair<string, string>> GeneralTexts = new List<KeyValuePair<string, string>>();
        public readonly List<HostNamedView> NamedViews = new List<HostNamedView>();
        public string CustomerName = "";
        public readonly Dictionary<int, string> CustomerAddress = new Dictionary<int, string>();
        public string VATProfileName = "";
        public double CursorX, CursorY, CursorZ, CursorOrientation;
        /// <summary>The dimensions the room preferences put on named views.</summary>
        public readonly List<string> PreferenceDimensions = new List<string>();
        public int NextRef = 1;

        public HostCatRef MainCatRef
        {
            get { return CatRefs.FirstOrDefault(); }
        }

        public HostCatRef FindCatRef(int localId)
        {
            return CatRefs.FirstOrDefault(x => x.LocalId == localId);
        }

        public HostRoomObj FindObject(int objectRef)
        {
            return Objects.FirstOrDefault(x => x.Ref == objectRef);
        }

        /// <summary>Uses a catalogue in this room; returns its local id.</summary>
        public HostCatRef AddCatalogue(HostCatalogue catalogue)
        {
            var existing = CatRefs.FirstOrDefault(x => x.Catalogue.UniqueId == catalogue.UniqueId);
            if (existing != null)
                return existing;
            var catRef = new HostCatRef { Room = this, LocalId = CatRefs.Count == 0 ? 1 : CatRefs.Max(x => x.LocalId) + 1, Catalogue = catalogue };
            foreach (var block in catalogue.Blocks)
                catRef.Blocks.Add(block.Copy(block.Name));
            if (catRef.Blocks.Count == 0)
                catRef.Blocks.Add(new HostDLTBlock { Catalogue = catalogue, Name = "Default" });
            CatRefs.Add(catRef);
            Changed();
            return catRef;
        }

        /// <summary>Places a new object; returns it with its reference.</summary>
        public HostRoomObj Add(HostCatRef catRef, HostUnit unit, string name, string orderCode)
        {
            var obj = new HostRoomObj { Room = this, Ref = NextRef++, CatRef = catRef, Unit = unit, UnitName = name, OrderCode = orderCode, Description = name };
            obj.Block = catRef.Blocks.First();
            obj.SeriesId = obj.Block.SeriesId;
            if (unit != null)
            {
                obj.Width = unit.Width;
                obj.Length = unit.Length;
                obj.Height = unit.Height;
                obj.PrimaryType = unit.PrimaryType;
                obj.SecondaryType = unit.SecondaryType;
                obj.RetailPrice = unit.RetailPrice;
                obj.TradePrice = unit.TradePrice;
                obj.BasicPrice = unit.BasicPrice;
                obj.VAT = unit.VAT;
                obj.DrawingGroup = unit.DrawingGroup;
                obj.DrawingNumber = unit.DrawingNumber;
            }
            Objects.Add(obj);
            Changed();
            return obj;
        }

        /// <summary>Removes an object; its sub-items stay in the room, unlinked.</summary>
        public bool Delete(HostRoomObj obj)
        {
            if (obj == null || !Objects.Remove(obj))
                return false;
            if (obj.Parent != null)
                obj.Parent.SubItems.Remove(obj);
            foreach (var sub in obj.SubItems)
                sub.Parent = null;
            obj.SubItems.Clear();
            Selected.Remove(obj);
            Changed();
            return true;
        }

        public void Changed()
        {
            Saved = false;
            ChangeCount++;
        }
    }

    public class HostRoomObj
    {
        public HostRoom Room;
        public int Ref;
        public HostCatRef CatRef;
        public HostUnit Unit;
        public string UnitName = "";
        public string OrderCode = "";
        public string Description = "";
        public string Annotation = "";
        public string LinkIndex = "";
        public int Quantity = 1;
        public string Handing = "";
        public bool IsGraphic;
        public int ObjectClass;
        public int DrawingGroup, DrawingNumber;
        public int PrimaryType, SecondaryType, ReportCategory;
        public double X, Y, Z;
        public double OrientationX, OrientationY, OrientationZ;
        public double Width, Length, Height;
        public bool FixedDims;
        public double VAT, BasicPrice, RetailPrice, TradePrice, SurchargePrice;
        public int VATCategory;
        public HostRoomObj Parent;
        public readonly List<HostRoomObj> SubItems = new List<HostRoomObj>();
        public readonly Dictionary<int, double> ParameterReplacements = new Dictionary<int, double>();
        public HostDLTBlock Block;
        public bool Visible = true;
        public bool LayerVisible = true;
        public int SeriesId;
        public int ResolveCount;
    }
}

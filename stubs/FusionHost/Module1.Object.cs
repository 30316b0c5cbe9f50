// A stand-in for the Fusion host's room-object functions, on the in-memory HostRoomObj.
using System;
using System.Linq;
using FusionHost;

public static unsafe partial class Module1
{
    public const int kObjRef = 0, kObjOrderCode = 1, kObjUnitName = 2, kObjDescription = 3, kObjAnnotation = 4, kObjLinkIndex = 5,
        kObjQuantity = 6, kObjPrimaryType = 7, kObjSecondaryType = 8, kObjReportCategory = 9, kObjSeries = 10, kObjHanding = 11,
        kObjIsGraphic = 12, kObjIsSubItem = 13, kObjLayerVisible = 14, kObjVisible = 15, kObjFixedDims = 16, kObjVATCategory = 17,
        kObjSize = 0, kObjPosition = 1, kObjOrientation = 2,
        kPriceVAT = 0, kPriceBasic = 1, kPriceRetail = 2, kPriceTrade = 3, kPriceSurcharge = 4;

    private static HostRoomObj O(CfnRoomObj* obj) { return NativeHeap.Get<HostRoomObj>(obj); }

    public static string fnObjGetText(CfnRoomObj* obj, int field)
    {
        var o = O(obj);
        switch (field)
        {
            case kObjOrderCode: return o.OrderCode;
            case kObjUnitName: return o.UnitName;
            case kObjDescription: return o.Description;
            case kObjAnnotation: return o.Annotation;
            case kObjLinkIndex: return o.LinkIndex;
            case kObjHanding: return o.Handing;
            default: throw new ArgumentOutOfRangeException("field");
        }
    }

    public static void fnObjSetText(CfnRoomObj* obj, int field, string value)
    {
        var o = O(obj);
        if (field != kObjDescription)
            throw new ArgumentOutOfRangeException("field");
        o.Description = value;
        o.Room.Changed();
    }

    public static int fnObjGetInt(CfnRoomObj* obj, int field)
    {
        var o = O(obj);
        switch (field)
        {
            case kObjRef: return o.Ref;
            case kObjQuantity: return o.Quantity;
            case kObjPrimaryType: return o.PrimaryType;
            case kObjSecondaryType: return o.SecondaryType;
            case kObjReportCategory: return o.ReportCategory;
            case kObjSeries: return o.SeriesId;
            case kObjIsGraphic: return o.IsGraphic ? 1 : 0;
            case kObjIsSubItem: return o.Parent != null ? 1 : 0;
            case kObjLayerVisible: return o.LayerVisible ? 1 : 0;
            case kObjVisible: return o.Visible ? 1 : 0;
            case kObjFixedDims: return o.FixedDims ? 1 : 0;
            case kObjVATCategory: return o.VATCategory;
            default: throw new ArgumentOutOfRangeException("field");
        }
    }

    public static void fnObjSetInt(CfnRoomObj* obj, int field, int value)
    {
        var o = O(obj);
        switch (field)
        {
            case kObjVisible: o.Visible = value != 0; break;
            case kObjVATCategory: o.VATCategory = value; break;
            default: throw new ArgumentOutOfRangeException("field");
        }
        o.Room.Changed();
    }

    public static double fnObjGetPrice(CfnRoomObj* obj, int field)
    {
        var o = O(obj);
        switch (field)
        {
            case kPriceVAT:
            {
                // With a VAT category, the rate comes from the room's VAT profile.
                var profile = o.Room.System == null ? null : o.Room.System.VATProfiles.FirstOrDefault(x => x.Name == o.Room.VATProfileName);
                double rate;
                return o.VATCategory > 0 && profile != null && profile.Rates.TryGetValue(o.VATCategory, out rate) ? rate : o.VAT;
            }
            case kPriceBasic: return o.BasicPrice;
            case kPriceRetail: return o.RetailPrice;
            case kPriceTrade: return o.TradePrice;
            case kPriceSurcharge: return o.SurchargePrice;
            default: throw new ArgumentOutOfRangeException("field");
        }
    }

    public static void fnObjSetPrice(CfnRoomObj* obj, int field, double value)
    {
        var o = O(obj);
        if (field != kPriceRetail)
            throw new ArgumentOutOfRangeException("field");
        o.RetailPrice = value;
        o.Room.Changed();
    }

    public static void fnObjGetXYZ(CfnRoomObj* obj, int what, double* x, double* y, double* z)
    {
        var o = O(obj);
        switch (what)
        {
            case kObjSize: *x = o.Width; *y = o.Length; *z = o.Height; break;
            case kObjPosition: *x = o.X; *y = o.Y; *z = o.Z; break;
            case kObjOrientation: *x = o.OrientationX; *y = o.OrientationY; *z = o.OrientationZ; break;
            default: throw new ArgumentOutOfRangeException("what");
        }
    }

    public static void fnObjSetXYZ(CfnRoomObj* obj, int what, double x, double y, double z)
    {
        var o = O(obj);
        switch (what)
        {
            case kObjSize: o.Width = x; o.Length = y; o.Height = z; break;
            case kObjPosition: o.X = x; o.Y = y; o.Z = z; break;
            case kObjOrientation: o.OrientationX = x; o.OrientationY = y; o.OrientationZ = z; break;
            default: throw new ArgumentOutOfRangeException("what");
        }
        o.Room.Changed();
    }

    public static CfnCatRef* fnObjGetCatRef(CfnRoomObj* obj) { return NativeHeap.Ptr<CfnCatRef>(O(obj).CatRef); }
    public static CcgSSUnit* fnObjGetUnit(CfnRoomObj* obj) { return NativeHeap.Ptr<CcgSSUnit>(O(obj).Unit); }
    public static CcgSSDLTBlock* fnObjGetDLTBlock(CfnRoomObj* obj) { return NativeHeap.Ptr<CcgSSDLTBlock>(O(obj).Block); }

    public static void fnObjSetDLTBlock(CfnRoomObj* obj, CcgSSDLTBlock* block)
    {
        var o = O(obj);
        o.Block = NativeHeap.Get<HostDLTBlock>(block);
        o.SeriesId = o.Block.SeriesId;
        o.Room.Changed();
    }

    public static void fnObjAddParameterReplacement(CfnRoomObj* obj, int parameterId, double value)
    {
        var o = O(obj);
        o.ParameterReplacements[parameterId] = value;
        o.Room.Changed();
    }

    public static void fnObjResolve(CfnRoomObj* obj) { O(obj).ResolveCount++; }
    public static int fnObjCountSubItems(CfnRoomObj* obj) { return O(obj).SubItems.Count; }
    public static CfnRoomObj* fnObjGetNthSubItem(CfnRoomObj* obj, int nth) { return NativeHeap.Ptr<CfnRoomObj>(O(obj).SubItems[nth - 1]); }

    /// <summary>Links (or unlinks) the room's object with a reference as a sub-item.</summary>
    public static bool fnObjLinkSubItem(CfnRoomObj* obj, int objectRef, bool link)
    {
        var o = O(obj);
        var sub = o.Room.FindObject(objectRef);
        if (sub == null || sub == o)
            return false;
        if (link)
        {
            if (sub.Parent != null)
                sub.Parent.SubItems.Remove(sub);
            sub.Parent = o;
            o.SubItems.Add(sub);
        }
        else
        {
            if (sub.Parent != o)
                return false;
            sub.Parent = null;
            o.SubItems.Remove(sub);
        }
        o.Room.Changed();
        return true;
    }
}

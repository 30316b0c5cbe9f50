/*
 * Reads and writes one placed object's fields through the host by field key: the private Text,
 * Number and Price helpers each take one key, and most properties are one call to one of them.
 * Sizes, positions and orientations share one get and one set call that carry three values for a
 * key, with Distance arguments converted to millimetres before sending. Each host call is followed
 * by GC.KeepAlive so the wrapper is not collected before that call returns. Catalogue items and
 * sub-items come back as new wrappers around the pointers the host returns.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The members of an object placed in a room. Sizes and positions are in millimetres.
    /// </summary>
    public unsafe partial class RoomObjBase : Base, ISubscribable, IDisposable {
        /// <summary>
        /// The host object every call here goes to; set once by the constructor.
        /// </summary>
        private CfnRoomObj* fScriptObj;

        /// <summary>
        /// The same pointer is passed to Base as a CssObject*, so Base and this class refer to one
        /// host object.
        /// </summary>
        internal RoomObjBase(ISubscribable subscriber, CfnRoomObj* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// The new modifier hides Base's GetScriptObj with a typed pointer; code holding the object
        /// as a Base still gets Base's version.
        /// </summary>
        internal new CfnRoomObj* GetScriptObj() {
            return fScriptObj;
        }

        /// <summary>
        /// Text, Number and Price each make one host call for one key, so every property below
        /// reads the host afresh and nothing is cached.
        /// </summary>
        private string Text(int field) {
            string text = Module1.fnObjGetText(fScriptObj, field);
            GC.KeepAlive(this);
            return text;
        }

        private int Number(int field) {
            int number = Module1.fnObjGetInt(fScriptObj, field);
            GC.KeepAlive(this);
            return number;
        }

        private double Price(int field) {
            double price = Module1.fnObjGetPrice(fScriptObj, field);
            GC.KeepAlive(this);
            return price;
        }

        #region Identity and texts

        /// <summary>
        /// Two reads of the same property can differ if the host changes the object between them.
        /// </summary>
        public int ObjectRef { get { return Number(Module1.kObjRef); } }
        public string OrderCode { get { return Text(Module1.kObjOrderCode); } }
        public string UnitName { get { return Text(Module1.kObjUnitName); } }
        public string Description { get { return Text(Module1.kObjDescription); } }
        public string Annotation { get { return Text(Module1.kObjAnnotation); } }
        public string ObjectLinkIndex { get { return Text(Module1.kObjLinkIndex); } }
        public int ObjectQuantity { get { return Number(Module1.kObjQuantity); } }
        public int PrimaryTypeRef { get { return Number(Module1.kObjPrimaryType); } }
        public int SecondaryTypeRef { get { return Number(Module1.kObjSecondaryType); } }
        public int ReportCategory { get { return Number(Module1.kObjReportCategory); } }
        public int SeriesID { get { return Number(Module1.kObjSeries); } }

        public string GetObjectHanding() {
            return Text(Module1.kObjHanding);
        }

        public void SetDescription(string description) {
            Module1.fnObjSetText(fScriptObj, Module1.kObjDescription, description);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Flags come back as integers; any nonzero value counts as true.
        /// </summary>
        public bool IsGraphicItem() {
            return Number(Module1.kObjIsGraphic) != 0;
        }

        public bool IsSubItem() {
            return Number(Module1.kObjIsSubItem) != 0;
        }

        /// <summary>
        /// This reads kObjLayerVisible, a different key from the kObjVisible that SetIsVisible
        /// writes.
        /// </summary>
        public bool ObjectsLayerVisibility {
            get {
                return Number(Module1.kObjLayerVisible) != 0;
            }
        }

        public void SetIsVisible(bool visible) {
            // The host field takes an integer, so true is sent as 1 and false as 0.
            Module1.fnObjSetInt(fScriptObj, Module1.kObjVisible, visible ? 1 : 0);
            GC.KeepAlive(this);
        }

        #endregion

        #region Catalogue

        /// <summary>
        /// Each call makes a new CatRef wrapper around the host's catalogue reference.
        /// </summary>
        public CatRef GetObjectsCatRef() {
            CatRef catRef = new CatRef(this, Module1.fnObjGetCatRef(fScriptObj));
            GC.KeepAlive(this);
            return catRef;
        }

        /// <summary>
        /// The catalogue unit the object was made from; null for a non-standard item.
        /// </summary>
        public Unit GetCatUnit() {
            // A null pointer from the host maps to a null result rather than an empty wrapper.
            CcgSSUnit* unit = Module1.fnObjGetUnit(fScriptObj);
            GC.KeepAlive(this);
            return unit == null ? null : new Unit(this, unit);
        }

        public DLTBlock GetObjectDLTBlockObj() {
            CcgSSDLTBlock* block = Module1.fnObjGetDLTBlock(fScriptObj);
            GC.KeepAlive(this);
            return block == null ? null : new DLTBlock(this, block);
        }

        public void SetDLTBlock(DLTBlock block) {
            // A null block throws NullReferenceException here, before the host is called.
            Module1.fnObjSetDLTBlock(fScriptObj, block.GetScriptObj());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the value of one of the unit's parameters for this object.
        /// </summary>
        public void AddParameterReplacement(int parameterId, Distance value) {
            // The value is converted to millimetres first; the parameter id goes to the host
            // unchanged.
            Module1.fnObjAddParameterReplacement(fScriptObj, parameterId, value.GetDistanceAs(Distance.EUnit.MetricMM).Value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes the host work the object out again from its unit, sizes and replacements.
        /// </summary>
        public void ForceResolve() {
            Module1.fnObjResolve(fScriptObj);
            GC.KeepAlive(this);
        }

        #endregion

        #region Sizes and position

        public void GetSizes(ref Distance width, ref Distance length, ref Distance height) {
            double w = 0, l = 0, h = 0;
            // All three sizes come from one host call with the size key; the locals start at zero,
            // so any value the host does not write comes back as a zero distance.
            Module1.fnObjGetXYZ(fScriptObj, Module1.kObjSize, &w, &l, &h);
            width = new Distance(w);
            length = new Distance(l);
            height = new Distance(h);
            GC.KeepAlive(this);
        }

        public bool IsFixedDims() {
            return Number(Module1.kObjFixedDims) != 0;
        }

        /// <summary>
        /// GetSizes fills width, length, height, but SetGraphic takes length first, so the first
        /// two are swapped: a 600 wide, 560 long, 720 high object gives SetGraphic(560, 600, 720).
        /// </summary>
        public ObjectDimensions GetDimensions() {
            var dimensions = new ObjectDimensions();
            Distance width = new Distance(), length = new Distance(), height = new Distance();
            GetSizes(ref width, ref length, ref height);
            dimensions.SetGraphic(length, width, height);
            return dimensions;
        }

        /// <summary>
        /// GetGraphic fills length, width, height and the host takes width, length, height,
        /// mirroring GetDimensions, so a GetDimensions then SetDimensions round trip puts each size
        /// back in its slot as long as GetGraphic returns what SetGraphic took.
        /// </summary>
        public void SetDimensions(ObjectDimensions dimensions) {
            Distance length = new Distance(), width = new Distance(), height = new Distance();
            dimensions.GetGraphic(ref length, ref width, ref height);
            Module1.fnObjSetXYZ(fScriptObj, Module1.kObjSize, width.GetDistanceAs(Distance.EUnit.MetricMM).Value, length.GetDistanceAs(Distance.EUnit.MetricMM).Value, height.GetDistanceAs(Distance.EUnit.MetricMM).Value);
            GC.KeepAlive(this);
        }

        public void GetObjectPos(ref Distance x, ref Distance y, ref Distance z) {
            double px = 0, py = 0, pz = 0;
            // Same pattern as GetSizes, with the position key.
            Module1.fnObjGetXYZ(fScriptObj, Module1.kObjPosition, &px, &py, &pz);
            x = new Distance(px);
            y = new Distance(py);
            z = new Distance(pz);
            GC.KeepAlive(this);
        }

        public void SetObjectPos(Distance x, Distance y, Distance z) {
            // Each coordinate is converted to millimetres before the single host call.
            Module1.fnObjSetXYZ(fScriptObj, Module1.kObjPosition, x.GetDistanceAs(Distance.EUnit.MetricMM).Value, y.GetDistanceAs(Distance.EUnit.MetricMM).Value, z.GetDistanceAs(Distance.EUnit.MetricMM).Value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rotations about the x, y and z axes in degrees.
        /// </summary>
        public void GetObjectOrientation(ref double x, ref double y, ref double z) {
            // Orientation values are plain doubles, passed with no unit conversion in either
            // direction.
            double ox = 0, oy = 0, oz = 0;
            Module1.fnObjGetXYZ(fScriptObj, Module1.kObjOrientation, &ox, &oy, &oz);
            x = ox;
            y = oy;
            z = oz;
            GC.KeepAlive(this);
        }

        public void SetObjectOrientation(double x, double y, double z) {
            Module1.fnObjSetXYZ(fScriptObj, Module1.kObjOrientation, x, y, z);
            GC.KeepAlive(this);
        }

        #endregion

        #region Prices

        /// <summary>
        /// Each price property asks the host on every read, so prices follow later changes such as
        /// a new VAT category or retail price.
        /// </summary>
        public double VAT { get { return Price(Module1.kPriceVAT); } }
        public double BasicPrice { get { return Price(Module1.kPriceBasic); } }
        public double RetailPrice { get { return Price(Module1.kPriceRetail); } }
        public double TradePrice { get { return Price(Module1.kPriceTrade); } }
        public double SurchargePrice { get { return Price(Module1.kPriceSurcharge); } }

        /// <summary>
        /// Sets the retail price in cents.
        /// </summary>
        public void SetRetailPrice(int cents) {
            // Dividing by 100.0 keeps the fraction: 1999 cents becomes 19.99, where integer
            // division would give 19.
            Module1.fnObjSetPrice(fScriptObj, Module1.kPriceRetail, cents / 100.0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the VAT category: the rate comes from the room's VAT profile.
        /// </summary>
        public void SetVATCategory(int category) {
            // The category number is written as given; the host maps it to a rate.
            Module1.fnObjSetInt(fScriptObj, Module1.kObjVATCategory, category);
            GC.KeepAlive(this);
        }

        #endregion

        #region Sub-items

        public int CountSubItems() {
            int count = Module1.fnObjCountSubItems(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        public RoomObj GetNthSubItem(int nth) {
            // GetSubItems calls this with 1 up to CountSubItems, so positions are 1-based.
            RoomObj obj = new RoomObj(this, Module1.fnObjGetNthSubItem(fScriptObj, nth));
            GC.KeepAlive(this);
            return obj;
        }

        public ReadOnlyCollection<RoomObj> GetSubItems() {
            // The list is a snapshot: linking or unlinking later does not change a collection
            // already returned, and an object with no sub-items gives an empty one.
            var list = new List<RoomObj>();
            int count = CountSubItems();
            for (int i = 1; i <= count; i++) {
                list.Add(GetNthSubItem(i));
            }
            return new ReadOnlyCollection<RoomObj>(list);
        }

        /// <summary>
        /// Makes the room's object with this reference a sub-item of this one; false when there is
        /// no such object or it is this one.
        /// </summary>
        public bool LinkSubItem(int objectRef) {
            // Linking and unlinking share one host call; the last argument picks which, true here.
            bool linked = Module1.fnObjLinkSubItem(fScriptObj, objectRef, true);
            GC.KeepAlive(this);
            return linked;
        }

        public bool UnLinkSubItem(int objectRef) {
            // Same host call as LinkSubItem with false, so the result comes from the host in the
            // same way.
            bool unlinked = Module1.fnObjLinkSubItem(fScriptObj, objectRef, false);
            GC.KeepAlive(this);
            return unlinked;
        }

        #endregion
    }
}

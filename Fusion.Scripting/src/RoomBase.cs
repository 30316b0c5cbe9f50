namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The room's members; Room adds nothing of its own.
    /// </summary>
    public unsafe partial class RoomBase : Base, ISubscribable, IDisposable {
        private CfnRoom* fScriptObj;

        internal RoomBase(ISubscribable subscriber, CfnRoom* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CfnRoom* GetScriptObj() {
            return fScriptObj;
        }

        #region Room file

        public string RoomFileSpec {
            get {
                string fileSpec = Module1.fnRoomGetFileSpec(fScriptObj);
                GC.KeepAlive(this);
                return fileSpec;
            }
        }

        public string RoomTitle {
            get {
                string title = Module1.fnRoomGetTitle(fScriptObj);
                GC.KeepAlive(this);
                return title;
            }
        }

        /// <summary>
        /// Writes the room to its file.
        /// </summary>
        public void SaveRoom() {
            Module1.fnRoomSave(fScriptObj);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when nothing has changed since the room was last saved or opened.
        /// </summary>
        public bool IsRoomSaved() {
            bool saved = Module1.fnRoomIsSaved(fScriptObj);
            GC.KeepAlive(this);
            return saved;
        }

        /// <summary>
        /// Marks the room as changed, so that it is saved on closing.
        /// </summary>
        public void MarkChange() {
            Module1.fnRoomMarkChange(fScriptObj);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recalculates the room's document (prices and lists) after changes made by a script.
        /// </summary>
        public void DocumentReset() {
            Module1.fnRoomDocumentReset(fScriptObj);
            GC.KeepAlive(this);
        }

        public PPSystem GetSystem() {
            PPSystem system = new PPSystem(this, Module1.fnRoomGetSystem(fScriptObj));
            GC.KeepAlive(this);
            return system;
        }

        #endregion

        #region Catalogues

        public ReadOnlyCollection<CatRef> GetCatRefs() {
            var list = new List<CatRef>();
            int count = Module1.fnRoomCountCatRefs(fScriptObj);
            for (int i = 1; i <= count; i++) {
                list.Add(new CatRef(this, Module1.fnRoomGetNthCatRef(fScriptObj, i)));
            }
            GC.KeepAlive(this);
            return new ReadOnlyCollection<CatRef>(list);
        }

        /// <summary>
        /// The room's catalogue with a local id, or null.
        /// </summary>
        public CatRef GetCatRef(int localCatId) {
            CfnCatRef* catRef = Module1.fnRoomGetCatRef(fScriptObj, localCatId);
            GC.KeepAlive(this);
            return catRef == null ? null : new CatRef(this, catRef);
        }

        /// <summary>
        /// The room's first catalogue, or null when it has none.
        /// </summary>
        public CatRef GetMainCatRef() {
            CfnCatRef* catRef = Module1.fnRoomGetMainCatRef(fScriptObj);
            GC.KeepAlive(this);
            return catRef == null ? null : new CatRef(this, catRef);
        }

        /// <summary>
        /// Adds the library's catalogue with this file name to the room; returns its local id, 0
        /// when the library has no such file.
        /// </summary>
        public int AddCatalogue(string fileName) {
            int localCatId = Module1.fnRoomAddCatalogue(fScriptObj, fileName);
            GC.KeepAlive(this);
            return localCatId;
        }

        /// <summary>
        /// The default DLT block (style) of the main catalogue, or null.
        /// </summary>
        public DLTBlock GetDefaultDLTBlock() {
            CcgSSDLTBlock* block = Module1.fnRoomGetDefaultDLTBlock(fScriptObj);
            GC.KeepAlive(this);
            return block == null ? null : new DLTBlock(this, block);
        }

        #endregion

        #region Objects

        public int CountObjects() {
            int count = Module1.fnRoomCountObjects(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// 1-based, in the order the objects were placed.
        /// </summary>
        public RoomObj GetNthObject(int nth) {
            RoomObj obj = new RoomObj(this, Module1.fnRoomGetNthObject(fScriptObj, nth));
            GC.KeepAlive(this);
            return obj;
        }

        /// <summary>
        /// The object with a reference, or null.
        /// </summary>
        public RoomObj GetObjectByRef(int objectRef) {
            CfnRoomObj* obj = Module1.fnRoomGetObjectByRef(fScriptObj, objectRef);
            GC.KeepAlive(this);
            return obj == null ? null : new RoomObj(this, obj);
        }

        public IEnumerable<RoomObj> RoomObjs {
            get {
                var list = new List<RoomObj>();
                int count = CountObjects();
                for (int i = 1; i <= count; i++) {
                    list.Add(GetNthObject(i));
                }
                return list;
            }
        }

        public ReadOnlyCollection<RoomObj> GetSelectedObjects() {
            var list = new List<RoomObj>();
            int count = Module1.fnRoomCountSelected(fScriptObj);
            for (int i = 1; i <= count; i++) {
                list.Add(new RoomObj(this, Module1.fnRoomGetNthSelected(fScriptObj, i)));
            }
            GC.KeepAlive(this);
            return new ReadOnlyCollection<RoomObj>(list);
        }

        /// <summary>
        /// Places a unit of the catalogue (by unit name or order code) at a position; zero sizes
        /// take the unit's own. Returns the new object's reference, -1 when there is no such unit.
        /// </summary>
        public int CreateObject(int localCatId, string unitName, Distance width, Distance length, Distance height, Distance x, Distance y, Distance z, double orientation) {
            int objectRef = Module1.fnRoomCreateObject(fScriptObj, localCatId, unitName,
                width.GetDistanceAs(Distance.EUnit.MetricMM).Value, length.GetDistanceAs(Distance.EUnit.MetricMM).Value, height.GetDistanceAs(Distance.EUnit.MetricMM).Value,
                x.GetDistanceAs(Distance.EUnit.MetricMM).Value, y.GetDistanceAs(Distance.EUnit.MetricMM).Value, z.GetDistanceAs(Distance.EUnit.MetricMM).Value, orientation);
            GC.KeepAlive(this);
            return objectRef;
        }

        /// <summary>
        /// Adds an item that is not a catalogue unit, drawn with a drawing of the catalogue.
        /// Returns its reference, 0 when the catalogue is not in the room.
        /// </summary>
        public int AddNonStandard(int localCatId, string description, string orderCode, EObjectClass objectClass, int drawingGroup, int drawingNumber) {
            int objectRef = Module1.fnRoomAddNonStandard(fScriptObj, localCatId, null, description, orderCode, (int)objectClass, drawingGroup, drawingNumber);
            GC.KeepAlive(this);
            return objectRef;
        }

        /// <summary>
        /// Adds a non-standard item copied from a template unit of the catalogue, under its own
        /// order code. Returns its reference, 0 when there is no such catalogue or unit.
        /// </summary>
        public int AddNonStandardTemplate(int localCatId, string templateUnitName, string orderCode, int drawingGroup, int drawingNumber) {
            int objectRef = Module1.fnRoomAddNonStandard(fScriptObj, localCatId, templateUnitName, null, orderCode, -1, drawingGroup, drawingNumber);
            GC.KeepAlive(this);
            return objectRef;
        }

        /// <summary>
        /// Removes the object with a reference; false when there is none.
        /// </summary>
        public bool DeleteRoomObject(int objectRef) {
            bool deleted = Module1.fnRoomDeleteObject(fScriptObj, objectRef);
            GC.KeepAlive(this);
            return deleted;
        }

        #endregion

        #region Cursor

        public double CursorOrientation {
            get {
                double orientation = Module1.fnRoomGetCursorOrientation(fScriptObj);
                GC.KeepAlive(this);
                return orientation;
            }
        }

        public void SetCursorOrientation(double orientation) {
            Module1.fnRoomSetCursorOrientation(fScriptObj, orientation);
            GC.KeepAlive(this);
        }

        public void GetCursorPosition(ref Distance x, ref Distance y, ref Distance z) {
            double cx = 0, cy = 0, cz = 0;
            Module1.fnRoomGetCursorPosition(fScriptObj, &cx, &cy, &cz);
            x = new Distance(cx);
            y = new Distance(cy);
            z = new Distance(cz);
            GC.KeepAlive(this);
        }

        public void SetCursorPosition(Distance x, Distance y, Distance z) {
            Module1.fnRoomSetCursorPosition(fScriptObj, x.GetDistanceAs(Distance.EUnit.MetricMM).Value, y.GetDistanceAs(Distance.EUnit.MetricMM).Value, z.GetDistanceAs(Distance.EUnit.MetricMM).Value);
            GC.KeepAlive(this);
        }

        #endregion

        #region Texts, customer and VAT

        public bool GeneralTextExists(string title) {
            bool exists = Module1.fnRoomFindGeneralText(fScriptObj, title) > 0;
            GC.KeepAlive(this);
            return exists;
        }

        /// <summary>
        /// Adds a general text; false when one with this title exists already.
        /// </summary>
        public bool CreateGeneralText(string title, string value) {
            bool created = Module1.fnRoomCreateGeneralText(fScriptObj, title, value);
            GC.KeepAlive(this);
            return created;
        }

        /// <summary>
        /// Sets an existing general text; false when there is none with this title.
        /// </summary>
        public bool SetGeneralText(string title, string value) {
            bool set = Module1.fnRoomSetGeneralText(fScriptObj, title, value);
            GC.KeepAlive(this);
            return set;
        }

        public int CountGeneralText() {
            int count = Module1.fnRoomCountGeneralText(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        public string GetNthGeneralTextTitle(int nth) {
            string title = Module1.fnRoomGetNthGeneralText(fScriptObj, nth, true);
            GC.KeepAlive(this);
            return title;
        }

        public string GetNthGeneralTextValue(int nth) {
            string value = Module1.fnRoomGetNthGeneralText(fScriptObj, nth, false);
            GC.KeepAlive(this);
            return value;
        }

        public void SetCustomerName(string name) {
            Module1.fnRoomSetCustomerName(fScriptObj, name);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets one line of the customer's address (lines are numbered from 1).
        /// </summary>
        public void SetCustomerAddressLine(string text, int lineNumber) {
            Module1.fnRoomSetCustomerAddressLine(fScriptObj, text, lineNumber);
            GC.KeepAlive(this);
        }

        public string VATProfileName {
            get {
                string name = Module1.fnRoomGetVATProfileName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// Uses one of the program's VAT profiles; false when there is none with this name.
        /// </summary>
        public bool SetVATProfile(string name) {
            bool set = Module1.fnRoomSetVATProfile(fScriptObj, name);
            GC.KeepAlive(this);
            return set;
        }

        #endregion

        #region Named views and export

        public int NameViewsCount() {
            int count = Module1.fnRoomCountNamedViews(fScriptObj, -1);
            GC.KeepAlive(this);
            return count;
        }

        public string NameViewsGetNthName(int nth) {
            string name = Module1.fnRoomGetNthNamedView(fScriptObj, nth, -1);
            GC.KeepAlive(this);
            return name;
        }

        public int NameViewsCountOfType(EViewType type) {
            int count = Module1.fnRoomCountNamedViews(fScriptObj, (int)type);
            GC.KeepAlive(this);
            return count;
        }

        public string NameViewsGetNthNameOfType(int nth, EViewType type) {
            string name = Module1.fnRoomGetNthNamedView(fScriptObj, nth, (int)type);
            GC.KeepAlive(this);
            return name;
        }

        /// <summary>
        /// Adds a plan view with these settings; false when the room has a view of that name.
        /// </summary>
        public bool AddPlanNamedView(PlanNamedViewSettings settings) {
            bool added = Module1.fnRoomAddNamedView(fScriptObj, (CffSSNamedViewSettings*)settings.GetScriptObj(), (int)EViewType.VT_PLAN);
            GC.KeepAlive(this);
            return added;
        }

        /// <summary>
        /// The room preferences' dimension settings, to apply to a named view.
        /// </summary>
        public NamedViewDimAnnotSettings GetTempRoomPrefList() {
            NamedViewDimAnnotSettings settings = new NamedViewDimAnnotSettings(this, Module1.fnRoomGetPrefDimensionSettings(fScriptObj));
            GC.KeepAlive(this);
            return settings;
        }

        /// <summary>
        /// Puts the dimensions the preferences define on a named view; false when there is no
        /// view of that name.
        /// </summary>
        public bool ApplyPrefsDefinedDimsToNamedView(NamedViewDimAnnotSettings dimSettings, string viewName, bool overall, bool runs, bool heights) {
            bool applied = Module1.fnRoomApplyDimensionsToNamedView(fScriptObj, dimSettings.GetScriptObj(), viewName, overall, runs, heights);
            GC.KeepAlive(this);
            return applied;
        }

        /// <summary>
        /// Writes a named view to an image file as the export settings say; false when there is
        /// no view of that name or no file location.
        /// </summary>
        public bool ExportNamedView(string viewName, NamedViewExportSettings exportSettings) {
            bool exported = Module1.fnRoomExportNamedView(fScriptObj, viewName, exportSettings.GetScriptObj());
            GC.KeepAlive(this);
            return exported;
        }

        /// <summary>
        /// Saves the screen of a view window (1-based) at a percentage of its size as a .jpeg
        /// image beside fileName; 1 on success, 0 otherwise.
        /// </summary>
        public int ExportCurrentScreen(string fileName, string title, int view, int sizePercent) {
            int result = Module1.fnRoomExportCurrentScreen(fScriptObj, fileName, title, view, sizePercent);
            GC.KeepAlive(this);
            return result;
        }

        #endregion
    }
}

namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// One unit (an orderable item) of a catalogue.
    /// </summary>
    public unsafe partial class Unit : Base, ISubscribable, IDisposable {
        private CcgSSUnit* fScriptObj;

        internal Unit(ISubscribable subscriber, CcgSSUnit* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CcgSSUnit* GetScriptObj() {
            return fScriptObj;
        }

        public string UnitName { get { string s = Module1.cgUnitGetText(fScriptObj, 0); GC.KeepAlive(this); return s; } }
        public string OrderCode { get { string s = Module1.cgUnitGetText(fScriptObj, 1); GC.KeepAlive(this); return s; } }
        public string GraphicAddFileName { get { string s = Module1.cgUnitGetText(fScriptObj, 2); GC.KeepAlive(this); return s; } }
        public int PrimaryType { get { int n = Module1.cgUnitGetInt(fScriptObj, 0); GC.KeepAlive(this); return n; } }
        public int SecondaryType { get { int n = Module1.cgUnitGetInt(fScriptObj, 1); GC.KeepAlive(this); return n; } }
        public int DLTPriceType { get { int n = Module1.cgUnitGetInt(fScriptObj, 2); GC.KeepAlive(this); return n; } }

        /// <summary>
        /// The unit's largest sizes (length, width, height) in a series.
        /// </summary>
        public void GetMaximumDims(int seriesId, ref Distance length, ref Distance width, ref Distance height) {
            double l = 0, w = 0, h = 0;
            Module1.cgUnitGetDims(fScriptObj, 1, seriesId, &l, &w, &h);
            length = new Distance(l);
            width = new Distance(w);
            height = new Distance(h);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The sizes (length, width, height) the unit is suggested in, in a series.
        /// </summary>
        public void GetSuggestedDims(int seriesId, ref Distance length, ref Distance width, ref Distance height) {
            double l = 0, w = 0, h = 0;
            Module1.cgUnitGetDims(fScriptObj, 2, seriesId, &l, &w, &h);
            length = new Distance(l);
            width = new Distance(w);
            height = new Distance(h);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when the unit hangs down from its height in the series.
        /// </summary>
        public bool GetHeightHangDown(int seriesId) {
            bool hangs = Module1.cgUnitGetInt(fScriptObj, 3) != 0;
            GC.KeepAlive(this);
            return hangs;
        }

        /// <summary>
        /// The drawing group and drawing number of the unit's nth drawing (it has one).
        /// </summary>
        public void GetDrawingNum(int nth, ref int drawingGroup, ref int drawingNumber) {
            int group = 0, number = 0;
            Module1.cgUnitGetDrawing(fScriptObj, nth, &group, &number);
            drawingGroup = group;
            drawingNumber = number;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The unit's general numbers, or null when it has none.
        /// </summary>
        public GenDataBlock GetGeneralDataBlock() {
            CssGenDataBlock* block = Module1.cgUnitGetGenData(fScriptObj);
            GC.KeepAlive(this);
            return block == null ? null : new GenDataBlock(this, block);
        }

        /// <summary>
        /// The number of date ranges the unit has prices for in a series.
        /// </summary>
        public int CountDateRanges(int seriesId) {
            int count = Module1.cgUnitCountDateRanges(fScriptObj, seriesId);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The unit's price tables of one kind and stage in a series and date range (0: any).
        /// </summary>
        public PriceTableList GetPriceTables(int seriesId, EPriceTableType tableType, EPriceStageType stageType, int dateRange) {
            PriceTableList list = new PriceTableList(this, Module1.cgUnitGetPriceTables(fScriptObj, seriesId, (int)tableType, (int)stageType, dateRange));
            GC.KeepAlive(this);
            return list;
        }
    }
}

namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// A height code of a catalogue: a named height that may differ by series.
    /// </summary>
    public unsafe partial class Height : Base, ISubscribable, IDisposable {
        private CcgSSHeight* fScriptObj;

        internal Height(ISubscribable subscriber, CcgSSHeight* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CcgSSHeight* GetScriptObj() {
            return fScriptObj;
        }

        public string EntryName {
            get {
                string name = Module1.cgHeightGetName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// The height in a series, or the default height when the series has none of its own.
        /// </summary>
        public Distance GetEntryHeight(int seriesId) {
            Distance height = new Distance(Module1.cgHeightGetHeight(fScriptObj, seriesId));
            GC.KeepAlive(this);
            return height;
        }
    }
}

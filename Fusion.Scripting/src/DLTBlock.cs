namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// A set of chosen DLT entries and colours (a style) of a catalogue.
    /// </summary>
    public unsafe partial class DLTBlock : Base, ISubscribable, IDisposable {
        private CcgSSDLTBlock* fScriptObj;

        internal DLTBlock(ISubscribable subscriber, CcgSSDLTBlock* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CcgSSDLTBlock* GetScriptObj() {
            return fScriptObj;
        }

        public string Name {
            get {
                string name = Module1.cgBlockGetName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        public int SeriesID {
            get {
                int id = Module1.cgBlockGetSeries(fScriptObj);
                GC.KeepAlive(this);
                return id;
            }
        }

        /// <summary>
        /// The number of DLT types the block has an entry for.
        /// </summary>
        public int CountDLTEntries() {
            int count = Module1.cgBlockCountEntries(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The number of the catalogue's DLT types.
        /// </summary>
        public int CountTotalTypes() {
            int count = Module1.cgCountDLTTypes(Module1.cgBlockGetCat(fScriptObj));
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The nth DLT type id: of the block's entries, or past them of the catalogue's types.
        /// </summary>
        public int GetNthDLTTypeID(int nth) {
            int id = Module1.cgBlockGetNthTypeID(fScriptObj, nth);
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// The block's entry of a DLT type, or null when it has none.
        /// </summary>
        public DLTEntry GetDLTEntry(int typeId) {
            CcgSSDLTEntry* entry = Module1.cgBlockGetEntry(fScriptObj, typeId);
            GC.KeepAlive(this);
            return entry == null ? null : new DLTEntry(this, entry);
        }

        public void SetDLTEntryID(int typeId, int entryId) {
            Module1.cgBlockSetEntry(fScriptObj, typeId, entryId);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The linked-colour ids the block's entry of a DLT type offers colours for.
        /// </summary>
        public int CountDLTColourLinks(int typeId) {
            int count = Module1.cgBlockCountColourLinks(fScriptObj, typeId);
            GC.KeepAlive(this);
            return count;
        }

        public int GetNthDLTColourLink(int typeId, int nth) {
            int id = Module1.cgBlockGetNthColourLink(fScriptObj, typeId, nth);
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// The colour chosen for a linked colour, 0 when none is.
        /// </summary>
        public int GetDLTMaterialID(int colourLinkId) {
            int id = Module1.cgBlockGetMaterial(fScriptObj, colourLinkId);
            GC.KeepAlive(this);
            return id;
        }

        public void SetDLTMaterialID(int colourLinkId, int colourId) {
            Module1.cgBlockSetMaterial(fScriptObj, colourLinkId, colourId);
            GC.KeepAlive(this);
        }
    }
}

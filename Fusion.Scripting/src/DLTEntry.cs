namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// One entry (a selectable value) of a catalogue's DLT type.
    /// </summary>
    public unsafe partial class DLTEntry : Base, ISubscribable, IDisposable {
        private CcgSSDLTEntry* fScriptObj;

        internal DLTEntry(ISubscribable subscriber, CcgSSDLTEntry* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CcgSSDLTEntry* GetScriptObj() {
            return fScriptObj;
        }

        public int EntryID {
            get {
                int id = Module1.cgEntryGetInt(fScriptObj, 0, 0);
                GC.KeepAlive(this);
                return id;
            }
        }

        public string EntryName {
            get {
                string name = Module1.cgEntryGetName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// The last day the entry can be chosen; a date in 1970 or before when it has no end.
        /// </summary>
        public DateTime AvailableToDate {
            get {
                DateTime date = Module1.cgEntryGetAvailableTo(fScriptObj);
                GC.KeepAlive(this);
                return date;
            }
        }

        public int CountDependTypes() {
            int count = Module1.cgEntryGetInt(fScriptObj, 1, 0);
            GC.KeepAlive(this);
            return count;
        }

        public int GetNthDependType(int nth) {
            int id = Module1.cgEntryGetInt(fScriptObj, 2, nth);
            GC.KeepAlive(this);
            return id;
        }

        public int CountDependItems() {
            int count = Module1.cgEntryGetInt(fScriptObj, 3, 0);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The entry ids of the nth allowed combination, one per depend type (0: any).
        /// </summary>
        public void GetNthDependItemID(int nth, ref int first, ref int second, ref int third) {
            int a = 0, b = 0, c = 0;
            Module1.cgEntryGetNthDependItem(fScriptObj, nth, &a, &b, &c);
            first = a;
            second = b;
            third = c;
            GC.KeepAlive(this);
        }

        public int CountDefaults() {
            int count = Module1.cgEntryGetInt(fScriptObj, 4, 0);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The nth default this entry sets: a DLT type and its entry.
        /// </summary>
        public void GetNthDefault(int nth, ref int typeId, ref int entryId) {
            int t = 0, e = 0;
            Module1.cgEntryGetNthDefault(fScriptObj, nth, &t, &e);
            typeId = t;
            entryId = e;
            GC.KeepAlive(this);
        }

        public int CountColourLists() {
            int count = Module1.cgEntryGetInt(fScriptObj, 5, 0);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The linked-colour id of the nth colour list.
        /// </summary>
        public int GetNthColourListType(int nth) {
            int id = Module1.cgEntryGetInt(fScriptObj, 6, nth);
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// The colours the entry offers for a linked colour.
        /// </summary>
        public DLTColourList GetColourList(int colourLinkId) {
            DLTColourList list = new DLTColourList(this, Module1.cgEntryGetColourList(fScriptObj, colourLinkId));
            GC.KeepAlive(this);
            return list;
        }
    }
}

namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A catalogue as used in a room, under the room's local id.
    /// </summary>
    public unsafe partial class CatRef : Base, ISubscribable, IDisposable {
        private CfnCatRef* fScriptObj;

        internal CatRef(ISubscribable subscriber, CfnCatRef* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CfnCatRef* GetScriptObj() {
            return fScriptObj;
        }

        public int LocalCatId {
            get {
                int id = Module1.fnCatRefGetLocalId(fScriptObj);
                GC.KeepAlive(this);
                return id;
            }
        }

        public int CatUniqueId {
            get {
                int id = Module1.cgGetCatUniqueID(Module1.fnCatRefGetCat(fScriptObj));
                GC.KeepAlive(this);
                return id;
            }
        }

        public string CatName {
            get {
                string name = Module1.cgGetCatLongName(Module1.fnCatRefGetCat(fScriptObj));
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// The catalogue itself, open for reading.
        /// </summary>
        public Catalogue GetCat() {
            Catalogue catalogue = new Catalogue(this, Module1.fnCatRefGetCat(fScriptObj));
            GC.KeepAlive(this);
            return catalogue;
        }

        /// <summary>
        /// The number of the room's DLT blocks (styles) of this catalogue.
        /// </summary>
        public int CountDLTRefs() {
            int count = Module1.fnCatRefCountBlocks(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        public DLTBlock GetNthDLTBlockObj(int nth) {
            DLTBlock block = new DLTBlock(this, Module1.fnCatRefGetNthBlock(fScriptObj, nth));
            GC.KeepAlive(this);
            return block;
        }

        /// <summary>
        /// Adds a copy of the default DLT block to the room's blocks of this catalogue.
        /// </summary>
        public DLTBlock DuplicateDefaultDLTBlock() {
            DLTBlock block = new DLTBlock(this, Module1.fnCatRefDuplicateDefaultBlock(fScriptObj));
            GC.KeepAlive(this);
            return block;
        }

        /// <summary>
        /// The catalogue's height codes, in catalogue order.
        /// </summary>
        public ReadOnlyCollection<Height> GetHeightTable() {
            var list = new List<Height>();
            CcgSSCatalogue* catalogue = Module1.fnCatRefGetCat(fScriptObj);
            int count = Module1.cgCountHeights(catalogue);
            for (int i = 1; i <= count; i++) {
                list.Add(new Height(this, Module1.cgGetNthHeight(catalogue, i)));
            }
            GC.KeepAlive(this);
            return new ReadOnlyCollection<Height>(list);
        }
    }
}

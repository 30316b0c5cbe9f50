namespace Fusion.Scripting {
    using System;

    public partial class CatLib {
        /// <summary>
        /// Adds a catalogue file to the library under its unique id, replacing an entry with the
        /// same id.
        /// </summary>
        public unsafe void AddFile(string fileName, int id, string name, CatalogueBase.ECatalogueType type, int parentId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool retired) {
            Module1.cgAddCatLibFile(fLibrary, fileName, id, name, (int)type, parentId, retired);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Every file of the library, in library order.
        /// </summary>
        public unsafe System.Collections.Generic.List<CatLibDetails> Details {
            get {
                var details = new System.Collections.Generic.List<CatLibDetails>();
                int count = Count;
                for (int i = 0; i < count; i++) {
                    int id = this[i];
                    string fileName = null, name = null;
                    int type = 0, parentId = 0;
                    bool retired = false;
                    Module1.cgGetCatLibFile(fLibrary, id, ref fileName, ref name, ref type, ref parentId, ref retired);
                    details.Add(new CatLibDetails { FileName = fileName, Id = id, Name = name, Type = (CatalogueBase.ECatalogueType)type, ParentId = parentId, Retired = retired });
                }
                GC.KeepAlive(this);
                return details;
            }
        }

        /// <summary>
        /// The library belongs to the host; the wrapper only lets go of it.
        /// </summary>
        private unsafe void ReleaseLibrary() {
            fLibrary = null;
        }
    }
}

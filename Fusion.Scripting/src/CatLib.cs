/*
 * Wraps a native CcgFileLibrary pointer handed in at construction and reads or changes it only
 * through Module1 calls, holding no other state. Each accessor calls GC.KeepAlive(this) after its
 * native call, so the wrapper stays reachable until that call returns. PPSystem.CatLib builds a
 * fresh wrapper from Module1.cgGetCatLib on each get, and its setter passes this class's
 * GetLibrary pointer to Module1.cgCopyCatLib.
 */
namespace Fusion.Scripting {
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    
    public partial class CatLib : IDisposable {
        /// <summary>
        /// Stored as given by the constructor; no member here tests it for null before use.
        /// </summary>
        private unsafe CcgFileLibrary* fLibrary;

        internal unsafe CatLib(CcgFileLibrary* library) {
            fLibrary = library;
        }


        public unsafe int Count {
            get {
                int count = (int)Module1.dti(this.fLibrary);
                GC.KeepAlive(this);
                return count;
            }
        }

        public unsafe int this[int index] {
            get {
                // In the default unchecked context the int index is converted to ulong bit for
                // bit, so -1 reaches Module1.dth as 18446744073709551615.
                int id = Module1.dth(this.fLibrary, (ulong)index);
                GC.KeepAlive(this);
                return id;
            }
        }

        public class CatLibDetails {
            public string FileName;
            public int Id;
            public string Name;
            public CatalogueBase.ECatalogueType Type;
            public int ParentId;
            public bool Retired;
        }

        public void Add(Catalogue cat) {
            // The six arguments follow the field order of CatLibDetails, and the closing false
            // sits in the position of Retired.
            AddFile(cat.CatalogueFileSpec, 
                cat.CatalogueUniqueID, 
                cat.CatLongName,
                cat.CatalogueType, 
                cat.ParentCatalogueUniqueID, 
                false);

            GC.KeepAlive(this);
        }

        public unsafe void Clear() {
            Module1.dta(this.fLibrary);
            GC.KeepAlive(this);
        }

        internal unsafe CcgFileLibrary* GetLibrary() {
            return this.fLibrary;
        }

        #region IDisposable Members

        /// <summary>
        /// Only the explicit path runs ReleaseLibrary. Dispose(false) does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                #region Dispose of all resources
                try {
                    this.ReleaseLibrary();
                }
                finally {
                }
                #endregion
            }
        }

        public void Dispose() {
            // Dispose(true) runs ReleaseLibrary, and SuppressFinalize then tells the runtime not
            // to finalize this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }

        #endregion
    }
}

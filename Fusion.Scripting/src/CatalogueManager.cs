namespace Fusion.Scripting {
    using System;
    using System.IO;

    public partial class CatalogueManager {
        /// <summary>
        /// Opens a catalogue file. Returns null when it can't be opened; LastError then holds the
        /// host's reason. The catalogue is closed when it is disposed or this manager is.
        /// </summary>
        public unsafe Catalogue OpenCatalogue(string fileName, FileAccess access, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool exclusive, string password) {
            int error = 0;
            CcgSSCatalogue* catalogue = Module1.cgOpenCat(fileName, (int)access, exclusive, password, &error);
            fLastError = error;
            Catalogue result = null;
            if (catalogue != null) {
                result = new Catalogue(this, catalogue);
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}

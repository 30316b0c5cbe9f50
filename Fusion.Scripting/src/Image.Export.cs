namespace Fusion.Scripting {
    using System;

    public unsafe partial class Image {
        /// <summary>
        /// Writes the image to a file as PNG.
        /// </summary>
        public void SaveAs(string fileName) {
            Module1.cgImageSaveAs(fScriptObj, fileName);
            GC.KeepAlive(this);
        }
    }
}

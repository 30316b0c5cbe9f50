/*
 * Creates and fills the settings a named view is exported with. The constructor makes a native
 * object with defaults, and each setter writes one field through a numeric selector.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class NamedViewExportSettings {
        /// <summary>
        /// Export settings with the host's defaults (PNG, 1024 by 768, no location).
        /// </summary>
        public NamedViewExportSettings() : base() {
            // The native object is made here, not taken from a caller.
            fScriptObj = Module1.ffCreateExportSettings();
            SetScriptObj((CssObject*)fScriptObj);
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        public void SetExportType(EExportImageFormatType type) {
            // Selectors 0 to 3 pick the format, location, width and height. Each call fills only
            // the argument its field uses, leaving the other as 0 or null.
            Module1.ffExportSettingsSet(fScriptObj, 0, (int)type, null);
            GC.KeepAlive(this);
        }

        public void SetExportLocation(string fileName) {
            Module1.ffExportSettingsSet(fScriptObj, 1, 0, fileName);
            GC.KeepAlive(this);
        }

        public void SetPixelsX(int pixels) {
            Module1.ffExportSettingsSet(fScriptObj, 2, pixels, null);
            GC.KeepAlive(this);
        }

        public void SetPixelsY(int pixels) {
            Module1.ffExportSettingsSet(fScriptObj, 3, pixels, null);
            GC.KeepAlive(this);
        }
    }
}

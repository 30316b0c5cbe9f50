namespace Fusion.Scripting {
    using System;

    public partial class PPSystem {
        private static Manager sHostObjects;

        /// <summary>
        /// A wrapper for the host's system handed to a host callback (a button click); these
        /// wrappers belong to one manager for the life of the program.
        /// </summary>
        internal static unsafe PPSystem FromNative(CffPPSystem* ppSystem) {
            if (sHostObjects == null) {
                sHostObjects = new Manager(IntPtr.Zero, UserFoldersMode.LegacyFolders);
            }
            return new PPSystem(sHostObjects, ppSystem);
        }

        /// <summary>
        /// Creates a palette window with the given name and id (-1: the host picks one) and
        /// returns its handle.
        /// </summary>
        public unsafe IntPtr CreatePalette(string name, int id) {
            IntPtr palette = Module1.ffCreatePalette(GetScriptObj(), name, id);
            GC.KeepAlive(this);
            return palette;
        }

        public unsafe UserDialog CreateUserDialog(string title) {
            UserDialog dialog = new UserDialog(this, Module1.ffCreateUserDialog(GetScriptObj(), title));
            GC.KeepAlive(this);
            return dialog;
        }
    }
}

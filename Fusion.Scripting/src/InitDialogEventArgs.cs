/*
 * Read-only pair of a window handle and an integer id, both fixed in the constructor; the type
 * does not derive from EventArgs.
 */
namespace Fusion.Scripting {
    public class InitDialogEventArgs {
        System.IntPtr fHandle;
        int fId;

        public InitDialogEventArgs(System.IntPtr handle, int id) {
            this.fId = id;
            this.fHandle = handle;
        }

        public System.IntPtr Handle {
            get {
                return fHandle;
            }
        }

        public int Id {
            get {
                return fId;
            }
        }
    }
}

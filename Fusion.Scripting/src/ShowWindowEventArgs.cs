/*
 * Read-only window handle and show flag, both fixed by the constructor; the type does not derive
 * from EventArgs.
 */
namespace Fusion.Scripting {
    public class ShowWindowEventArgs {
        System.IntPtr fHandle;
        bool fShow;

        public ShowWindowEventArgs(System.IntPtr handle, bool show) {
            fHandle = handle;
            fShow = show;
        }

        public System.IntPtr Handle {
            get {
                return fHandle;
            }
        }

        public bool Show {
            get {
                return fShow;
            }
        }
    }
}

/*
 * Gives handlers the PPSystem that raised the event and a writable Result flag that starts false;
 * the system reference cannot be changed after construction.
 */
namespace Fusion.Scripting {
    public class PPSystemEventArgs : System.EventArgs {
        private PPSystem fSystem;
        private bool fResult;

        public PPSystemEventArgs(PPSystem system) {
            fSystem = system;
            fResult = false;
        }

        public PPSystem System {
            get {
                return fSystem;
            }
        }

        public bool Result {
            get {
                return fResult;
            }
            set {
                fResult = value;
            }
        }
    }
}

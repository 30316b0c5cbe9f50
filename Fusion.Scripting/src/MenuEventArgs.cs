/*
 * Holds a single Result flag that is false at construction; every handler in a CustomMenuEvent
 * receives the same instance, so the last one to write it decides the value.
 */
namespace Fusion.Scripting {
    public class MenuEventArgs : System.EventArgs {
        bool fResult;

        public MenuEventArgs() {
            fResult = false;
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

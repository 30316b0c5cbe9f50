/*
 * Holds a script and an entry point as read-only strings, plus a Result flag that starts false and
 * can be set by handlers; the type does not derive from EventArgs.
 */
namespace Fusion.Scripting {
    public class ReportPrintEventArgs {
        string fScript;
        string fEntryPoint;
        bool fResult;

        public ReportPrintEventArgs(string script, string entryPoint) {
            fScript = script;
            fEntryPoint = entryPoint;
            fResult = false;
        }

        public string Script {
            get {
                return fScript;
            }
        }

        public string EntryPoint {
            get {
                return fEntryPoint;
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

/*
 * Immutable event data: the original file name and a DuplicateRoomContext, both fixed by the
 * constructor, exposed through getters only and stored as given, nulls included.
 */
namespace Fusion.Scripting {
    public class DuplicateRoomEventArgs : System.EventArgs {
        string fOriginalFile;
        DuplicateRoomContext fContext;

        public DuplicateRoomEventArgs(string originalFile, DuplicateRoomContext context) {
            this.fOriginalFile = originalFile;
            this.fContext = context;
        }

        public string OriginalFile {
            get {
                return fOriginalFile;
            }
        }

        public DuplicateRoomContext Context {
            get {
                return fContext;
            }
        }
    }
}

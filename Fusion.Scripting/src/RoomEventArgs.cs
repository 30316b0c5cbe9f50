/*
 * Pairs a read-only Room with a Result flag that starts false and is writable, so handlers can
 * report back through the same object.
 */
namespace Fusion.Scripting {
    public class RoomEventArgs : System.EventArgs {
        Room fRoom;
        bool fResult;

        public RoomEventArgs(Room room) {
            fRoom = room;
            fResult = false;
        }

        public Room Room {
            get {
                return fRoom;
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

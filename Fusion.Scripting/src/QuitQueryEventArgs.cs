/*
 * Passes a Room and a writable CanQuit flag whose starting value comes from the constructor rather
 * than from a fixed default.
 */
namespace Fusion.Scripting {
    using System.Runtime.InteropServices;
    public class QuitQueryEventArgs : System.EventArgs {
        Room fRoom;
        bool fCanQuit;

        /// <summary>
        /// MarshalAs U1 marshals canQuit as a one-byte boolean.
        /// </summary>
        public QuitQueryEventArgs(Room room, [MarshalAs(UnmanagedType.U1)] bool canQuit) {
            fRoom = room;
            fCanQuit = canQuit;
        }

        public Room Room {
            get {
                return fRoom;
            }
        }

        public bool CanQuit {
            get {
                return fCanQuit;
            }
            set {
                fCanQuit = value;
            }
        }
    }
}

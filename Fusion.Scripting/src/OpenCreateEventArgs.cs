/*
 * Immutable bundle of the PPSystem, a short room reference and a RoomOpenCreateReason, all set
 * once by the constructor.
 */
namespace Fusion.Scripting {
    public class OpenCreateEventArgs : System.EventArgs {
        short fRoomRef;
        RoomOpenCreateReason fReason;
        PPSystem fPPSystem;

        /// <summary>
        /// The parameters come in the order system, room, reason, which differs from the field
        /// order; values are stored as given, nulls included.
        /// </summary>
        public OpenCreateEventArgs(PPSystem ppSystem, short roomRef, RoomOpenCreateReason reason) {
            fRoomRef = roomRef;
            fReason = reason;
            fPPSystem = ppSystem;
        }

        public short RoomRef {
            get {
                return fRoomRef;
            }
        }

        public RoomOpenCreateReason Reason {
            get {
                return fReason;
            }
        }

        public PPSystem PPSystem {
            get {
                return fPPSystem;
            }
        }
    }
}

namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// A room object as an order line (the object type code 1019 hands to scripts).
    /// </summary>
    public unsafe class RoomOrderObj : RoomObj {
        internal RoomOrderObj(ISubscribable subscriber, CfnRoomObj* scriptObj) : base(subscriber, scriptObj) {
        }
    }
}

/*
 * Signature for handlers that receive a sender and DuplicateRoomEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void DuplicateRoomEventHandler(object sender, DuplicateRoomEventArgs e);
}

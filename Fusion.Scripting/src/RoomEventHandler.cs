/*
 * Handler signature for room events, passing sender and RoomEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void RoomEventHandler(object sender, RoomEventArgs e);
}

/*
 * Signature for handlers that receive a sender and OpenCreateEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void OpenCreateEventHandler(object sender, OpenCreateEventArgs e);
}

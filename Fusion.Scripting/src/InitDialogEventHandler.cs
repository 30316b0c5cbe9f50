/*
 * Signature for handlers that receive a sender and InitDialogEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void InitDialogEventHandler(object sender, InitDialogEventArgs e);
}

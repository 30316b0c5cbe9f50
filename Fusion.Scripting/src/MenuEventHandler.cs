/*
 * Signature for handlers that receive a sender and MenuEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void MenuEventHandler(object sender, MenuEventArgs e);
}

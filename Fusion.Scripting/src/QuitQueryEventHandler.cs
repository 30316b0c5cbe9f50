/*
 * Handler signature for quit queries, passing sender and QuitQueryEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void QuitQueryEventHandler(object sender, QuitQueryEventArgs e);
}

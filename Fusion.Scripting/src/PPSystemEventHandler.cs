/*
 * Handler signature for system events, passing sender and PPSystemEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void PPSystemEventHandler(object sender, PPSystemEventArgs e);
}

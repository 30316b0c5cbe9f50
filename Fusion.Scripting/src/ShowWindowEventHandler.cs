/*
 * Delegate type for handlers that take a sender and ShowWindowEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void ShowWindowEventHandler(object sender, ShowWindowEventArgs e);
}

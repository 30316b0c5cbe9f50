/*
 * Declares the handler signature for custom button clicks, passing the system's event data.
 */
namespace Fusion.Scripting {
    public delegate void CustomButtonEventHandler(object sender, PPSystemEventArgs e);
}

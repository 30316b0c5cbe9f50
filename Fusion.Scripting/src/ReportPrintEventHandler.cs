/*
 * Handler signature for report printing, passing sender and ReportPrintEventArgs.
 */
namespace Fusion.Scripting {
    public delegate void ReportPrintEventHandler(object sender, ReportPrintEventArgs e);
}

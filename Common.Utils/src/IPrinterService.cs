namespace Common.Utils
{
    /// <summary>
    /// Prints PDF documents; each call reports a failure through error, empty on success.
    /// </summary>
    public interface IPrinterService
    {
        void Print(out string error, byte[] file, string filename);

        void PrintFromFile(out string error, string filePath);

        void PrintWithDesignatedPrinter(out string error, byte[] file, string printerName, string commandLineArguments = "");
    }
}

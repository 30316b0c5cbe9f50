// Stand-in for the floating licence service: runs FloatingLicenseServer until Ctrl+C.
// Usage: FloatingLicenseService [port]   (default 8733, 0 for any free port)
using System;
using System.Globalization;
using System.Threading;

namespace FloatingLicenseService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8733;
            using (var stopped = new ManualResetEventSlim())
            using (var server = new FloatingLicenseServer(Console.Out))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                Console.WriteLine("Floating license service stand-in at " + server.Start(port) + " (refuses every seat)");
                stopped.Wait();
            }
            return 0;
        }
    }
}

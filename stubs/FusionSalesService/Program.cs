// Stand-in for the Fusion sales service: runs FusionSalesServer until Ctrl+C.
// Usage: FusionSalesService [port] [catalogueId=version ...] [--step seconds]
//   (default port 8734, 0 for any free port; each catalogue the service knows, with its current version)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace FusionSalesService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8734;
            double stepSeconds = 5;
            var catalogues = new Dictionary<int, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--step")
                {
                    stepSeconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i].Contains('='))
                {
                    string[] parts = args[i].Split('=', 2);
                    catalogues[int.Parse(parts[0], CultureInfo.InvariantCulture)] = parts[1];
                }
                else
                {
                    port = int.Parse(args[i], CultureInfo.InvariantCulture);
                }
            }

            using (var stopped = new ManualResetEventSlim())
            using (var server = new FusionSalesServer(catalogues, TimeSpan.FromSeconds(stepSeconds), log: Console.Out))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                Console.WriteLine("Fusion sales service stand-in at " + server.Start(port) + " (" + catalogues.Count + " catalogues known)");
                stopped.Wait();
            }
            return 0;
        }
    }
}

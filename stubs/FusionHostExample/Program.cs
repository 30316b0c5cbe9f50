// A stand-in for the Fusion program running one of FusionExtensions.FusionWebIntegration's plug-ins on a room:
//   xvfb-run -a mono FusionHostExample.exe <plug-in name> [--cancel]
// It loads the example catalogues and room, runs the plug-in's entry point, plays the designer
// page's callback (or the user cancelling it with --cancel) and prints the room's objects after.
using System;
using System.Windows.Forms;

namespace FusionHostExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            using (var session = FusionSession.StartExample())
            {
                if (args.Length == 0 || args[0].StartsWith("-"))
                {
                    Console.WriteLine("Usage: FusionHostExample.exe <plug-in name> [--cancel]");
                    Console.WriteLine("Plug-ins: " + string.Join(", ", session.EntryNames()));
                    return 2;
                }
                string name = args[0];
                bool cancel = Array.IndexOf(args, "--cancel") > 0;

                Console.WriteLine("Before " + name + ":");
                Console.Write(session.DescribeRoom());
                string error;
                using (var player = new PagePlayer(PagePayloads.For(name, cancel)))
                {
                    error = session.Run(name);
                    foreach (string callback in player.Callbacks)
                        Console.WriteLine("Page called " + callback);
                    foreach (string message in player.Messages)
                        Console.WriteLine("Message: " + message);
                    foreach (string pageError in player.Errors)
                        Console.WriteLine("Page error: " + pageError);
                }
                if (error != null)
                {
                    Console.WriteLine("Script error: " + error);
                    return 1;
                }
                Console.WriteLine("After " + name + ":");
                Console.Write(session.DescribeRoom());
                return 0;
            }
        }
    }
}

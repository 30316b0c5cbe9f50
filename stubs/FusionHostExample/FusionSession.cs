// A stand-in for the Fusion program's part in running a script: it loads the catalogues and a room
// into the Fusion host stand-in, finds the plug-ins' entry points through Fusion.Scripting's
// ScriptManager, as Fusion does, and runs one on the room being edited.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Fusion.Scripting;
using FusionHost;

namespace FusionHostExample
{
    public sealed class FusionSession : IDisposable
    {
        public const string PluginFileName = "FusionExtensions.FusionWebIntegration.dll";

        private readonly ScriptManager fScripts;

        /// <summary>
        /// Starts a fresh program, puts every catalogue of catalogueFolder in its library, makes the
        /// VAT profile of the shop and opens a copy of roomFile for editing (the copy is what gets
        /// saved).
        /// </summary>
        public FusionSession(string catalogueFolder, string roomFile, string pluginFile)
        {
            Program = HostSystem.Restart();
            foreach (string file in Directory.GetFiles(catalogueFolder, "*.cat").OrderBy(x => x, StringComparer.Ordinal))
            {
                HostCatalogue catalogue;
                int err = Program.OpenCatalogue(file, false, false, out catalogue);
                if (err != 0)
                    throw new InvalidDataException("Catalogue " + file + " does not open (" + err + ")");
                Program.Library.Add(new HostCatLibEntry { FileName = catalogue.FileName, Id = catalogue.UniqueId, Name = catalogue.LongName, Type = catalogue.Type });
                catalogue.IsOpen = false;
            }
            var vat = new HostVATProfile { Name = "ALV 24 %" };
            vat.Rates[1] = 24;
            Program.PP.VATProfiles.Add(vat);

            WorkFolder = Path.Combine(Path.GetTempPath(), "FusionHostExample-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkFolder);
            string roomCopy = Path.Combine(WorkFolder, Path.GetFileName(roomFile));
            File.Copy(roomFile, roomCopy);
            Room = Program.PP.OpenRoomForEditing(roomCopy);

            PluginFile = pluginFile;
            fScripts = new ScriptManager(IntPtr.Zero);
        }

        /// <summary>The session over the catalogues, room and plug-ins shipped beside the host.</summary>
        public static FusionSession StartExample()
        {
            string folder = Path.GetDirectoryName(typeof(FusionSession).Assembly.Location);
            return new FusionSession(Path.Combine(folder, "ExampleCatalogues"), Path.Combine(folder, "Rooms", "Esimerkkikeittio.room"), Path.Combine(folder, PluginFileName));
        }

        public HostSystem Program { get; private set; }
        public HostRoom Room { get; private set; }
        public string PluginFile { get; private set; }
        public string WorkFolder { get; private set; }

        /// <summary>The script menu's names of the plug-ins' room entry points, in the UI culture.</summary>
        public IList<string> EntryNames()
        {
            return Methods()[1];
        }

        /// <summary>
        /// Runs the entry point listed under this name on the room being edited. Returns null, or
        /// the error Fusion reports.
        /// </summary>
        public string Run(string entryName)
        {
            var methods = Methods();
            int index = methods[1].IndexOf(entryName);
            if (index < 0)
                index = methods[0].IndexOf(entryName);
            if (index < 0)
                return "No entry point named " + entryName + " in " + PluginFile;
            if (methods[2][index] != "Room")
                return "The entry point " + entryName + " does not take a room";
            int err = fScripts.RunMethod(PluginFile, methods[0][index], essEntryPoint.esrMain, NativeHeap.AddressOf(Room));
            return err == 0 ? null : fScripts.GetErrorMessage(err);
        }

        private List<string>[] Methods()
        {
            var methods = fScripts.GetMethods(PluginFile, essEntryPoint.esrMain, CultureInfo.CurrentUICulture.Name);
            if (methods == null)
                throw new InvalidOperationException(fScripts.GetErrorMessage(60));
            return methods;
        }

        /// <summary>The room's objects, one a line, sub-items indented under their parent.</summary>
        public string DescribeRoom()
        {
            var text = new StringBuilder();
            text.AppendLine("Room \"" + Room.Title + "\", VAT profile \"" + Room.VATProfileName + "\", " + Room.Objects.Count + " objects:");
            foreach (var obj in Room.Objects.Where(x => x.Parent == null))
                Describe(obj, "  ", text);
            return text.ToString();
        }

        private static void Describe(HostRoomObj obj, string indent, StringBuilder text)
        {
            var inv = CultureInfo.InvariantCulture;
            text.Append(indent).Append('#').Append(obj.Ref).Append(' ').Append(obj.UnitName)
                .Append(" [").Append(obj.OrderCode).Append("] \"").Append(obj.Description).Append('"')
                .Append(string.Format(inv, " W x L x H {0} x {1} x {2} at ({3}, {4}, {5}) {6} deg, retail {7:0.00}, VAT cat {8}",
                    obj.Width, obj.Length, obj.Height, obj.X, obj.Y, obj.Z, obj.OrientationZ, obj.RetailPrice, obj.VATCategory));
            if (obj.ParameterReplacements.Count > 0)
                text.Append(", params ").Append(string.Join(" ", obj.ParameterReplacements.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value.ToString(inv))));
            text.AppendLine();
            foreach (var sub in obj.SubItems)
                Describe(sub, indent + "  ", text);
        }

        public void Dispose()
        {
            fScripts.Dispose();
            try
            {
                Directory.Delete(WorkFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Fusion.Scripting;
using FusionHost;

namespace BriveMex.Tests.FusionScripting
{
    /// <summary>
    /// A fresh Fusion stand-in for one test: the demo catalogue copied into a temporary folder and
    /// added to the system's catalogue library; rooms are made there. Dispose removes the folder.
    /// </summary>
    internal sealed class FusionStandInSession : IDisposable
    {
        public string Folder { get; }
        public string CatalogueFile { get; }
        public ScriptManager Scripts { get; }
        public PPSystem System { get; }

        public FusionStandInSession(string name)
        {
            HostSystem.Restart();
            Folder = Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            CatalogueFile = Path.Combine(Folder, "Demo.cat");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Catalogues", "Demo.cat"), CatalogueFile);
            Scripts = new ScriptManager(IntPtr.Zero);
            System = (PPSystem)Scripts.WrapScriptObject(1801, NativeHeap.AddressOf(HostSystem.Current.PP));
            using (var manager = new CatalogueManager())
            using (var catalogue = manager.OpenCatalogue(CatalogueFile))
            {
                System.CatLib.Add(catalogue);
            }
        }

        /// <summary>
        /// A new room on the demo catalogue, saved and opened for editing.
        /// </summary>
        public Room NewRoom(string name)
        {
            string file = Path.Combine(Folder, name + ".rom");
            var created = System.CreateNewRoomWithCatalogues(file, new List<int> { 1001 });
            System.CloseRoom(created);
            return System.OpenRoomForEditing(file);
        }

        public void Dispose()
        {
            Scripts.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}

// A stand-in for the Fusion host's catalogue opening: files are read into HostCatalogue objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace FusionHost
{
    public partial class HostSystem
    {
        // Catalogues may be opened from several threads at once (the main program loads them in parallel).
        public readonly List<HostCatalogue> OpenCatalogues = new List<HostCatalogue>();

        /// <summary>
        /// Opens a catalogue file: 0 and the catalogue, or 2 (no file), 3 (unreadable) or 4 (open
        /// elsewhere exclusively) and null.
        /// </summary>
        public int OpenCatalogue(string fileName, bool writable, bool exclusive, out HostCatalogue catalogue)
        {
            catalogue = null;
            if (!File.Exists(fileName))
                return 2;
            string fullName = Path.GetFullPath(fileName);
            lock (OpenCatalogues)
            {
                OpenCatalogues.RemoveAll(x => !x.IsOpen);
                foreach (var open in OpenCatalogues)
                {
                    if (string.Equals(open.FileName, fullName, StringComparison.OrdinalIgnoreCase) && (open.Exclusive || exclusive))
                        return 4;
                }
            }
            try
            {
                catalogue = CatalogueFile.Read(fullName);
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is InvalidDataException)
            {
                catalogue = null;
                return 3;
            }
            catalogue.IsOpen = true;
            catalogue.Writable = writable;
            catalogue.Exclusive = exclusive;
            lock (OpenCatalogues)
            {
                OpenCatalogues.Add(catalogue);
            }
            return 0;
        }
    }
}

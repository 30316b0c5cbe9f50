// A stand-in for the Fusion host's catalogue library: the catalogue files known to the program,
// each under its unique id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FusionHost
{
    public class HostCatLibEntry
    {
        public string FileName;
        public int Id;
        public string Name;
        public int Type;
        public int ParentId;
        public bool Retired;
    }

    public class HostCatLib
    {
        public readonly List<HostCatLibEntry> Entries = new List<HostCatLibEntry>();

        /// <summary>Adds a file, or replaces the entry that has its id.</summary>
        public void Add(HostCatLibEntry entry)
        {
            Entries.RemoveAll(x => x.Id == entry.Id);
            Entries.Add(entry);
        }

        public HostCatLibEntry Find(int id)
        {
            return Entries.FirstOrDefault(x => x.Id == id);
        }

        public HostCatLib Copy()
        {
            var copy = new HostCatLib();
            foreach (var entry in Entries)
            {
                copy.Entries.Add(new HostCatLibEntry { FileName = entry.FileName, Id = entry.Id, Name = entry.Name, Type = entry.Type, ParentId = entry.ParentId, Retired = entry.Retired });
            }
            return copy;
        }
    }
}

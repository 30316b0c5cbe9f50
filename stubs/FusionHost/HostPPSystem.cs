// A stand-in for the Fusion design program's system object: the open rooms, the room being
// edited, the custom user interface and the registered event handlers.
using System;
using System.Collections.Generic;

namespace FusionHost
{
    public partial class HostPPSystem
    {
        public readonly HostCustomUI CustomUI = new HostCustomUI();
        public readonly HostSystem Program;

        public readonly List<HostPalette> Palettes = new List<HostPalette>();

        public HostPPSystem(HostSystem program)
        {
            Program = program;
        }

        /// <summary>A palette under the id given, or the next free one for -1.</summary>
        public HostPalette CreatePalette(string name, int id)
        {
            if (id == -1)
            {
                id = 1;
                foreach (var palette in Palettes)
                    id = Math.Max(id, palette.Id + 1);
            }
            var created = new HostPalette { Id = id, Name = name };
            Palettes.Add(created);
            return created;
        }
    }
}

// A stand-in for the Fusion host's running program: its one system object, the catalogue
// library, the open catalogues and rooms.
using System;
using System.Collections.Generic;
using System.IO;

namespace FusionHost
{
    public partial class HostSystem
    {
        private static HostSystem sCurrent = new HostSystem();

        public static HostSystem Current
        {
            get { return sCurrent; }
        }

        /// <summary>Starts a fresh program: no catalogues in the library, no rooms.</summary>
        public static HostSystem Restart()
        {
            sCurrent = new HostSystem();
            return sCurrent;
        }

        public HostSystem()
        {
            ApplicationFolder = Path.GetDirectoryName(typeof(HostSystem).Assembly.Location);
            Library = new HostCatLib();
            PP = new HostPPSystem(this);
        }

        public string ApplicationFolder { get; set; }
        public int UserFoldersMode { get; set; }
        public bool RunInvisible { get; set; }
        public HostCatLib Library { get; set; }
        public HostPPSystem PP { get; private set; }
    }
}

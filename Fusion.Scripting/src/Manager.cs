namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public partial class Manager {
        protected UserFoldersMode fUserFoldersMode;

        /// <summary>
        /// memInfo is the host's memory record, unused by the managed side.
        /// </summary>
        public Manager(IntPtr memInfo, UserFoldersMode legacyFolders) {
            fDependencies = new Dictionary<IntPtr, IDisposable>();
            fUserFoldersMode = legacyFolders;
        }

        /// <summary>
        /// Disposes every wrapper opened through this manager (a catalogue's dispose closes it).
        /// </summary>
        private void Cleanup() {
            if (fDependencies != null) {
                var dependencies = new List<IDisposable>(fDependencies.Values);
                foreach (var dependency in dependencies) {
                    dependency.Dispose();
                }
                fDependencies.Clear();
            }
        }
    }
}

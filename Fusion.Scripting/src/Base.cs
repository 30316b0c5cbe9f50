namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public partial class Base {
        /// <summary>
        /// A wrapper that no other wrapper owns (a system, a parameter made by a script): nothing
        /// to register with. The native object is set later through SetScriptObj.
        /// </summary>
        internal Base() {
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        /// <summary>
        /// Disposes the wrappers that depend on this one, then leaves the subscriber. Safe to run
        /// more than once: each layer of the dispose chain calls it.
        /// </summary>
        protected unsafe void Cleanup() {
            if (fDependencies != null) {
                var dependencies = new List<IDisposable>(fDependencies.Values);
                fDependencies.Clear();
                foreach (var dependency in dependencies) {
                    dependency.Dispose();
                }
            }
            if (fSubscriber != null && fScriptObj != null) {
                fSubscriber.Unsubscribe(this, fScriptObj);
            }
            fSubscriber = null;
            fScriptObj = null;
        }
    }
}

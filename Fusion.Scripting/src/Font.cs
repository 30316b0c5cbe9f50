/*
 * Wraps a native CssFontObject pointer and keeps a map of dependent disposables keyed by the
 * address of their native script objects. Subscribe records a dependency only the first time its
 * address appears, and Unsubscribe drops the entry for an address; both do nothing while the map
 * is null. Explicit disposal runs Cleanup and then base.Dispose(true). Finalization runs Cleanup,
 * SuppressFinalize and then base.Dispose(false). In both cases the base call sits in a finally.
 */
namespace Fusion.Scripting {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;


    public partial class Font : Base, ISubscribable, System.IDisposable {
        
        private unsafe CssFontObject* fScriptObj;

        private Dictionary<System.IntPtr, System.IDisposable> fDependencies;

        private ISubscribable fSubscriber;

        private void ReleaseOnDispose() {
            Cleanup();
        }

        private void ReleaseOnFinalize() {
            Cleanup();
            System.GC.SuppressFinalize(this);
        }

        internal unsafe CssFontObject* GetScriptObj() {
            return fScriptObj;
        }

        public unsafe virtual void Subscribe(System.IDisposable dependency, CssObject* scriptObj) {
            if ((fDependencies != null)) {
                System.IntPtr key = ((System.IntPtr)(scriptObj));
                // A second Subscribe with the same pointer keeps the first dependency, and the new
                // one is not stored.
                if ((fDependencies.ContainsKey(key) == false)) {
                    fDependencies.Add(key, dependency);
                }
            }
            System.GC.KeepAlive(this);
        }

        public unsafe virtual void Unsubscribe(System.IDisposable dependency, CssObject* scriptObj) {
            if ((fDependencies != null)) {
                System.IntPtr key = ((System.IntPtr)(scriptObj));
                // The lookup uses the pointer alone, so whatever dependency was stored for that
                // address is removed.
                if ((fDependencies.ContainsKey(key) == true)) {
                    fDependencies.Remove(key);
                }
            }
            System.GC.KeepAlive(this);
        }
         
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                #region Dispose of all resources
        try {
                    ReleaseOnDispose();
                }
                finally {
                    base.Dispose(true);
                }
                #endregion
            }
            else {
                #region Finalize all resources
        try {
                    ReleaseOnFinalize();
                }
                finally {
                    base.Dispose(false);
                }
                #endregion
            }
        }
    }
}

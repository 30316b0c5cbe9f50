/*
 * Wraps a native CssXYZDistObject pointer and tracks dependent disposables keyed by the address of
 * their native script objects, in the same form as Font. Subscribe adds an entry only when the
 * address is new, Unsubscribe removes by address, and both skip the work while the map is null.
 * GetScriptObj exposes the raw pointer to other code in this assembly.
 */
namespace Fusion.Scripting {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;


    public partial class XYZDist : Base, ISubscribable, System.IDisposable {
        
        private unsafe CssXYZDistObject* fScriptObj;

        /// <summary>
        /// Maps a native pointer to its dependency; IntPtr keys compare by address value, so the
        /// same native object always finds the same slot.
        /// </summary>
        private Dictionary<System.IntPtr, System.IDisposable> fDependencies;

        private ISubscribable fSubscriber;

        private void ReleaseOnDispose() {
            Cleanup();
        }

        /// <summary>
        /// This is the finalizer-path twin of ReleaseOnDispose. The only difference is that it also
        /// suppresses finalization after Cleanup.
        /// </summary>
        private void ReleaseOnFinalize() {
            Cleanup();
            System.GC.SuppressFinalize(this);
        }

        internal unsafe CssXYZDistObject* GetScriptObj() {
            return fScriptObj;
        }

        public unsafe virtual void Subscribe(System.IDisposable dependency, CssObject* scriptObj) {
            if ((fDependencies != null)) {
                System.IntPtr key = ((System.IntPtr)(scriptObj));
                // The first subscription wins: subscribing again with an address already present
                // leaves the stored dependency as it was.
                if ((fDependencies.ContainsKey(key) == false)) {
                    fDependencies.Add(key, dependency);
                }
            }
            // Keeps this wrapper reachable until the method ends.
            System.GC.KeepAlive(this);
        }

        public unsafe virtual void Unsubscribe(System.IDisposable dependency, CssObject* scriptObj) {
            if ((fDependencies != null)) {
                System.IntPtr key = ((System.IntPtr)(scriptObj));
                // Matching uses the address alone, so the entry is removed whatever dependency was
                // stored with it.
                if ((fDependencies.ContainsKey(key) == true)) {
                    fDependencies.Remove(key);
                }
            }
            System.GC.KeepAlive(this);
        }
         
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // disposing is true for an explicit Dispose and false for finalization. In both branches
            // the finally passes the same flag to the base, even if Cleanup throws.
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

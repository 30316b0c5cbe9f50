/*
 * Wraps one essSystemEventType for a PPSystemBase and keeps the subscribed delegates of type _Type
 * in a dictionary, each paired with a GCHandle. The + and - operators forward to Add and Remove
 * and return the same instance, so += leaves the owner's field pointing at this object. Explicit
 * Dispose frees the handles through FreeHandles, and Dispose(false) frees nothing.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class PPSystemEvent<_Type> : IDisposable where _Type : Delegate {

        private PPSystemBase fSystem;
        /// <summary>
        /// The key is a delegate, and delegate equality compares target and method, so two
        /// separately created but equal delegates share one entry.
        /// </summary>
        private Dictionary<_Type, GCHandle> fEventList;
        private essSystemEventType fEventType;

        public static PPSystemEvent<_Type> operator +(PPSystemEvent<_Type> left, _Type right) {
            left.Add(right);
            return left;
        }

        public static PPSystemEvent<_Type> operator -(PPSystemEvent<_Type> left, _Type right) {
            left.Remove(right);
            return left;
        }

        protected Dictionary<_Type, GCHandle> GetEventList() {
            return fEventList;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                #region Dispose of all resources
                try {
                    FreeHandles();
                }
                finally {
                }
                #endregion
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }
    }
}

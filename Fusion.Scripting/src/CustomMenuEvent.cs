/*
 * Collects menu click handlers and calls them in list order when DoClick runs, passing every
 * handler the same sender and MenuEventArgs. Unlike CustomButtonEvent, its + and - operators only
 * change the list and notify nothing.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class CustomMenuEvent : IDisposable {
        List<MenuEventHandler> fHandlers;

        public CustomMenuEvent() {
            fHandlers = new List<MenuEventHandler>();
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                #region Dispose of all resources
                try {
                    ReleaseResources();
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

        private void ReleaseResources() {
        }

        public static CustomMenuEvent operator +(CustomMenuEvent left, MenuEventHandler right) {
            // Duplicates are kept, and - removes only the first matching entry, so a handler added
            // twice still runs once after one removal.
            left.fHandlers.Add(right);
            return left;
        }

        public static CustomMenuEvent operator -(CustomMenuEvent left, MenuEventHandler right) {
            left.fHandlers.Remove(right);
            return left;
        }

        internal virtual void DoClick(object sender, MenuEventArgs e) {
            // Iterates a snapshot, so handlers can change the list during the call without
            // breaking the loop.
            foreach (MenuEventHandler handler in fHandlers.ToArray()) {
                handler(sender, e);
            }
            System.GC.KeepAlive(this);
        }
    }
}

/*
 * Keeps an ordered list of click handlers for one CustomButton and invokes them when DoClick runs.
 * The public + and - operators change the list and then call the button's UpdateHandler, whereas
 * the internal AddHandler and RemoveHandler change it without telling the button. Both operators
 * return the same object, so OnClick += h leaves the button's field unchanged.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class CustomButtonEvent : IDisposable {
        CustomButton fButton;
        List<CustomButtonEventHandler> fHandlers;

        public CustomButtonEvent(CustomButton button) {
            fButton = button;
            fHandlers = new List<CustomButtonEventHandler>();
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

        public static CustomButtonEvent operator +(CustomButtonEvent left, CustomButtonEventHandler right) {
            // List.Add allows duplicates: adding one handler twice makes it run twice per click,
            // and a single - removes only the first copy.
            left.fHandlers.Add(right);
            System.GC.KeepAlive(left);
            // Runs after the list has been updated, so the button sees the new handler set.
            left.fButton.UpdateHandler();
            return left;
        }

        public static CustomButtonEvent operator -(CustomButtonEvent left, CustomButtonEventHandler right) {
            left.fHandlers.Remove(right);
            System.GC.KeepAlive(left);
            left.fButton.UpdateHandler();
            return left;
        }

        internal void AddHandler(CustomButtonEventHandler handler) {
            fHandlers.Add(handler);
            System.GC.KeepAlive(this);
        }

        internal void RemoveHandler(CustomButtonEventHandler handler) {
            fHandlers.Remove(handler);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Handlers run in the order they were added. If one throws, the rest are skipped.
        /// </summary>
        internal void DoClick(object sender, PPSystemEventArgs e) {
            // ToArray takes a snapshot, so a handler that adds or removes handlers during a click
            // affects only later clicks and causes no enumeration error.
            foreach (CustomButtonEventHandler handler in fHandlers.ToArray()) {
                handler(sender, e);
            }
            System.GC.KeepAlive(this);
        }
    }
}

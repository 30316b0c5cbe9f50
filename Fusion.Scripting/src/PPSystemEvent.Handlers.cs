/*
 * Keeps the handlers added for one system event type, each held by a GCHandle from Add until
 * Remove or FreeHandles frees it.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class PPSystemEvent<_Type> {
        internal PPSystemEvent(PPSystemBase system, essSystemEventType eventType) {
            fSystem = system;
            fEventType = eventType;
            fEventList = new Dictionary<_Type, GCHandle>();
        }

        /// <summary>
        /// A handler is held once; the handle keeps it alive while the host may call it.
        /// </summary>
        public void Add(_Type handler) {
            // Null and duplicate handlers are skipped, so each handler has one handle; a second
            // Add does nothing, and one Remove drops it.
            if (handler != null && !fEventList.ContainsKey(handler)) {
                fEventList.Add(handler, GCHandle.Alloc(handler));
            }
            GC.KeepAlive(this);
        }

        public void Remove(_Type handler) {
            GCHandle handle;
            if (handler != null && fEventList.TryGetValue(handler, out handle)) {
                // Taking the entry out before freeing means FreeHandles can't free this handle a
                // second time, which GCHandle.Free would reject.
                fEventList.Remove(handler);
                handle.Free();
            }
            GC.KeepAlive(this);
        }

        private void FreeHandles() {
            foreach (var handle in fEventList.Values) {
                handle.Free();
            }
            // Clearing after the frees leaves no freed handle for a later Remove or FreeHandles to
            // free again.
            fEventList.Clear();
        }
    }
}

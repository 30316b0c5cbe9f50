/*
 * Counts, inserts and enumerates the buttons of one panel, which the host finds by the panel's
 * category index and its own index, both read from fPanel on each call.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class CustomButtonCollection {
        public unsafe int Count {
            get {
                // Asked of the host on every read, so the value includes buttons inserted since.
                int count = (int)Module1.ffCountPanelButtons(fSystem, fPanel.Category.Index, fPanel.Index);
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Puts the button on this panel at index, 0 to Count.
        /// </summary>
        public unsafe void Insert(int index, CustomButton button) {
            // The system is set and the host action created, with its id and click hooked, before
            // it is placed on the panel.
            button.SetSystem(fSystem);
            CffEventCustomAction* action = button.CreateAction();
            Module1.ffInsertPanelButton(fSystem, fPanel.Category.Index, fPanel.Index, index, action);
            GC.KeepAlive(this);
        }

        public partial class CustomButtonEnumerator {
            internal unsafe CustomButtonEnumerator(CffPPSystem* ppSystem, Panel panel) {
                fSystem = ppSystem;
                fPanel = panel;
                fPos = -1;
                // The enumerator, unlike Count, stores the button count once, when it is created.
                fItems = Module1.ffCountPanelButtons(ppSystem, panel.Category.Index, panel.Index);
            }
        }
    }
}

/*
 * Counts the host's backstage buttons, inserts new ones and starts their enumerator, each working
 * from the same system pointer.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class CustomBackstageButtonCollection {
        public unsafe int Count {
            get {
                int count = (int)Module1.ffCountBackstageButtons(fSystem);
                GC.KeepAlive(this);
                return count;
            }
        }

        public unsafe void Insert(int index, CustomButton button) {
            // SetSystem runs first so the button knows its system; CreateAction then builds the
            // host action, records its id and hooks OnClick, and only then is the action inserted
            // at index.
            button.SetSystem(fSystem);
            CffEventCustomAction* action = button.CreateAction();
            Module1.ffInsertBackstageButton(fSystem, index, action);
            GC.KeepAlive(this);
        }

        public partial class CustomBackstageButtonEnumerator {
            internal unsafe CustomBackstageButtonEnumerator(CffPPSystem* ppSystem) {
                fSystem = ppSystem;
                fPos = -1;
                fItems = Module1.ffCountBackstageButtons(ppSystem);
            }
        }
    }
}

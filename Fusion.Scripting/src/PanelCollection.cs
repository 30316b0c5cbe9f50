/*
 * Panel counts for one category come from the host: Count asks on every read, while an enumerator
 * takes the count once, when it is built.
 */
namespace Fusion.Scripting {
    using System;

    public partial class PanelCollection {
        public unsafe int Count {
            get {
                // Read live, so this can differ from the fItems an existing enumerator took
                // earlier.
                int count = (int)Module1.ffCountPanels(fSystem, fCategory.Index);
                GC.KeepAlive(this);
                return count;
            }
        }

        public partial class PanelEnumerator {
            internal unsafe PanelEnumerator(CffPPSystem* ppSystem, Category category) {
                fSystem = ppSystem;
                fCategory = category;
                fPos = -1;
                fItems = Module1.ffCountPanels(ppSystem, category.Index);
            }
        }
    }
}

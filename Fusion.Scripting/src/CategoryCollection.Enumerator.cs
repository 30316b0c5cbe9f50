/*
 * Builds the category enumerator at position -1, before the first item, with the category count
 * read from the host once.
 */
namespace Fusion.Scripting {
    using System;

    public partial class CategoryCollection {
        public partial class CategoryEnumerator {
            internal unsafe CategoryEnumerator(CffPPSystem* ppSystem) {
                fSystem = ppSystem;
                fPos = -1;
                fItems = Module1.ffCountCategories(ppSystem);
            }
        }
    }
}

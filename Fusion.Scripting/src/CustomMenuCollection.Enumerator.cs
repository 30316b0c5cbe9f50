/*
 * Enumerates the custom menus of one menu type. The constructor fixes the type and the starting
 * position, and Current builds a CustomMenu for the current position on each read, with the
 * non-generic Current forwarding to it.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class CustomMenuCollection {
        public partial class CustomMenuEnumerator {
            /// <summary>
            /// Starts before the first menu; the count is read once, here.
            /// </summary>
            internal unsafe CustomMenuEnumerator(CffPPSystem* ppSystem, effCustomMenuType menuType) {
                fSystem = ppSystem;
                fMenuType = menuType;
                fPos = -1;
                fItems = Module1.ffCountCustomMenus(ppSystem, (int)menuType);
            }

            public virtual unsafe CustomMenu Current {
                get {
                    // Each read makes a new wrapper; before the first MoveNext fPos is -1, and
                    // FromSystem gives null when the host has no menu at a position.
                    CustomMenu menu = CustomMenu.FromSystem(fSystem, fMenuType, fPos);
                    GC.KeepAlive(this);
                    return menu;
                }
            }

            unsafe object IEnumerator.Current {
                get {
                    return Current;
                }
            }
        }
    }
}

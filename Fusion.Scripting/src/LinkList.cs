namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// Base of the catalogue's link lists (side panels, block items).
    /// </summary>
    public unsafe class LinkList : Base, ISubscribable, IDisposable {
        internal LinkList() : base() {
        }

        internal LinkList(ISubscribable subscriber, CssObject* scriptObj) : base(subscriber, scriptObj) {
        }
    }
}

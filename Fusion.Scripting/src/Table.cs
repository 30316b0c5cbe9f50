namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// Base of the catalogue's tables (unit names, optimise, banding, front sizes).
    /// </summary>
    public unsafe class Table : Base, ISubscribable, IDisposable {
        internal Table() : base() {
        }

        internal Table(ISubscribable subscriber, CssObject* scriptObj) : base(subscriber, scriptObj) {
        }
    }
}

namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// Base of the wrappers whose values depend on the series selected in the host.
    /// </summary>
    public unsafe class SeriesDependent : Base, ISubscribable, IDisposable {
        internal SeriesDependent() : base() {
        }

        /// <summary>
        /// scriptObj is the native object's address, 0 when the derived class makes its own.
        /// </summary>
        public SeriesDependent(long scriptObj) : base() {
            SetScriptObj((CssObject*)scriptObj);
        }

        internal SeriesDependent(ISubscribable subscriber, CssObject* scriptObj) : base(subscriber, scriptObj) {
        }
    }
}

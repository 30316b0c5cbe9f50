namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// A wrapper that other wrappers depend on: each dependant registers itself under its native
    /// object's address and is disposed with it.
    /// </summary>
    public unsafe interface ISubscribable {
        void Subscribe(IDisposable dependency, CssObject* scriptObj);
        void Unsubscribe(IDisposable dependency, CssObject* scriptObj);
    }
}

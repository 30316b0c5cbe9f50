namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// The members of the running program itself (folders, version).
    /// </summary>
    public unsafe partial class FusionSystemBase : Base, ISubscribable, IDisposable {
        private CssSystem* fScriptObj;

        /// <summary>
        /// Wraps the host's one system object; nothing owns this wrapper.
        /// </summary>
        public FusionSystemBase() : base() {
            fScriptObj = Module1.ssGetSystem();
            SetScriptObj((CssObject*)fScriptObj);
        }

        internal FusionSystemBase(ISubscribable subscriber, CssSystem* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CssSystem* GetScriptObj() {
            return fScriptObj;
        }

        public string ApplicationFolder {
            get {
                string folder = Module1.ssGetApplicationFolder(fScriptObj);
                GC.KeepAlive(this);
                return folder;
            }
        }
    }
}

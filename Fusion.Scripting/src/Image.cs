/*
 * Wraps one native image owned by a catalogue's image manager. Its name is read from the native
 * object on each access, and Image.Export adds saving.
 */
namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// An image held by a catalogue's image manager.
    /// </summary>
    public unsafe partial class Image : Base, ISubscribable, IDisposable {
        private CcgSSImage* fScriptObj;

        internal Image(ISubscribable subscriber, CcgSSImage* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CcgSSImage* GetScriptObj() {
            return fScriptObj;
        }

        public string Name {
            get {
                // Nothing is cached on the managed side; each get calls the host.
                string name = Module1.cgImageGetName(fScriptObj);
                GC.KeepAlive(this);
                return name;
            }
        }
    }
}

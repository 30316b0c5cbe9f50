/*
 * Wraps a catalogue's native drawing group so scripts can read its description. The typed pointer
 * is kept alongside the untyped one passed to Base.
 */
namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// A drawing group of a catalogue.
    /// </summary>
    public unsafe partial class DrawingGroup : Base, ISubscribable, IDisposable {
        /// <summary>
        /// The same object given to Base, kept in its own type so native calls need no cast.
        /// </summary>
        private CcgSSDrawingGroup* fScriptObj;

        internal DrawingGroup(ISubscribable subscriber, CcgSSDrawingGroup* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        /// <summary>
        /// `new` hides Base's accessor so callers get the typed pointer.
        /// </summary>
        internal new CcgSSDrawingGroup* GetScriptObj() {
            return fScriptObj;
        }

        public string Description {
            get {
                string description = Module1.cgDrawingGroupGetDescription(fScriptObj);
                GC.KeepAlive(this);
                return description;
            }
        }
    }
}

/*
 * Wraps the native colour list a DLT entry gives for one linked colour. Each read goes straight to
 * the native object, so the count and the colours always reflect the host's current data.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class DLTColourList {
        internal DLTColourList(ISubscribable subscriber, CcgSSDLTColourList* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        public int CountColours() {
            int count = Module1.cgColourListCount(fScriptObj);
            // Keeps the wrapper reachable until the native call has returned, so it cannot be
            // collected while the call still uses its pointer.
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The colour reference of the nth (1-based) colour.
        /// </summary>
        public int GetNthColour(int nth) {
            int colour = Module1.cgColourListGetNth(fScriptObj, nth);
            GC.KeepAlive(this);
            return colour;
        }
    }
}

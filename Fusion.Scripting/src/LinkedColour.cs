/*
 * Wraps a catalogue's native colour type as a LinkedColour. Its description is fetched from the
 * native object on every read, and the wrapper is kept alive across the call.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class LinkedColour {
        internal LinkedColour(ISubscribable subscriber, CcgColourType* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        public string Description {
            get {
                string description = Module1.cgLinkedColourGetDescription(fScriptObj);
                GC.KeepAlive(this);
                return description;
            }
        }
    }
}

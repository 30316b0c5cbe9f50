/*
 * Builds the wrapper for a named view's native dimension settings and gives it its own empty
 * dependency table.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class NamedViewDimAnnotSettings {
        internal NamedViewDimAnnotSettings(ISubscribable subscriber, CffSSNamedViewDimensionSettings* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }
    }
}

/*
 * Builds the wrapper for a native user dialog, keeping its typed pointer and an empty IntPtr-keyed
 * dependency map.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class UserDialog {
        internal UserDialog(ISubscribable subscriber, CssUserDialog* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }
    }
}

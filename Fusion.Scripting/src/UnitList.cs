namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class UnitList {
        internal UnitList(ISubscribable subscriber, CcgSSListOfUnits* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }

        /// <summary>
        /// Replaces ids with the worktop unit ids that apply to the nth unit (1-based) of the list.
        /// </summary>
        public void GetNthUnitApplicableWorktops(int nth, ref List<int> ids) {
            ids.Clear();
            ids.AddRange(Module1.cgGetNthUnitApplicableWorktops(fScriptObj, nth));
            GC.KeepAlive(this);
        }
    }
}

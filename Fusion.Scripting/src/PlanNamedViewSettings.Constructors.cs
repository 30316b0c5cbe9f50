namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    unsafe public partial class PlanNamedViewSettings {
        /// <summary>
        /// New plan-view settings for a room; the view exists once the room adds it.
        /// </summary>
        public PlanNamedViewSettings(Room room) : this(room, Module1.ffCreateNamedView((int)EViewType.VT_PLAN)) {
        }

        private PlanNamedViewSettings(ISubscribable subscriber, CffSSNamedViewSettings* scriptObj) : base(subscriber, scriptObj) {
            fScriptObj = (CffSSPlanNamedViewSettings*)scriptObj;
            fDependencies = new Dictionary<IntPtr, IDisposable>();
        }
    }
}

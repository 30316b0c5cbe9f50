namespace Fusion.Scripting {
    using System;

    public partial class CustomMenu {
        private unsafe void Init(CffPPSystem* system, CffCustomMenuAction* action) {
            fId = Module1.ffGetActionId((CffCustomAction*)action);
            fButtonText = Module1.ffGetActionText((CffCustomAction*)action);
            OnClick = new CustomMenuEvent();
        }

        /// <summary>
        /// The menu entry of a type at a position, or null when there is none.
        /// </summary>
        internal static unsafe CustomMenu FromSystem(CffPPSystem* system, effCustomMenuType menuType, int index) {
            CffCustomMenuAction* action = Module1.ffGetCustomMenu(system, (int)menuType, index);
            if (action == null) {
                return null;
            }
            return new CustomMenu(system, action);
        }
    }
}

namespace Fusion.Scripting {
    using System;

    public partial class CustomButton {
        /// <summary>
        /// Reads the button's id and texts from the host's action and takes over its click.
        /// </summary>
        private unsafe void Init(CffPPSystem* system, CffCustomAction* action) {
            fId = Module1.ffGetActionId(action);
            fButtonText = Module1.ffGetActionText(action);
            fToolTip = Module1.ffGetActionToolTip(action);
            fDescription = Module1.ffGetActionDescription(action);
            fUseSmallIcon = Module1.ffGetActionUseSmallIcon(action);
            fIcon = null;
            fSmallIcon = null;
            OnClick = new CustomButtonEvent(this);
        }

        /// <summary>
        /// The button at a position on a panel, or null when there is none.
        /// </summary>
        internal static unsafe CustomButton FromPanel(CffPPSystem* system, int category, int panel, int index) {
            CffEventCustomAction* action = Module1.ffGetPanelButton(system, category, panel, index);
            if (action == null) {
                return null;
            }
            return new CustomButton(system, action);
        }

        /// <summary>
        /// The backstage button at a position, or null when there is none.
        /// </summary>
        internal static unsafe CustomButton FromBackstage(CffPPSystem* system, int index) {
            CffEventCustomAction* action = Module1.ffGetBackstageButton(system, index);
            if (action == null) {
                return null;
            }
            return new CustomButton(system, action);
        }

        /// <summary>
        /// Hands the button's texts and click to the host, which gives it its id.
        /// </summary>
        internal unsafe CffEventCustomAction* CreateAction() {
            CffEventCustomAction* action = Module1.ffCreateAction(fButtonText, fToolTip, fDescription, fUseSmallIcon);
            fId = Module1.ffGetActionId((CffCustomAction*)action);
            UpdateHandler(action);
            return action;
        }

        /// <summary>
        /// Points the host's click for this button at OnClick; a button not yet on a panel has
        /// nothing to update.
        /// </summary>
        internal unsafe void UpdateHandler() {
            if (fSystem != null && fId != 0xffffffff) {
                UpdateHandler(Module1.ffFindAction(fSystem, fId));
            }
        }

        private unsafe void UpdateHandler(CffEventCustomAction* action) {
            if (action != null) {
                CffPPSystem* system = fSystem;
                CustomButtonEvent onClick = OnClick;
                Module1.ffSetActionClick(action, delegate (IntPtr ppSystem) {
                    onClick.DoClick(this, new PPSystemEventArgs(PPSystem.FromNative((CffPPSystem*)ppSystem)));
                });
            }
        }
    }
}

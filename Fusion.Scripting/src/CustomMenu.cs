/*
 * Stores a custom menu item's id and text with a native system pointer; script code builds one
 * with a null pointer and an empty OnClick event, while the internal constructor passes a native
 * action to Init.
 */
namespace Fusion.Scripting {
    public partial class CustomMenu {
        public CustomMenuEvent OnClick;

        uint fId;
        string fButtonText;

        unsafe CffPPSystem* fSystem;

        #region Construction

        internal unsafe CustomMenu(CffPPSystem* system, CffCustomMenuAction* action) {
            fId = 0xffffffff;

            fSystem = system;
            Init(system, action);
        }

        public unsafe CustomMenu() {
            // Unlike CustomButton, this constructor leaves fButtonText unset, so Text is null
            // until it is assigned.
            fId = 0xffffffff;
            fSystem = null;

            OnClick = new CustomMenuEvent();
        }

        #endregion

        public uint Id {
            get {
                return fId;
            }
            internal set {
                fId = value;
            }
        }

        public string Text {
            get {
                return fButtonText;
            }
            set {
                fButtonText = value;
            }
        }
    }
}

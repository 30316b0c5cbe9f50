/*
 * Holds a custom button's text, icons, tooltip, description and small-icon choice as plain managed
 * fields, together with a native system pointer and an id. Script code can build one empty, and
 * the pointer then stays null until SetSystem supplies it; the internal constructor instead passes
 * a native action to Init. Click handlers are gathered in the OnClick CustomButtonEvent, which
 * calls back into this button whenever its handler list changes through + or -.
 */
namespace Fusion.Scripting {
    using System.Windows.Forms;
    using System.Drawing;

    public partial class CustomButton {
        /// <summary>
        /// Public and assignable; the += and -= operators of CustomButtonEvent return the same
        /// instance, so those operators leave this field pointing at the object created in the
        /// constructor.
        /// </summary>
        public CustomButtonEvent OnClick;

        uint fId;
        CustomButtonEventHandler fOnClick;
        string fButtonText;
        Icon fIcon;
        Icon fSmallIcon;
        string fToolTip;
        string fDescription;
        bool fUseSmallIcon;

        unsafe CffPPSystem* fSystem;

        #region Construction

        internal unsafe CustomButton(CffPPSystem* system, CffEventCustomAction* action) {
            // Id starts at 0xffffffff, which is uint.MaxValue, in both constructors; only the
            // internal setter changes it.
            fId = 0xffffffff;

            fSystem = system;
            Init(system, (CffCustomAction*)action);
        }

        public unsafe CustomButton() {
            fId = 0xffffffff;
            fOnClick = null;
            fButtonText = "";
            fIcon = null;
            fSmallIcon = null;
            fToolTip = "";
            fDescription = "";
            fUseSmallIcon = false;
            fSystem = null;

            // The event is given this button so that its + and - operators can call UpdateHandler
            // here.
            OnClick = new CustomButtonEvent(this);
        }

        internal unsafe void SetSystem(CffPPSystem* system) {
            fSystem = system;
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

        public Icon Icon {
            get {
                return fIcon;
            }
            set {
                fIcon = value;
            }
        }

        public Icon SmallIcon {
            get {
                return fSmallIcon;
            }
            set {
                fSmallIcon = value;
            }
        }

        public string ToolTip {
            get {
                return fToolTip;
            }
            set {
                fToolTip = value;
            }
        }

        public string Description {
            get {
                return fDescription;
            }
            set {
                fDescription = value;
            }
        }

        public bool UseSmallIcon {
            get {
                return fUseSmallIcon;
            }
            set {
                fUseSmallIcon = value;
            }
        }
    }
}

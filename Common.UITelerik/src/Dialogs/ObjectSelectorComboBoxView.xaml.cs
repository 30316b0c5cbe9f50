using System.Windows.Controls;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// The view of ObjectSelectorComboBoxViewModel: the header, the combo box and OK/Cancel.
    /// </summary>
    public partial class ObjectSelectorComboBoxView : UserControl
    {
        public ObjectSelectorComboBoxView()
        {
            InitializeComponent();
        }
    }
}

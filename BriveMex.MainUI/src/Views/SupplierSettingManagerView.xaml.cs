/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for SupplierSettingManagerView.xaml
    /// </summary>
    public partial class SupplierSettingManagerView : UserControl
    {
        public SupplierSettingManagerView()
        {
            InitializeComponent();
        }
    }
}

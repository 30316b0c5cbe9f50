/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup, with no event
 * handlers or state.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for MachineSettingManagerView.xaml
    /// </summary>
    public partial class MachineSettingManagerView : UserControl
    {
        public MachineSettingManagerView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no logic.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CommonSettingManagerView.xaml
    /// </summary>
    public partial class CommonSettingManagerView : UserControl
    {
        public CommonSettingManagerView()
        {
            InitializeComponent();
        }
    }
}

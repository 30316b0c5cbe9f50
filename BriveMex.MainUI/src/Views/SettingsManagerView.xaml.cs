using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for SettingsManagerView.xaml
    /// </summary>
    public partial class SettingsManagerView : UserControl
    {
        public SettingsManagerView()
        {
            InitializeComponent();
        }
    }
}

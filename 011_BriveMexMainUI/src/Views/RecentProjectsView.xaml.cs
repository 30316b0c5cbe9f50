using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for RecentProjectsView.xaml
    /// </summary>
    public partial class RecentProjectsView : UserControl
    {
        public RecentProjectsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for SearchProjectsView.xaml
    /// </summary>
    public partial class SearchProjectsView : UserControl
    {
        public SearchProjectsView()
        {
            InitializeComponent();
        }
    }
}

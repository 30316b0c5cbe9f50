using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ProjectNumberView.xaml
    /// </summary>
    public partial class ProjectNumberView : UserControl
    {
        public ProjectNumberView()
        {
            InitializeComponent();
        }
    }
}

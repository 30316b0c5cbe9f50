using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ProjectMainView.xaml
    /// </summary>
    public partial class ProjectMainView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this view has no code-behind logic.
        /// </summary>
        public ProjectMainView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ProjectGeneralInfoView.xaml
    /// </summary>
    public partial class ProjectGeneralInfoView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this view has no code-behind logic.
        /// </summary>
        public ProjectGeneralInfoView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ProjectEditorView.xaml
    /// </summary>
    public partial class ProjectEditorView : UserControl
    {
        public ProjectEditorView()
        {
            InitializeComponent();
        }
    }
}

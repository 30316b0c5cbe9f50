using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for HouseEditorView.xaml
    /// </summary>
    public partial class HouseEditorView : UserControl
    {
        public HouseEditorView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NumberSeriesEditorView.xaml
    /// </summary>
    public partial class NumberSeriesEditorView : UserControl
    {
        public NumberSeriesEditorView()
        {
            InitializeComponent();
        }
    }
}

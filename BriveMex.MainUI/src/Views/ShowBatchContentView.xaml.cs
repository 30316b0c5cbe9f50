using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ShowBatchContentView.xaml
    /// </summary>
    public partial class ShowBatchContentView : UserControl
    {
        public ShowBatchContentView()
        {
            InitializeComponent();
        }
    }
}

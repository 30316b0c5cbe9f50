using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ReportManagerView.xaml
    /// </summary>
    public partial class ReportManagerView : UserControl
    {
        public ReportManagerView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ReportTemplateView.xaml
    /// </summary>
    public partial class ReportTemplateView : UserControl
    {
        public ReportTemplateView()
        {
            InitializeComponent();
        }
    }
}

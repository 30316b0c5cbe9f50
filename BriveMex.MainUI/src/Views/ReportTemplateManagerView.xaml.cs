/*
 * Code-behind for a WPF user control that only loads its XAML markup; display and input come from
 * the markup's bindings.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ReportTemplateManagerView.xaml
    /// </summary>
    public partial class ReportTemplateManagerView : UserControl
    {
        public ReportTemplateManagerView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for FusionCustomFieldView.xaml
    /// </summary>
    public partial class FusionCustomFieldView : UserControl
    {
        public FusionCustomFieldView()
        {
            InitializeComponent();
        }
    }
}

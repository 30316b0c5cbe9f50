using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingGroupGridView.xaml
    /// </summary>
    public partial class PricingGroupGridView : UserControl
    {
        public PricingGroupGridView()
        {
            InitializeComponent();
        }
    }
}

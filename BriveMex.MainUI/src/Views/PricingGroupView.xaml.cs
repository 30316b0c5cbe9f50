using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingGroupView.xaml
    /// </summary>
    public partial class PricingGroupView : UserControl
    {
        public PricingGroupView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control; the constructor loads the XAML markup and the class adds
 * nothing else.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingGroupConditionView.xaml
    /// </summary>
    public partial class PricingGroupConditionView : UserControl
    {
        public PricingGroupConditionView()
        {
            InitializeComponent();
        }
    }
}

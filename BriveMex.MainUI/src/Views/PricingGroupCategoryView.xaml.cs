/*
 * Code-behind for a WPF user control; it holds no state and only loads its XAML markup on
 * construction.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingGroupCategoryView.xaml
    /// </summary>
    public partial class PricingGroupCategoryView : UserControl
    {
        public PricingGroupCategoryView()
        {
            InitializeComponent();
        }
    }
}

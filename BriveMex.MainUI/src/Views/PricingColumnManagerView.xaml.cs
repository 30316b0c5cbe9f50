/*
 * Code-behind for a WPF user control whose only work is loading its XAML markup when it is
 * constructed.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for PricingColumnManagerView.xaml
    /// </summary>
    public partial class PricingColumnManagerView : UserControl
    {
        public PricingColumnManagerView()
        {
            InitializeComponent();
        }
    }
}

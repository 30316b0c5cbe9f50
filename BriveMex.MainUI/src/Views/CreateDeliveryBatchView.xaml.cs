/*
 * Code-behind for a WPF user control; its constructor only loads the markup, so any behavior comes
 * from the XAML and its bindings.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CreateDeliveryBatchView.xaml
    /// </summary>
    public partial class CreateDeliveryBatchView : UserControl
    {
        public CreateDeliveryBatchView()
        {
            InitializeComponent();
        }
    }
}

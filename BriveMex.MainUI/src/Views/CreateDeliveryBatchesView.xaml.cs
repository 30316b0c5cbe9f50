/*
 * Code-behind for a WPF user control; the constructor just loads the XAML markup and adds no logic
 * of its own.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CreateDeliveryBatchesView.xaml
    /// </summary>
    public partial class CreateDeliveryBatchesView : UserControl
    {
        public CreateDeliveryBatchesView()
        {
            InitializeComponent();
        }
    }
}

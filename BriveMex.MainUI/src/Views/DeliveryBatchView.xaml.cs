using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DeliveryBatchView.xaml
    /// </summary>
    public partial class DeliveryBatchView : UserControl
    {
        public DeliveryBatchView()
        {
            InitializeComponent();
        }
    }
}

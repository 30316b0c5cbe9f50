using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DeliveryBatchManagerView.xaml
    /// </summary>
    public partial class DeliveryBatchManagerView : UserControl
    {
        public DeliveryBatchManagerView()
        {
            InitializeComponent();
        }
    }
}

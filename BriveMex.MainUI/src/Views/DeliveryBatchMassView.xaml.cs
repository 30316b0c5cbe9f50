using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DeliveryBatchMassView.xaml
    /// </summary>
    public partial class DeliveryBatchMassView : UserControl
    {
        public DeliveryBatchMassView()
        {
            InitializeComponent();
        }
    }
}

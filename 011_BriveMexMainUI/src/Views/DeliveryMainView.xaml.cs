using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for DeliveryMainView.xaml
    /// </summary>
    public partial class DeliveryMainView : UserControl
    {
        public DeliveryMainView()
        {
            InitializeComponent();
        }
    }
}

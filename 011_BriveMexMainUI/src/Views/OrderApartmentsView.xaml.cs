using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for OrderApartmentsView.xaml
    /// </summary>
    public partial class OrderApartmentsView : UserControl
    {
        public OrderApartmentsView()
        {
            InitializeComponent();
        }
    }
}

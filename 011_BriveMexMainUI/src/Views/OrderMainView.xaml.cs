using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for OrderMainView.xaml
    /// </summary>
    public partial class OrderMainView : UserControl
    {
        public OrderMainView()
        {
            InitializeComponent();
        }
    }
}

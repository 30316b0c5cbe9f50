using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomerManagerView.xaml
    /// </summary>
    public partial class CustomerManagerView : UserControl
    {
        public CustomerManagerView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomerUnitView.xaml
    /// </summary>
    public partial class CustomerUnitView : UserControl
    {
        public CustomerUnitView()
        {
            InitializeComponent();
        }
    }
}

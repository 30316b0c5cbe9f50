using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NewApartmentView.xaml
    /// </summary>
    public partial class NewApartmentView : UserControl
    {
        public NewApartmentView()
        {
            InitializeComponent();
        }
    }
}

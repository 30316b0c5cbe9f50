using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NewHouseView.xaml
    /// </summary>
    public partial class NewHouseView : UserControl
    {
        public NewHouseView()
        {
            InitializeComponent();
        }
    }
}

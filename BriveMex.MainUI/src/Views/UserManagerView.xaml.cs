using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for UserManagerView.xaml
    /// </summary>
    public partial class UserManagerView : UserControl
    {
        public UserManagerView()
        {
            InitializeComponent();
        }
    }
}

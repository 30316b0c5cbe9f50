using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NewDesignView.xaml
    /// </summary>
    public partial class NewDesignView : UserControl
    {
        public NewDesignView()
        {
            InitializeComponent();
        }
    }
}

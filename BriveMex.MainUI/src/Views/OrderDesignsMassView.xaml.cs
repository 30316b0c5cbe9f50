using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for OrderDesignsMassView.xaml
    /// </summary>
    public partial class OrderDesignsMassView : UserControl
    {
        public OrderDesignsMassView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomFieldView.xaml
    /// </summary>
    public partial class CustomFieldView : UserControl
    {
        public CustomFieldView()
        {
            InitializeComponent();
        }
    }
}

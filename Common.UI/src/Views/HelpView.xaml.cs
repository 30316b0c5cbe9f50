using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// The view of HelpViewModel.
    /// </summary>
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            InitializeComponent();
        }
    }
}

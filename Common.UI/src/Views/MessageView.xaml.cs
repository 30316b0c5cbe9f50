using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// The view of MessageViewModel.
    /// </summary>
    public partial class MessageView : UserControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}

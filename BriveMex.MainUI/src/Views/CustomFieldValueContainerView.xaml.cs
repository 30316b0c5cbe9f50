/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout; all behaviour lives
 * in the markup.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomFieldValueContainerView.xaml
    /// </summary>
    public partial class CustomFieldValueContainerView : UserControl
    {
        public CustomFieldValueContainerView()
        {
            InitializeComponent();
        }
    }
}

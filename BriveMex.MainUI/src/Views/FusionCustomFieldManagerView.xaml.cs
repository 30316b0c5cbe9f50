/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout; all behaviour lives
 * in the markup.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for FusionCustomFieldManagerView.xaml
    /// </summary>
    public partial class FusionCustomFieldManagerView : UserControl
    {
        public FusionCustomFieldManagerView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control; nothing runs here beyond loading the XAML markup in the
 * constructor.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for OrderApartmentsEditorView.xaml
    /// </summary>
    public partial class OrderApartmentsEditorView : UserControl
    {
        public OrderApartmentsEditorView()
        {
            InitializeComponent();
        }
    }
}

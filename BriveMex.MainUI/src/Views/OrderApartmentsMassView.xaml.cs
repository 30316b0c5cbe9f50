/*
 * Code-behind for a WPF user control; the constructor only builds the visual tree from the XAML
 * markup.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for OrderApartmentsMassView.xaml
    /// </summary>
    public partial class OrderApartmentsMassView : UserControl
    {
        public OrderApartmentsMassView()
        {
            InitializeComponent();
        }
    }
}

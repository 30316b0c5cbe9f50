/*
 * Once the control loads, it hands its view model a callback that closes the hosting RadWindow
 * with a positive dialog result, so the view model can end the dialog without knowing about the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for CustomerView.xaml
    /// </summary>
    public partial class CustomerView : UserControl
    {
        public CustomerView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as CustomerViewModel;
            // If the DataContext is not a CustomerViewModel, no callback is assigned.
            if (vm != null)
            {
                vm.DialogClosedCallback = OnCloseDialog;
            }
        }

        public void OnCloseDialog()
        {
            // The control is assumed to be hosted inside a RadWindow; setting the result before
            // Close lets the opener read true.
            var window = this.ParentOfType<RadWindow>();
            window.DialogResult = true;
            window.Close();
        }
    }
}

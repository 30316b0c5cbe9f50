/*
 * On load, it gives the NewCustomerViewModel two callbacks that close the hosting RadWindow.
 * Creating a customer yields a dialog result of true, and cancelling yields false, so the opener
 * can tell the outcomes apart.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NewCustomerView.xaml
    /// </summary>
    public partial class NewCustomerView : UserControl
    {
        public NewCustomerView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as NewCustomerViewModel;
            // With any other DataContext, neither callback is set.
            if (vm != null)
            {
                vm.CustomerCreatedCallback = CustomerCreated;
                vm.OperationCancelledCallback = Cancelled;
            }
        }

        /// <summary>
        /// The window only reports success; versionId is not passed on to the opener.
        /// </summary>
        public void CustomerCreated(int versionId)
        {
            var window = this.ParentOfType<RadWindow>();
            window.DialogResult = true;
            window.Close();
        }

        public void Cancelled()
        {
            var window = this.ParentOfType<RadWindow>();
            window.DialogResult = false;
            window.Close();
        }
    }
}

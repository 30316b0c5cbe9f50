/*
 * Adds a CustomerViewModel context-menu behavior to the grid. On load, it wires selection and
 * cancellation callbacks that close the hosting RadWindow with true or false, then awaits the view
 * model's Refresh. The callbacks are set before the refresh, so they exist by the time results can
 * be chosen.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls.GridView;
using BriveMex.MainUI.Attached;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for SearchCustomerView.xaml
    /// </summary>
    public partial class SearchCustomerView : UserControl
    {
        public SearchCustomerView()
        {
            InitializeComponent();
            // This.Grid exists only after InitializeComponent, so the behavior is added
            // afterwards.
            Interaction.GetBehaviors(this.Grid).Add(new ContextMenuBehavior<CustomerViewModel>());
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, which reassigns the
        /// callbacks and refreshes again.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as SearchCustomerViewModel;
            if (vm != null)
            {
                vm.CustomerSelectedCallback = CustomerSelected;
                vm.OperationCancelledCallback = Cancelled;
                await vm.Refresh(true);
            }
        }

        /// <summary>
        /// The dialog result only signals that a selection happened; the chosen customer is not
        /// handed to the window.
        /// </summary>
        public void CustomerSelected(CustomerViewModel customerVM)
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

using System.Windows;
using System.Windows.Controls;
using Common.UITelerik.Classes;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for NewDesignView.xaml
    /// </summary>
    public partial class NewDesignView : UserControl
    {
        public NewDesignView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is NewDesignViewModel vm)
            {
                // Both callbacks close the hosting RadWindow: a created design gives true, a
                // cancellation gives false.
                vm.DesignCreatedCallback = DesignCreated;
                vm.OperationCancelledCallback = Cancelled;
            }
        }

        /// <summary>
        /// designId is not used here. The dialog only reports success through DialogResult.
        /// </summary>
        public void DesignCreated(int designId)
        {
            var win = this.ParentOfType<RadWindow>();
            win.DialogResult = true;
            win.Close();
        }

        public void Cancelled()
        {
            var win = this.ParentOfType<RadWindow>();
            win.DialogResult = false;
            win.Close();
        }
    }
}

/*
 * Code-behind for the new-selection dialog. Once loaded, it gives the view model a callback that
 * closes the hosting RadWindow, using the given result as DialogResult.
 */
using Common.UITelerik.Classes;
using BriveMex.MainUI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>    
    /// Interaction logic for NewSelectionView.xaml    
    /// </summary>    
    public partial class NewSelectionView : UserControl
    {
        public NewSelectionView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is NewSelectionViewModel vm)
            {
                // This is set on each load; if the DataContext is not a NewSelectionViewModel, no
                // close callback is wired.
                vm.DialogClosed = OnCloseDialog;
            }
        }
        public void OnCloseDialog(bool result)
        {
            var win = this.ParentOfType<RadWindow>();
            win.DialogResult = result;
            win.Close();
        }
    }
}

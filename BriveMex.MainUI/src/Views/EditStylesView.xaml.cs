/*
 * Code-behind for a dialog view. On load it gives the EditStylesViewModel a callback that closes
 * the hosting Window with a given result. It then defers the view model's Refresh until the
 * control's content has first rendered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for EditStylesView.xaml
    /// </summary>
    public partial class EditStylesView : UserControl
    {
        public EditStylesView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is EditStylesViewModel vm)
            {
                vm.DialogClosed = OnCloseDialog;
            }

            // refresh data after user control rendered
            PresentationSource.FromVisual(sender as Visual).ContentRendered += PresentationSource_ContentRendered;
        }

        /// <summary>
        /// The handler unsubscribes itself before refreshing, so one subscription yields one
        /// refresh; a later Loaded adds a new subscription.
        /// </summary>
        private async void PresentationSource_ContentRendered(object sender, EventArgs e)
        {
            (sender as PresentationSource).ContentRendered -= PresentationSource_ContentRendered;
            // This cast assumes the DataContext is still an EditStylesViewModel.
            await (this.DataContext as EditStylesViewModel).Refresh();
        }

        public void OnCloseDialog(bool result)
        {
            // WPF throws when DialogResult is set on a window not shown with ShowDialog.
            var window = this.ParentOfType<Window>();
            window.DialogResult = result;
            window.Close();
        }
    }
}

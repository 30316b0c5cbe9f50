/*
 * Exposes a shared strikethrough decoration for the XAML. On load, it gives the view model a close
 * callback for the hosting RadWindow and awaits its Refresh.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for SelectModifiedStylesView.xaml
    /// </summary>
    public partial class SelectModifiedStylesView : UserControl
    {
        /// <summary>
        /// One static collection is shared by every instance of this view.
        /// </summary>
        public static TextDecorationCollection Strikethrough { get; } = new TextDecorationCollection()
        {
            new TextDecoration() { Location = TextDecorationLocation.Strikethrough }
        };

        public SelectModifiedStylesView()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as SelectModifiedStylesViewModel;
            // There is no null check, so the DataContext must be a SelectModifiedStylesViewModel
            // when Loaded fires.
            vm.DialogClosed = OnCloseDialog;
            await vm.Refresh();
        }

        public void OnCloseDialog(bool result)
        {
            // The result passed by the view model becomes the RadWindow's DialogResult before it
            // closes.
            var window = this.ParentOfType<Telerik.Windows.Controls.RadWindow>();
            window.DialogResult = result;
            window.Close();
        }
    }
}

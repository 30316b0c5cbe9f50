using System;
using System.Windows;
using System.Windows.Input;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Tomers.WPF.Localization;

// In the program's root namespace, so it wins over Common.UI.Helpers.UIHelper in files that use both namespaces.
namespace BriveMex.MainUI
{
    /// <summary>
    /// Small UI routines the view models and views share.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Asks the user to confirm a deletion; true only for Yes.
        /// </summary>
        public static bool ConfirmDelete(this IDialogService dialogService, string message)
        {
            string title = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmDelete", "Text", "Vahvista poisto");
            return dialogService.ShowConfirmDialog(title, message) == DialogService.Result.Yes;
        }

        /// <summary>
        /// Runs handler for a double-click on a grid row; a double-click on a header, the scroll bar or
        /// empty space is left alone.
        /// </summary>
        public static void HandleDoubleClick(MouseButtonEventArgs e, Action<object> handler)
        {
            var source = e.OriginalSource as FrameworkElement;
            var row = source?.ParentOfType<GridViewRow>();
            if (row == null)
                return;

            e.Handled = true;
            handler(row.Item);
        }
    }
}

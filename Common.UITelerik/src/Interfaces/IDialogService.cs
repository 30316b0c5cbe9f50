using System;
using Common.UITelerik.Dialogs;
using Microsoft.Win32;

namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// Shows view models as modal dialogs, asks the user to confirm, tells of errors, and picks
    /// files.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the view model's view in a modal window (of the given size, else sized to its
        /// content, at most maximumWidth wide); the result is the view model's DialogResult when
        /// it closes itself, else the window's.
        /// </summary>
        bool? ShowModalDialog(IViewModelBaseExtension viewModel, string title = null, double? width = null, double? height = null, double? maximumWidth = null);

        /// <summary>
        /// Like ShowModalDialog, in a window with a ribbon.
        /// </summary>
        bool? ShowModalRibbonDialog(IViewModelBaseExtension viewModel, double? width = null, double? height = null);

        DialogService.Result ShowConfirmDialog(string title, string message);

        void ShowAlertDialog(string message);

        void ShowErrorDialog(string message);

        void ShowErrorDialog(Exception exception);

        /// <summary>
        /// Tells of an error the user can correct: message says what to do, errorInfo what went
        /// wrong.
        /// </summary>
        void ShowCorrectErrorDialog(string errorInfo, string message);

        /// <summary>
        /// Shows the dialog createDialog makes; the chosen file, or null when cancelled.
        /// </summary>
        string ShowOpenFileDialog(Func<OpenFileDialog> createDialog);

        string ShowSaveFileDialog(Func<SaveFileDialog> createDialog);
    }
}

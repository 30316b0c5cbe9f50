using System;
using Common.UI.Windows;

namespace Common.UI.ServiceLocator
{
    /// <summary>
    /// Shows a message to the user in a modal dialog and gives the button the user chose (null when
    /// the dialog was closed without one).
    /// </summary>
    public interface IMessage
    {
        MessageWindowResult? ShowDialog(string text);

        MessageWindowResult? ShowDialog(string text, MessageType type);

        MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons);

        MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons, ButtonTranslations translations);

        MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons, ButtonTranslations translations, Options defaultButton);

        MessageWindowResult? ShowDialog(string text, MessageType type, Options buttons);

        MessageWindowResult? ShowDialog(Exception ex);

        MessageWindowResult? ShowDialog(string text, Exception ex);

        MessageWindowResult? ShowDialog(string text, MessageType type, int? width = null, int? height = null);

        MessageWindowResult? ShowDialog(string text, MessageType type, Options buttons, string details, int? width = null, int? height = null, bool detailsVisible = false, ButtonTranslations translations = null, Options? defaultButton = null);
    }
}

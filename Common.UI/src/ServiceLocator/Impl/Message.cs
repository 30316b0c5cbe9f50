/*
 * Builds a message dialog view model from text, a message type, a button set and optional details,
 * and shows it modally through the IDialog service from the service locator. Every public overload
 * funnels into the full ShowDialog, which fills in defaults: empty details, details hidden, width
 * 420 and no translations. The message type picks both the icon and a localized header, and both
 * fall back to Information for unknown types. The exception overloads render the exception, its
 * loader exceptions and its inner-exception chain as the details text. The nullable result is read
 * back from the view model after the dialog call returns.
 */
using Common.UI.ViewModels;
using Common.UI.Windows;
using System;
using System.Reflection;
using System.Text;

namespace Common.UI.ServiceLocator.Impl
{
    public class Message : IMessage
    {
        /// <summary>
        /// Resource paths inside this assembly's Images folder. MessageTypeToIconUri picks one of
        /// them for each dialog.
        /// </summary>
        internal const string IconInformation = "/Common.UI;component/Images/information_256.png";
        internal const string IconError = "/Common.UI;component/Images/error_256.png";
        internal const string IconWarning = "/Common.UI;component/Images/warning_256.png";
        internal const string IconTip = "/Common.UI;component/Images/tip_256.png";
        internal const string IconQuestion = "/Common.UI;component/Images/question_256.png";

        /// <summary>
        /// Defaults to an Information dialog with a single Close button.
        /// </summary>
        public MessageWindowResult? ShowDialog(string text)
        {
            return ShowDialog(text, MessageType.Information);
        }

        public MessageWindowResult? ShowDialog(string text, MessageType type)
        {
            return ShowDialog(text, type, CommonButtonTypes.Close);
        }

        public MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons)
        {
            return ShowDialog(text, type, buttons, null);
        }

        /// <summary>
        /// Converts the common button set to Options flags. The dialog gets empty details, the
        /// default size and hidden details.
        /// </summary>
        public MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons, ButtonTranslations translations)
        {
            Options options = CommonButtonTypeToOptions(buttons);
            return ShowDialog(text, type, options, string.Empty, null, null, false, translations);
        }

        public MessageWindowResult? ShowDialog(string text, MessageType type, CommonButtonTypes buttons, ButtonTranslations translations, Options defaultButton)
        {
            Options options = CommonButtonTypeToOptions(buttons);
            return ShowDialog(text, type, options, string.Empty, null, null, false, translations, defaultButton);
        }

        /// <summary>
        /// Combines the Options flags for each preset. Any value other than YesNo or YesNoCancel,
        /// including unknown enum values, yields Close alone.
        /// </summary>
        private static Options CommonButtonTypeToOptions(CommonButtonTypes buttons)
        {
            switch (buttons)
            {
                case CommonButtonTypes.YesNo:
                    return Options.Yes | Options.No;
                case CommonButtonTypes.YesNoCancel:
                    return Options.Yes | Options.No | Options.Cancel;
                case CommonButtonTypes.Close:
                    return Options.Close;
                default:
                    return Options.Close;
            }
        }

        private string MessageTypeToIconUri(MessageType type)
        {
            switch (type)
            {
                case MessageType.Error:
                    return IconError;
                case MessageType.Information:
                    return IconInformation;
                case MessageType.Question:
                    return IconQuestion;
                case MessageType.Tip:
                    return IconTip;
                case MessageType.Warning:
                    return IconWarning;
                default:
                    return IconInformation;
            }
        }

        /// <summary>
        /// With includeMessage false, the first block omits the EXCEPTION and MESSAGE lines because
        /// ShowDialog(Exception) already uses ex.Message as the dialog text. For example, an
        /// exception with one inner exception yields SOURCE, TARGET, STACK, then INNEREXCEPTION,
        /// MESSAGE, SOURCE, TARGET and STACK for the inner one. TARGET lines appear only when
        /// TargetSite is non-null.
        /// </summary>
        private string ExceptionToString(Exception ex, bool includeMessage)
        {
            StringBuilder message = new StringBuilder();
            if (includeMessage)
            {
                message.AppendLine("EXCEPTION");
                message.AppendLine("MESSAGE: " + ex.Message);
            }
            message.AppendLine("SOURCE: " + ex.Source);
            if (ex.TargetSite != null)
            {
                message.AppendLine("TARGET: " + ex.TargetSite.ToString());
            }
            message.AppendLine("STACK: " + ex.StackTrace);
            // For a type-load failure, each loader exception is rendered recursively with its
            // message, so its own inner chain and loader exceptions are included as well.
            if (ex is ReflectionTypeLoadException && (ex as ReflectionTypeLoadException).LoaderExceptions != null)
            {
                message.AppendLine("LOADEXCEPTIONS");
                foreach (Exception loader in (ex as ReflectionTypeLoadException).LoaderExceptions)
                {
                    message.AppendLine(ExceptionToString(loader, true));
                }
            }
            // Walks the whole InnerException chain iteratively. Inner exceptions get message,
            // source, target and stack, but no loader-exception expansion.
            for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
            {
                message.AppendLine("INNEREXCEPTION");
                message.AppendLine("MESSAGE: " + innerEx.Message);
                message.AppendLine("SOURCE: " + innerEx.Source);
                if (innerEx.TargetSite != null)
                {
                    message.AppendLine("TARGET: " + innerEx.TargetSite.ToString());
                }
                message.AppendLine("STACK: " + innerEx.StackTrace);
            }
            return message.ToString();
        }

        public MessageWindowResult? ShowDialog(string text, MessageType type, Options buttons)
        {
            return ShowDialog(text, type, buttons, string.Empty);
        }

        /// <summary>
        /// The exception message becomes the dialog text, and the rendered details are shown open
        /// from the start.
        /// </summary>
        public MessageWindowResult? ShowDialog(Exception ex)
        {
            return ShowDialog(ex.Message, MessageType.Error, Options.Close, ExceptionToString(ex, false), null, null, true);
        }

        /// <summary>
        /// The caller's text replaces ex.Message in the dialog, so the exception message is written
        /// into the details instead.
        /// </summary>
        public MessageWindowResult? ShowDialog(string text, Exception ex)
        {
            return ShowDialog(text, MessageType.Error, Options.Close, ExceptionToString(ex, true), null, null, true);
        }

        public MessageWindowResult? ShowDialog(string text, MessageType type, int? width = null, int? height = null)
        {
            return ShowDialog(text, type, Options.Close, string.Empty, width, height);
        }

        /// <summary>
        /// usesDetails is true for every Error dialog, and for any dialog opened with
        /// detailsVisible. For example, a Warning with detailsVisible false passes false to the
        /// view model even when details text is given.
        /// </summary>
        public MessageWindowResult? ShowDialog(string text, MessageType type, Options buttons, string details, int? width = null, int? height = null, bool detailsVisible = false, ButtonTranslations translations = null, Options? defaultButton = null)
        {
            bool usesDetails = type == MessageType.Error || detailsVisible;
            MessageViewModel viewModel = new MessageViewModel(buttons, translations, usesDetails, defaultButton);
            viewModel.Content = text;
            viewModel.Details = details;
            viewModel.IsDetailsVisible = detailsVisible;
            viewModel.IconUri = MessageTypeToIconUri(type);
            // Each case looks up a type-specific localization key for the header, and unknown
            // types reuse the Information key.
            switch (type)
            {
                case MessageType.Tip:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Tip", "Text", "Tip");
                    break;
                case MessageType.Information:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Information", "Text", "Information");
                    break;
                case MessageType.Warning:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Warning", "Text", "Warning");
                    break;
                case MessageType.Error:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Error", "Text", "Error");
                    break;
                case MessageType.Question:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Question", "Text", "Question");
                    break;
                default:
                    viewModel.Header = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.MessageType.Information", "Text", "Information");
                    break;
            }

            // A null width becomes 420, while a null height is passed on unchanged.
            ZALRIRO.Common.Utils.Services.Get<IDialog>().ShowDialog<MessageViewModel>(viewModel, width: width ?? 420, height: height, isModal: true);
            return viewModel.Result;
        }
    }
}

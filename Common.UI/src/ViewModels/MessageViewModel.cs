/*
 * Builds the message dialog's buttons from an Options flag set in a fixed order: Yes, Yes to all,
 * No, No to all, Cancel, Close. Each button's text comes from the given translations, or else from
 * the current language dictionary with an English fallback. Each button's command calls Choose,
 * which stores its result and then calls Close. Header also serves as Display, so changing it
 * raises both notifications. Two further commands copy the details text and toggle its visibility.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Common.UI.MVVM;
using Common.UI.Windows;
using Tomers.WPF.Localization;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// The message dialog: a header, an icon, the text, optional details and one button for each
    /// option asked for. A button sets Result and closes the dialog; closing it otherwise leaves
    /// Result null.
    /// </summary>
    public class MessageViewModel : ViewModelBase
    {
        private string _header;
        private string _content;
        private string _details;
        private bool _isDetailsVisible;
        private string _iconUri;
        private RelayCommand _copyDetailsCommand;
        private RelayCommand _toggleDetailsCommand;

        /// <summary>
        /// A defaultButton that is not among buttons, or that combines several flags, leaves no
        /// button as default, because only the null case falls back to the first button.
        /// </summary>
        public MessageViewModel(Options buttons, ButtonTranslations translations, bool usesDetails, Options? defaultButton)
        {
            UsesDetails = usesDetails;
            // Missing translations fall back per button: a null text here leads to the dictionary
            // lookup in AddButton.
            var texts = translations ?? new ButtonTranslations();
            Buttons = new List<MessageButton>();
            AddButton(buttons, defaultButton, Options.Yes, MessageWindowResult.Yes, texts.Yes, "Loc.Common.Yes", "Yes");
            AddButton(buttons, defaultButton, Options.YesToAll, MessageWindowResult.YesToAll, texts.YesToAll, "Loc.Common.YesToAll", "Yes to all");
            AddButton(buttons, defaultButton, Options.No, MessageWindowResult.No, texts.No, "Loc.Common.No", "No");
            AddButton(buttons, defaultButton, Options.NoToAll, MessageWindowResult.NoToAll, texts.NoToAll, "Loc.Common.NoToAll", "No to all");
            AddButton(buttons, defaultButton, Options.Cancel, MessageWindowResult.Cancel, texts.Cancel, "Loc.Common.Cancel", "Cancel");
            AddButton(buttons, defaultButton, Options.Close, MessageWindowResult.Close, texts.Close, "Loc.Common.Close", "Close");
            // Without a default asked for, the first button is the default one.
            if (defaultButton == null && Buttons.Count > 0)
                Buttons[0].IsDefault = true;
            CopyDetailsText = texts.CopyDetails ?? LanguageDictionary.Current.Translate<string>("Loc.Common.CopyDetails", "Content", "Copy details");
        }

        public List<MessageButton> Buttons { get; }

        public bool UsesDetails { get; }

        public MessageWindowResult? Result { get; private set; }

        public string Header
        {
            get { return _header; }
            // Display returns Header, so its change is raised too and a bound window title
            // follows.
            set { _header = value; OnPropertyChanged(); OnPropertyChanged(nameof(Display)); }
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged(); }
        }

        public string Details
        {
            get { return _details; }
            set { _details = value; OnPropertyChanged(); }
        }

        public bool IsDetailsVisible
        {
            get { return _isDetailsVisible; }
            set { _isDetailsVisible = value; OnPropertyChanged(); }
        }

        public string IconUri
        {
            get { return _iconUri; }
            set { _iconUri = value; OnPropertyChanged(); }
        }

        public string CopyDetailsText { get; }

        public override string Display => Header;

        /// <summary>
        /// Copying is disabled when there are no details, and the null guard keeps
        /// Clipboard.SetText from receiving null.
        /// </summary>
        public ICommand CopyDetailsCommand => _copyDetailsCommand ?? (_copyDetailsCommand = new RelayCommand(o => Clipboard.SetText(Details ?? string.Empty), o => !string.IsNullOrEmpty(Details)));

        public ICommand ToggleDetailsCommand => _toggleDetailsCommand ?? (_toggleDetailsCommand = new RelayCommand(o => IsDetailsVisible = !IsDetailsVisible));

        private void AddButton(Options buttons, Options? defaultButton, Options option, MessageWindowResult result, string text, string uid, string fallback)
        {
            // Skips options not in the flag set; for example, buttons = Yes | No (3) gives 3 &
            // Cancel (16) = 0, so no Cancel button is added.
            if ((buttons & option) == 0)
                return;
            // Cancel and Close get IsCancel; IsDefault holds only when defaultButton equals
            // exactly this option.
            Buttons.Add(new MessageButton(this, result)
            {
                Text = text ?? LanguageDictionary.Current.Translate<string>(uid, "Content", fallback),
                IsDefault = defaultButton == option,
                IsCancel = option == Options.Cancel || option == Options.Close
            });
        }

        /// <summary>
        /// Sets Result before calling Close, so anything reacting to the close already sees the
        /// chosen value.
        /// </summary>
        private void Choose(MessageWindowResult result)
        {
            Result = result;
            Close();
        }

        /// <summary>One button of the message dialog.</summary>
        public class MessageButton
        {
            internal MessageButton(MessageViewModel owner, MessageWindowResult result)
            {
                Result = result;
                // The command captures result, so each button reports its own value through the
                // owner's Choose.
                Command = new RelayCommand(o => owner.Choose(result));
            }

            public string Text { get; set; }

            public MessageWindowResult Result { get; }

            public bool IsDefault { get; set; }

            public bool IsCancel { get; set; }

            public ICommand Command { get; }
        }
    }
}

/*
 * Wraps delegates as a WPF ICommand and carries display data for buttons and menus: text, icon
 * path, input gesture, button style, check state and child commands. Every constructor chains into
 * the eight-parameter one, which fills in defaults and looks up the button style in the assembly's
 * resource dictionary. CanExecute consults an optional predicate, and CanExecuteChanged is
 * forwarded to CommandManager.RequerySuggested, so WPF decides when to re-query. Display
 * properties with backing fields raise PropertyChanged when set, so bound controls update.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Common.UI.MVVM
{
    public class RelayCommand : ICommand, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Set once at construction and invoked by Execute with the command parameter.
        /// </summary>
        private readonly Action<object> _execute;
        private InputGesture _inputGesture;
        private string _text;
        private string _iconUri;
        /// <summary>
        /// Holds the Style resolved at construction; it is null when the resource dictionary could
        /// not be loaded or the enum value has no mapping.
        /// </summary>
        private Style _buttonStyle;
        private bool _isCheckable;
        private bool _isChecked;
        #endregion

        #region Properties
        /// <summary>
        /// Public and settable after construction; a null predicate makes CanExecute return true.
        /// Setting it raises no notification, so WPF only re-evaluates it on its next requery.
        /// </summary>
        public Predicate<object> CanExecutePredicate { get; set; }
        /// <summary>
        /// Plain auto-property; changes to it are not reported through PropertyChanged.
        /// </summary>
        public bool ShowButton { get; set; }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Passes no predicate, so the command is always executable.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute,
            canExecute: null,
            subCommands: null
            )
        {
        }

        /// <summary>
        /// Text defaults to an empty string and the style to Default.
        /// </summary>
        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute,
            ObservableCollection<ICommand> subCommands = null)
            : this(
            execute, 
            canExecute,
            string.Empty, 
            subCommands,
            showButton: true
            )
        {
        }

        /// <summary>
        /// Text variant with optional child commands and button visibility; the icon and gesture
        /// stay null and the style is Default.
        /// </summary>
        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            string text,
            ObservableCollection<ICommand> subCommands = null,
            bool showButton = true)
            : this(
            execute, 
            canExecute,
            text, 
            iconUri: null,
            inputGesture: null,
            style: CommandButtonStyle.Default,
            subCommands: subCommands,
            showButton: showButton
            )
        {
        }

        /// <summary>
        /// Style-only variant; the text is empty.
        /// </summary>
        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            CommandButtonStyle style)
            : this(
            execute, 
            canExecute,
            string.Empty, 
            iconUri: null,
            inputGesture: null,
            style: style,
            subCommands: null,
            showButton: true
            )
        {
        }

        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            string text,
            CommandButtonStyle style,
            bool showButton = true)
            : this(
            execute, 
            canExecute,
            text, 
            iconUri: null,
            inputGesture: null,
            style: style,
            subCommands: null,
            showButton: showButton
            )
        {
        }

        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            string text, 
            string iconUri)
            : this(
            execute, 
            canExecute,
            text, 
            iconUri, 
            inputGesture: null,
            style: CommandButtonStyle.Default,
            subCommands: null,
            showButton: true
            )
        {
        }

        /// <summary>
        /// Icon and gesture variant; the style falls back to Default and there are no child
        /// commands.
        /// </summary>
        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            string text, 
            string iconUri, 
            InputGesture inputGesture)
            : this(
            execute, 
            canExecute,
            text, 
            iconUri, 
            inputGesture,
            style: CommandButtonStyle.Default,
            subCommands: null,
            showButton: true
            )
        {
        }

        /// <summary>
        /// Target of every other constructor; a new command starts neither checkable nor checked.
        /// </summary>
        public RelayCommand(
            Action<object> execute, 
            Predicate<object> canExecute, 
            string text, 
            string iconUri, 
            InputGesture inputGesture, 
            CommandButtonStyle style,
            ObservableCollection<ICommand> subCommands = null,
            bool showButton = true)
        {
            this._execute = execute;
            this.CanExecutePredicate = canExecute;
            this._text = text;
            this._iconUri = iconUri;
            this._inputGesture = inputGesture;
            this.SubCommands = subCommands;
            this._isCheckable = false;
            this._isChecked = false;
            this.ShowButton = showButton;
            // Runs on every construction, so the resource dictionary is reloaded each time; the
            // style is null when loading fails.
            this._buttonStyle = TryFetchButtonStyle(style);
        }

        #endregion

        #region Button styles
        /// <summary>
        /// Each value maps to a "ButtonStyle_" resource key, and Default maps to
        /// "ButtonStyle_Standard".
        /// </summary>
        public enum CommandButtonStyle
        {
            Default,
            Add,
            Edit,
            Remove,
            Ok,
            Save,
            Cancel,
            Mini
        }

        /// <summary>
        /// Loads the dictionary by pack URI and maps the enum value to a resource key; for example,
        /// Save gives "ButtonStyle_Save".
        /// </summary>
        private static Style TryFetchButtonStyle(CommandButtonStyle style)
        {
            ResourceDictionary resources;
            try
            {
                resources = (ResourceDictionary)Application.LoadComponent(new Uri("/Common.UI;component/ResourceDictionary.xaml", UriKind.RelativeOrAbsolute));
            }
            catch
            {
                // Any exception from loading is swallowed, which leaves the command without a
                // style instead of failing construction.
                return null;
            }

            switch (style)
            {
                case CommandButtonStyle.Default: return (Style)resources["ButtonStyle_Standard"];
                case CommandButtonStyle.Add: return (Style)resources["ButtonStyle_Add"];
                case CommandButtonStyle.Edit: return (Style)resources["ButtonStyle_Edit"];
                case CommandButtonStyle.Remove: return (Style)resources["ButtonStyle_Remove"];
                case CommandButtonStyle.Ok: return (Style)resources["ButtonStyle_Ok"];
                case CommandButtonStyle.Save: return (Style)resources["ButtonStyle_Save"];
                case CommandButtonStyle.Cancel: return (Style)resources["ButtonStyle_Cancel"];
                case CommandButtonStyle.Mini: return (Style)resources["ButtonStyle_Mini"];
                default: return null;
            }
        }
        #endregion

        #region CanExecute Change
        [DebuggerStepThrough]
        public virtual bool CanExecute(object parameter)
        {
            return this.CanExecutePredicate == null ? true : this.CanExecutePredicate(parameter);
        }


        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested rather than stored here, so
        /// CommandManager.InvalidateRequerySuggested is the way to make bound controls re-query
        /// CanExecute.
        /// </summary>
        public virtual event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion

        #region Execute
        public virtual void Execute(object parameter)
        {
            // Any exception from the delegate propagates to the caller.
            this._execute(parameter);
        }
        #endregion Execute

        #region Misc properties
        /// <summary>
        /// Child commands for nested menus; assigning a new collection raises no PropertyChanged,
        /// though an ObservableCollection reports changes to its own contents.
        /// </summary>
        public ObservableCollection<ICommand> SubCommands { get; set; }

        /// <summary>
        /// In MenuItems etc, the Text item is often displayed.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                this.NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// In MenuItems etc, the Icon item is often displayed.
        /// </summary>
        public string IconUri
        {
            get
            {
                return this._iconUri;
            }
            set
            {
                this._iconUri = value;
                this.NotifyPropertyChanged("IconUri");
            }
        }

        /// <summary>
        /// In MenuItems etc, the InputGesture item is often displayed.
        /// </summary>
        public InputGesture InputGesture
        {
            get
            {
                return this._inputGesture;
            }
            set
            {
                this._inputGesture = value;
                this.NotifyPropertyChanged("InputGesture");
            }
        }

        /// <summary>
        /// Use Button button style
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                return this._buttonStyle;
            }
            set
            {
                this._buttonStyle = value;
                this.NotifyPropertyChanged("ButtonStyle");
            }
        }

        /// <summary>
        /// Auto-property with no change notification; Execute and CanExecute receive their argument
        /// from the caller, not from this property.
        /// </summary>
        public object Parameter
        {
            get;
            set;
        }

        /// <summary>
        /// IsChecked and IsCheckable are independent, and setting IsChecked does not consult
        /// IsCheckable.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                this._isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public bool IsCheckable
        {
            get
            {
                return this._isCheckable;
            }
            set
            {
                this._isCheckable = value;
                NotifyPropertyChanged("IsCheckable");
            }
        }
        #endregion


        #region INotifiers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subclasses may call this for their own properties; each setter here passes its property
        /// name as a literal string.
        /// </summary>
        protected virtual void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifiers

        #region common commands
        /// <summary>
        /// Shared marker instance built when the class is first used, so its style lookup also runs
        /// at that point; its execute does nothing and its predicate always returns true.
        /// </summary>
        public static readonly ICommand MenuSeparator = new RelayCommand(
            o => { return; },                                  // execute does nothing
            o => { return true; },                             
            "(separator)", 
            subCommands: null, 
            showButton: true
            );
        #endregion

    }
}

/*
 * Typed counterpart of RelayCommand: the object-based ICommand members cast their argument to T
 * and forward it to typed overloads, which call the stored delegates. CanExecuteChanged is tied to
 * CommandManager.RequerySuggested, and only Text raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace Common.UI.MVVM
{
    public class RelayCommand<T> : ICommand, INotifyPropertyChanged
    {
        #region Members
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;
        private string _text;
        #endregion

        #region Constructors
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
            : this(execute, canExecute, string.Empty)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute, string text)
        {
            // Rejected at construction, so Execute never invokes a null delegate.
            if(execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
            this._canExecute = canExecute;
            this._text = text;
        }
        #endregion

        #region CanExecute

        public bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException for a parameter of another type, and a null
            // parameter throws when T is a non-nullable value type, for example a
            // RelayCommand<int> bound without a CommandParameter.
            return this.CanExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            this.Execute((T)parameter);
        }

        [DebuggerStepThrough]
        public bool CanExecute(T parameter)
        {
            // With no predicate, the command is always executable.
            return _canExecute == null ? true : _canExecute(parameter);
        }


        /// <summary>
        /// Handlers go straight to CommandManager.RequerySuggested, so WPF, not this instance,
        /// decides when to re-query.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion

        #region Execute
        public void Execute(T parameter)
        {
            _execute(parameter);
        }
        #endregion

        #region Misc properties
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                NotifyPropertyChanged("Text");
            }
        }
        #endregion

        #region INotifiers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Internal, so only code in this assembly can raise the notification.
        /// </summary>
        internal virtual void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifiers

    }
}

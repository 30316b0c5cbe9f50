using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Telerik.Windows.Controls;
using ZALRIRO.Common.Utils;

namespace Common.UITelerik.Classes
{
    /// <summary>
    /// Base of the framework's view models. A property change also raises the properties chained
    /// to it (AddPropertyChain) and, with IsAutoInvalidateEnabled, re-evaluates every command in
    /// Commands. Refresh runs OnRefresh on the thread pool behind RefreshLock and the busy state;
    /// Close asks the hosting dialog to close with DialogResult.
    /// </summary>
    public abstract class ViewModelBaseExtension : Telerik.Windows.Controls.ViewModelBase, IViewModelBaseExtension, IDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _propertyChains = new Dictionary<string, List<string>>();
        private readonly object _busySync = new object();
        private bool _instanceIsBusy;
        private int _busyChildren;
        private int _refreshes;
        private bool? _dialogResult;

        /// <summary>
        /// The context of the thread that made the view model (the UI thread's, in the program);
        /// commands are re-evaluated there, since their buttons live on that thread.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        private readonly int _uiThreadId = Thread.CurrentThread.ManagedThreadId;

        protected readonly IDialogService _dialogService;
        protected readonly ILogWriter _log;
        protected string _text;

        /// <summary>
        /// The commands that InvalidateCommands re-evaluates.
        /// </summary>
        public List<DelegateCommand> Commands { get; } = new List<DelegateCommand>();

        public IViewModelBaseExtension Parent { get; }

        /// <summary>
        /// Held by Refresh (unless called with useLock: false), so refreshes of one view model do
        /// not overlap.
        /// </summary>
        public LockOptions RefreshLock { get; } = new LockOptions(1, 1);

        /// <summary>
        /// Runs Refresh; the views execute it each time they are shown.
        /// </summary>
        public DelegateCommand LoadedCommand { get; }

        /// <summary>
        /// When set, every property change re-evaluates the commands.
        /// </summary>
        public bool IsAutoInvalidateEnabled { get; set; }

        /// <summary>
        /// Properties whose change re-evaluates the commands even without IsAutoInvalidateEnabled.
        /// </summary>
        public List<string> AutoInvalidateProperties { get; } = new List<string>();

        /// <summary>
        /// When set, InvalidateCommands also re-evaluates the parent's commands.
        /// </summary>
        public bool InvalidateParent { get; set; }

        /// <summary>
        /// The view model's caption, e.g. in lists and settings pages.
        /// </summary>
        public virtual string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// The dispatcher of the program's UI thread (the current thread's where there is no
        /// application).
        /// </summary>
        public System.Windows.Threading.Dispatcher MainDispatcher
        {
            get { return System.Windows.Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher; }
        }

        /// <summary>
        /// When set, this view model's busy state also shows on its parent.
        /// </summary>
        public bool SetParentAsBusy { get; set; }

        /// <summary>
        /// Busy by this view model's own work, not by a child's: also while a refresh runs, whether
        /// or not it shows the busy indicator.
        /// </summary>
        public bool InstanceIsBusy => _instanceIsBusy || Volatile.Read(ref _refreshes) > 0;

        /// <summary>
        /// Busy by its own work or by a child that has SetParentAsBusy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (_busySync)
                {
                    return _instanceIsBusy || _busyChildren > 0;
                }
            }
            set
            {
                lock (_busySync)
                {
                    if (_instanceIsBusy == value)
                        return;
                    _instanceIsBusy = value;
                }
                OnPropertyChanged(nameof(IsBusy));
                if (SetParentAsBusy && Parent is ViewModelBaseExtension parent)
                    parent.ChildBusyChanged(value);
            }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));
            }
        }

        /// <summary>
        /// Raised by Close; the window hosting this view model closes.
        /// </summary>
        public event EventHandler RequestClose;

        protected ViewModelBaseExtension() : this(null, null, null)
        {
        }

        protected ViewModelBaseExtension(IViewModelBaseExtension parent, ILogWriterFactory logWriterFactory, IDialogService dialogService)
        {
            Parent = parent;
            _dialogService = dialogService;
            _log = logWriterFactory?.CreateWriter(GetType().Name);
            LoadedCommand = new DelegateCommand(async _ => await Refresh());
        }

        private void ChildBusyChanged(bool busy)
        {
            bool wasBusy, isBusy;
            lock (_busySync)
            {
                wasBusy = _instanceIsBusy || _busyChildren > 0;
                _busyChildren = Math.Max(0, _busyChildren + (busy ? 1 : -1));
                isBusy = _instanceIsBusy || _busyChildren > 0;
            }
            if (wasBusy != isBusy)
            {
                OnPropertyChanged(nameof(IsBusy));
                if (SetParentAsBusy && Parent is ViewModelBaseExtension parent)
                    parent.ChildBusyChanged(isBusy);
            }
        }

        /// <summary>
        /// Makes a change of property also raise each of dependentProperties (and, in turn, their
        /// own chains).
        /// </summary>
        public void AddPropertyChain(string property, params string[] dependentProperties)
        {
            if (!_propertyChains.TryGetValue(property, out var list))
            {
                list = new List<string>();
                _propertyChains[property] = list;
            }
            list.AddRange(dependentProperties.Where(x => !list.Contains(x)));
        }

        public new void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new List<string>(), propertyName);
        }

        public void OnPropertyChangedPublic(string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises propertyName and the properties chained to it; calledProperties holds those
        /// already raised in this round, so a cycle of chains ends. A full refresh raises the
        /// change of every property at once.
        /// </summary>
        public virtual void OnPropertyChanged(List<string> calledProperties, [CallerMemberName] string propertyName = null, bool fullRefresh = false)
        {
            if (fullRefresh || propertyName == null)
            {
                base.OnPropertyChanged((string)null);
            }
            else
            {
                if (calledProperties.Contains(propertyName))
                    return;
                calledProperties.Add(propertyName);

                base.OnPropertyChanged(propertyName);

                if (_propertyChains.TryGetValue(propertyName, out var chained))
                {
                    foreach (var dependent in chained.ToList())
                        OnPropertyChanged(calledProperties, dependent);
                }
            }

            if (IsAutoInvalidateEnabled || (propertyName != null && AutoInvalidateProperties.Contains(propertyName)))
                InvalidateCommands();
        }

        /// <summary>
        /// Replaces the commands that InvalidateCommands re-evaluates.
        /// </summary>
        public void SetCommands(params DelegateCommand[] commands)
        {
            Commands.Clear();
            Commands.AddRange(commands.Where(x => x != null));
        }

        /// <summary>
        /// Asks every command in Commands to re-evaluate whether it can execute.
        /// </summary>
        public virtual void InvalidateCommands()
        {
            if (_uiContext != null && Thread.CurrentThread.ManagedThreadId != _uiThreadId)
            {
                _uiContext.Post(_ => InvalidateCommands(), null);
                return;
            }

            foreach (var command in Commands.ToList())
                command?.InvalidateCanExecute();
            if (InvalidateParent)
                Parent?.InvalidateCommands();
        }

        /// <summary>
        /// The nearest view model up the parent chain (not this one) that is a T; null if none.
        /// </summary>
        public T GetParentOfType<T>() where T : class
        {
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The validation message of the whole view model: that of this[""], which checks every
        /// property.
        /// </summary>
        public virtual string Error
        {
            get { return this[string.Empty]; }
        }

        /// <summary>
        /// The validation message of one property (all properties for an empty name); empty when
        /// valid.
        /// </summary>
        public virtual string this[string columnName]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Empty when value lies within minimum..maximum, else the message saying so.
        /// </summary>
        protected string ValidateInteger(int value, int minimum, int maximum)
        {
            if (value < minimum || value > maximum)
                return string.Format("The value must be between {0} and {1}.", minimum, maximum);
            return string.Empty;
        }

        /// <summary>
        /// Reloads the view model: OnRefresh runs on the thread pool, while IsBusy is set (with
        /// busyIndicator) and RefreshLock is held (with useLock). Then the commands are
        /// re-evaluated, a reset raises every property, and callback runs.
        /// </summary>
        public virtual async Task Refresh(bool busyIndicator = true, bool minorRefresh = false, Action callback = null, bool reset = false, bool useLock = true)
        {
            IDisposable held = useLock ? await RefreshLock.WaitAsync() : null;
            try
            {
                if (busyIndicator)
                    IsBusy = true;
                Interlocked.Increment(ref _refreshes);
                try
                {
                    await Task.Run(() => OnRefresh(minorRefresh));
                }
                finally
                {
                    Interlocked.Decrement(ref _refreshes);
                    if (busyIndicator)
                        IsBusy = false;
                }
            }
            finally
            {
                held?.Dispose();
            }

            if (reset)
                OnPropertyChanged(new List<string>(), null, true);
            InvalidateCommands();
            callback?.Invoke();
        }

        /// <summary>
        /// Loads the view model's data; minorRefresh asks for the lighter reload where a view
        /// model has one.
        /// </summary>
        protected virtual Task OnRefresh(bool minorRefresh)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the hosting window to close; DialogResult is what the dialog returns.
        /// </summary>
        public void Close()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A shallow copy sharing the parent and services.
        /// </summary>
        public virtual IViewModelBaseExtension Clone()
        {
            return (IViewModelBaseExtension)MemberwiseClone();
        }
    }
}

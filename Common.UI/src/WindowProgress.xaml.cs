/*
 * Progress window through which worker code reports work, via the IProgressContext members.
 * UpdateProgress, UpdateStatus and Finish hand their work to the window's dispatcher, so they may
 * be called from any thread, and progress is mirrored on the taskbar button. The worker polls
 * Canceled to learn that the user pressed Cancel. When a force-cancel time is given, pressing
 * Cancel also starts a background task that closes the window after that delay and sets
 * CancelForced. _closeLock and _closing coordinate that task with OnClosing, so the task skips its
 * Close when the window is already closing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using ZALRIRO.Common.Utils;

namespace Common.UI
{
    /// <summary>
    /// Interaction logic for WindowProgress.xaml
    /// </summary>
    public partial class WindowProgress : Window, IProgressContext
    {
        /// <summary>
        /// Defaults to false, so the cancel button is only requested through the last constructor's
        /// argument or the property setter.
        /// </summary>
        public static readonly DependencyProperty IsCancelButtonVisibleProperty =   DependencyProperty.Register("IsCancelButtonVisible", typeof(bool), typeof(WindowProgress), new UIPropertyMetadata(false));

        /// <summary>
        /// Guards _closing, which is shared between the delayed force-cancel task and OnClosing.
        /// </summary>
        object _closeLock = new object();
        bool _canceled = false;
        bool _closing = false;
        /// <summary>
        /// Delay between pressing Cancel and the forced close; null means Cancel only sets
        /// Canceled.
        /// </summary>
        TimeSpan? _forceCancelTime = null;

        public WindowProgress()
        {
            InitializeComponent();
                     
            ButtonCancel.Click += ButtonCancel_Click;
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
            if (Owner == null)
            {
                var owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
                this.Owner = owner;
            }

            // Owner ends up as the application's single active window, or null when none is
            // active; SingleOrDefault throws if more than one window reports IsActive.
            var owner2 = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
            Owner = owner2;
        }

        public WindowProgress(Window owner):this()
        {
            // A null owner falls back to the same active-window lookup.
            if (owner==null)
            {
                owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
            }

            Owner = owner;
        }

        public WindowProgress(Window owner, string title, bool isCancelButtonVisible = false)
            : this(owner, title, title, isCancelButtonVisible)
        {
        }

        public WindowProgress(Window owner, string title, string caption, bool isCancelButtonVisible = false, TimeSpan? forceCancelTime = null)
            : this(owner)
        {
            // A null title is shown as an empty string.
            if (title == null)
                title = string.Empty;
            Title = title;
            LabelCaption.Content = caption;
            IsCancelButtonVisible = isCancelButtonVisible;
            _forceCancelTime = forceCancelTime;
        }

        public bool IsCancelButtonVisible
        {
            get { return (bool)GetValue(IsCancelButtonVisibleProperty); }
            set { SetValue(IsCancelButtonVisibleProperty, value); }
        }

        public void UpdateProgress(double progress)
        {
            // The negated comparison sends negative values and NaN to the indeterminate branch,
            // e.g. -1 shows a marquee bar; Invoke blocks the caller until the UI has updated.
            if (!(progress >= 0))
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action<object>(a =>
                {
                    this.ProgressBar.SetValue(System.Windows.Controls.ProgressBar.IsIndeterminateProperty, true);
                    TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
                }), null);
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                   new Action<object>(a =>
                {
                    this.ProgressBar.SetValue(System.Windows.Controls.ProgressBar.IsIndeterminateProperty, false);
                    this.ProgressBar.SetValue(System.Windows.Controls.ProgressBar.ValueProperty, progress);
                    TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    // The taskbar takes a fraction from 0 to 1 while the bar takes a percentage,
                    // so 50 becomes 0.5.
                    TaskbarItemInfo.ProgressValue = progress / 100;
                }), null);
        }

        public void UpdateStatus(string status)
        {
            // BeginInvoke queues the change and returns at once, so status text may appear after
            // the caller continues.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action<object>(a =>
                {
                    this.TextBlockStatus.SetValue(System.Windows.Controls.TextBlock.TextProperty, status);
                }), null);
        }

        public void Finish()
        {
            // Close is queued onto the UI thread, so Finish can be called from a worker thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action<object>(a =>
                {
                    Close();
                }), null);
        }


        public bool Canceled
        {
            get { return _canceled; }
        }

        public bool CancelForced
        {
            get;
            private set;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)

        {
            // Canceled is only a flag; the work stops only if the worker polls it.
            _canceled = true;           
            ButtonCancel.IsEnabled = false;

            if (_forceCancelTime.HasValue)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // Sleeps on a thread-pool thread for the whole delay; the delay is
                        // truncated to whole milliseconds.
                        Thread.Sleep((int)_forceCancelTime.Value.TotalMilliseconds);
                        Monitor.Enter(_closeLock);
                        // If OnClosing has already marked the window as closing, no forced close
                        // happens.
                        if (!_closing)
                        {
                            Monitor.Exit(_closeLock);
                            // Set before Close, so CancelForced already reads true while the
                            // window is closing.
                            CancelForced = true;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    try
                                    {
                                        // Any exception from closing is swallowed, for example
                                        // when the window has already closed.
                                        Close();                                        
                                    }
                                    catch { }
                                });
                        }


                    });

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // _closing is set under the lock so that a pending force-cancel task sees it and does
            // not close again.
            Monitor.Enter(_closeLock);
            lock (_closeLock)
            {
                _closing = true;
                Monitor.Exit(_closeLock);

                base.OnClosing(e);

                // Hands focus back to the owner window, if any.
                if (Owner != null)
                {
                    Owner.Focus();
                    Owner.Activate();
                }
            }
        }
    }
}

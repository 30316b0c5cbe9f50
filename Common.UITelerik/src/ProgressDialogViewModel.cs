/*
 * Drives a progress dialog from a ProgressData object, mirroring its progress fraction, status
 * text and finished state, with one child view model per sub-progress. SetProgressData copies the
 * current state first and then subscribes to ProgressChanged and to the sub-progress collection.
 * Each child is built with sub-progress bars hidden and subscribes to its own ProgressData, so
 * nested progress is mirrored recursively. When the data reports it is finished, Finish queues
 * Close once. Canceled, CancelForced and IsCancelButtonVisible always return false.
 */
using System.Linq;
using System.Collections.Specialized;

using Telerik.Windows.Controls;
using Common.UI.Collections;
using Common.Utils.Misc;

using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils;

namespace Common.UITelerik.Dialogs
{    
    public class ProgressDialogViewModel : ViewModelBaseExtension, IProgressContext
    {
        private const int MaxSubProgresses = 5;
        private bool _closed;
        
        private double _progressValue;
        
        private string _status;
        private bool _isIndeterminate;
        private ObservableCollectionEx<ProgressDialogViewModel> _subProgresses;
        private bool _subProgressBarsVisible;

        public bool SubProgressBarsVisible
        {
            get { return _subProgressBarsVisible; }
            set
            {
                _subProgressBarsVisible = value;
                OnPropertyChanged(nameof(SubProgressBarsVisible));
            }
        }

        public bool Canceled
        {
            get { return false; }
        }

        public bool IsCancelButtonVisible
        {
            get { return false; }
        }

        public ObservableCollectionEx<ProgressDialogViewModel> SubProgresses
        {
            get { return _subProgresses; }
            set
            {
                _subProgresses = value;
                OnPropertyChanged(nameof(SubProgresses));
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                _isIndeterminate = value;
                OnPropertyChanged(nameof(IsIndeterminate));
            }
        }
        public bool CancelForced
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Finish holds this lock while it checks and sets _closed, so calls racing from different
        /// threads queue only one Close.
        /// </summary>
        private LockOptions _closedLock = new LockOptions(1, 1);

        /// <summary>
        /// Starts indeterminate until progress data reports a positive Max; the flag is stored
        /// without a change notification.
        /// </summary>
        public ProgressDialogViewModel(bool subProgressBarsVisible)
        {
            IsIndeterminate = true;

            _subProgressBarsVisible = subProgressBarsVisible;
        }

        public ProgressDialogViewModel(bool subProgressBarsVisible, ProgressData progress) : this(subProgressBarsVisible)
	    {
            // Set before SetProgressData, so the bar is determinate from the start even if Max is
            // zero.
            IsIndeterminate = false;
            SetProgressData(progress);
	    }

        public void Finish()
        {
            using (_closedLock.Wait())
            {
                if (!_closed)
                {
                    _closed = true;
                    // BeginInvoke runs Close through the application's dispatcher whichever thread
                    // called Finish, without waiting for it.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Close();
                    }));
                }
            }
            
        }

        public void UpdateProgress(double progress)
        {
            ProgressValue = progress;
        }

        public void UpdateStatus(string newStatus)
        {
            Status = newStatus;
        }

        public void SetProgressData(ProgressData progress)
        {
            ProgressData_ProgressChanged(progress);
            SubProgresses_CollectionChanged(progress.SubProgresses, null);

            progress.ProgressChanged += ProgressData_ProgressChanged;
            progress.SubProgresses.CollectionChanged += SubProgresses_CollectionChanged;
        }

        private void SubProgresses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The whole list is rebuilt on every change: a collection going from three to four
            // entries yields four new child view models. Senders of any other type are ignored.
            if (sender is System.Collections.ObjectModel.ObservableCollection<ProgressData> progressList)
            {
                SubProgresses = new ObservableCollectionEx<ProgressDialogViewModel>(progressList.Select((x) => { return new ProgressDialogViewModel(false, x); }));
            }
        }

        private void ProgressData_ProgressChanged(ProgressData progress)
        {
            if (progress.Max > 0 && IsIndeterminate)
                IsIndeterminate = false;

            // Progress is scaled by 100, so a value of 0.25 shows as 25.
            UpdateProgress(progress.Progress * 100);

            // A top-level dialog showing sub-bars shows its own status; children and dialogs
            // without sub-bars show the innermost status instead.
            UpdateStatus(_subProgressBarsVisible ? progress.StatusText : progress.InnermostStatusText);

            if (progress.IsFinished)
                Finish();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Common.Utils.Misc
{
    /// <summary>
    /// Progress of a piece of work: Current of Max steps, a status text, and sub-progresses that
    /// each stand for a number of this one's steps. When a sub-progress finishes, its steps are
    /// added to Current. Every change raises ProgressChanged here and on each parent.
    /// </summary>
    public class ProgressData
    {
        private readonly object _sync = new object();
        private int _max;
        private int _current;
        private string _statusText;
        private bool _isFinished;
        private ProgressData _parent;
        private int _sizeInParent;

        public ProgressData()
            : this(0)
        {
        }

        public ProgressData(int max, int current = 0, string statusText = null)
        {
            _max = max;
            _current = current;
            _statusText = statusText;
            SubProgresses = new ObservableCollection<ProgressData>();
        }

        public event Action<ProgressData> ProgressChanged;

        public ObservableCollection<ProgressData> SubProgresses { get; }

        public int Max
        {
            get => _max;
            set
            {
                _max = value;
                OnProgressChanged();
            }
        }

        public int Current => _current;

        public bool IsFinished => _isFinished;

        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnProgressChanged();
            }
        }

        /// <summary>
        /// The status of the last running sub-progress that has one, at any depth; else this one's.
        /// </summary>
        public string InnermostStatusText
        {
            get
            {
                foreach (var sub in SubProgressesSnapshot().Reverse())
                {
                    var text = sub.InnermostStatusText;
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                }
                return StatusText;
            }
        }

        /// <summary>
        /// The done share, 0..1: Current plus the done share of each running sub-progress times
        /// its steps, over Max. A finished progress is 1; one without steps is 0.
        /// </summary>
        public double Progress
        {
            get
            {
                if (_isFinished)
                {
                    return 1;
                }
                if (_max <= 0)
                {
                    return 0;
                }
                var done = _current + SubProgressesSnapshot().Sum(x => x._sizeInParent * x.Progress);
                return Math.Max(0, Math.Min(1, done / _max));
            }
        }

        public void AddProgress(int steps, string statusText = null)
        {
            lock (_sync)
            {
                _current += steps;
                if (statusText != null)
                {
                    _statusText = statusText;
                }
            }
            OnProgressChanged();
        }

        /// <summary>
        /// Starts a sub-progress of max steps that stands for size of this one's steps.
        /// </summary>
        public ProgressData StartSubProgress(int size = 1, int max = 0, string statusText = null)
        {
            var sub = new ProgressData(max, 0, statusText)
            {
                _parent = this,
                _sizeInParent = size
            };
            lock (_sync)
            {
                SubProgresses.Add(sub);
            }
            OnProgressChanged();
            return sub;
        }

        /// <summary>
        /// Sets Max to cover the items and counts one step after each item is handled.
        /// </summary>
        public IEnumerable<T> LoopCollection<T>(IEnumerable<T> items)
        {
            var list = items.ToList();
            Max = _current + list.Count;
            foreach (var item in list)
            {
                yield return item;
                AddProgress(1);
            }
        }

        /// <summary>
        /// Sets Max to cover the items and hands each item out with a sub-progress of
        /// subProgressMax steps standing for one step; the sub-progress is finished when the
        /// next item is asked for.
        /// </summary>
        public IEnumerable<(T Item, ProgressData Progress)> LoopCollectionWithNewSubProgresses<T>(IEnumerable<T> items, int subProgressMax)
        {
            var list = items.ToList();
            Max = _current + list.Count;
            foreach (var item in list)
            {
                var sub = StartSubProgress(1, subProgressMax);
                yield return (item, sub);
                sub.Finish();
            }
        }

        /// <summary>
        /// Marks the work done. A sub-progress leaves its parent's list and adds its steps to the
        /// parent's Current. A second call does nothing.
        /// </summary>
        public void Finish()
        {
            lock (_sync)
            {
                if (_isFinished)
                {
                    return;
                }
                _isFinished = true;
                if (_current < _max)
                {
                    _current = _max;
                }
            }
            ProgressChanged?.Invoke(this);

            var parent = _parent;
            if (parent != null)
            {
                lock (parent._sync)
                {
                    parent.SubProgresses.Remove(this);
                    parent._current += _sizeInParent;
                }
                parent.OnProgressChanged();
            }
        }

        private ProgressData[] SubProgressesSnapshot()
        {
            lock (_sync)
            {
                return SubProgresses.ToArray();
            }
        }

        private void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this);
            _parent?.OnProgressChanged();
        }
    }
}

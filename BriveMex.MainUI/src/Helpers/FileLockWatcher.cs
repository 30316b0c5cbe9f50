/*
 * A timer polls the watched paths once a second on a thread-pool thread. A path counts as released
 * only after it was first seen locked and then seen free again. AddFile and the timer callback
 * share the path dictionary under _sync. The timer runs only while paths remain, and the callbacks
 * run after the lock is let go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// Watches files handed to an editing program: once a file has been locked by the program and
    /// is free again (the program closed it), fileReleased is called with its path on the
    /// application's thread, and the file is no longer watched.
    /// </summary>
    public class FileLockWatcher : IDisposable
    {
        private const int PollInterval = 1000;

        private readonly Action<string> _fileReleased;
        private readonly Dictionary<string, bool> _files = new Dictionary<string, bool>(); // path -> has been seen locked
        private readonly object _sync = new object();
        private readonly Timer _timer;

        public FileLockWatcher(Action<string> fileReleased)
        {
            _fileReleased = fileReleased;
            // Created stopped; AddFile starts it.
            _timer = new Timer(_ => Poll(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public void AddFile(string filePath)
        {
            lock (_sync)
            {
                // Adding a path again resets its seen-locked flag, so it must be seen locked anew
                // before it can be reported.
                _files[filePath] = false;
                _timer.Change(PollInterval, PollInterval);
            }
        }

        private void Poll()
        {
            List<string> released = new List<string>();
            lock (_sync)
            {
                // The keys are copied because entries are removed inside the loop.
                foreach (var filePath in _files.Keys.ToList())
                {
                    // A deleted file is dropped without a callback.
                    if (!File.Exists(filePath))
                    {
                        _files.Remove(filePath);
                        continue;
                    }

                    // A file not yet locked keeps false, so it is not reported as released before
                    // the program has opened it.
                    if (IsLocked(filePath))
                    {
                        _files[filePath] = true;
                    }
                    else if (_files[filePath])
                    {
                        _files.Remove(filePath);
                        released.Add(filePath);
                    }
                }

                // Polling stops when nothing is left; the next AddFile restarts it.
                if (_files.Count == 0)
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            // Runs outside the lock: Invoke waits for the UI thread, and a UI thread waiting in
            // AddFile for the lock would otherwise deadlock.
            foreach (var filePath in released)
            {
                // With no WPF application, the callback runs on the timer thread.
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                if (dispatcher != null)
                    dispatcher.Invoke(() => _fileReleased(filePath));
                else
                    _fileReleased(filePath);
            }
        }

        private static bool IsLocked(string filePath)
        {
            try
            {
                // Exclusive read-write access fails while another process holds the file open.
                // Either exception below counts as locked.
                using (new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}

using System;
using System.Windows.Input;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Shows the given cursor over the whole application until disposed, then restores the cursor
    /// that was overriding before (nested uses unwind in order).
    /// </summary>
    public class OverrideCursor : IDisposable
    {
        private readonly Cursor _previous;
        private bool _disposed;

        public OverrideCursor(Cursor cursor)
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            Mouse.OverrideCursor = _previous;
        }
    }
}

using System;
using System.Windows.Input;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// Wait Cursor using statement
    /// </summary>
    /// <example>
    /// using(new WaitCursor())
    /// {
    ///    dataGrid1.ItemsSource = ...
    /// } // Cursor is automatically restored
    /// </example>    
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public WaitCursor()
        {
            // Keeping the previous override lets nested instances restore correctly when disposed
            // in reverse order.
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            // This restores the saved cursor even when called more than once.
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}

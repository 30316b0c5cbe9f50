/*
 * Carries the visibility a column has just taken, as raised by DataGridTemplateColumnEx's
 * VisibilityChanged event.
 */
using System;
using System.Windows;

namespace Common.UI.Controls
{
    /// <summary>
    /// A column's new visibility.
    /// </summary>
    public class VisibilityChangedEventArgs : EventArgs
    {
        public VisibilityChangedEventArgs(Visibility visibility)
        {
            Visibility = visibility;
        }

        public Visibility Visibility { get; }
    }
}

using System;
using System.Windows;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// One column of the price grid: the row property it shows and how.
    /// </summary>
    public interface IColumnDescription
    {
        string Header { get; set; }

        string PropertyPath { get; set; }

        /// <summary>
        /// Path of the row's hierarchy level, used for indentation; empty for none.
        /// </summary>
        string Level { get; set; }

        TextAlignment Alignment { get; set; }

        string StringFormat { get; set; }

        bool ShowAsCheckbox { get; set; }

        bool Hidable { get; set; }

        bool IsHidden { get; set; }

        event EventHandler ColumnHidden;

        event EventHandler ColumnShown;
    }
}

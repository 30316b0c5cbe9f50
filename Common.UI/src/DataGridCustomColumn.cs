using System;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Common.UI
{
    /// <summary>
    /// A column that CustomDataGrid generates for one of its custom field values: the value's type,
    /// its path inside the value, and (optionally) the path of the text shown for it.
    /// </summary>
    public class DataGridCustomColumn
    {
        public object Header { get; set; }

        /// <summary>The value's type: strings get a text column, others a template column.</summary>
        public Type Type { get; set; }

        /// <summary>Path inside the custom field value; null uses the value itself.</summary>
        public string ValuePath { get; set; }

        /// <summary>Whether the cell shows a display member instead of the value.</summary>
        public bool HasDisplayMember { get; set; }

        public string DisplayMemberPath { get; set; }

        public bool IsReadOnly { get; set; }

        public DataGridLength? Width { get; set; }

        /// <summary>Gives the generated column this column's header, read-only state and width.</summary>
        public virtual void AlterColumn(DataGridColumn column)
        {
            column.Header = Header ?? string.Empty;
            column.IsReadOnly = IsReadOnly;
            if (Width.HasValue)
                column.Width = Width.Value;
        }
    }
}

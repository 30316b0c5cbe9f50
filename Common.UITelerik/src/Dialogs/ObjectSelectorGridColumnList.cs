using System;
using System.Collections.Generic;
using Common.UITelerik.Classes;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// The columns of an ObjectSelectorGrid after its select column. Column i shows
    /// CustomColumnValues[i] of each row, which the column's value getter fills from the row's
    /// object.
    /// </summary>
    public class ObjectSelectorGridColumnList : List<RadGridViewCustomColumn>
    {
        private readonly List<Func<object, object>> _valueGetters = new List<Func<object, object>>();

        /// <summary>
        /// Adds a column showing what valueGetter gives for a row's object.
        /// </summary>
        protected void AddColumn(string header, bool isReadOnly, Func<object, object> valueGetter)
        {
            Add(new RadGridViewCustomColumn
            {
                Header = header,
                ValuePath = "CustomColumnValues[" + Count + "]",
                IsReadOnly = isReadOnly
            });
            _valueGetters.Add(valueGetter);
        }

        /// <summary>
        /// The value of each column for the row object, in column order.
        /// </summary>
        public List<object> GetValues(object rowObject)
        {
            var values = new List<object>();
            foreach (var getter in _valueGetters)
                values.Add(getter(rowObject));
            return values;
        }
    }
}

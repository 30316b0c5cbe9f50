using System;
using System.Linq.Expressions;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// The columns of an ObjectSelectorGrid whose rows hold T objects.
    /// </summary>
    public class ObjectSelectorGridColumnList<T> : ObjectSelectorGridColumnList
    {
        /// <summary>
        /// Adds a column of the property; valueSelector, when given, gives the value shown
        /// instead. A column the user may edit is added with isReadOnly false.
        /// </summary>
        public void Add(Expression<Func<T, object>> property, string header, bool isReadOnly = true, Func<T, object> valueSelector = null)
        {
            Func<T, object> getter = valueSelector ?? property.Compile();
            AddColumn(header, isReadOnly, x => getter((T)x));
        }
    }
}

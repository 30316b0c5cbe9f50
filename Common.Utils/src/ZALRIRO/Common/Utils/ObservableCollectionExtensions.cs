using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZALRIRO.Common.Utils
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order (each raising its own change).
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}

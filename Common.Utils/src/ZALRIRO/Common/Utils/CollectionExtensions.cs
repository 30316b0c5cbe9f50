using System.Collections.Generic;

namespace ZALRIRO.Common.Utils
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one through the collection's own Add, so collections that
        /// do work on Add (join collections, observable collections) see each item.
        /// </summary>
        public static void AddRangeCustom<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

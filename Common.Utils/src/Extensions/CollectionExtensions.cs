using System.Collections.Generic;

namespace Common.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items to any collection, as List.AddRange does for lists.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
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

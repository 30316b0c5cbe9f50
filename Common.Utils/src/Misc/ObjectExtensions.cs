using System.Collections.Generic;
using System.Linq;

namespace Common.Utils.Misc
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when value equals one of values (SQL's IN).
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values != null && values.Contains(value, EqualityComparer<T>.Default);
        }
    }
}

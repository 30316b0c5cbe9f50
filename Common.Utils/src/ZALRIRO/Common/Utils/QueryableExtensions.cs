using System.Linq;

namespace ZALRIRO.Common.Utils
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Runs the query and drops the rows. Used for its side effect: the context tracks and
        /// fixes up what the query loads (includes included).
        /// </summary>
        public static void Execute<T>(this IQueryable<T> query)
        {
            using (var enumerator = query.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                }
            }
        }
    }
}

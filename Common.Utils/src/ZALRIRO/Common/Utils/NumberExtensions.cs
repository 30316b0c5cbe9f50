/*
 * Extension methods that test doubles and nullable doubles for being present and finite, and turn
 * any other value into 0 or null. Each nullable overload checks HasValue and then calls the plain
 * double overload, so the NaN and infinity rule lives in one place.
 */
namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// An actual number is a value that is there and finite: not null, NaN or an infinity.
    /// </summary>
    public static class NumberExtensions
    {
        public static bool IsActualNumber(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public static bool IsActualNumber(this double? value)
        {
            return value.HasValue && value.Value.IsActualNumber();
        }

        public static double GetActualNumberOrZero(this double value)
        {
            return value.IsActualNumber() ? value : 0;
        }

        public static double GetActualNumberOrZero(this double? value)
        {
            // value.Value is read only after IsActualNumber has proved HasValue, so a null gives 0
            // without throwing; NaN also gives 0.
            return value.IsActualNumber() ? value.Value : 0;
        }

        public static double? GetActualNumberOrNull(this double value)
        {
            // The (double?) cast gives both branches of the conditional the same nullable type.
            return value.IsActualNumber() ? value : (double?)null;
        }

        public static double? GetActualNumberOrNull(this double? value)
        {
            return value.IsActualNumber() ? value : null;
        }
    }
}

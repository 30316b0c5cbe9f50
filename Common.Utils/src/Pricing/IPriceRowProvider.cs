using System.Collections.Generic;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// Supplies the price grid with its columns and rows.
    /// </summary>
    public interface IPriceRowProvider
    {
        /// <summary>
        /// The rows last generated; null before the first GenerateRows.
        /// </summary>
        IEnumerable<IPriceRow> Rows { get; }

        /// <summary>
        /// Row property the grid groups by; none when empty.
        /// </summary>
        string GroupPropertyName { get; }

        IEnumerable<IPriceRow> GenerateRows();

        IEnumerable<IColumnDescription> GetColumns();

        /// <summary>
        /// Refreshes every row, so derived cells show current values.
        /// </summary>
        void Refresh();

        void Save();
    }
}

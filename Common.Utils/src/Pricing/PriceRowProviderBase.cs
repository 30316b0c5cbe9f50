using System.Collections.Generic;
using System.Linq;

namespace Common.Utils.Pricing
{
    public abstract class PriceRowProviderBase : IPriceRowProvider
    {
        public IEnumerable<IPriceRow> Rows { get; protected set; }

        public virtual string GroupPropertyName => null;

        public abstract IEnumerable<IPriceRow> GenerateRows();

        public abstract IEnumerable<IColumnDescription> GetColumns();

        /// <summary>
        /// Rows refresh in ascending RefreshOrder, so totals read refreshed rows.
        /// </summary>
        public virtual void Refresh()
        {
            if (Rows == null)
            {
                return;
            }
            foreach (var row in Rows.OrderBy(x => x.RefreshOrder).ToList())
            {
                row.Refresh();
            }
        }

        /// <summary>
        /// Nothing is stored by default.
        /// </summary>
        public virtual void Save()
        {
        }
    }
}

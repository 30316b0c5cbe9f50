namespace Common.Utils.Pricing
{
    /// <summary>
    /// A row of the price grid. Rows are grouped for totals: a total row sums the rows whose
    /// TotalGroupScope equals its TotalForGroup.
    /// </summary>
    public interface IPriceRow
    {
        IPriceRowProvider PriceRowProvider { get; }

        IPriceRow Parent { get; }

        IPriceCellValue<string> Header { get; }

        IPriceCellValue<double?> InitialPrice { get; }

        IPriceCellValue<double?> FactoryDiscount { get; }

        IPriceCellValue<double?> FactoryMoney { get; }

        IPriceCellValue<double?> CostPrice { get; }

        IPriceCellValue<double?> Multiplier1 { get; }

        IPriceCellValue<double?> Multiplier2 { get; }

        IPriceCellValue<double?> ProfitPercent { get; }

        IPriceCellValue<double?> ProfitMoney { get; }

        IPriceCellValue<double?> PriceWithProfit { get; }

        IPriceCellValue<double?> DiscountedPrice { get; }

        IPriceCellValue<double?> Subtotal { get; }

        IPriceCellValue<double?> Total { get; }

        /// <summary>
        /// The total as the grid shows and edits it.
        /// </summary>
        IPriceCellValue<double?> DisplayTotal { get; }

        bool IsBold { get; set; }

        bool IsSelected { get; set; }

        bool IsAdjustable { get; set; }

        bool IsEditable { get; set; }

        bool IsReadOnly { get; set; }

        string BackgroundColor { get; set; }

        string Tag { get; set; }

        int RefreshOrder { get; set; }

        string TotalForGroup { get; set; }

        string TotalGroupScope { get; set; }

        void Refresh();

        bool IsPropertyEditable(string property);
    }
}

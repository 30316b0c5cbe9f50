namespace Common.Utils.Pricing
{
    /// <summary>
    /// A total row: a subtotal whose initial price, cost price and price with profit columns can
    /// each be shown or left empty.
    /// </summary>
    public class PriceRowTotal : PriceRowSubtotal
    {
        private bool _showCostPrice;
        private bool _showInitialPrice;
        private bool _showPriceWithProfit;

        public PriceRowTotal(IPriceRowProvider priceRowProvider, string header)
            : base(priceRowProvider, header)
        {
            InitialPrice = Shown(InitialPrice, () => ShowInitialPrice);
            CostPrice = Shown(CostPrice, () => ShowCostPrice);
            PriceWithProfit = Shown(PriceWithProfit, () => ShowPriceWithProfit);
        }

        public bool ShowCostPrice
        {
            get => _showCostPrice;
            set
            {
                _showCostPrice = value;
                CostPrice.TriggerNotifyValueChanged();
            }
        }

        public bool ShowInitialPrice
        {
            get => _showInitialPrice;
            set
            {
                _showInitialPrice = value;
                InitialPrice.TriggerNotifyValueChanged();
            }
        }

        public bool ShowPriceWithProfit
        {
            get => _showPriceWithProfit;
            set
            {
                _showPriceWithProfit = value;
                PriceWithProfit.TriggerNotifyValueChanged();
            }
        }

        /// <summary>
        /// The cell's value while show gives true, else null; a hidden cell is read-only.
        /// </summary>
        private static GenericPriceCellValue<double?> Shown(IPriceCellValue<double?> cell, System.Func<bool> show)
        {
            return new GenericPriceCellValue<double?>(
                () => show() ? cell.Value : null,
                value => cell.Value = value,
                () => !show() || cell.IsReadOnly);
        }
    }
}

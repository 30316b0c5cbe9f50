/*
 * Builds a price row whose total is derived from an initial price and a factory discount
 * percentage. The total can also be edited directly, in which case the discount is solved back
 * from it. The three live cells share _initialPrice, _factoryDiscount and the base row's _total.
 * Each setter recomputes the dependent field before calling PriceRowProvider.Refresh so the rest
 * of the table updates. The remaining numeric cells are read-only.
 */
using ZALRIRO.Common.Utils;

namespace Common.Utils.Pricing
{
    public class PriceRowAdditional : PriceRowBase
    {
        private double? _factoryDiscount;
        private double? _initialPrice;

        public PriceRowAdditional(IPriceRowProvider priceRowProvider, string? header = null) 
            : base(priceRowProvider)
        {
            Header.Value = header ?? string.Empty;

            Multiplier1 = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };
            Multiplier2 = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            InitialPrice = FactoryDiscount = new GenericPriceCellValue<double?>(
                getter: () => _initialPrice.GetActualNumberOrZero(),
                setter: value =>
                {
                    _initialPrice = value;
                    // Total = price × (1 − discount/100): an initial price of 200 with a discount
                    // of 10 gives 180.
                    _total = _initialPrice * (1 - _factoryDiscount.GetActualNumberOrZero() / 100);

                    PriceRowProvider.Refresh();
                },
                isReadOnlyFunc: () => true);

            FactoryDiscount = new GenericPriceCellValue<double?>(
                getter: () => _factoryDiscount.GetActualNumberOrZero(),
                setter: value =>
                {
                    _factoryDiscount = value;
                    _total = InitialPrice.Value * (1 - _factoryDiscount.GetActualNumberOrZero() / 100);

                    PriceRowProvider.Refresh();
                },
                isReadOnlyFunc: () => false);

            Total = new GenericPriceCellValue<double?>(
                getter: () => _total,
                setter: value =>
                {
                    // Returning on an unchanged total skips recomputing the discount and
                    // refreshing the provider again.
                    if (_total == value)
                        return;

                    // Solves the discount from the new total: with an initial price of 200, a
                    // total of 150 gives 100 × (1 − 150/200) = 25.
                    _factoryDiscount = 100 * (1 - value / _initialPrice);

                    _total = value;

                    PriceRowProvider.Refresh();
                },
                isReadOnlyFunc: () => false);

            FactoryMoney = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            PriceWithProfit = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            DiscountedPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            CostPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            ProfitMoney = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            ProfitPercent = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };
        }

        public override bool IsPropertyEditable(string property)
        {
            // Total accepts edits on this row type; selection follows IsAdjustable, and every
            // other property defers to the base rule.
            if (property == nameof(Total) || property == nameof(DisplayTotal))
                return true;

            if (property == nameof(IsSelected))
                return IsAdjustable;

            return base.IsPropertyEditable(property);
        }
    }
}

/*
 * Gives a price row storage of its own: the constructor fills every price column with a new
 * PriceCellDoubleValue, so values are set on this row instead of being computed from other rows.
 */
namespace Common.Utils.Pricing
{
    /// <summary>
    /// A row that holds its own values: every number cell starts empty and editable.
    /// </summary>
    public class PriceRowStandard : PriceRowBase
    {
        public PriceRowStandard(IPriceRowProvider priceRowProvider)
            : base(priceRowProvider)
        {
            InitialPrice = new PriceCellDoubleValue();
            FactoryDiscount = new PriceCellDoubleValue();
            FactoryMoney = new PriceCellDoubleValue();
            CostPrice = new PriceCellDoubleValue();
            Multiplier1 = new PriceCellDoubleValue();
            Multiplier2 = new PriceCellDoubleValue();
            ProfitPercent = new PriceCellDoubleValue();
            ProfitMoney = new PriceCellDoubleValue();
            PriceWithProfit = new PriceCellDoubleValue();
            DiscountedPrice = new PriceCellDoubleValue();
            // Subtotal is the one cell created read-only here, so unlike the other columns it
            // cannot be edited.
            Subtotal = new PriceCellDoubleValue { IsReadOnly = true };
            Total = new PriceCellDoubleValue();
        }
    }
}

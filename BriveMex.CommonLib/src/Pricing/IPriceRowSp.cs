/*
 * Exposes five pricing cells of a row: two discounts, sale profit as a percent and as money, and
 * the suggested price.
 */
using Common.Utils.Pricing;

namespace BriveMex.CommonLib.Pricing
{
    public interface IPriceRowSp
    {
        PriceRowCell PurchaseDiscountPercent { get; }
        PriceRowCell SaleDiscountPercent { get; }
        PriceRowCell SaleProfitPercent { get; }
        PriceRowCell SaleProfitMoney { get; }
        PriceRowCell SuggestedPrice { get; }
    }
}

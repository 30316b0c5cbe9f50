namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// The columns of the pricing grid. The parts use two sets of names for the same columns;
    /// each pair below is one column.
    /// </summary>
    public enum PricingColumnType
    {
        UnitCostPrice = 0,
        PriceListPrice = UnitCostPrice,
        PurchaseDiscountPercent = 1,
        TotalPriceWithoutDiscount = 2,
        ConstructionPrice = TotalPriceWithoutDiscount,
        CoefficientWithoutDiscount = 3,
        KAT = CoefficientWithoutDiscount,
        Profit = 4,
        GrossProfitPercent = Profit,
        ProfitInMoney = 5,
        GrossProfitMoney = ProfitInMoney,
        TotalPriceWithProfit = 6,
        SuggestedPrice = TotalPriceWithProfit,
        SalesDiscount = 7,
        SaleDiscountPercent = SalesDiscount,
        BriveMexfit = 8,
        SaleGrossProfitPercent = BriveMexfit,
        BriveMexfitInMoney = 9,
        SaleGrossProfitMoney = BriveMexfitInMoney,
        TotalPrice = 10,
        SellPrice = TotalPrice,
    }
}

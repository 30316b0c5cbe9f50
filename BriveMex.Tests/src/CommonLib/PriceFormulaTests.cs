/*
 * Checks the static price formulas on PriceRow. Gross profit is a margin on the selling price, so
 * every route between cost, price, profit, percent and multiplier must agree, and discounts remove
 * a percent of their base. A null factor gives null for percent-based results but zero for a
 * multiplier.
 */
using BriveMex.CommonLib.Pricing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class PriceFormulaTests
    {
        [TestMethod]
        public void GrossProfitIsAMarginOnThePriceWhicheverRouteGivesIt()
        {
            // Cost 100 with a 20 % margin sells at 125: markup 1.25, profit 25.
            Assert.AreEqual(125, PriceRow.CalculatePriceFromGrossProfitPercent(100, 20).Value, 1e-9);
            Assert.AreEqual(1.25, PriceRow.CalculateMultiplierFromGrossProfitPercent(20).Value, 1e-9);
            // The margin is measured on the price: 25 of 125 is 20 %, even though 25 is 25 % of
            // the cost.
            Assert.AreEqual(20, PriceRow.CalculateGrossProfitPercentFromResultPrice(100, 125).Value, 1e-9);
            Assert.AreEqual(20, PriceRow.CalculateGrossProfitPercentFromGrossProfit(100, 25).Value, 1e-9);
            Assert.AreEqual(20, PriceRow.CalculateGrossProfitPercentFromMultiplier(1.25).Value, 1e-9);
            Assert.AreEqual(1.25, PriceRow.CalculateMultiplierFromGrossProfit(100, 25).Value, 1e-9);
            Assert.AreEqual(25, PriceRow.CalculateGrossProfitFromResultPrice(100, 125), 1e-9);
        }

        [TestMethod]
        public void DiscountsTakeAPercentOffTheirBasePrice()
        {
            Assert.AreEqual(80, PriceRow.CalculateCostPriceFromDiscountPercent(100, 20).Value, 1e-9);
            Assert.AreEqual(20, PriceRow.CalculateDiscountPercentFromResultPrice(100, 80), 1e-9);
            // 10 % off 125 leaves 112.5.
            Assert.AreEqual(112.5, PriceRow.CalculatePriceFromDiscountPercent(125, 10).Value, 1e-9);
        }

        [TestMethod]
        public void AMissingFactorGivesNoPriceForPercentsButZeroForTheMultiplier()
        {
            Assert.IsNull(PriceRow.CalculatePriceFromGrossProfitPercent(100, null));
            Assert.IsNull(PriceRow.CalculateCostPriceFromDiscountPercent(100, null));
            // A missing multiplier yields 0 rather than null.
            Assert.AreEqual(0, PriceRow.CalculatePriceFromMultiplier(100, null));
            // A missing discount on a sale counts as none.
            Assert.AreEqual(125, PriceRow.CalculatePriceFromDiscountPercent(125, null).Value, 1e-9);
        }
    }
}

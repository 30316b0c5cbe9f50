using Microsoft.VisualStudio.TestTools.UnitTesting;
using Common.DataModel;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using System.Collections.Generic;

namespace BriveMex.Tests
{
    [TestClass]
    public class PricingTests
    {
        // Price cells take WPF's SystemFonts, so this needs the Windows desktop runtime.
        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void TestPricing()
        {
            var context = new DummyContext ();

            var order = new Order();
            context.Add(order);

            var parameters = new PricingParameters(new List<UnitsWithQuantity>(), new [] { order.Id }, 1);

            var group = new PricingGroup();

            //50.00% purchase discount, 10.00% gross profit

            var pricingRow = new PricingRow { PurchaseDiscountPercent = 50, GrossProfitPercent = 10 };

            var unit1 = new Unit { Id = 1, UnitPrice = 50 };
            var unit2 = new Unit { Id = 2, UnitPrice = 50 };

            var nullProvider = new PriceRowProvider(parameters, context, order.Id, false);

            var priceSources = new[]
            {
                new PriceSource(group, order.Id, 1, unit1),
                new PriceSource(group, order.Id, 1, unit2)
            };

            var main = new PriceRow(nullProvider, group, priceSources, pricingRow, null);

            // Group price is the sum of the two unit prices, 50 + 50.
            Assert.AreEqual(100.0f, main.InitialPrice.Value);

            Assert.AreEqual(50.0f, main.PurchaseDiscountPercent.Value);
            // Cost = 100 × (1 − 50 %) = 50.
            Assert.AreEqual(50.0f, main.CostPrice.Value);

            // Gross profit is a margin on the selling price: 1 / (1 − 0.10) = 1.1111, not 1.10.
            Assert.AreEqual(1.1111, main.Multiplier1.Value.Value, 0.0001);

            Assert.AreEqual(10.0f, main.ProfitPercent.Value);
            Assert.AreEqual(5.5555, main.ProfitMoney.Value.Value, 0.0001);
            // Total = 50 × 1.1111 = 55.5555, and profit 55.5555 − 50 = 5.5555 is 10 % of the
            // total. The 0.0001 delta absorbs the truncated expected decimals.
            Assert.AreEqual(55.5555, main.Total.Value.Value, 0.0001);

            foreach (var unit in main.SubRows)
            {
                Assert.AreEqual(50.0f, unit.InitialPrice.Value);

                Assert.AreEqual(50.0f, unit.PurchaseDiscountPercent.Value);
                // Each unit carries half of the group: cost 25, total 27.7777, profit 2.7777.
                Assert.AreEqual(25.0f, unit.CostPrice.Value);

                Assert.AreEqual(1.1111, unit.Multiplier1.Value.Value, 0.0001);

                Assert.AreEqual(10.0f, unit.ProfitPercent.Value);
                Assert.AreEqual(2.7777, unit.ProfitMoney.Value.Value, 0.0001);
                Assert.AreEqual(27.7777, unit.Total.Value.Value, 0.0001);
            }
        }

        // One unit of 100 at a 50 % purchase discount and a 10 % margin.
        private static PriceRow CreateRow()
        {
            var context = new DummyContext();
            var order = new Order();
            context.Add(order);
            var group = new PricingGroup();
            var provider = new PriceRowProvider(new PricingParameters(new List<UnitsWithQuantity>(), new[] { order.Id }, 1), context, order.Id, false);
            var pricingRow = new PricingRow { PurchaseDiscountPercent = 50, GrossProfitPercent = 10 };
            return new PriceRow(provider, group, new[] { new PriceSource(group, order.Id, 1, new Unit { Id = 1, UnitPrice = 100 }) }, pricingRow, null);
        }

        // Total and SaleDiscountPercent each list the other among their inputs: an edit of either
        // recalculates the row once and returns.
        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void EditingTheDiscountAndTheMarginRecalculatesTheRowAndStops()
        {
            var row = CreateRow();

            row.SaleDiscountPercent.Value = 10;
            // 55.5555 less 10 % sells at cost, 50.
            Assert.AreEqual(50, row.Total.Value.Value, 0.0001);
            Assert.AreEqual(0, row.SaleProfitMoney.Value.Value, 0.0001);

            row.ProfitPercent.Value = 20;
            // Cost 50 at a 20 % margin is 62.5; the sale discount stays 10 %.
            Assert.AreEqual(62.5, row.SuggestedPrice.Value.Value, 0.0001);
            Assert.AreEqual(10, row.SaleDiscountPercent.Value.Value, 0.0001);
            Assert.AreEqual(56.25, row.Total.Value.Value, 0.0001);
        }

        // A cost price edit keeps the margin and the sale discount, and recalculates the rest.
        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void EditingTheCostPriceKeepsTheMarginAndRecalculatesTheRow()
        {
            var row = CreateRow();

            row.CostPrice.Value = 60;
            // Cost 60 of 100 is a 40 % purchase discount; at a 10 % margin it sells at 66.6666.
            Assert.AreEqual(40, row.PurchaseDiscountPercent.Value.Value, 0.0001);
            Assert.AreEqual(10, row.ProfitPercent.Value.Value, 0.0001);
            Assert.AreEqual(66.6666, row.SuggestedPrice.Value.Value, 0.0001);
            Assert.AreEqual(66.6666, row.Total.Value.Value, 0.0001);

            // The row still recalculates after the edit.
            row.SaleDiscountPercent.Value = 10;
            Assert.AreEqual(60, row.Total.Value.Value, 0.0001);
        }
    }
}

/*
 * Tests PriceSource totals and how PriceData files sources. A unit's total is its unit price times
 * the quantity, and a script's result counts once. PriceData groups sources by pricing group and
 * then by an integer key, keeping each added source even when the same unit is added again.
 */
using System.Linq;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class PriceSourceTests
    {
        [TestMethod]
        public void AUnitCountsItsQuantityAndAScriptResultCountsOnce()
        {
            var group = new PricingGroup { Name = "Cabinets" };
            var unit = new Unit { UnitPrice = 2.50m };
            var script = new Script { Code = "12.5" };

            // 2.50 × 4 = 10.00; the second argument, 7, does not enter the total.
            Assert.AreEqual(10.00m, new PriceSource(group, 7, 4, unit).TotalValue);
            Assert.AreEqual(12.5m, new PriceSource(group, 7, 12.5m, script).TotalValue);
        }

        [TestMethod]
        public void PriceDataGroupsSourcesByPricingGroupThenOrderKeepingRepeats()
        {
            var cabinets = new PricingGroup { Name = "Cabinets" };
            var worktops = new PricingGroup { Name = "Worktops" };
            var unit = new Unit { UnitPrice = 100 };
            var data = new PriceData();

            data.Add(cabinets, 1, unit, 1);
            // Same group, key and unit as the line above but with quantity 2, so a second source
            // of 200 is kept instead of being merged.
            data.Add(cabinets, 1, unit, 2);
            data.Add(cabinets, 2, unit, 1);
            data.Add(worktops, 1, 30m, new Script());

            Assert.AreEqual(2, data.GroupedCostPrices.Count);
            CollectionAssert.AreEqual(new[] { 1, 2 }, data.GroupedCostPrices[cabinets].Keys.ToArray());
            // Sources under one key keep their insertion order: 100 × 1, then 100 × 2.
            CollectionAssert.AreEqual(new[] { 100m, 200m }, data.GroupedCostPrices[cabinets][1].Select(x => x.TotalValue).ToArray());
            Assert.AreEqual(30m, data.GroupedCostPrices[worktops][1].Single().TotalValue);
        }
    }
}

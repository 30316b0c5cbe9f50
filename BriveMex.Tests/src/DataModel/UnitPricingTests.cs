/*
 * Checks that pricing reads each unit's pricing value through its style's selection, and leaves
 * the value null when the unit type has no pricing type. Also checks how FormGroup merges equal
 * units by adding their amounts, while units of another length, or in another apartment for
 * ApartmentUnit, are kept in separate groups.
 */
using System.Collections.Generic;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class UnitPricingTests
    {
        /// <summary>
        /// All fields are fixed apart from amount and length, so two units from here differ only
        /// where a test says so.
        /// </summary>
        private static Unit NewUnit(int amount, double length = 560) =>
            new Unit { UnitTypeId = 1, OrderCode = "K60", Width = 600, Height = 720, Length = length, StyleId = 1, Description = "base", Amount = amount };

        [TestMethod]
        public void GetUnitsForPricingTakesThePricingValueSelectedByTheStyle()
        {
            int designId, oakId;
            using (var context = TestDatabase.Factory.GetContext())
            {
                var catalogue = new FusionCatalogueVersion { Name = TestData.Name("Catalogue"), UniqueCatalogue = new FusionCatalogue { Id = TestData.Next(), Name = TestData.Name("Unique") } };
                // The pricing type has two values. Ash is there so that picking the wrong value
                // would show.
                var pricingType = new SelectionType { Name = TestData.Name("Material"), FusionCatalogue = catalogue };
                var oak = new SelectionValue { Value = "oak", SelectionType = pricingType };
                context.Add(oak);
                context.Add(new SelectionValue { Value = "ash", SelectionType = pricingType });
                context.SaveChanges();
                // The unit type created here has the pricing type, and the plain type created next
                // has none.
                var (style, pricedType) = TestData.CreateStyleAndUnitType(context, pricingType.Id, catalogue);
                var plainType = new UnitType { Name = TestData.Name("Plain"), FusionCatalogue = catalogue };
                // The style selects oak, which is the value the priced unit must resolve to.
                context.Add(new SelectedSelectionValue { Style = style, Value = oak });
                var design = TestData.CreateDesign(context, TestData.CreateOrder(context));
                context.Add(new Unit { Name = "priced", DesignId = design.Id, Style = style, UnitType = pricedType, Amount = 1 });
                context.Add(new Unit { Name = "plain", DesignId = design.Id, Style = style, UnitType = plainType, Amount = 1 });
                context.SaveChanges();
                designId = design.Id;
                oakId = oak.Id;
            }
            using (var context = TestDatabase.Factory.GetContext())
            {
                // A fresh context, so the pricing values come from the database query and not from
                // tracked objects.
                var units = Unit.GetUnitsForPricing(x => x.DesignId == designId, context).ToList();
                Assert.AreEqual(oakId, units.Single(x => x.Name == "priced").PricingTypeValue.Id);
                // A unit type with no pricing type yields no pricing value.
                Assert.IsNull(units.Single(x => x.Name == "plain").PricingTypeValue);
            }
        }

        [TestMethod]
        public void UnitFormGroupSumsEqualUnitsAndKeepsOtherSizesApart()
        {
            var first = NewUnit(2);
            var shorter = NewUnit(1, length: 300);
            // The first two units are equal apart from amount, so they merge: 2 + 3 = 5, kept on
            // the first unit. The 300-long unit stays on its own with 1, which gives two groups.
            var groups = Unit.FormGroup(new[] { first, NewUnit(3), shorter });
            Assert.AreEqual(2, groups.Count);
            Assert.AreSame(first, groups[0]);
            Assert.AreEqual(5, first.TotalAmount);
            Assert.AreEqual(1, shorter.TotalAmount);
        }

        [TestMethod]
        public void ApartmentUnitFormGroupSumsEqualUnitsPerApartment()
        {
            var inFirst = new ApartmentDesign { ApartmentId = 1 };
            var inSecond = new ApartmentDesign { ApartmentId = 2 };
            var units = new List<ApartmentUnit>
            {
                new ApartmentUnit(inFirst, NewUnit(2)),
                new ApartmentUnit(inFirst, NewUnit(3)),
                new ApartmentUnit(inSecond, NewUnit(4)),
            };
            // Equal units merge per apartment: apartment 1 gets 2 + 3 = 5, and apartment 2 keeps
            // its 4.
            var groups = ApartmentUnit.FormGroup(units);
            Assert.AreEqual(2, groups.Count);
            Assert.AreEqual(5, groups.Single(x => x.ApartmentDesign == inFirst).Unit.TotalAmount);
            Assert.AreEqual(4, groups.Single(x => x.ApartmentDesign == inSecond).Unit.TotalAmount);
        }

        [TestMethod]
        public void ApartmentUnitFormGroupKeepsUnitsOfAnotherLengthApart()
        {
            var apartment = new ApartmentDesign { ApartmentId = 1 };
            // Same apartment but lengths of 560 and 300, so the units are not merged.
            var groups = ApartmentUnit.FormGroup(new[] { new ApartmentUnit(apartment, NewUnit(2)), new ApartmentUnit(apartment, NewUnit(3, length: 300)) });
            Assert.AreEqual(2, groups.Count);
        }
    }
}

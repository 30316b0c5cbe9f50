/*
 * Exercises Order.CloneToDatabase and Design.CloneToDatabase against the shared test database.
 * Each test creates its own rows with unique names from TestData and clones them through the
 * factory. It then opens a fresh context to compare copy and source, so the checks read what was
 * stored. Copies are expected to get new ids and to keep pointing at shared rows such as pricing
 * groups and apartments. They are also expected to duplicate rows such as pricing rows, units,
 * custom field values and the ROM file. One test forces a failure partway through a clone to check
 * that no copy remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class CloneTests
    {
        /// <summary>
        /// Every test shares one database, so names and keys come from TestData to stay unique.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        private static CustomField CreateField(Type tableType)
        {
            using (var context = Factory.GetContext())
            {
                // A fresh key per call gives each test its own string field for the given entity
                // type.
                return CustomField.GetExistingOrNew(context, $"Cf{TestData.Next()}", "Field", null, tableType, typeof(string), false, null);
            }
        }

        /// <summary>
        /// Stores an order with one pricing row in a new pricing group, plus the value blue for
        /// field when one is given. Callers use only the returned order's Id and Name after its
        /// context closes.
        /// </summary>
        private static Order CreateOrderWithPricingRow(decimal saleDiscountPercent, CustomField field = null)
        {
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                context.Add(new PricingRow { OrderId = order.Id, PricingGroup = new PricingGroup { Name = TestData.Name("Group") }, GrossProfitPercent = 12.5m, PurchaseDiscountPercent = 3m, SaleDiscountPercent = saleDiscountPercent });
                if (field != null)
                    context.Add(new CustomFieldValue(field.Id, order.Id, "blue"));
                context.SaveChanges();
                return order;
            }
        }

        [TestMethod]
        public void OrderCloneCopiesPricingRowsAndCustomFields()
        {
            var field = CreateField(typeof(Order));
            var order = CreateOrderWithPricingRow(1m, field);

            // The list marks the source name as taken, so the clone is expected to carry the (2)
            // suffix.
            var clone = Order.CloneToDatabase(Factory, order.Id, OrderStage.Offer, new List<string> { order.Name });

            Assert.AreNotEqual(order.Id, clone.Id);
            Assert.AreEqual($"{order.Name} (2)", clone.Name);
            Assert.AreEqual(OrderStage.Offer, clone.Stage);
            using (var context = Factory.GetContext())
            {
                var source = context.GetQuery<PricingRow>().Single(x => x.OrderId == order.Id);
                var copy = context.GetQuery<PricingRow>().Single(x => x.OrderId == clone.Id);
                // The pricing group is shared by source and copy, while the pricing row itself is
                // a new row.
                Assert.AreEqual(source.PricingGroupId, copy.PricingGroupId);
                Assert.AreEqual(12.5m, copy.GrossProfitPercent);
                Assert.AreNotEqual(source.Id, copy.Id);
                Assert.AreEqual("blue", context.GetQuery<CustomFieldValue>().Single(x => x.CustomFieldId == field.Id && x.ReferenceId == clone.Id).Value);
                // Copying the field value to the clone leaves the source's own value in place.
                Assert.AreEqual(1, context.GetQuery<CustomFieldValue>().Count(x => x.CustomFieldId == field.Id && x.ReferenceId == order.Id));
            }
        }

        [TestMethod]
        public void OrderCloneThatFailsHalfwayLeavesNoCopy()
        {
            // A trigger refuses the copied pricing row, so the clone's second save fails after
            // the first one stored the order.
            var order = CreateOrderWithPricingRow(77.7777m);
            using (var context = Factory.GetContext())
            {
                context.Database.ExecuteSqlRaw("CREATE TRIGGER TestRefusePricingRowCopy BEFORE INSERT ON PricingRow FOR EACH ROW BEGIN IF NEW.SaleDiscountPercent = 77.7777 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'refused by test'; END IF; END");
            }
            try
            {
                Assert.Throws<DbUpdateException>(() => Order.CloneToDatabase(Factory, order.Id));
            }
            finally
            {
                using (var context = Factory.GetContext())
                {
                    // Dropping the trigger in finally keeps it from refusing inserts in later
                    // tests, even if the assertion fails.
                    context.Database.ExecuteSqlRaw("DROP TRIGGER IF EXISTS TestRefusePricingRowCopy");
                }
            }
            using (var context = Factory.GetContext())
            {
                // One order with the source name, the source itself, is all that is expected to
                // remain.
                Assert.AreEqual(1, context.GetQuery<Order>().Count(x => x.Name == order.Name));
            }
        }

        [TestMethod]
        public void OrderCloneOfMissingOrderGivesNull()
        {
            // No order has id int.MaxValue, so the clone gives null rather than throwing.
            Assert.IsNull(Order.CloneToDatabase(Factory, int.MaxValue));
        }

        [TestMethod]
        public void DesignCloneToAnotherOrderCopiesUnitsLinksTagsAndRomFile()
        {
            var field = CreateField(typeof(Design));
            int designId, targetOrderId, apartmentId, sourceRomId;
            string tagText = TestData.Name("tag");
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                targetOrderId = TestData.CreateOrder(context).Id;
                var (style, unitType) = TestData.CreateStyleAndUnitType(context);
                var apartment = new Apartment { Stair = "A", Identifier = "1", House = new House { Name = "A", ProjectId = order.ProjectId } };
                var design = new Design { Name = TestData.Name("Design"), OrderId = order.Id, Quantity = 1 };
                // The ROM file's bytes are the tag text in UTF-8, so the copy's content can be
                // compared later.
                design.RomFile = FileData.AddFile("plans", $"{TestData.Name("rom")}.rom", Encoding.UTF8.GetBytes(tagText), context, false, autoCleanEnabled: false);
                design.Tags.Add(new Tag { Text = tagText });
                var parent = new Unit { Design = design, Style = style, UnitType = unitType, Amount = 1, Width = 600 };
                // The second unit's Parent is the first, so the clone has to point the copied
                // child at the copied parent.
                design.Units = new List<Unit> { parent, new Unit { Design = design, Style = style, UnitType = unitType, Amount = 2, Parent = parent } };
                context.Add(design);
                context.Add(new ApartmentDesign(apartment, design));
                // The first save assigns design.Id, which the custom field value below needs as
                // its ReferenceId.
                context.SaveChanges();
                context.Add(new CustomFieldValue(field.Id, design.Id, "oak"));
                context.SaveChanges();
                designId = design.Id;
                apartmentId = apartment.Id;
                sourceRomId = design.RomFile.Id;
            }

            var clone = Design.CloneToDatabase(Factory, designId, targetOrderId);

            using (var context = Factory.GetContext())
            {
                var copy = context.GetQuery<Design>().Include(x => x.Units).Include(x => x.ApartmentsForDesign).Include(x => x.TagDesigns).ThenInclude(x => x.Tag).Include(x => x.RomFile)
                    .Single(x => x.Id == clone.Id);
                Assert.AreNotEqual(designId, copy.Id);
                Assert.AreEqual(targetOrderId, copy.OrderId);
                Assert.AreEqual(2, copy.Units.Count);
                var copiedParent = copy.Units.Single(x => x.ParentId == null);
                // The copied child refers to the copied parent, not to the source unit.
                Assert.AreEqual(copiedParent.Id, copy.Units.Single(x => x.ParentId != null).ParentId);
                // The copy's apartment link points at the same apartment as the source's.
                Assert.AreEqual(apartmentId, copy.ApartmentsForDesign.Single().ApartmentId);
                Assert.AreEqual(tagText, copy.Tags.Single().Text);
                // The ROM file is duplicated: a new file row with the same bytes.
                Assert.AreNotEqual(sourceRomId, copy.RomFileId);
                Assert.AreEqual(tagText, Encoding.UTF8.GetString(copy.RomFile.Data));
                Assert.AreEqual("oak", context.GetQuery<CustomFieldValue>().Single(x => x.CustomFieldId == field.Id && x.ReferenceId == copy.Id).Value);

                // The source still has its two units, its apartment link and its own ROM file.
                var source = context.GetQuery<Design>().Include(x => x.Units).Include(x => x.ApartmentsForDesign).Single(x => x.Id == designId);
                Assert.AreEqual(2, source.Units.Count);
                Assert.AreEqual(1, source.ApartmentsForDesign.Count);
                Assert.AreEqual(sourceRomId, source.RomFileId);
            }
        }

        [TestMethod]
        public void DesignWithoutRomFileIsClonedInItsOwnOrderWithoutApartmentLinks()
        {
            int designId;
            string name;
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                var design = TestData.CreateDesign(context, order);
                var apartment = new Apartment { Stair = "B", Identifier = "2", House = new House { Name = "B", ProjectId = order.ProjectId } };
                context.Add(new ApartmentDesign(apartment, design));
                context.SaveChanges();
                designId = design.Id;
                name = design.Name;
            }

            var clone = Design.CloneToDatabase(Factory, designId);

            using (var context = Factory.GetContext())
            {
                var copy = context.GetQuery<Design>().Include(x => x.ApartmentsForDesign).Single(x => x.Id == clone.Id);
                // Unlike the cross-order case, this copy is expected to get the (2) suffix and no
                // apartment links.
                Assert.AreEqual($"{name} (2)", copy.Name);
                Assert.IsNull(copy.RomFileId);
                Assert.AreEqual(0, copy.ApartmentsForDesign.Count);
            }
        }
    }
}

/*
 * Integration tests against the test database for the two ways of building PricingParameters: from
 * an order and from a delivery batch. Each test writes its data in one context and saves it. It
 * then reloads the data in a fresh context with explicit Include chains, so the constructor sees
 * loaded navigation properties. The helper places every design, with one unit, in a newly created
 * apartment of the order's project, optionally linking that placement to a delivery batch. The
 * batch test mixes an active order-stage order with an inactive one and an offer to show which
 * orders and apartments are counted.
 */
using System;
using System.Linq;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class PricingParametersTests
    {
        /// <summary>
        /// Both contexts in each test come from this factory, so data saved through the first can
        /// be read back through the second.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// A design of the order with one unit, placed in a new apartment of the order's project.
        /// </summary>
        private static Design AddDesignInApartment(IDataContext context, Order order, DeliveryBatch batch = null)
        {
            // TestData creates the design under the order; the unit is then attached by design id
            // with amount 1.
            var design = TestData.CreateDesign(context, order);
            var (style, unitType) = TestData.CreateStyleAndUnitType(context);
            context.Add(new Unit { Name = TestData.Name("K60"), DesignId = design.Id, Style = style, UnitType = unitType, Amount = 1 });
            // The identifier takes a fresh TestData number so repeated calls create distinct
            // apartments.
            var apartment = new Apartment { House = new House { Name = "A", ProjectId = order.ProjectId }, Floor = 1, Stair = "A", Identifier = TestData.Next().ToString() };
            context.Add(new ApartmentDesign { Apartment = apartment, Design = design, DeliveryBatch = batch });
            // One SaveChanges stores the unit, house, apartment and design link together.
            context.SaveChanges();
            return design;
        }

        [TestMethod]
        public void FromAnOrderTakesEachDesignsUnitsTheOrderAndItsApartments()
        {
            int orderId;
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                AddDesignInApartment(context, order);
                AddDesignInApartment(context, order);
                // Only the id leaves this context; the second context reloads the order so
                // entities tracked here play no part in the check.
                orderId = order.Id;
            }

            using (var context = Factory.GetContext())
            {
                // The includes load each design's units with their unit types and its apartment
                // links with their apartments, which the constructor reads alongside the context.
                var order = context.GetQuery<Order>()
                    .Include(x => x.Designs).ThenInclude(x => x.Units).ThenInclude(x => x.UnitType)
                    .Include(x => x.Designs).ThenInclude(x => x.ApartmentsForDesign).ThenInclude(x => x.Apartment)
                    .Single(x => x.Id == orderId);
                var parameters = new PricingParameters(order, context);

                // Each of the two designs gives one entry with quantity 1 holding its single unit.
                Assert.AreEqual(2, parameters.UnitsWithQuantity.Count);
                Assert.IsTrue(parameters.UnitsWithQuantity.All(x => x.Quantity == 1 && x.Units.Length == 1));
                CollectionAssert.AreEqual(new[] { orderId }, parameters.OrderIds);
                // One apartment per design, so two.
                Assert.AreEqual(2, parameters.ApartmentCount);
            }
        }

        [TestMethod]
        public void FromADeliveryBatchTakesTheActiveOrdersInOrderStageAndTheBatchsApartments()
        {
            int batchId, activeOrderId, activeDesignId;
            using (var context = Factory.GetContext())
            {
                var active = TestData.CreateOrder(context);
                active.Stage = OrderStage.Order;
                active.IsActive = true;
                // Same project and customer as the active order but inactive; its design is not
                // linked to the batch.
                var inactive = new Order { Name = TestData.Name("Order"), ProjectId = active.ProjectId, CustomerId = active.CustomerId, Stage = OrderStage.Order, IsActive = false };
                // An active order still in the offer stage, whose design is linked to the batch.
                var offer = new Order { Name = TestData.Name("Order"), ProjectId = active.ProjectId, CustomerId = active.CustomerId, Stage = OrderStage.Offer, IsActive = true };
                context.Add(inactive);
                context.Add(offer);
                var batch = new DeliveryBatch(DateTime.Today, DateTime.Today, active.ProjectId, 2);
                context.Add(batch);
                // Saved before the helper's own SaveChanges calls attach apartment designs to it.
                context.SaveChanges();

                // The active order gets two designs in the batch; the first one's id is kept to
                // confirm it is among the priced units.
                activeDesignId = AddDesignInApartment(context, active, batch).Id;
                AddDesignInApartment(context, active, batch);
                AddDesignInApartment(context, inactive);
                // The offer's design sits in the batch, so its apartment is counted while its
                // units are not priced.
                AddDesignInApartment(context, offer, batch);
                batchId = batch.Id;
                activeOrderId = active.Id;
            }

            using (var context = Factory.GetContext())
            {
                var batch = context.GetQuery<DeliveryBatch>()
                    .Include(x => x.Project).ThenInclude(x => x.Orders).ThenInclude(x => x.Designs).ThenInclude(x => x.Units).ThenInclude(x => x.UnitType)
                    .Include(x => x.ApartmentDesigns).ThenInclude(x => x.Apartment)
                    .Single(x => x.Id == batchId);
                var parameters = new PricingParameters(batch, context);

                // Only the active order-stage order is priced; the inactive order and the offer
                // are left out.
                CollectionAssert.AreEqual(new[] { activeOrderId }, parameters.OrderIds);
                Assert.AreEqual(2, parameters.UnitsWithQuantity.Count);
                Assert.IsTrue(parameters.UnitsWithQuantity.SelectMany(x => x.Units).All(x => x.Design.OrderId == activeOrderId));
                Assert.IsTrue(parameters.UnitsWithQuantity.SelectMany(x => x.Units).Any(x => x.DesignId == activeDesignId));
                // The batch holds three apartments, one of them from the offer.
                Assert.AreEqual(3, parameters.ApartmentCount);
            }
        }
    }
}

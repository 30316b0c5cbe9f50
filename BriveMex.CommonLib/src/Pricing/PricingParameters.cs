/*
 * Collects the units with quantities, order ids and apartment count that pricing needs, built from
 * a delivery batch, order, apartment design, design or single unit. Every constructor chains to
 * the last one, which copies the sequences into lists.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;

namespace BriveMex.CommonLib.Pricing
{
    public class PricingParameters : IPricingViewModel
    {
        public List<UnitsWithQuantity> UnitsWithQuantity { get; }
        public List<int> OrderIds { get; }
        public int ApartmentCount { get; }

        /// <summary>
        /// Takes only the project's orders that are active and at the PlannedSale stage; the
        /// apartment count comes from the batch itself.
        /// </summary>
        public PricingParameters(DeliveryBatch deliveryBatch, IDataContext context)
            : this(deliveryBatch.GetUnitsWithQuantityForPricing(context),
                deliveryBatch.Project.Orders.Where(x => x.IsActive && x.Stage == OrderStage.PlannedSale).Select(x => x.Id),
                deliveryBatch.Apartments.Count)
        {
        }

        public PricingParameters(Order order, IDataContext context)
            : this (order.GetUnitsWithQuantityForPricing(context), 
                new []{order.Id}, order.Apartments.Count)
        {
        }

        /// <summary>
        /// One apartment design counts as a single apartment whose design units are priced at
        /// quantity 1.
        /// </summary>
        public PricingParameters(ApartmentDesign apartmentDesign, IDataContext context)
            : this(new[]
                {new UnitsWithQuantity(1, Unit.GetUnitsForPricing(apartmentDesign.Design.Units, context))}
                , new[] { apartmentDesign.Design.OrderId }, 1)
        {
        }

        public PricingParameters(Design design, IDataContext context)
            : this(new[] {design.GetUnitsWithQuantityForPricing(context)}
                , new[] {design.OrderId}, design.ApartmentsForDesign.Count)
        {
        }

        /// <summary>
        /// A single unit is priced alone at quantity 1 and one apartment, under its design's order.
        /// </summary>
        public PricingParameters(Unit unit, IDataContext context)
            : this(new[] {new UnitsWithQuantity(1, Unit.GetUnitsForPricing(new[] {unit}, context))}
                , new[] {unit.Design.OrderId}, 1)
        {
        }

        /// <summary>
        /// ToList runs deferred queries such as the order filter above once, here, so later reads
        /// see a fixed list.
        /// </summary>
        public PricingParameters(IEnumerable<UnitsWithQuantity> unitsWithQuantity, IEnumerable<int> orderIds, int apartmentCount)
        {
            UnitsWithQuantity = unitsWithQuantity.ToList();
            OrderIds = orderIds.ToList();
            ApartmentCount = apartmentCount;
        }
    }
}

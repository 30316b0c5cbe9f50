/*
 * Pricing row holding the purchase discount, gross profit and sale discount percentages of one
 * pricing group within one order. The unique IX_OrderAndPricingGroup index covers OrderId then
 * PricingGroupId, so an order has at most one row per group.
 */
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities
{
    public class PricingRow : ExtendedEntityBase<PricingRow>
    {
        public virtual decimal PurchaseDiscountPercent { get; set; }

        public virtual decimal GrossProfitPercent { get; set; }

        public virtual decimal SaleDiscountPercent { get; set; }

        //FK

        [IndexColumn("IX_OrderAndPricingGroup", 1, IsUnique = true)]

        public virtual int OrderId { get; set; }

        public virtual Order Order { get; set; }

        /// <summary>
        /// This is the second column of the unique index, and it is nullable, so a row may have no
        /// group.
        /// </summary>
        [IndexColumn("IX_OrderAndPricingGroup", 2, IsUnique = true)]


        public virtual int? PricingGroupId { get; set; }
        public virtual PricingGroup PricingGroup { get; set; }
    }
}

/*
 * Pricing group in a self-referencing tree through ParentId, Parent and Children, with optional
 * Script and conditions, and with the pricing rows that use it. GetLevel reports its depth in that
 * tree.
 */
using Common.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class PricingGroup : ExtendedEntityBase<PricingGroup>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        public virtual decimal PurchaseDiscountPercent { get; set; }

        public virtual decimal GrossProfitPercent { get; set; }

        /// <summary>
        /// Sort position among groups, not a link to the Order entity.
        /// </summary>
        public virtual int Order { get; set; }

        public virtual bool IsCategoryOnly { get; set; }

        //FK

        public virtual int? ParentId { get; set; }

        public virtual PricingGroup Parent { get; set; }

        public virtual ICollection<PricingGroup> Children { get; set; }

        public virtual int? ScriptId { get; set; }

        public virtual Script Script { get; set; }

        public virtual ICollection<PricingGroupCondition> Conditions { get; set; }

        public virtual ICollection<PricingRow> PricingRows { get; set; }

        /// <summary>
        /// Counts Parent steps up to a group whose ParentId is null. A root returns 0, and a child
        /// of a root returns 1. Parent must be loaded at every step for the walk to work.
        /// </summary>
        public int GetLevel()
        {
            var level = 0;
            var current = this;
            while (current.ParentId != null)
            {
                current = current.Parent;
                level++;
            }
            return level;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Pricing column label keyed by PricingColumnType; the unique IX_Type index allows at most one
 * column per type, and Text is required.
 */
using BriveMex.DataModel.Models;
using System.ComponentModel.DataAnnotations;

using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;


namespace BriveMex.DataModel.Entities
{
    public class PricingColumn : ExtendedEntityBase<PricingColumn>
    {
        [IndexColumn("IX_Type", 1, IsUnique = true)]
        public virtual PricingColumnType Type { get; set; }

        [Required]
        [StringLength(SmallFieldMaxLength)]

        public virtual string Text { get; set; }
    }
}

/*
 * Stores one pricing group's matching fields as a database entity with no logic of its own: a
 * description, a general number, a report category, a priority, an order code regex string, a
 * required catalogue link and the optional type ids.
 */
using Common.Utils;
using BriveMex.DataModel.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// Each condition belongs to one pricing group.
    /// </summary>
    public class PricingGroupCondition : ExtendedEntityBase<PricingGroupCondition>
    {
        /// <summary>
        /// Description is capped at SmallFieldMaxLength, while OrderCodeRegex has no length limit.
        /// </summary>
        [StringLength(SmallFieldMaxLength)]

        public virtual string Description { get; set; }

        public virtual int GeneralNumber { get; set; }

        public virtual ReportCategory ReportCategory { get; set; }

        
        public virtual int Priority { get; set; }

        //Regex
        public virtual string OrderCodeRegex { get; set; }

        //Pricelist Code
        public virtual int UniqueCatalogueId { get; set; }

        /// <summary>
        /// UniqueCatalogueId is a non-nullable int, so each condition must point to a catalogue.
        /// </summary>
        public virtual FusionCatalogue UniqueCatalogue { get; set; }

        //FK

        public virtual int PricingGroupId { get; set; }

        public virtual PricingGroup PricingGroup { get; set; }

        /// <summary>
        /// The Dlt and Fusion type ids below are optional.
        /// </summary>
        public virtual int? DltTypeId { get; set; }

        public virtual int? DltEntryId { get; set; }
        
        public virtual int? PrimaryTypeFusionId { get; set; }
        
        public virtual int? SecondaryTypeFusionId { get; set; }
    }
}

/*
 * Persisted unit type record: a length-limited name and code, three double unit quantities, an
 * integer number, and foreign-key and navigation pairs linking a pricing selection, an icon, a
 * catalogue version and a secondary type.
 */
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class UnitType : ExtendedEntityBase<UnitType>
    {
	    public const string EmptyUnitTypeName = "-";

        [StringLength(SmallFieldMaxLength)]
        public virtual string Name { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Code { get; set; }

        public virtual double InstallUnits { get; set; }

        public virtual double ManufacturingUnits { get; set; }

        public virtual double CargoUnits { get; set; }

        public virtual int GeneralNumber { get; set; }

	    public virtual int? PricingTypeId { get; set; }

	    public virtual SelectionType PricingType { get; set; }

        public virtual int? IconId { get; set; }

        public virtual ImageData Icon { get; set; }

        /// <summary>
        /// This is the only non-nullable key here, so each unit type must point to a catalogue
        /// version, while the other three links may be null.
        /// </summary>
        public virtual int FusionCatalogueId { get; set; }

        public virtual FusionCatalogueVersion FusionCatalogue { get; set; }

        public virtual int? TypeId { get; set; }

        public virtual SecondaryType Type { get; set; }
    }
}

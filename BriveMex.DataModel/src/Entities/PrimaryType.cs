/*
 * Primary type in a catalogue hierarchy: it belongs to one FusionCatalogueVersion, holds
 * SecondaryType children, and shows its Name as its string form.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities
{
    public class PrimaryType : ExtendedEntityBase<PrimaryType>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        /// <summary>
        /// External numeric id kept alongside the entity's own key.
        /// </summary>
        public virtual int FusionId { get; set; }

        //FK

        public virtual int FusionCatalogueVersionId { get; set; }

        public virtual FusionCatalogueVersion FusionCatalogueVersion { get; set; }

        public virtual ICollection<SecondaryType> SecondaryTypes { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

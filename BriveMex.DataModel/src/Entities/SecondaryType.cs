/*
 * Secondary type under one PrimaryType, holding UnitType children and showing its Name as its
 * string form.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities
{
    public class SecondaryType : ExtendedEntityBase<SecondaryType>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        public virtual int FusionId { get; set; }

        //FK

        public virtual int PrimaryTypeId { get; set; }

        public virtual PrimaryType PrimaryType { get; set; }

        public virtual ICollection<UnitType> UnitTypes { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Stored script source with a short HashCode field, referenced by pricing groups.
 */
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class Script : ExtendedEntityBase<Script>
    {
        public virtual string Code { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string HashCode { get; set; }

    }
}

/*
 * Join entity for the many-to-many link between PhaseItem and PhaseType; each row holds one key of
 * each, with its navigation.
 */
using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
    public class PhaseItemType : EntityBase<PhaseItemType>
    {
        public virtual PhaseItem PhaseItem { get; set; }

        public virtual int PhaseItemId { get; set; }

        public virtual PhaseType PhaseType { get; set; }

        public virtual int PhaseTypeId { get; set; }

        public PhaseItemType()
        {

        }
    }
}

/*
 * Phase item with a code and description, linked to phase types through PhaseItemType rows rather
 * than a direct collection.
 */
using Common.DataModel.Models;
using System.Collections.Generic;

namespace BriveMex.DataModel.Entities
{
    public class PhaseItem : EntityBase<PhaseItem>
    {
        public virtual string Code { get; set; }

        public virtual string Description { get; set; }

        public virtual ICollection<PhaseItemType> PhaseItemTypes { get; set; }

        public PhaseItem()
        {

        }
    }
}

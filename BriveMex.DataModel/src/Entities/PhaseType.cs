/*
 * Phase type with a code, description and InstallationStatus, linked to phase items through
 * PhaseItemType join rows.
 */
using Common.DataModel.Models;
using BriveMex.DataModel.Models;
using System.Collections.Generic;

namespace BriveMex.DataModel.Entities
{
    public class PhaseType : EntityBase<PhaseType>
    {
        public virtual string Code { get; set; }

        public virtual string Description { get; set; }

        public virtual InstallationStatus InstallationStatus { get; set; }

        public virtual ICollection<PhaseItemType> PhaseItemTypes { get; set; }

        public PhaseType()
        {

        }
    }
}

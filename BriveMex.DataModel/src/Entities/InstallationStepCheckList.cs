/*
 * Entity marking whether one phase item is checked within an installation step.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;

namespace BriveMex.DataModel.Entities
{
    public class InstallationStepCheckList : EntityBase<InstallationStepCheckList>
    {
        public virtual bool Checked { get; set; }
        public virtual int ItemId { get; set; }
        public virtual PhaseItem Item { get; set; }
        public virtual InstallationStep InstallationStep { get; set; }
    }
}

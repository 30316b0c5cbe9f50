using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// A state that many projects reference through ProjectStateId.
    /// </summary>
    public class ProjectState : ExtendedEntityBase<ProjectState>
    {
        public virtual int Index { get; set; }

        [StringLength(255)]

        public virtual string Name { get; set; }

        public virtual ICollection<Project> Projects { get; set; }
    }
}

/*
 * Records a directed link from a Source selection value to a Target value, flagged as a
 * dependency, a default or both; the two navigations match SelectionValue.Links and LinksTarget.
 */
using Common.DataModel.Models;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities
{
    public class SelectionValueLink : ExtendedEntityBase<SelectionValueLink>
    {
        public virtual bool IsDependency { get; set; }
        public virtual bool IsDefault { get; set; }

        public virtual int SourceId { get; set; }
        public virtual SelectionValue Source { get; set; }

        public virtual int TargetId { get; set; }
        public virtual SelectionValue Target { get; set; }
    }
}

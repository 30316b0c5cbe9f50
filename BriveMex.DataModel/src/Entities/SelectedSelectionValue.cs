/*
 * Style's chosen selection value together with the colors picked for it. OrderedColorIds sorts
 * those colors by their link's LinkedColorRef, and ToString prints the value's entry id with the
 * sorted color ids.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
    public class SelectedSelectionValue : ExtendedEntityBase<SelectedSelectionValue>
    {
        public virtual int StyleId { get; set; }

        public virtual Style Style { get; set; }

        public virtual int ValueId { get; set; }

        public virtual SelectionValue Value { get; set; }

        //FK
        public virtual ICollection<SelectedSelectionValueColor> SelectedColors { get; set; }

        /// <summary>
        /// Returns null rather than an empty list when SelectedColors is null. ColorLink and Color
        /// must be loaded on each entry.
        /// </summary>
        [NotMapped, IgnoreDataMember]

        public List<int> OrderedColorIds => SelectedColors?.OrderBy(x => x.ColorLink.LinkedColorRef).Select(x => x.Color.FusionId).ToList();

        public override string ToString()
        {
            // A value with DltEntryId 12 and colors whose FusionIds are 5 and 9 prints "(12:5,9)";
            // with no colors it prints "(12:)".
            return $"({Value.DltEntryId}:{string.Join(",", OrderedColorIds ?? new List<int>())})";
        }
    }
}

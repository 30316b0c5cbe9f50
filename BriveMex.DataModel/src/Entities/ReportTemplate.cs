/*
 * Describes a report template as a database entity, with short name, ribbon group and selection
 * type fields, a file format and a link to its stored file.
 */
using BriveMex.DataModel.Models;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// A report template whose content is a FileData row.
    /// </summary>
    public class ReportTemplate : ExtendedEntityBase<ReportTemplate>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string RibbonGroup { get; set; }


        [StringLength(SmallFieldMaxLength)]

        public virtual string RequiredSelectionType { get; set; }

        public virtual FileFormat FileFormat { get; set; }

        //FK

        public virtual int FileId { get; set; }

        /// <summary>
        /// FileId is non-nullable, so each template needs a file row.
        /// </summary>
        public virtual FileData File { get; set; }


    }
}

/*
 * Defines tags with unique text and their many-to-many link to designs through the TagDesign join
 * row. Tag keeps the raw join rows in TagDesigns and exposes them as designs through the unmapped
 * Designs wrapper. That wrapper creates new join rows with the two-argument TagDesign constructor.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using ZALRIRO.Common.DataModel.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities
{
    public class Tag : ExtendedEntityBase<Tag>
    {
		[NotMapped]
		[IgnoreDataMember]
		const string TagSeparator = ";";

		public Tag()
		{
			// Unless IsProxyObject reports a proxy, the join list is created empty so that Designs
			// can be used on a new tag.
			if (!this.IsProxyObject() && this.TagDesigns == null)
			{
				this.TagDesigns = new List<TagDesign>();
			}
			this.Designs = new ManyToManyCollection<Tag, TagDesign, Design>(
				this, x => x.TagDesigns, x => x.Design,
				(x, y) => new TagDesign(x, y));
		}

		[IndexColumn(IsUnique = true)]
        [StringLength(SmallFieldMaxLength)]
        public virtual string Text { get; set; }

        public virtual ICollection<TagDesign> TagDesigns { get; set; }

        [NotMapped]
		[IgnoreDataMember]
		public virtual ManyToManyCollection<Tag, TagDesign, Design> Designs { get; set; }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Joins the tags' Text through ToString with ";", so tags "oak" and "white" give
        /// "oak;white"; a null sequence gives an empty string.
        /// </summary>
        public static string TagsToString(IEnumerable<Tag> tags)
        {
            if (tags != null)
            {
                return string.Join(TagSeparator, tags);
            }

            return string.Empty;
        }
    }

    public class TagDesign
    {
        [ForeignKey("Tag")]
        public virtual int Tag_Id { get; set; }
        public virtual Tag Tag { get; set; }

        [ForeignKey("Design")]
        public virtual int Design_Id { get; set; }
        public virtual Design Design { get; set; }       

        public TagDesign()
		{
		}

		/// <summary>
		/// Sets both navigations and both foreign keys from the current Ids of the given entities.
		/// </summary>
		public TagDesign(Tag tag, Design design)
		{
			this.Tag = tag;
			this.Tag_Id = tag.Id;
			this.Design = design;
			this.Design_Id = design.Id;
		}
    }
}

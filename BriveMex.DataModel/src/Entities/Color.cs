/*
 * Color entity with a name, a description and RGB components, linked many-to-many to
 * SelectionValueColorLink through ColorSelectionValueColorLink join rows. The constructor wraps
 * that join collection in an unmapped ManyToManyCollection, so callers can reach the linked values
 * directly.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using ZALRIRO.Common.DataModel.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
	public class Color : ExtendedEntityBase<Color>
	{
		#region DTO fields
		[StringLength(SmallFieldMaxLength)]
		public virtual string Name { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string Description { get; set; }
		/// <summary>
		/// Each channel is a byte, so every component ranges from 0 to 255.
		/// </summary>
		public virtual byte Red { get; set; }
		public virtual byte Green { get; set; }
		public virtual byte Blue { get; set; }
		public virtual int FusionId { get; set; }
		public virtual int FusionMaterialId { get; set; }

		#endregion

		#region RELATION Color - SelectionValueColorLink
		public virtual ICollection<ColorSelectionValueColorLink> ColorSelectionValueColorLinks { get; set; }
		#endregion

		#region COMPUTED ValueColorLinks
		[NotMapped]
		[IgnoreDataMember]
		public ManyToManyCollection<Color, ColorSelectionValueColorLink, SelectionValueColorLink> ValueColorLinks { get; set; }
		#endregion
		#region CONSTRUCTOR
		public Color() : base()
		{
			// Only a non-proxy instance with no list yet gets an empty join list; proxy instances
			// are left as they are.
			if (!this.IsProxyObject() && ColorSelectionValueColorLinks == null)
				ColorSelectionValueColorLinks = new List<ColorSelectionValueColorLink>();
			// The lambdas give, in order, the join collection, the far-side value of a join row,
			// and how to build a new join row from this color and a value.
			ValueColorLinks = new ManyToManyCollection<Color, ColorSelectionValueColorLink, SelectionValueColorLink>(
				this,
				(x) => x.ColorSelectionValueColorLinks,
				(x) => x.SelectionValueColorLink,
				(x, y) => new ColorSelectionValueColorLink(y, x)
				);
		}
		#endregion
		/// <summary>
		/// Get the string represenation of a Color
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}

/*
 * Defines a selectable value with its price data, its color links and its directed links to other
 * values. It also defines the join row that ties one value to a color link and to a set of colors.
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
	public class SelectionValue : ExtendedEntityBase<SelectionValue>
	{
		[StringLength(SmallFieldMaxLength)]
		public string Value { get; set; }
		public double? FixedPrice { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public string PriceGroupName { get; set; }
		public int DltEntryId { get; set; }

		public virtual ICollection<SelectedSelectionValue> SelectedSelectionValues { get; set; }

		public virtual ICollection<SelectionValueColorLink> ColorLinks { get; set; }

		public int SelectionTypeId { get; set; }
		public virtual SelectionType SelectionType { get; set; }

		/// <summary>
		/// EF pairs Links with SelectionValueLink.Source and LinksTarget with Target, so Links
		/// holds the links that start at this value and LinksTarget those that end at it.
		/// </summary>
		[InverseProperty("Source")]
		public virtual ICollection<SelectionValueLink> Links { get; set; }
		[InverseProperty("Target")]
		public virtual ICollection<SelectionValueLink> LinksTarget { get; set; }

		public override string ToString()
		{
			return Value;
		}
	}

	public class SelectionValueColorLink : ExtendedEntityBase<SelectionValueColorLink>
	{
		public SelectionValueColorLink()
		{
			// Unless IsProxyObject reports a proxy, a missing join list is created so that Colors
			// has a collection to work on.
			if (!this.IsProxyObject() && this.ColorSelectionValueColorLinks == null)
			{
				this.ColorSelectionValueColorLinks = new List<ColorSelectionValueColorLink>();
			}
			// Colors wraps ColorSelectionValueColorLinks, exposes each row's Color, and creates
			// new join rows through the given factory.
			this.Colors = new ManyToManyCollection<SelectionValueColorLink, ColorSelectionValueColorLink, Color>(
				this, x => x.ColorSelectionValueColorLinks, x => x.Color,
				(x, y) => new ColorSelectionValueColorLink(x, y));
		}

		public int SelectionValueId { get; set; }
		public virtual SelectionValue SelectionValue { get; set; }

		public int ColorLinkId { get; set; }
		public virtual ColorLink ColorLink { get; set; }

		public virtual ICollection<ColorSelectionValueColorLink> ColorSelectionValueColorLinks { get; set; }

		[NotMapped]
		[IgnoreDataMember]
		public ManyToManyCollection<SelectionValueColorLink, ColorSelectionValueColorLink, Color> Colors { get; set; }
	}
}

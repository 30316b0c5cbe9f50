/*
 * Defines styles, which are numbered variants in a catalogue version that carry the selected
 * values applied to units, and style collections, which group styles and designs under a project.
 */
using Common.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using Tomers.WPF.Localization;

namespace BriveMex.DataModel.Entities
{
	public class Style : ExtendedEntityBase<Style>
	{
		public int Order { get; set; }

		public virtual int FusionCatalogueId { get; set; }

		public virtual FusionCatalogueVersion FusionCatalogue { get; set; }

		public virtual int? StyleCollectionId { get; set; }

		public virtual StyleCollection StyleCollection { get; set; }

		public virtual ICollection<SelectedSelectionValue> SelectedSelectionValues { get; set; }
        public virtual ICollection<Unit> Units { get; set; }

        [NotMapped]
		[IgnoreDataMember]
		public string Name
		{
			get
			{
				// Order 0 is the default style. Other orders map to letters after the localized
				// word, so Order 1 gives "A" and Order 3 gives "C".
				if (this.Order == 0)
					return global::Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.DefaultStyle", "Text", "Oletusmalli");

				string modelDesignerText = global::Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Style", "Text", "Malli");
				var postfix = (char)(0x41 + (this.Order - 1)); // ASCII 'A' on indeksiarvo 65.
				return string.Format("{0} {1}", modelDesignerText, postfix);
			}
		}

		/// <summary>
		/// Searches the selected colors of all selected values in order and returns the first color
		/// whose color link has this name, or null when none does.
		/// </summary>
		public Color GetColorWithColorLinkName(string colorLinkName)
		{
			var item = this.SelectedSelectionValues
				.SelectMany(x => x.SelectedColors)
				.FirstOrDefault(x => x.ColorLink.Name == colorLinkName);
			return item == null ? null : item.Color;
		}
	}

	public class StyleCollection : ExtendedEntityBase<StyleCollection>
	{
		[StringLength(SmallFieldMaxLength)]
		public string Name { get; set; }

		public virtual int ProjectId { get; set; }

		public virtual Project Project { get; set; }

		public virtual ICollection<Design> Designs { get; set; }

		public virtual ICollection<Style> Styles { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}

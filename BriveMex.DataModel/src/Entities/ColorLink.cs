/*
 * Named color link that refers to a color through LinkedColorRef and offers a computed
 * FilteredName that strips a leading number from the name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace BriveMex.DataModel.Entities;
public class ColorLink : ExtendedEntityBase<ColorLink>
{
	[StringLength(SmallFieldMaxLength)]
	public virtual string Name { get; set; }
	public virtual int LinkedColorRef { get; set; }

	public virtual ICollection<SelectionValueColorLink> SelectionValueColorLinks { get; set; }
	public virtual ICollection<SelectedSelectionValueColor> SelectedSelectionValueColors { get; set; }

	#region COMPUTED FilteredName
	[NotMapped]
	[IgnoreDataMember]
	public string FilteredName
	{
		get
		{
			// The pattern skips leading digits and whitespace and captures the word characters
			// that follow, so "12 Oak" gives "Oak".
			var match = Regex.Match(Name, @"^[\d\s]*(\w*)");
			if (match.Groups.Count > 1)
				return match.Groups[1].Value;
			else
				return Name;
		}
	}
	#endregion
}

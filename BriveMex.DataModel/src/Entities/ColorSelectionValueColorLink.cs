/*
 * Join row for the Color to SelectionValueColorLink many-to-many, with explicit foreign-key ids
 * bound to their navigation properties by ForeignKey.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace BriveMex.DataModel.Entities
{
	public class ColorSelectionValueColorLink
	{
		#region RELATION Color - SelectionValueColorLink
		[ForeignKey(nameof(SelectionValueColorLink))]
		public virtual int SelectionValueColorLink_Id { get; set; }
		public virtual SelectionValueColorLink SelectionValueColorLink { get; set; }
		[ForeignKey(nameof(Color))]
		public virtual int Color_Id { get; set; }
		public virtual Color Color { get; set; }
		#endregion

		public ColorSelectionValueColorLink()
		{

		}
		/// <summary>
		/// Color's ManyToManyCollection factory calls this with the value first and the color
		/// second; it copies each side's Id, so neither argument may be null.
		/// </summary>
		public ColorSelectionValueColorLink(SelectionValueColorLink selectionValueColorLink, Color color)
		{
			SelectionValueColorLink = selectionValueColorLink;
			SelectionValueColorLink_Id = selectionValueColorLink.Id;
			Color = color;
			Color_Id = color.Id;
		}
	}
}

/*
 * Holds a named group of selection values for a catalogue version and gives lookups into them.
 * LoadSelectionValues fills SelectionValues from the context, sorted by Value, with each value's
 * links and color links attached. The indexer and FormDictionary build a cached dictionary over
 * that collection, so the collection must be loaded before either is used.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace BriveMex.DataModel.Entities
{
	public class SelectionType : ExtendedEntityBase<SelectionType>
	{
		[StringLength(SmallFieldMaxLength)]
		public virtual string Name { get; set; }
		public virtual double SortSequence { get; set; }
		public virtual int DltTypeId { get; set; }
		public virtual ICollection<SelectionValue> SelectionValues { get; set; }
		public virtual ICollection<UnitType> UnitTypes { get; set; }

		public virtual int FusionCatalogueId { get; set; }
		public virtual FusionCatalogueVersion FusionCatalogue { get; set; }

		[NotMapped]
		[IgnoreDataMember]
		public string FilteredName
		{
			get
			{
				// The pattern can match an empty string, so it matches any name; group 1 is the
				// word run after leading digits and spaces. "12 Oak Light" gives "Oak", and "123"
				// gives an empty string.
				var match = Regex.Match(Name, @"^[\d\s]*(\w*)");
				if (match.Groups.Count > 1)
					return match.Groups[1].Value;
				return Name;
			}
		}

		[NotMapped]
		[IgnoreDataMember]
		private Dictionary<int, SelectionValue> _dictionary;

		[NotMapped]
		[IgnoreDataMember]
		public SelectionValue this[int index]
		{
			get
			{
				// The dictionary is built once, keyed by Id, and then reused, so values added to
				// SelectionValues later are not seen until FormDictionary rebuilds it. A missing
				// key throws KeyNotFoundException, and duplicate keys throw while the dictionary
				// is built.
				if (_dictionary != null)
					return _dictionary[index];
				_dictionary = SelectionValues.Cast<SelectionValue>().ToDictionary(x => x.Id, x => x);
				return _dictionary[index];
			}
		}

		/// <summary>
		/// Rebuilds the cache with a key chosen by the caller, after which the indexer looks values
		/// up by that key instead of by Id.
		/// </summary>
		public void FormDictionary(Func<SelectionValue, int> getKeyFunc)
		{
			_dictionary = SelectionValues.Cast<SelectionValue>().ToDictionary(getKeyFunc, x => x);
		}

		public void LoadSelectionValues(IDataContext context)
		{
			var q = context.GetQuery<SelectionValue>().Include(x => x.Links).Include(x => x.LinksTarget);
			// The values are sorted in memory after the query, by Value with the default string
			// ordering.
			this.SelectionValues = q.Where(x => x.SelectionTypeId == this.Id).ToList().OrderBy(x => x.Value).ToList();

			var selectionValueIds = this.SelectionValues.Select(x => x.Id).ToList();
			var selectionValueColorLinks = context.GetQuery<SelectionValueColorLink>()
				  .Include(x => x.ColorSelectionValueColorLinks).ThenInclude(x => x.Color)
				  .Where(x => selectionValueIds.Contains(x.SelectionValueId))
				  .ToList();

			var selectionValueColorLinkDictionary = selectionValueColorLinks.GroupBy(x => x.SelectionValueId).ToDictionary(x => x.Key, x => x.ToList());

			var colorLinkIds = selectionValueColorLinks.Select(x => x.ColorLinkId).ToList();
			var colorLinks = context.GetQuery<ColorLink>().Where(x => colorLinkIds.Contains(x.Id)).ToDictionary(x => x.Id, x => x);

			// Each link's ColorLink is set from a separate query; a ColorLinkId with no matching
			// row throws KeyNotFoundException.
			foreach (var link in selectionValueColorLinks)
			{
				link.ColorLink = colorLinks[link.ColorLinkId];
			}

			// Every value ends with a non-null ColorLinks list, which is empty when the value has
			// no color links.
			foreach (var selectionValue in this.SelectionValues)
			{
				if (selectionValueColorLinkDictionary.ContainsKey(selectionValue.Id))
				{
					selectionValue.ColorLinks = selectionValueColorLinkDictionary[selectionValue.Id];
				}
				else
					selectionValue.ColorLinks = new List<SelectionValueColorLink>();
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

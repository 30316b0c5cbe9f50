/*
 * Apartment entity: a floor, stair and identifier belonging to one house, linked to designs
 * through ApartmentDesign rows. Two unmapped members support display. FormGroup collapses repeated
 * instances with the same Id into one and records in Count how many there were. ToString then
 * appends that count.
 */
using Common.DataModel.Models;
using BriveMex.DataModel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
	public class Apartment : ExtendedEntityBase<Apartment>
	{
		#region DTO fields
		public virtual int Floor { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string Stair { get; set; }
		public virtual string Identifier { get; set; }

		public virtual DateTime? InitialDeliveryDate { get; set; }
		#endregion

		#region RELATION Apartment - House
		public virtual int HouseId { get; set; }
		public virtual House House { get; set; }
		#endregion

		#region RELATION Apartment - ApartmentDesign
		public virtual ICollection<ApartmentDesign> ApartmentsForDesign { get; set; }
		#endregion

		#region COMPUTED NumberInt
		[NotMapped]
		[IgnoreDataMember]
		public int NumberInt
		{
			get
			{
				// Identifiers that are not plain integers, such as "12B", or a null Identifier,
				// yield 0 rather than throwing.
				if (Int32.TryParse(Identifier, out int n))
					return n;
				else
					return 0;
			}
		}
		#endregion
		#region STATIC FormGroup

		/// <summary>
		/// Group a collection of apartments
		/// </summary>
		public static List<Apartment> FormGroup(IEnumerable<Apartment> apartments)
		{
			// Grouping is by Id, so the same apartment listed three times becomes one object with
			// Count 3; the first instance of each group is changed and returned, not a copy.
			var groups = apartments.GroupBy(x => x.Id);
			List<Apartment> formed = new List<Apartment>();
			foreach (var g in groups)
			{
				var firstApartment = g.First();
				firstApartment.Count = g.Count();
				formed.Add(firstApartment);
			}
			return formed;
		}
		#endregion

		[NotMapped]
		[IgnoreDataMember]
		public int Count { get; set; } = 1;

		/// <summary>
		/// Get the string represenation of an apartment
		/// </summary>
		public override string ToString()
		{
			// Stair "A" with Identifier "12" prints "A12", or "A12*3" when Count is 3.
			if (Count == 1)
				return $"{Stair}{Identifier}";
			return $"{Stair}{Identifier}*{Count}";
		}
	}
}

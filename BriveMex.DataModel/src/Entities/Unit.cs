/*
 * Describes a unit placed in a design: its dimensions, position, amount and price, and its links
 * to a style, a unit type and a parent unit. The unmapped pricing members find the unit's pricing
 * value, which is the value of its UnitType.PricingTypeId among the style's selected values, and
 * the colors tied to that value. GetUnitsForPricing loads that value in bulk and caches it on each
 * unit, and FormGroup then merges like units, so running pricing first lets grouping use the
 * cached values. IndexComparer sorts dotted numeric index strings.
 */
using Common.DataModel.Interfaces;
using Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
    public class Unit : ExtendedEntityBase<Unit>
    {
	    [NotMapped]
	    [IgnoreDataMember]
	    public static IndexComparerClass IndexComparer { get; set; } = new IndexComparerClass();

        [StringLength(SmallFieldMaxLength)]
        public string Name { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Index { get; set; }

	    [StringLength(SmallFieldMaxLength)]
	    public virtual string OrderCode { get; set; }

		[StringLength(LargeFieldMaxLength)]
        public virtual string Description { get; set; }

        public virtual double Coordinates_X { get; set; }

        public virtual double Coordinates_Y { get; set; }

        public virtual double Coordinates_Z { get; set; }

        public virtual double Width { get; set; }

        public virtual double Length { get; set; }

        public virtual double Height { get; set; }

        public virtual bool SpecialDimensions { get; set; }
        
        public virtual int Amount { get; set; }

        public virtual decimal UnitPrice { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Handedness { get; set; }

        public virtual ReportCategory ReportCategory { get; set; }

        public virtual int AnnotationNumber { get; set; }

        public virtual int DesignId { get; set; }

        public virtual Design Design { get; set; }

        public virtual int StyleId { get; set; }

        public virtual Style Style { get; set; }

        public virtual int? ParentId { get; set; }

        public virtual Unit Parent { get; set; }

        public virtual int UnitTypeId { get; set; }

        public virtual UnitType UnitType { get; set; }

        public virtual ICollection<Unit> Children { get; set; }

        /// <summary>
        /// Set only by FormGroup, to the summed Amount of a merged group; it stays 0 on units that
        /// were not grouped.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public int TotalAmount { get; internal set; }

        /// <summary>
        /// Combines the three mapped coordinate columns; the setter writes all three at once.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public virtual Coordinates Coordinates
        {
            get => new Coordinates(Coordinates_X, Coordinates_Y, Coordinates_Z);
            set
            {
                Coordinates_X = value.X;
                Coordinates_Y = value.Y;
                Coordinates_Z = value.Z;
            }
        }

        /// <summary>
        /// Dimensions are taken as millimetres, so 1000 x 500 x 2000 gives 1e9 / 1e9 = 1.0 cubic
        /// metre.
        /// </summary>
        private const double CubicMillimetresPerCubicMetre = 1000000000;
        [NotMapped]
        [IgnoreDataMember]
        public double CubicMeters => Width * Height * Length / CubicMillimetresPerCubicMetre;

        [NotMapped]
        [IgnoreDataMember]
        public SelectedSelectionValue PricingTypeSelectedValue => Style.SelectedSelectionValues.FirstOrDefault(x => x.Value.SelectionTypeId == UnitType.PricingTypeId);

        private bool _pricingTypeValueSet;

        private SelectionValue _pricingTypeValue;

        [NotMapped]
        [IgnoreDataMember]
        public SelectionValue PricingTypeValue
        {
            // Once the setter has run, the stored value is returned even when it is null. Before
            // that, the value is looked up through Style on each read, and the result is null when
            // Style is null.
            get => _pricingTypeValueSet ? _pricingTypeValue : Style?.SelectedSelectionValues.Select(x => x.Value).FirstOrDefault(x => x.SelectionTypeId == UnitType.PricingTypeId);
            set
            {
                _pricingTypeValue = value;
                _pricingTypeValueSet = true;
            }
        }

	    [NotMapped]
	    [IgnoreDataMember]
	    public List<Color> PricingTypeColors => SelectedSelectionValueColors.Select(x => x.Color).ToList();

	    [NotMapped]
	    [IgnoreDataMember]
	    public List<SelectedSelectionValueColor> SelectedSelectionValueColors
	    {
		    get
		    {
			    // Without a pricing value there is nothing to match, so an empty list is returned
			    // instead of scanning the style.
			    if (PricingTypeValue == null)
				    return new List<SelectedSelectionValueColor>();
				
				// Keeps the selected colors whose Color is linked through ValueColorLinks to the
				// pricing value.
				return Style.SelectedSelectionValues.SelectMany(x => x.SelectedColors).Where(x => x.Color.ValueColorLinks.Any(y => y.SelectionValueId == PricingTypeValue.Id)).ToList();
		    }
	    }

		private List<ApartmentDesign> _apartmentsDesigns;

        [NotMapped]
        [IgnoreDataMember]
        public List<ApartmentDesign> ApartmentDesigns
        {
            // An assigned list, such as the one FormGroup sets on merged units, takes precedence
            // over the design's own apartments.
            get => _apartmentsDesigns ?? Design.ApartmentsForDesign.ToList();
            set => _apartmentsDesigns = value;
        }

        [NotMapped]
        [IgnoreDataMember]
        public string Dimensions2Text => $"{Width} x {Height}";

        [NotMapped]
        [IgnoreDataMember]
        public string Dimensions3Text => $"{Width} x {Height} x {Length}";

        public static void DeleteUnits(IDataContext context, int designId)
        {
            var unitEntities = context.GetQuery<Unit>().Where(x => x.DesignId == designId).ToList();

            foreach (var unitEntity in unitEntities)
            {
                context.Delete<Unit>(unitEntity);
            }
        }

        public static List<Unit> FormGroup(IEnumerable<Unit> units)
        {
			// Units with equal type, order code, dimensions, description and pricing value entry
			// fall into one group, and a missing pricing value is keyed as 0. For two such units
			// with Amount 2 and 3, the first unit is returned with TotalAmount 5.
			var combinedUnits = units.GroupBy(x => new { x.UnitTypeId, x.OrderCode, x.Width, x.Height, x.Length, CalculatedLevel_DltEntryId = x.PricingTypeValue?.DltEntryId ?? 0, x.Description}).Select(x => new { Amount = x.Sum(y => y.Amount), Designs = x.Select(y => y.Design).Distinct().ToList(), Data = x.First()}).ToList();

			List<Unit> result = new List<Unit>();
			foreach (var combinedUnit in combinedUnits)
			{
				var unit = combinedUnit.Data;
				unit.TotalAmount = combinedUnit.Amount;
				// The first unit of each group is reused and changed. When the group's first
				// design is null, ApartmentDesigns keeps its earlier value; otherwise it becomes
				// the distinct apartments of all designs in the group.
				if (combinedUnit.Designs[0] != null)
					unit.ApartmentDesigns = combinedUnit.Designs.SelectMany(x => x.ApartmentsForDesign).Distinct().ToList();
				result.Add(unit);
			}

			return result;
		}

        public Color GetColorWithColorLinkName(string colorLinkName)
        {
	        // Works like Style.GetColorWithColorLinkName, but only colors linked to the pricing
	        // value count; without a pricing value the result is null.
	        if (PricingTypeValue == null)
		        return null;
	        return Style.SelectedSelectionValues.SelectMany(x => x.SelectedColors).Where(x => x.ColorLink.Name == colorLinkName).Select(x => x.Color).FirstOrDefault(x => x.ValueColorLinks.Any(y => y.SelectionValueId == PricingTypeValue.Id));
        }

		public static IEnumerable<Unit> GetUnitsForPricing(Expression<Func<Unit, bool>> unitFilter, IDataContext context)
        {
            // UnitType is included because the other overload reads PricingTypeId from it; a null
            // filter loads every unit.
            IQueryable<Unit> unitsQuery = context.GetQuery<Unit>().Include(x => x.UnitType);
            if (unitFilter != null)
            {
                unitsQuery = unitsQuery.Where(unitFilter);
            }

            var units = unitsQuery.ToList();
            return GetUnitsForPricing(units, context);
        }

		public static IEnumerable<Unit> GetUnitsForPricing(IEnumerable<Unit> units, IDataContext context)
		{
			var styleIds = units.Select(x => x.StyleId).Distinct().ToList();
			var styles = context.GetQuery<Style>().Where(x => styleIds.Contains(x.Id)).Include(x => x.FusionCatalogue).ToList();

			// Every unit must have UnitType loaded. Units whose type has no PricingTypeId add no
			// id here.
			var selectionTypeIds = units.Select(x => x.UnitType).Where(x => x.PricingTypeId.HasValue).Select(x => x.PricingTypeId.Value).Distinct().ToList();
			var allSelectionTypes = context.GetQuery<SelectionType>().Where(x => selectionTypeIds.Contains(x.Id)).ToList();

			var unitsWithStyle = units.GroupBy(x => x.StyleId).ToDictionary(x => x.Key, x => x.ToList());
			// One query per style loads the values of the pricing types that this style has
			// selected.
			foreach (var styleId in styleIds)
			{
				var property = unitsWithStyle[styleId];
				var allSelectionValues = context.GetQuery<SelectionValue>().Where(x => selectionTypeIds.Contains(x.SelectionTypeId) && x.SelectedSelectionValues.Any(y => y.StyleId == styleId)).ToList();
				
				foreach (var unit in property)
				{
					// Each unit gets the first value of its own pricing type, or null. The setter
					// then marks the value as cached, so later reads skip the lookup through
					// Style.
					var value = allSelectionValues.FirstOrDefault(x => x.SelectionTypeId == unit.UnitType.PricingTypeId);
					unit.PricingTypeValue = value;
				}
			}
			
			return units;
		}

		/// <summary>
		/// Orders dotted index strings segment by segment as integers, so "1.9" comes before
		/// "1.10". When one string is a prefix of the other, the shorter comes first, so "1.2"
		/// comes before "1.2.1".
		/// </summary>
		public class IndexComparerClass : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                var splittedX = x.Split('.');
                var splittedY = y.Split('.');

                var lengthMin = Math.Min(splittedX.Length, splittedY.Length);
                for (var i = 0; i < lengthMin; i++)
                {
                    var valueX = splittedX[i];
                    var valueY = splittedY[i];

                    // An empty segment sorts after a non-empty one. When both segments are empty,
                    // the strings count as equal without any check of later segments.
                    if (valueX.Length == 0 && valueY.Length > 0) return 1;
                    if (valueX.Length > 0 && valueY.Length == 0) return -1;
                    if (valueX.Length == 0 && valueY.Length == 0) return 0;

                    // Non-empty segments must be integers, because int.Parse throws
                    // FormatException otherwise.
                    var first = int.Parse(valueX);
                    var second = int.Parse(valueY);

                    var result = first.CompareTo(second);
                    if (result != 0) return result;
                }

                // All shared segments are equal here, so the string with more segments sorts
                // later.
                if (splittedX.Length == splittedY.Length) return 0;

                return splittedX.Length > splittedY.Length ? 1 : -1;
            }
        }
    }
}

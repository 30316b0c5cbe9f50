/*
 * Holds one version of a catalogue, with its selection types, styles, unit types, primary types,
 * icons and optional supplier, plus cached lookups over those collections. The indexer and
 * GetUnitType each build a dictionary the first time they are used and reuse it afterwards.
 * FormDictionary can build the indexer's cache in advance with a different key. LoadCatalogueData
 * queries selection types, their selection values and color links through an IDataContext,
 * optionally narrowed by unit type names and by entry ids. It never assigns the queried lists to
 * the catalogue itself; it only replaces null collections with empty lists.
 */
using Common.DataModel.Helpers;
using ZALRIRO.Common.Utils;
using Common.Utils;
using BriveMex.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Entities
{
    public class FusionCatalogueVersion : ExtendedEntityBase<FusionCatalogueVersion>
    {
        /// <summary>
        /// Cache behind the indexer. Once set it is never rebuilt, so selection types added to
        /// FusionSelectionTypes afterwards are not found until FormDictionary runs again.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        Dictionary<int, SelectionType> _selectionTypeDict;

        [StringLength(SmallFieldMaxLength)]
        public virtual string Name { get; set; }
        [StringLength(SmallFieldMaxLength)]
        public virtual string Version { get; set; }
        public virtual bool IsArchived { get; set; }
        public virtual int UniqueCatalogueId { get; set; }
        public virtual FusionCatalogue UniqueCatalogue { get; set; }
        public virtual ICollection<SelectionType> FusionSelectionTypes { get; set; }
        public virtual ICollection<Style> Styles { get; set; }
        public virtual ICollection<UnitType> UnitTypes { get; set; }
        public virtual ICollection<PrimaryType> PrimaryTypes { get; set; }
        public virtual ICollection<ImageData> Icons { get; set; }
        public virtual int? SupplierId { get; set; }
        public virtual Supplier Supplier { get; set; }

        /// <summary>
        /// Looks up a selection type by key. If no cache exists, it is built keyed by Id; after
        /// FormDictionary, the key is whatever getKeyFunc returned. A missing key throws
        /// KeyNotFoundException, and duplicate keys throw while the cache is built.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public SelectionType this[int index]
        {
            get
            {
                if (_selectionTypeDict != null)
                {
                    return _selectionTypeDict[index];
                }
                _selectionTypeDict = FusionSelectionTypes.ToDictionary(x => x.Id, x => x);
                return _selectionTypeDict[index];
            }
        }

        /// <summary>
        /// Parses Version as an integer, giving 0 when parsing fails. For example "12" gives 12,
        /// while "1.2", an empty string or null give 0, the same as "0".
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public int VersionAsNumber
        {
            get
            {
                int num;
                if (int.TryParse(Version, out num))
                {
                    return num;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Stays null until the first GetUnitType call fills it.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public Dictionary<string, UnitType> UnitTypeDict { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Version);
        }

        /// <summary>
        /// Replaces the indexer cache with one keyed by getKeyFunc. Two selection types with the
        /// same key throw ArgumentException.
        /// </summary>
        public void FormDictionary(Func<SelectionType, int> getKeyFunc)
        {
            _selectionTypeDict = FusionSelectionTypes.ToDictionary(getKeyFunc, x => x);
        }

        /// <summary>
        /// Builds UnitTypeDict by Name on first use and returns null for unknown names. Two unit
        /// types with the same name throw while the cache is built.
        /// </summary>
        public UnitType GetUnitType(string name)
        {
            if (UnitTypeDict == null)
            {
                UnitTypeDict = UnitTypes.ToDictionary(x => x.Name, x => x);
            }
            if (UnitTypeDict.ContainsKey(name))
            {
                return UnitTypeDict[name];
            }
            return null;
        }

        /// <summary>
        /// Loads data into this instance through the static overload. With both filters left null,
        /// it loads every selection type and every value.
        /// </summary>
        public void LoadCatalogueData(IDataContext context, List<string> neededUnitTypes = null, Dictionary<int, List<int>> filteredDltEntryIds = null)
        {
            LoadCatalogueData(context, this, neededUnitTypes, filteredDltEntryIds);
        }

        /// <summary>
        /// When filteredDltEntryIds is null, it loads all selection types of the catalogue and all
        /// of their values. Otherwise, it loads the types that are pricing types of the needed unit
        /// types, or whose DltTypeId is a filter key, but only values listed for that key. Example:
        /// the filter {5: [10, 11]} with a unit type whose PricingTypeId is 7 loads type 7 and the
        /// types with DltTypeId 5. Values are loaded only for types with DltTypeId 5, and only
        /// those with DltEntryId 10 or 11.
        /// </summary>
        public static void LoadCatalogueData(IDataContext context, FusionCatalogueVersion catalogue, List<string> neededUnitTypes, Dictionary<int, List<int>> filteredDltEntryIds)
        {
            // Filled only when both neededUnitTypes and filteredDltEntryIds are non-null.
            List<int> selectionTypeIds = new List<int>();
            if (neededUnitTypes != null)
            {
                // Unit types are queried only to collect their pricing type ids; the list is not
                // kept.
                var unitTypes = context.GetQuery<UnitType>().Where(x => x.FusionCatalogueId == catalogue.Id && neededUnitTypes.Contains(x.Name)).ToList();
                if (filteredDltEntryIds != null)
                {
                    foreach (var unitType in unitTypes)
                    {
                        if (unitType.PricingTypeId != null)
                        {
                            if (!selectionTypeIds.Contains(unitType.PricingTypeId.Value))
                            {
                                selectionTypeIds.Add(unitType.PricingTypeId.Value);
                            }
                        }
                    }
                }
            }
            List<SelectionType> selectionTypes;
            if (filteredDltEntryIds == null)
            {
                // Sorting by SortSequence happens in memory, after ToList.
                selectionTypes = context.GetQuery<SelectionType>().Where(x => x.FusionCatalogueId == catalogue.Id).ToList().OrderBy(x => x.SortSequence).ToList();
            }
            else
            {
                var dltTypeIds = filteredDltEntryIds.Keys.ToList();
                selectionTypes = context.GetQuery<SelectionType>().Where(x => x.FusionCatalogueId == catalogue.Id && (selectionTypeIds.Contains(x.Id) || dltTypeIds.Contains(x.DltTypeId))).ToList().OrderBy(x => x.SortSequence).ToList();
            }
            foreach (var type in selectionTypes)
            {
                List<SelectionValue> selectionValues = null;
                if (filteredDltEntryIds == null)
                {
                    selectionValues = context.GetQuery<SelectionValue>().Include(x => x.Links).Where(x => x.SelectionTypeId == type.Id).ToList();
                }
                else
                {
                    // A type included only as a pricing type, whose DltTypeId is not a filter key,
                    // gets no values query.
                    if (filteredDltEntryIds.ContainsKey(type.DltTypeId))
                    {
                        var dltEntryIds = filteredDltEntryIds[type.DltTypeId];
                        selectionValues = context.GetQuery<SelectionValue>().Include(x => x.Links).Where(x => x.SelectionTypeId == type.Id && dltEntryIds.Contains(x.DltEntryId)).ToList();
                    }
                }
                if (selectionValues != null)
                {
                    var selectionValueIds = selectionValues.Select(x => x.Id).ToList();
                    // Loads the color links of the queried values, with their colors and
                    // ColorLink; the result is not stored in a variable here.
                    context.GetQuery<SelectionValueColorLink>().Include(x => x.ColorSelectionValueColorLinks).ThenInclude(x => x.Color).Include(x => x.ColorLink).Where(x => selectionValueIds.Contains(x.SelectionValueId)).Execute();
                    // Values that still have no ColorLinks get an empty list, so later code can
                    // iterate without null checks.
                    selectionValues.Where(x => x.ColorLinks == null).ToList().ForEach(x => x.ColorLinks = new List<SelectionValueColorLink>());
                }
                if (type.SelectionValues == null)
                {
                    type.SelectionValues = new List<SelectionValue>();
                }
            }

            // Only replaces a null collection; an existing one is left unchanged.
            if (catalogue.FusionSelectionTypes == null)
            {
                catalogue.FusionSelectionTypes = new List<SelectionType>();
            }

            if (neededUnitTypes != null)
            {
                if (catalogue.UnitTypes == null)
                {
                    catalogue.UnitTypes = new List<UnitType>();
                }
            }
        }
    }
}

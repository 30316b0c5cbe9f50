/*
 * Describes a scheduled delivery for one project: a date range, the planned apartment count,
 * delivery address, stage and state flags. It reaches units through its ApartmentDesign links to
 * each linked Design. The read-only views rebuild their lists on every access from the loaded
 * navigation collections, so ApartmentDesigns, Design.Units and Project.Orders must be loaded
 * before they are read.
 */
using Common.DataModel.Models;
using Common.Utils;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities;

public class DeliveryBatch : ExtendedEntityBase<DeliveryBatch>
{
    public virtual DateTime DateTimeFrom { get; set; }

    public virtual DateTime DateTimeTo { get; set; }

    public virtual DateTime? DeliveryDate { get; set; }

    public virtual int PlannedApartments { get; set; }

    public virtual bool IsDelivered { get; set; }

    public virtual int? AssignedToEmployeeId { get; set; }

    public virtual int? InstallationCustomerId { get; set; }

    public virtual Customer InstallationCustomer { get; set; }

    [StringLength(SmallFieldMaxLength)]
    public virtual string Comment { get; set; }

    [StringLength(9)]
    public virtual string Color { get; set; }

    public virtual bool IsPreOrder { get; set; }

    public virtual OrderStage Stage { get; set; }

    public virtual string DeliveryStreetAddress { get; set; }
    
    public virtual string DeliveryIndex { get; set; }

    public virtual string DeliveryCity { get; set; }

    public virtual string DeliveryCountry { get; set; }

    public virtual int ProjectId { get; set; }
    
    public virtual Project Project { get; set; }

    public virtual ICollection<ApartmentDesign> ApartmentDesigns { get; set; }

    public virtual ICollection<SentDeliveryBatch> SentDeliveryBatches { get; set; }

    public DeliveryBatch()
    {
    }

    /// <summary>
    /// Sets only the range, project and planned count; every other field keeps its default until
    /// set.
    /// </summary>
    public DeliveryBatch(DateTime from, DateTime to, int projectId, int plannedApartments)
    {
        DateTimeFrom = from;
        DateTimeTo = to;
        ProjectId = projectId;
        PlannedApartments = plannedApartments;
    }

    /// <summary>
    /// A design linked to two apartments in this batch adds its units twice, once per link, before
    /// any grouping.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public List<Unit> RawUnits => ApartmentDesigns.Select(x => x.Design).SelectMany(x => x.Units).ToList();

    [NotMapped]
    [IgnoreDataMember]
    public List<Unit> Units => Unit.FormGroup(RawUnits);

    /// <summary>
    /// Each unit stays paired with the ApartmentDesign it came through, so the grouping below still
    /// knows the apartment of each unit.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public List<ApartmentUnit> UnitsByApartment
    {
        get
        {
            var units = new List<ApartmentUnit>();
            foreach (var apartmentDesign in ApartmentDesigns)
            {
                foreach (var unit in apartmentDesign.Design.Units)
                {
                    units.Add(new ApartmentUnit(apartmentDesign, unit));
                }
            }

            return ApartmentUnit.FormGroup(units);
        }
    }

    /// <summary>
    /// Distinct compares Apartment instances, so the same apartment reached through several designs
    /// appears once, sorted by Stair then NumberInt.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public List<Apartment> Apartments => ApartmentDesigns.Select(x => x.Apartment).Distinct().OrderBy(x => x.Stair).ThenBy(x => x.NumberInt).ToList();

    /// <summary>
    /// An unset DateTimeFrom (DateTime default value) yields an empty string instead of a week
    /// stamp.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public string StartTimeYearWeekDay => DateTimeFrom == default ? "" : new YearWeekDay(DateTimeFrom).ToString("YYYYWWD");

    /// <summary>
    /// Draws on every active Order-stage order of the whole project, not only the designs linked to
    /// this batch.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public List<UnitsWithQuantity>UnitsWithQuantity => Project.Orders.Where(x => x.IsActive && x.Stage == OrderStage.Order).SelectMany(x => x.UnitsWithQuantity).ToList();

    /// <summary>
    /// Uses the same order filter as UnitsWithQuantity but the pricing variant, which needs a data
    /// context.
    /// </summary>
    public List<UnitsWithQuantity> GetUnitsWithQuantityForPricing(Common.DataModel.Interfaces.IDataContext context)
    {
        return Project.Orders.Where(x => x.IsActive && x.Stage == OrderStage.Order).SelectMany(x => x.GetUnitsWithQuantityForPricing(context)).ToList();
    }

    public override string ToString()
    {
        // With From equal to To the result is one stamp; otherwise it is "start - end", both in
        // YYYYWWD form.
        if (DateTimeFrom == default)
        {
            return "";
        }

        var start = new YearWeekDay(DateTimeFrom).ToString("YYYYWWD");
        if(DateTimeFrom == DateTimeTo)
        {
            return start;
        }

        return $"{start} - {new YearWeekDay(DateTimeTo):YYYYWWD}";
    }
}

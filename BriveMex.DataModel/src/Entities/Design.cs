/*
 * Models a design inside an order: its units, its apartment links, its tags and extra images
 * through join entities, and its lock state. CurrentQuantity supplies the multiplier for the unit
 * lists used in pricing. CloneToDatabase copies a design within one context, into the same or
 * another order. The copy takes in the units with their parent and child links, the apartment
 * links, the tags, a copy of the ROM file record and the custom field values. FormGroup and Count
 * merge repeated designs for display.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using Common.Utils.Extensions;
using ZALRIRO.Common.DataModel.Helpers;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Interfaces;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities;

public class Design : ExtendedEntityBase<Design>, ILockSupport
{
    [StringLength(SmallFieldMaxLength)]
    public virtual string Name { get; set; }

    public virtual int? Quantity { get; set; }

    public virtual bool IsAutoQuantity { get; set; }

    [StringLength(LargeFieldMaxLength)]
    public virtual string Comment { get; set; }

    public virtual int OrderId { get; set; }

    /// <summary>
    /// Not stored; defaults to 1 and is set by FormGroup to the number of times the same design
    /// occurred, which ToString shows.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public int Count { get; set; } = 1;

    public virtual Order Order { get; set; }

    public virtual int? StyleCollectionId { get; set; }

    public virtual StyleCollection StyleCollection { get; set; }

    public virtual ICollection<ApartmentDesign> ApartmentsForDesign { get; set; }

    public virtual ICollection<Unit> Units { get; set; }

    public virtual ICollection<TagDesign> TagDesigns { get; set; }

    /// <summary>
    /// The unique index means no two designs may point at the same ROM file row, which is why a
    /// clone gets its own FileData copy.
    /// </summary>
    [IndexColumn("IX_RomFileId", 1, IsUnique = true)]
    public virtual int? RomFileId { get; set; }

    [ForeignKey(nameof(RomFileId))]
    public virtual FileData RomFile { get; set; }

    public virtual int? ImageFileId { get; set; }

    [ForeignKey(nameof(ImageFileId))]
    public virtual FileData ImageFile { get; set; }

    public virtual ICollection<DesignImage> DesignImages { get; set; }

    public virtual int? LockedById { get; set; }

    public virtual User LockedBy { get; set; }

    public virtual DateTime UpdatedDate { get; set; }
    
    [NotMapped]
    [IgnoreDataMember]
    public virtual ManyToManyCollection<Design, TagDesign, Tag> Tags { get; set; }

    [NotMapped]
    [IgnoreDataMember]
    public virtual ManyToManyCollection<Design, DesignImage, FileData> OtherImages { get; set; }

    /// <summary>
    /// Auto mode counts apartment links, so 3 ApartmentDesign rows give 3; in manual mode a null
    /// Quantity gives 0.
    /// </summary>
    [NotMapped]
    [IgnoreDataMember]
    public int CurrentQuantity => IsAutoQuantity ? ApartmentsForDesign.Count : (Quantity.HasValue ? Quantity.Value : 0);

    [NotMapped]
    [IgnoreDataMember]
    public UnitsWithQuantity UnitsWithQuantity => new(CurrentQuantity, Units);

    [NotMapped]
    [IgnoreDataMember]
    public List<Style> PrivateStyles { get; set; }

    [NotMapped]
    [IgnoreDataMember]
    public string TagNames => string.Join(", ", Tags.Select(x => x.Text));

    [NotMapped]
    [IgnoreDataMember]
    public List<Apartment> Apartments => ApartmentsForDesign.Select(x => x.Apartment).Distinct().OrderBy(x => x.Stair).ThenBy(x => x.NumberInt).ToList();
    
    [NotMapped]
    [IgnoreDataMember]
    public List<Style> Styles => Units.Select(x => x.Style).Distinct().ToList();

    /// <summary>
    /// The join collections are created only for non-proxy instances and only when still null. Tags
    /// and OtherImages are wrapped in every case, with the last lambda building the join row for a
    /// new target.
    /// </summary>
    public Design()
    {
        if (!this.IsProxyObject())
        {
            if (TagDesigns == null)
            {
                this.TagDesigns = new List<TagDesign>();
            }

            if (DesignImages == null)
            {
                this.DesignImages = new List<DesignImage>();
            }
        }

        Tags = new ManyToManyCollection<Design, TagDesign, Tag>(
            this,
            x => x.TagDesigns,
            x => x.Tag,
            (x, y) => new TagDesign(y, x));
        OtherImages = new ManyToManyCollection<Design, DesignImage, FileData>(
            this,
            x => x.DesignImages,
            x => x.Image,
            (x, y) => new DesignImage(x, y));
    }
    public UnitsWithQuantity GetUnitsWithQuantityForPricing(Common.DataModel.Interfaces.IDataContext context)
    {
        return new UnitsWithQuantity(CurrentQuantity, Unit.GetUnitsForPricing(Units, context));
    }

    /// <summary>
    /// A newOrderId of 0 means the copy stays in the source design's order. The whole copy runs in
    /// one context and is committed at the end.
    /// </summary>
    public static Design CloneToDatabase(Common.DataModel.Interfaces.IDataContextFactory dataContextFactory, int designId, int newOrderId = 0, bool copySchedule = false)
    {
        using var context = dataContextFactory.GetContext(true, false);
        var design = context.GetQuery<Design>().Include(x => x.TagDesigns).ThenInclude(x => x.Tag).Include(x => x.RomFile).First(x => x.Id == designId);
        if (newOrderId == 0)
        {
            newOrderId = design.OrderId;
        }

        // Units, apartment links and custom field values are read and cloned while the loaded
        // design still describes the source.
        var clonedUnits = context.GetQuery<Unit>().Where(x => x.DesignId == designId).ToList().Select(x => x.Clone()).ToList();
        var clonedApartmentDesigns = context.GetQuery<ApartmentDesign>().Where(x => x.DesignId == designId).ToList().Select(x => x.Clone()).ToList();
        var clonedCustomFieldValues = context.GetQuery<CustomFieldValue>().Where(x => x.ReferenceId == designId && x.CustomField.TableTypeText == "Design").ToList().Select(x => x.Clone()).ToList();
        // When the copy stays in the same order, no apartment links are carried over.
        bool rom = design.OrderId == newOrderId;
        var tags = design.Tags.ToList();
        if (design.RomFile != null)
        {
            // The clone points at a new FileData row with copied fields, not at the source ROM
            // file.
            var fileData = new FileData();
            fileData.CopyDatabaseFieldsFrom(design.RomFile, true);
            design.RomFile = fileData;
        }

        // we need to connect the children manually based on the order of clonedUnits and existing reference - otherwise the graph checker doesn't know which clone it should work on
        foreach (var parent in clonedUnits)
        {
            if(parent.Children != null && parent.Children.Count > 0)
            {
                var children = new Unit[parent.Children.Count];
                for (int i = 0; i < parent.Children.Count; ++i)
                {
                    // Matching uses the original Ids, so this must run before those Ids are reset
                    // to 0 below; First throws if a child is not among this design's units.
                    children[i] = clonedUnits.First(x => x.Id == parent.Children.ElementAt(i).Id);
                }
                parent.Children = children;
                foreach(var child in children)
                {
                    child.Parent = parent;
                }
            }
        }
        context.CloneEntity<Design>(design);
        // The design's unit collection is emptied so that only the re-linked clones added below
        // belong to it.
        design.Units?.Clear();

        var designNames = context.GetQuery<Design>().Where(x => x.OrderId == newOrderId).Select(x => x.Name).ToList();
        // The name is run through MakeUnique against the names of designs already in the target
        // order.
        design.Name = design.Name.MakeUnique(designNames, false);
        if (rom)
        {
            design.ApartmentsForDesign = new List<ApartmentDesign>();
        }
        else
        {
            // Copied apartment links lose their delivery batch unless copySchedule is set, and
            // their Ids are zeroed so they are inserted as new rows.
            if (!copySchedule)
            {
                clonedApartmentDesigns.ForEach(x => x.DeliveryBatchId = null);
            }
            clonedApartmentDesigns.ForEach(x => x.Id = 0);
            design.ApartmentsForDesign = clonedApartmentDesigns;
        }

        design.Tags.Clear();
        design.Tags.AddRangeCustom(new List<Tag>(tags));

        clonedUnits.ForEach(x => x.Id = 0);
        foreach (var unit in clonedUnits)
        {
            design.Units.Add(unit);
        }
        design.OrderId = newOrderId;

        // The first save gives the copied design its Id, which the custom field values need as
        // ReferenceId before the second save.
        context.SaveChanges(true, true, false, 10);

        clonedCustomFieldValues.ForEach(x => x.Id = 0);

        foreach (var cfv in clonedCustomFieldValues)
        {
            cfv.ReferenceId = design.Id;
            context.Add(cfv);
        }

        context.SaveChanges(true, true, false, 10);
        context.Commit();
        return design;
    }

    /// <summary>
    /// Keeps the first instance of each Id and sets its Count, in order of first appearance; [A, B,
    /// A] gives A with Count 2, then B with Count 1.
    /// </summary>
    public static List<Design> FormGroup(List<Design> designs)
    {
        var grouped = designs.GroupBy(x => x.Id);
        var list = new List<Design>();

        foreach (var group in grouped)
        {
            var design = group.First();
            design.Count = group.Count();
            list.Add(design);
        }

        return list;
    }

    public override string ToString()
    {
        if (Count == 1)
        {
            return Name;
        }
        // For example a Count of 3 gives "Name*3".
        return $"{Name}*{Count}";
    }
}

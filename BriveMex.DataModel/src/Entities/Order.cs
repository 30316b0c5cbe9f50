/*
 * Order entity that ties a project, a customer and an optional customer unit to its designs and
 * pricing rows. The read-only lists are built from the loaded Designs graph, so Designs and its
 * nested collections must be loaded before they are read. GetNextSequenceValue draws order numbers
 * from a database sequence. CloneToDatabase copies an order, its custom field values and its
 * pricing rows in one context, and saves the copy first so its new Id can be set on the copied
 * rows.
 */
using Common.DataModel.Interfaces;
using ZALRIRO.Common.Utils.Extensions;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
    public class Order : ExtendedEntityBase<Order>
    {
        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        public virtual OrderStage Stage { get; set; }

        public virtual long Number { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string Site { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string SiteNumber { get; set; }

        public virtual bool IsExtraOrder { get; set; }

        public virtual bool IsActive { get; set; }

        //FK

        public virtual int ProjectId { get; set; }

        public virtual Project Project { get; set; }

        public virtual int CustomerId { get; set; }

        public virtual Customer Customer { get; set; }

        public virtual int? CustomerUnitId { get; set; }

        public virtual CustomerUnit CustomerUnit { get; set; }

        public virtual ICollection<Design> Designs { get; set; }

        public virtual ICollection<PricingRow> PricingRows { get; set; }

        /// <summary>
        /// Flattens each design's ApartmentsForDesign into one list, so a design linked to three
        /// apartments adds three entries.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public List<ApartmentDesign> ApartmentDesigns => Designs.SelectMany(x => x.ApartmentsForDesign).ToList();

        /// <summary>
        /// Distinct drops repeats of an apartment that is reached through more than one design.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public List<Apartment> Apartments => ApartmentDesigns.Select(x => x.Apartment).Distinct().ToList();

        [NotMapped, IgnoreDataMember]
        public List<UnitsWithQuantity> UnitsWithQuantity => Designs.Select(x => x.UnitsWithQuantity).ToList();

        /// <summary>
        /// This goes through ApartmentDesigns, so a design's units repeat once for each apartment
        /// that uses it: a design with 3 units on 2 apartments passes 6 units to Unit.FormGroup.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public List<Unit> Units => Unit.FormGroup(ApartmentDesigns.Select(x => x.Design).SelectMany(x => x.Units).ToList());

        [NotMapped, IgnoreDataMember]
        public List<Style> Styles => Designs.SelectMany(x => x.Styles).Distinct().ToList();

        public Order()
        {
            IsActive = true;
        }

        
        /// <summary>
        /// One entry per design, in Designs order, each computed by the design with the given
        /// context.
        /// </summary>
        public List<UnitsWithQuantity> GetUnitsWithQuantityForPricing(IDataContext context)
        {
            return Designs.Select(x => x.GetUnitsWithQuantityForPricing(context)).ToList();
        }

        public static int GetNextSequenceValue(IDataContext context)
        {
            var query = ((DbSet<NumberSequence>)context.GetNonEntityQuery<NumberSequence>()).FromSqlRaw("SELECT NEXT VALUE FOR OrderNrSequence AS Number");

            var num = query.ToList().First().Number;

            // A sequence value can match a number already stored on an order, so the value is
            // checked before it is used.
            var orderWithSameNumber = context.GetQuery<Order>().Where(o => o.Number == num).FirstOrDefault();

            if (orderWithSameNumber != null)
            {
                // Each clash uses up one sequence step and the method recurses until it finds a
                // free value; if 1005 and 1006 are taken, it returns 1007.
                return GetNextSequenceValue(context);
            }

            return num;
        }

        public static Order CloneToDatabase(IDataContextFactory dataContextFactory, int orderId, OrderStage? newStage = null, List<string> existingStages = null)
        {
            Order newOrder;
            using (var context = dataContextFactory.GetContext(true))
            {
                // An unknown orderId returns null before anything is changed.
                newOrder = context.GetQuery<Order>().FirstOrDefault(x => x.Id == orderId);
                if (newOrder == null)
                {
                    return null;
                }

                var pricingRows = context.GetQuery<PricingRow>().Where(x => x.OrderId == orderId).ToList();
                // Custom field values match on ReferenceId and on their field's TableTypeText
                // being "Order". They are read into memory and cloned before CloneEntity runs.
                var customFields = context.GetQuery<CustomFieldValue>().Where(x => x.ReferenceId == orderId && x.CustomField.TableTypeText == "Order").ToList().Select(x => x.Clone()).ToList();

                // From here on, newOrder is treated as the copy: its Id after the first
                // SaveChanges is the key the copied fields and rows point to.
                context.CloneEntity(newOrder);

                // The copy starts with no pricing rows; they are rebuilt below as new rows that
                // point at the new order.
                newOrder.PricingRows?.Clear();

                if (newStage.HasValue)
                {
                    newOrder.Stage = newStage.Value;
                    
                }

                newStage = newOrder.Stage;
                newOrder.Name = newOrder.Name.MakeUnique(existingStages);

                // This save has to come first so that newOrder.Id holds the copy's key before the
                // custom fields and pricing rows use it.
                context.SaveChanges();

                foreach (var field in customFields)
                {
                    // Setting Id to zero makes each cloned value insert as a new row instead of
                    // reusing the source row's key.
                    field.Id = 0;
                    field.ReferenceId = newOrder.Id;
                    context.Add(field);
                }

                //Clonar pricing rows


                foreach (var row in pricingRows)
                {
                    // Only the three percentages and PricingGroupId are copied, which keeps the
                    // (OrderId, PricingGroupId) pair unique for the new order.
                    var newRow = new PricingRow
                    {
                        PurchaseDiscountPercent = row.PurchaseDiscountPercent,
                        GrossProfitPercent = row.GrossProfitPercent,
                        SaleDiscountPercent = row.SaleDiscountPercent,
                        PricingGroupId = row.PricingGroupId,
                        OrderId = newOrder.Id
                    };

                    context.Add(newRow);
                }

                context.SaveChanges();

                // Commit is reached only after both saves succeed; an exception earlier leaves the
                // using block without it.
                context.Commit();
            }

            return newOrder;
        }
    }
}

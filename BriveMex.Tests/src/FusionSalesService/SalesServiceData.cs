using System;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace BriveMex.Tests.FusionSalesService
{
    /// <summary>
    /// Saved delivery batches for the sales-service tests: one apartment whose design has a unit
    /// of the given catalogue, in a batch of the order's project.
    /// </summary>
    internal static class SalesServiceData
    {
        public static Supplier CreateSupplier(IDataContext context, string url, bool isDefault = false)
        {
            var supplier = new Supplier { Name = TestData.Name("Supplier"), Url = url, IsDefault = isDefault };
            context.Add(supplier);
            context.SaveChanges();
            return supplier;
        }

        public static FusionCatalogueVersion NewCatalogue(Supplier supplier, string version = "3")
        {
            return new FusionCatalogueVersion
            {
                Name = TestData.Name("Catalogue"),
                Version = version,
                Supplier = supplier,
                UniqueCatalogue = new FusionCatalogue { Id = TestData.Next(), Name = TestData.Name("Unique") },
            };
        }

        /// <summary>
        /// A batch with one apartment design whose design has one unit of each catalogue.
        /// </summary>
        public static DeliveryBatch CreateBatch(IDataContext context, params FusionCatalogueVersion[] catalogues)
        {
            var order = TestData.CreateOrder(context);
            var design = TestData.CreateDesign(context, order);
            foreach (var catalogue in catalogues)
            {
                var (style, unitType) = TestData.CreateStyleAndUnitType(context, null, catalogue);
                context.Add(new Unit { Name = TestData.Name("K60"), OrderCode = "K60", DesignId = design.Id, Style = style, UnitType = unitType, Amount = 2, Width = 600, Height = 720, Length = 560 });
            }
            var house = new House { Name = "A", ProjectId = order.ProjectId };
            var apartment = new Apartment { House = house, Floor = 1, Stair = "A", Identifier = "1" };
            var batch = new DeliveryBatch(DateTime.Today, DateTime.Today.AddDays(1), order.ProjectId, 1);
            context.Add(new ApartmentDesign { Apartment = apartment, Design = design, DeliveryBatch = batch });
            context.SaveChanges();
            return batch;
        }

        public static void AddSent(IDataContext context, DeliveryBatch batch, Supplier supplier, TransactionState state, string stateText, DateTime lastChecked, Guid fssGuid = default)
        {
            context.Add(new SentDeliveryBatch { DeliveryBatchId = batch.Id, SupplierId = supplier.Id, State = state, StateText = stateText, LastChecked = lastChecked, FssGuid = fssGuid });
            context.SaveChanges();
        }

        /// <summary>
        /// The batch as the sales-service code reads it: its units' catalogues and suppliers, and
        /// the suppliers it was sent to.
        /// </summary>
        public static DeliveryBatch Load(IDataContext context, int batchId)
        {
            return context.GetQuery<DeliveryBatch>()
                .Include(x => x.ApartmentDesigns)
                    .ThenInclude(x => x.Design)
                        .ThenInclude(x => x.Units)
                            .ThenInclude(x => x.UnitType)
                                .ThenInclude(x => x.FusionCatalogue)
                                    .ThenInclude(x => x.Supplier)
                .Include(x => x.SentDeliveryBatches)
                    .ThenInclude(x => x.Supplier)
                .Single(x => x.Id == batchId);
        }

        /// <summary>
        /// Sets a setting's stored value, creating the setting when it is missing.
        /// </summary>
        public static void SetSetting(IDataContext context, string key, string value)
        {
            BriveMex.DataModel.Entities.Settings.GetExistingOrNew(context, key, value);
            var setting = context.GetQuery<BriveMex.DataModel.Entities.Settings>().Single(x => x.Key == key);
            setting.Value = value;
            context.SaveChanges();
        }

        /// <summary>
        /// No supplier is the default one (tests that want one set it and clear it again).
        /// </summary>
        public static void ClearDefaultSuppliers(IDataContext context)
        {
            foreach (var supplier in context.GetQuery<Supplier>().Where(x => x.IsDefault).ToList())
            {
                supplier.IsDefault = false;
            }
            context.SaveChanges();
        }
    }
}

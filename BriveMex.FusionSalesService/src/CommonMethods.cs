/*
 * Groups the distinct fusion catalogue versions of a delivery batch's raw units by supplier, using
 * the default supplier where a version has none. Optionally, it also adds empty groups for
 * suppliers of the batch's sent deliveries.
 */
using BriveMex.CommonLib.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.DataModel.Entities;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;

namespace BriveMex.FusionSalesService
{
    public static class CommonMethods
    {
        public static Dictionary<Supplier, IEnumerable<FusionCatalogueVersion>> GetSupplierGroups(IDataContext context, DeliveryBatch deliveryBatch, bool getSentDeliveryBatchSuppliers, IDialogService dialogService = null)
        {
            // This is null when no supplier is flagged as default.
            Supplier defaultSupplier = context.GetQuery<Supplier>().FirstOrDefault(x => x.IsDefault);
            List<FusionCatalogueVersion> catalogueVersions = deliveryBatch.RawUnits.Select(x => x.UnitType.FusionCatalogue).Distinct().ToList();
            // Fails only when a version lacks a supplier and there is no default. With a dialog
            // service the error is shown and an empty dictionary is returned; otherwise an
            // exception is thrown.
            if (catalogueVersions.Any(x => x.Supplier == null && defaultSupplier == null))
            {
                if (dialogService != null)
                {
                    dialogService.ShowErrorDialog(GetTranslation.FusionSalesServiceNoSupplier);
                    return new Dictionary<Supplier, IEnumerable<FusionCatalogueVersion>>();
                }
                else
                {
                    throw new Exception(GetTranslation.FusionSalesServiceNoSupplier);
                }
            }
            // For example, version A with supplier S and version B with none, with default D,
            // yield S:[A] and D:[B].
            Dictionary<Supplier, IEnumerable<FusionCatalogueVersion>> catalogueVersionsPerSupplierGroup =
                catalogueVersions.Select(x => (x, x.Supplier ?? defaultSupplier)).GroupBy(x => x.Item2)
                    .ToDictionary(x => x.Key, x => x.Select(c => c.Item1));
            if (getSentDeliveryBatchSuppliers)
            {
                foreach (var item in deliveryBatch.SentDeliveryBatches)
                {
                    // This check stops Add from throwing when several sent batches share one
                    // supplier.
                    if (!catalogueVersionsPerSupplierGroup.ContainsKey(item.Supplier))
                    {
                        catalogueVersionsPerSupplierGroup.Add(item.Supplier, new FusionCatalogueVersion[0]);
                    }
                }
            }

            return catalogueVersionsPerSupplierGroup;
        }
    }
}

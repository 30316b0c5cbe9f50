/*
 * Checks how CommonMethods.GetSupplierGroups maps a batch's catalogues to suppliers. A catalogue
 * with its own supplier goes to that supplier. A catalogue without one goes to the default
 * supplier. A supplier the batch was already sent to appears with no catalogues. With no supplier
 * at all for a catalogue, the call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.FusionSalesService;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.FusionSalesService
{
    [TestClass]
    public class CommonMethodsTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        [TestMethod]
        public void GetSupplierGroupsGroupsCataloguesByTheirSupplierOrTheDefaultOne()
        {
            using (var context = Factory.GetContext())
            {
                // Clears default suppliers left by other tests, so the one made here is the only
                // default. The finally block clears them again afterwards.
                SalesServiceData.ClearDefaultSuppliers(context);
                var own = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/own");
                var defaultSupplier = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/default", isDefault: true);
                var sentTo = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/sent");
                try
                {
                    // One catalogue is tied to its own supplier, and the other has none and must
                    // fall to the default.
                    var ownCatalogue = SalesServiceData.NewCatalogue(own);
                    var plainCatalogue = SalesServiceData.NewCatalogue(null);
                    var batch = SalesServiceData.CreateBatch(context, ownCatalogue, plainCatalogue);
                    // Records the batch as queued to a third supplier.
                    SalesServiceData.AddSent(context, batch, sentTo, TransactionState.Queued, null, DateTime.Now);
                    // Reloads the batch with its related rows before grouping.
                    batch = SalesServiceData.Load(context, batch.Id);

                    Dictionary<Supplier, IEnumerable<FusionCatalogueVersion>> groups = CommonMethods.GetSupplierGroups(context, batch, true);

                    // The three suppliers are own, default and sentTo. sentTo appears with an
                    // empty list.
                    Assert.AreEqual(3, groups.Count);
                    Assert.AreEqual(ownCatalogue.Id, groups.Single(x => x.Key.Id == own.Id).Value.Single().Id);
                    Assert.AreEqual(plainCatalogue.Id, groups.Single(x => x.Key.Id == defaultSupplier.Id).Value.Single().Id);
                    Assert.IsFalse(groups.Single(x => x.Key.Id == sentTo.Id).Value.Any());
                }
                finally
                {
                    SalesServiceData.ClearDefaultSuppliers(context);
                }
            }
        }

        [TestMethod]
        public void GetSupplierGroupsWithoutAnySupplierForACatalogueThrows()
        {
            using (var context = Factory.GetContext())
            {
                SalesServiceData.ClearDefaultSuppliers(context);
                // No default supplier exists and the catalogue has none of its own.
                var batch = SalesServiceData.CreateBatch(context, SalesServiceData.NewCatalogue(null));
                batch = SalesServiceData.Load(context, batch.Id);

                var exception = Assert.ThrowsExactly<Exception>(() => CommonMethods.GetSupplierGroups(context, batch, false));

                // The message is the translation key's text.
                Assert.AreEqual(GetTranslation.FusionSalesServiceNoSupplier.ToString(), exception.Message);
            }
        }
    }
}

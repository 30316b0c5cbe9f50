/*
 * One end-to-end test of ServiceCalls.TransferToFusionSalesService. It prepares a batch, a user
 * and customer addresses, points the catalogue's supplier at a local FusionSalesServer, and runs
 * the transfer. It then checks the stored SentDeliveryBatch row, and asks the server directly for
 * the state of the stored transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.FusionSalesService;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Common.Utils.Misc;
using FusionSalesService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Fss = BriveMex.FusionSalesService.FusionSalesService;

namespace BriveMex.Tests.FusionSalesService
{
    [TestClass]
    public class TransferTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// The transfer prices the batch, and price cells need the Windows desktop runtime.
        /// </summary>
        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void TransferSubmitsTheBatchToItsSupplierAndStoresTheTransaction()
        {
            int batchId, projectId;
            User user;
            FusionCatalogueVersion catalogue;
            using (var context = Factory.GetContext())
            {
                var supplier = SalesServiceData.CreateSupplier(context, null);
                catalogue = SalesServiceData.NewCatalogue(supplier, "3");
                var batch = SalesServiceData.CreateBatch(context, catalogue);
                batchId = batch.Id;
                projectId = batch.ProjectId;
                user = TestData.CreateUser(context, true, DateTime.Now);
                // Both the user's customer and the order's customer get addresses; the single
                // SaveChanges below writes both.
                user.Customer.Address = new Address { Street = "Dealer street 1", City = "Turku" };
                var order = context.GetQuery<Order>().Single(x => x.ProjectId == projectId);
                context.GetQuery<Customer>().Single(x => x.Id == order.CustomerId).Address = new Address { Street = "Customer street 2", City = "Oulu" };
                context.SaveChanges();
                SalesServiceData.SetSetting(context, "GetState", "True");
            }

            // The server maps the catalogue's unique id to "3", the same version as the catalogue
            // created above.
            using (var server = new FusionSalesServer(new Dictionary<int, string> { { catalogue.UniqueCatalogueId, "3" } }, TimeSpan.FromSeconds(30)))
            {
                string url = server.Start().ToString();
                using (var context = Factory.GetContext())
                {
                    // The supplier is found through the catalogue's SupplierId and gets its URL
                    // only now, because the address is known only after Start.
                    context.GetQuery<Supplier>().Single(x => x.Id == catalogue.SupplierId).Url = url;
                    context.SaveChanges();
                }

                // The result is keyed by batch id; only the one batch created above is passed.
                var refreshData = ServiceCalls.TransferToFusionSalesService(Factory, null, new ProgressData(1), user, projectId, new[] { batchId }, false);

                // The test expects a refresh time of 600 seconds right after a successful submit.
                Assert.AreEqual(TimeSpan.FromSeconds(600), refreshData[batchId].newRefreshTime);
                using (var context = Factory.GetContext())
                {
                    var sent = context.GetQuery<SentDeliveryBatch>().Single(x => x.DeliveryBatchId == batchId);
                    // The transfer has written a sent row for the batch, and that row is queued.
                    Assert.AreEqual(TransactionState.Queued, sent.State);
                    var client = new Fss.FusionSalesServiceClient("WSHttpBinding_IFusionSalesService", url);
                    // The stored FssGuid is the key the server knows the transaction by, so this
                    // call checks that the database and the server agree that the transaction is
                    // queued.
                    Assert.AreEqual(Fss.TransactionComState.Queued, client.GetTransactionState(sent.FssGuid, out string _));
                }
            }
        }
    }
}

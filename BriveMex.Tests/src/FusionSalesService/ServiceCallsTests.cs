/*
 * Tests ServiceCalls.GetState two ways: against a local FusionSalesServer, and against states
 * already stored in the database. The first test submits a transaction through the service client
 * and records it as a sent batch. It then polls GetState until the stored state reaches Processed.
 * The other tests store SentDeliveryBatch rows marked as checked just now and compare the text and
 * wait that GetState returns. Each test builds its data through SalesServiceData, using contexts
 * from the shared TestDatabase factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.FusionSalesService;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using FusionSalesService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Fss = BriveMex.FusionSalesService.FusionSalesService;

namespace BriveMex.Tests.FusionSalesService
{
    [TestClass]
    public class ServiceCallsTests
    {
        /// <summary>
        /// Each test opens short-lived contexts from this factory, so data saved in one using block
        /// is read back through a fresh context in the next.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        [TestMethod]
        public void GetStateFollowsASubmittedBatchUntilTheServiceHasProcessedIt()
        {
            // Declared outside the first context so that the batch id, catalogue and supplier are
            // still available to set up the server and the later queries.
            int batchId;
            FusionCatalogueVersion catalogue;
            Supplier supplier;
            using (var context = Factory.GetContext())
            {
                // The supplier starts with no URL; it gets the server's address only after the
                // server has started.
                supplier = SalesServiceData.CreateSupplier(context, null);
                catalogue = SalesServiceData.NewCatalogue(supplier, "3");
                batchId = SalesServiceData.CreateBatch(context, catalogue).Id;
                // SetSetting creates the setting when it is missing and then overwrites its value,
                // so repeated runs on the same database leave it at "True".
                SalesServiceData.SetSetting(context, "GetState", "True");
            }

            // The server maps the catalogue's unique id to version "3", the same version given to
            // the catalogue above and to the unit in the transaction below.
            using (var server = new FusionSalesServer(new Dictionary<int, string> { { catalogue.UniqueCatalogueId, "3" } }, TimeSpan.FromSeconds(3)))
            {
                // The address Start returns is used both for the client and as the supplier's Url,
                // so GetState asks this same server.
                string url = server.Start().ToString();
                long number = TestData.ProjectNumber();
                var transaction = new Fss.TransactionCom
                {
                    Username = "planner",
                    Number = number,
                    Rooms = new[]
                    {
                        new Fss.RoomCom
                        {
                            // One room with a customer price of 1200 and one unit with Amount 2;
                            // the last assertion expects these numbers back in the processed text
                            // as "1 rooms, 2 units, total 1200.00".
                            Name = "1_A1: kitchen", Quantity = 1, CustomerPrice = 1200, GeneralTexts = new Fss.GeneralTextCom[0],
                            Units = new[] { new Fss.UnitCom { Name = "K60", Amount = 2, CatalogueId = catalogue.UniqueCatalogueId, CatalogueVersion = "3" } },
                        },
                    },
                };
                var client = new Fss.FusionSalesServiceClient("WSHttpBinding_IFusionSalesService", url);
                // The returned guid is the key the service uses for the transaction; AllOk in
                // error means the submit was accepted.
                Guid guid = client.SubmitTransaction(transaction, out Fss.TransactionComErrors error);
                Assert.AreEqual(Fss.TransactionComErrors.AllOk, error);

                using (var context = Factory.GetContext())
                {
                    // The supplier is reloaded in this context so its Url change is tracked and
                    // written by the SaveChanges inside AddSent.
                    var sent = context.GetQuery<Supplier>().Single(x => x.Id == supplier.Id);
                    sent.Url = url;
                    // The sent row starts as Queued, with LastChecked a day ago and the submitted
                    // guid, which links it to the transaction on the server.
                    SalesServiceData.AddSent(context, context.GetQuery<DeliveryBatch>().Single(x => x.Id == batchId), sent, TransactionState.Queued, null, DateTime.Now.AddDays(-1), guid);
                }

                var texts = new List<string>();
                TransactionState state;
                // Polling ends when the state is Processed or after 30 seconds, whichever comes
                // first.
                DateTime deadline = DateTime.UtcNow.AddSeconds(30);
                do
                {
                    using (var context = Factory.GetContext())
                    {
                        // Each poll finds the stored state out of date, so the service is asked.
                        var sentBatch = context.GetQuery<SentDeliveryBatch>().Single(x => x.DeliveryBatchId == batchId);
                        sentBatch.LastChecked = DateTime.Now.AddDays(-1);
                        context.SaveChanges();

                        // Only the text part of the returned tuple is kept; the row's State is
                        // read back on the next line, in the same context, to decide whether to
                        // keep polling.
                        texts.Add(ServiceCalls.GetState(batchId, context).newState);
                        state = context.GetQuery<SentDeliveryBatch>().Single(x => x.DeliveryBatchId == batchId).State;
                    }
                    // The pause between polls gives the server time to move the transaction
                    // forward.
                    Thread.Sleep(250);
                }
                while (state != TransactionState.Processed && DateTime.UtcNow < deadline);

                // The first poll is expected to show the queued translation, and the last to show
                // the service's own summary text.
                Assert.AreEqual(GetTranslation.Queued.ToString(), texts[0]);
                Assert.AreEqual(TransactionState.Processed, state);
                Assert.AreEqual($"{number}: 1 rooms, 2 units, total 1200.00", texts.Last());
            }
        }

        /// <summary>
        /// Each row gives the stored state, the stored StateText and the expected text. Processed
        /// shows the stored text as it is, CalculationError adds a note in parentheses, Queued and
        /// Error show a fixed label whatever text is stored, and Unknown gives null.
        /// </summary>
        [TestMethod]
        [DataRow(TransactionState.Processed, "done", "done")]
        [DataRow(TransactionState.CalculationError, "no price", "no price (Virhe laskennassa)")]
        [DataRow(TransactionState.Queued, null, "Jonossa")]
        [DataRow(TransactionState.Error, "lost", "Käsittelyvirhe")]
        [DataRow(TransactionState.Unknown, "?", null)]
        public void GetStateShowsAStoredStateAsText(TransactionState storedState, string storedText, string expected)
        {
            using (var context = Factory.GetContext())
            {
                var supplier = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/FusionSalesService");
                var batch = SalesServiceData.CreateBatch(context, SalesServiceData.NewCatalogue(supplier));
                // Checked just now: the stored state is shown without asking the service.
                SalesServiceData.AddSent(context, batch, supplier, storedState, storedText, DateTime.Now);

                (string text, TimeSpan _) = ServiceCalls.GetState(batch.Id, context);

                Assert.AreEqual(expected, text);
            }
        }

        [TestMethod]
        public void GetStateShowsTheHighestRankedStateOfTheSuppliersAndTheShortestWait()
        {
            using (var context = Factory.GetContext())
            {
                var processedAt = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/FusionSalesService");
                var processingAt = SalesServiceData.CreateSupplier(context, "http://127.0.0.1:1/FusionSalesService");
                // Two catalogues with different suppliers give the design one unit per supplier,
                // so the batch gets one sent row for each supplier.
                var batch = SalesServiceData.CreateBatch(context, SalesServiceData.NewCatalogue(processedAt), SalesServiceData.NewCatalogue(processingAt));
                SalesServiceData.AddSent(context, batch, processedAt, TransactionState.Processed, "done", DateTime.Now);
                SalesServiceData.AddSent(context, batch, processingAt, TransactionState.Processing, null, DateTime.Now);

                (string text, TimeSpan wait) = ServiceCalls.GetState(batch.Id, context);

                // Processing is shown rather than Processed, so a supplier that is still working
                // outranks one that has finished.
                Assert.AreEqual(GetTranslation.Processing.ToString(), text);
                // The test expects a 60-second wait for this pair of states.
                Assert.AreEqual(TimeSpan.FromSeconds(60), wait);
            }
        }
    }
}

/*
 * Builds a delivery batch of three apartment designs with delivery orders 1, 2 and 3, then loads
 * it in a second context the way the batch manager does. It then replays a drag of the last row to
 * the top, saves, and reads the order back in a third context. Separate contexts make the final
 * read see only what was saved. The expected 3, 1, 2 shows that the drop renumbers DeliveryOrder
 * from the list's new order.
 */
using System;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    /// <summary>
    /// A row dragged in a grid reaches its view model as the grid delivers it: the bound
    /// DropCommand, then the bound list's remove and insert of the moved row.
    /// </summary>
    [TestClass]
    public class DropReorderTests
    {
        /// <summary>
        /// The shared test database, also used by the other UI tests.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        [TestMethod]
        public void BatchDesignDraggedToTheTopIsStoredFirstInDeliveryOrder()
        {
            int batchId;
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                var house = new House { Name = "A", ProjectId = order.ProjectId };
                var batch = new DeliveryBatch(DateTime.Today, DateTime.Today.AddDays(1), order.ProjectId, 3);
                // The delivery orders match the apartment identifiers, so the stored order can be
                // read from the identifiers.
                foreach (var i in new[] { 1, 2, 3 })
                {
                    var apartment = new Apartment { House = house, Floor = 1, Stair = "A", Identifier = i.ToString() };
                    context.Add(new ApartmentDesign { Apartment = apartment, Design = TestData.CreateDesign(context, order), DeliveryBatch = batch, DeliveryOrder = i });
                }
                context.SaveChanges();
                batchId = batch.Id;
            }

            // As DeliveryBatchManagerViewModel's "show content" loads, shows and saves the batch.
            using (var context = Factory.GetContext())
            {
                // Loads the batch with the designs, their orders, the apartments and their houses,
                // which is the graph the view model reads.
                var batch = context.GetQuery<DeliveryBatch>()
                    .Include(x => x.ApartmentDesigns).ThenInclude(x => x.Design).ThenInclude(x => x.Order)
                    .Include(x => x.ApartmentDesigns).ThenInclude(x => x.Apartment).ThenInclude(x => x.House)
                    .Single(x => x.Id == batchId);
                // Only the context factory is supplied, so the drop path must not touch the other
                // services.
                var viewModel = new ShowBatchContentViewModel(null, new CommonUiServices(null, Factory, null, null, null, null, null), batch);

                // As in the grid, the command runs first and the list change follows.
                viewModel.DropCommand.Execute(null);
                // Taking index 2 and inserting it at 0 turns 1, 2, 3 into 3, 1, 2.
                var last = viewModel.Items[2];
                viewModel.Items.Remove(last);
                viewModel.Items.Insert(0, last);
                // Saved through the context that loaded the batch, so the delivery orders changed
                // on its tracked entities are written.
                context.SaveChanges();
            }

            using (var context = Factory.GetContext())
            {
                var stored = context.GetQuery<ApartmentDesign>().Where(x => x.DeliveryBatchId == batchId)
                    .OrderBy(x => x.DeliveryOrder).Select(x => x.Apartment.Identifier).ToArray();
                // The identifiers come out in stored DeliveryOrder order.
                CollectionAssert.AreEqual(new[] { "3", "1", "2" }, stored);
            }
        }
    }
}

/*
 * Tests OrderEditorViewModel built from a stub Order that carries only Id, Name and IsActive, so
 * everything else it shows must come from its own load. Each test runs LoadedCommand and then
 * waits on RefreshLock for the load to finish. The second test clears the order's unit in another
 * context, refreshes, and renames, and checks that the rename's auto-save does not write the old
 * unit back.
 */
using System.Linq;
using System.Threading.Tasks;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using BriveMex.Tests.Licensing;
using Common.Licensing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class OrderEditorViewModelTests
    {
        [TestMethod]
        public async Task PropertiesPaneLoadsTheOrdersEditor()
        {
            // The main window's properties pane shows the selected view's PropertyViewModels; the
            // order's editor among them is loaded by its view's LoadedCommand.
            StringAssert.Contains(CompiledViews.Markup("MainView"), "SelectedViewModel.PropertyViewModels");
            Order order;
            using (var context = TestDatabase.Factory.GetContext())
            {
                order = TestData.CreateOrder(context);
                // The stage is set to Order so that IsOrder should read true after the load.
                order.Stage = OrderStage.Order;
                context.SaveChanges();
            }
            // The recording licence answers no to every feature.
            var services = new CommonUiServices(null, TestDatabase.Factory, null, null, CallRecorder<ILicenseService>.Create().Service, null, null);
            // The stub lacks the customer and the stage, which the asserts below expect the load
            // to fill in.
            var editor = new OrderEditorViewModel(null, services, order.ProjectId, new Order { Id = order.Id, Name = order.Name, IsActive = true });

            // The command returns before the load ends; taking and disposing RefreshLock on the
            // next line waits for it.
            editor.LoadedCommand.Execute(null);
            (await editor.RefreshLock.WaitAsync()).Dispose();

            // Edit customer needs the customer, the clone's schedule question the stage.
            Assert.AreEqual(order.CustomerId, editor.CustomerVM.Id);
            // IsOrder comes from the stored stage, not from the stub.
            Assert.IsTrue(editor.IsOrder);
        }

        [TestMethod]
        public async Task AUnitClearedElsewhereIsNotSavedBack()
        {
            Order order;
            using (var context = TestDatabase.Factory.GetContext())
            {
                order = TestData.CreateOrder(context);
                // A unit of the order's own customer is saved with the order.
                order.CustomerUnit = new CustomerUnit { Name = TestData.Name("Unit"), Customer = order.Customer };
                context.SaveChanges();
            }
            var services = new CommonUiServices(null, TestDatabase.Factory, null, null, CallRecorder<ILicenseService>.Create().Service, null, null);
            var editor = new OrderEditorViewModel(null, services, order.ProjectId, new Order { Id = order.Id, Name = order.Name, IsActive = true });
            editor.LoadedCommand.Execute(null);
            (await editor.RefreshLock.WaitAsync()).Dispose();
            // The first load picked up the unit.
            Assert.IsNotNull(editor.CustomerUnit);

            using (var context = TestDatabase.Factory.GetContext())
            {
                // The unit is cleared in another context, so the editor still holds it until it
                // refreshes.
                context.GetQuery<Order>().First(x => x.Id == order.Id).CustomerUnitId = null;
                context.SaveChanges();
            }
            // The refresh drops the cleared unit from the editor.
            await editor.Refresh();
            Assert.IsNull(editor.CustomerUnit);

            // A rename auto-saves the whole order.
            editor.Name = TestData.Name("Order");
            // The rename saved at once, so this read sees it.
            using (var context = TestDatabase.Factory.GetContext())
            {
                var stored = context.GetQuery<Order>().First(x => x.Id == order.Id);
                Assert.AreEqual(editor.Name, stored.Name);
                // The save wrote the editor's refreshed state, so the unit stays cleared.
                Assert.IsNull(stored.CustomerUnitId);
            }
        }
    }
}

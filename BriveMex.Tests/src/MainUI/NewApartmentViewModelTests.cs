/*
 * Checks the new-apartment dialog model in three ways. It expands floor, stair and apartment
 * ranges into stored apartments, and it refuses an oversized floor range without expanding it. Its
 * loaded command fills the project's houses, which enables the create command. Each test edits the
 * single row the dialog starts with and then drives the model's commands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class NewApartmentViewModelTests
    {
        /// <summary>
        /// The shared test database.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// Saves a house under a new order's project and returns it with Id and ProjectId set.
        /// </summary>
        private static House CreateHouse()
        {
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                var house = new House { Name = TestData.Name("House"), ProjectId = order.ProjectId };
                context.Add(house);
                context.SaveChanges();
                return house;
            }
        }

        [TestMethod]
        public void CreateHandsOutApartmentsStairByStairFloorByFloor()
        {
            var house = CreateHouse();
            // Only the factory is set in the services.
            var services = new CommonUiServices(null, Factory, null, null, null, null, null);
            // Setting SelectedHouse directly stands in for the house that the load would select.
            var viewModel = new NewApartmentViewModel(null, services, house.ProjectId, house.Id) { SelectedHouse = house };
            // The dialog starts with exactly one row.
            var row = viewModel.NewApartmentRowValues.Single();
            // The ranges give 2 stairs times 2 floors, which is 4 slots for apartments 1 to 9.
            // Nine over four is 2 each with 1 left over, so A1 gets 3 apartments and A2, B1 and B2
            // get 2 each.
            row.Floor = "1-2";
            row.Stairs = "A-B";
            row.Apartments = "1-9";
            row.DeliveryDate = new DateTime(2027, 3, 1);

            // With a house selected and valid ranges, the command creates the apartments and
            // closes the dialog.
            viewModel.CreateCommand.Execute(null);

            // DialogResult is true only when the apartments were created.
            Assert.IsTrue(viewModel.DialogResult == true);
            using (var context = Factory.GetContext())
            {
                // Ordering by Id gives the order in which the apartments were created.
                var apartments = context.GetQuery<Apartment>().Where(x => x.HouseId == house.Id).OrderBy(x => x.Id).ToList()
                    .Select(x => $"{x.Identifier}:{x.Stair}{x.Floor}").ToArray();
                // Two apartments per stair floor, and the one left over goes to the first slot.
                CollectionAssert.AreEqual(new[] { "1:A1", "2:A1", "3:A1", "4:A2", "5:A2", "6:B1", "7:B1", "8:B2", "9:B2" }, apartments);
                // Every apartment gets the delivery date set on the row.
                Assert.IsTrue(context.GetQuery<Apartment>().Where(x => x.HouseId == house.Id).All(x => x.InitialDeliveryDate == new DateTime(2027, 3, 1)));
            }
        }

        [TestMethod]
        [Timeout(5000)]
        public void AHugeFloorRunIsRefusedWithoutExpandingIt()
        {
            // Every service is null, so the refusal must happen before any database access.
            var services = new CommonUiServices(null, null, null, null, null, null, null);
            // Project id 0 and an unsaved House; nothing here reads the database.
            var viewModel = new NewApartmentViewModel(null, services, 0) { SelectedHouse = new House() };
            var row = viewModel.NewApartmentRowValues.Single();
            // A range of two hundred million floors; the timeout fails the test if the range is
            // expanded before it is checked.
            row.Floor = "1-200000000";
            row.Stairs = "A";
            row.Apartments = "1";

            // The command is disabled, and the row's Info carries the message shown for too many
            // floors.
            Assert.IsFalse(viewModel.CreateCommand.CanExecute(null));
            Assert.AreEqual("Liikaa kerroksia", row.Info);
        }

        [TestMethod]
        public async Task ViewStartListsTheProjectsHousesAndEnablesCreate()
        {
            // NewApartmentView runs the view model's LoadedCommand (a refresh) when the dialog opens.
            StringAssert.Contains(CompiledViews.Markup("NewApartmentView"), "LoadedCommand");
            // The test expects the view to run LoadedCommand when the dialog opens, so the model
            // is driven the same way.
            var house = CreateHouse();
            var services = new CommonUiServices(null, Factory, null, null, null, null, null);
            // No SelectedHouse is set, so creation depends on the load.
            var viewModel = new NewApartmentViewModel(null, services, house.ProjectId, house.Id);
            var row = viewModel.NewApartmentRowValues.Single();
            row.Floor = "1";
            row.Stairs = "A";
            row.Apartments = "1-2";
            // Before the load no house is selected, so create is disabled even though the ranges
            // are valid.
            Assert.IsFalse(viewModel.CreateCommand.CanExecute(null));

            // The command returns before its refresh finishes; taking and disposing RefreshLock on
            // the next line waits for it to end.
            viewModel.LoadedCommand.Execute(null);
            (await viewModel.RefreshLock.WaitAsync()).Dispose();

            // The load lists the project's only house and selects the one whose id was passed,
            // which enables create.
            Assert.AreEqual(house.Id, viewModel.Houses.Single().Id);
            Assert.AreEqual(house.Id, viewModel.SelectedHouse.Id);
            Assert.IsTrue(viewModel.CreateCommand.CanExecute(null));
        }
    }
}

/*
 * Checks that the project, apartment, house and customer editors load through Refresh without
 * writing anything back, while changes made elsewhere or by the user survive. Each test seeds rows
 * in its own context, builds an editor from an id, and calls Refresh with the argument set the
 * program uses. It then reads the rows back in a fresh context. Full addresses are compared as one
 * joined string, so a load that cleared any field shows up.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using BriveMex.Tests.Licensing;
using Common.DataModel.Interfaces;
using Common.Licensing;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    /// <summary>
    /// The entity editors load as the program loads them (Refresh without the busy indicator) and
    /// save only what the user changes.
    /// </summary>
    [TestClass]
    public class EditorLoadTests
    {
        /// <summary>
        /// The shared test database.
        /// </summary>
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// A new services object for each editor; only the factory and a recording licence are set,
        /// and every other slot is null.
        /// </summary>
        private static CommonUiServices Services()
        {
            // The licence answers no to every feature, as OrderEditorViewModelTests' does: the test
            // starts behind the licence check.
            return new CommonUiServices(null, Factory, null, null, CallRecorder<ILicenseService>.Create().Service, null, null);
        }

        /// <summary>
        /// All five fields are filled, so a save that cleared any one of them fails the Row
        /// comparison.
        /// </summary>
        private static Address FullAddress() => new Address { Street = "Katu 1", Index = "00100", PostOffice = "Helsinki", City = "Helsinki", Country = "Suomi" };

        /// <summary>
        /// Joins the five fields with "|", so one assert covers them all and the failure shows
        /// which field differs.
        /// </summary>
        private static string Row(Address a) => $"{a.Street}|{a.Index}|{a.PostOffice}|{a.City}|{a.Country}";

        [TestMethod]
        public async Task OpeningAProjectSavesNothingAndAStateChangeIsKept()
        {
            Project project;
            ProjectState other;
            using (var context = Factory.GetContext())
            {
                // The project comes from a created order; the address and the new state are saved
                // with it below.
                project = TestData.CreateOrder(context).Project;
                project.Address = FullAddress();
                other = new ProjectState { Name = TestData.Name("State") };
                context.Add(other);
                context.SaveChanges();
            }

            // The editor is given only the id and loads the project itself on Refresh.
            var editor = new ProjectEditorViewModel(Services(), project.Id);
            // This argument set is the one the program passes when it loads an editor.
            await editor.Refresh(false, false, null, false, true);
            Assert.AreEqual(project.Name, editor.Name);

            // The state changed as MainViewModel's ChangeStateCommand does, then the refresh that follows.
            using (var context = Factory.GetContext())
            {
                // The state is changed in another context, so the editor's loaded copy is out of
                // date until the next refresh.
                context.GetQuery<Project>().First(x => x.Id == project.Id).ProjectStateId = other.Id;
                context.SaveChanges();
            }
            // This refresh must pick up the new state and must not write the old loaded values
            // over it.
            await editor.Refresh(false, false, null, false, true);

            using (var context = Factory.GetContext())
            {
                var stored = context.GetQuery<Project>().First(x => x.Id == project.Id);
                // The state change was kept, and neither the name nor the address was touched.
                Assert.AreEqual(other.Id, stored.ProjectStateId);
                Assert.AreEqual(project.Name, stored.Name);
                Assert.AreEqual(Row(FullAddress()), Row(stored.Address));
            }
            // The editor now shows the name of the new state.
            Assert.AreEqual(other.Name, editor.StateName);
        }

        [TestMethod]
        public async Task SelectingAnApartmentOrAHouseSavesNothing()
        {
            House house;
            Apartment apartment;
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                house = new House { Name = TestData.Name("House"), ProjectId = order.ProjectId, Address = FullAddress() };
                // Every field has a distinct value, including the date, so the string assert below
                // catches a change to any of them.
                apartment = new Apartment { House = house, Identifier = "12", Stair = "A", Floor = 3, InitialDeliveryDate = new DateTime(2027, 5, 1) };
                context.Add(apartment);
                context.SaveChanges();
            }

            // As ProjectApartmentsMainViewModel.SetGridViewModel loads the selected cell's editor.
            await new ApartmentEditorViewModel(Services(), null, apartment.Id) { ShowByFloor = false }.Refresh(false, false, null, false, true);
            // The house editor is loaded the same way, and it must not save either.
            await new HouseEditorViewModel(Services(), null, house.Id).Refresh(false, false, null, false, true);

            using (var context = Factory.GetContext())
            {
                var stored = context.GetQuery<Apartment>().Include(x => x.House).First(x => x.Id == apartment.Id);
                // Stair, identifier, floor and date are checked in one string.
                Assert.AreEqual("A 12 3 2027-05-01", $"{stored.Stair} {stored.Identifier} {stored.Floor} {stored.InitialDeliveryDate:yyyy-MM-dd}");
                Assert.AreEqual(house.Name, stored.House.Name);
                Assert.AreEqual(Row(FullAddress()), Row(stored.House.Address));
            }
        }

        [TestMethod]
        public async Task CustomerSearchSavesNothingAndACustomerWithoutAddressGetsOne()
        {
            // One customer has a full address and one has none; the second tests what happens when
            // an address is added.
            Customer withAddress, withoutAddress;
            using (var context = Factory.GetContext())
            {
                withAddress = new Customer { Name = TestData.Name("Customer"), Address = FullAddress() };
                withoutAddress = new Customer { Name = TestData.Name("Customer") };
                context.Add(withAddress);
                context.Add(withoutAddress);
                context.SaveChanges();
            }

            // ModifiedDate is read after the insert, so a later write of any kind would change it.
            DateTime modified;
            using (var context = Factory.GetContext())
                modified = context.GetQuery<Customer>().First(x => x.Id == withAddress.Id).ModifiedDate;

            // As the customer search loads each hit (SearchCustomerViewModel itself needs WPF's
            // WindowsBase at run time).
            var found = new CustomerViewModel(null, Services(), withAddress.Id);
            // Loading a search hit must leave the stored row as it was.
            await found.Refresh(false, false, null, false, true);
            Assert.AreEqual(withAddress.Name, found.Name);

            // The editor for the customer without an address is loaded, its street is set, and it
            // is refreshed again; the asserts below expect the street to be stored.
            var editor = new CustomerViewModel(null, Services(), withoutAddress.Id);
            await editor.Refresh(false, false, null, false, true);
            editor.AddressViewModel.Street = "Uusi katu 2";
            await editor.Refresh(false, false, null, false, true);

            using (var context = Factory.GetContext())
            {
                // Not written at all: a save during the load would also have moved ModifiedDate.
                var stored = context.GetQuery<Customer>().First(x => x.Id == withAddress.Id);
                // The same ModifiedDate shows that loading the hit wrote nothing.
                Assert.AreEqual(modified, stored.ModifiedDate);
                Assert.AreEqual(Row(FullAddress()), Row(stored.Address));
                // The customer that had no address now has a stored address row with the street
                // the user typed.
                Assert.AreEqual("Uusi katu 2", context.GetQuery<Customer>().First(x => x.Id == withoutAddress.Id).Address.Street);
            }
            // The refresh after the edit kept the typed street in the editor.
            Assert.AreEqual("Uusi katu 2", editor.AddressViewModel.Street);
        }
    }
}

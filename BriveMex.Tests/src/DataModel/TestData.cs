/*
 * Gives tests unique names and numbers from one shared counter, and saves small entity graphs such
 * as orders, designs, users and catalogue parts. Each Create method calls SaveChanges itself, so
 * the returned entities already carry their database Ids.
 */
using System.Threading;
using BriveMex.DataModel.Entities;
using Common.DataModel.Interfaces;

namespace BriveMex.Tests.DataModel
{
    /// <summary>
    /// Unique names and numbers, and small saved graphs, for tests that share one database.
    /// </summary>
    internal static class TestData
    {
        /// <summary>
        /// Shared by every test and thread in the run.
        /// </summary>
        private static int _counter;

        /// <summary>
        /// Interlocked keeps the values distinct when tests run in parallel.
        /// </summary>
        public static int Next() => Interlocked.Increment(ref _counter);

        /// <summary>
        /// For example, Name("Order") may give "Order 7".
        /// </summary>
        public static string Name(string prefix) => $"{prefix} {Next()}";

        /// <summary>Far above the values the test sequences hand out.</summary>
        public static long ProjectNumber() => 5_000_000 + Next();

        /// <summary>
        /// Saves the order with a new project, project state and customer in one SaveChanges.
        /// </summary>
        public static Order CreateOrder(IDataContext context, string name = null)
        {
            var project = new Project { Name = Name("Project"), Number = ProjectNumber(), State = new ProjectState { Name = Name("State") } };
            var order = new Order { Name = name ?? Name("Order"), Project = project, Customer = new Customer { Name = Name("Customer") } };
            context.Add(order);
            context.SaveChanges();
            return order;
        }

        public static Design CreateDesign(IDataContext context, Order order, string name = null)
        {
            // Uses OrderId and not the navigation, so the order must already be saved and have its
            // Id.
            var design = new Design { Name = name ?? Name("Design"), OrderId = order.Id, Quantity = 1 };
            context.Add(design);
            context.SaveChanges();
            return design;
        }

        public static User CreateUser(IDataContext context, bool isLoggedIn, System.DateTime lastActivity)
        {
            // Each user gets its own new customer.
            var user = new User { Username = Name("user"), IsLoggedIn = isLoggedIn, LastActivity = lastActivity, Customer = new Customer { Name = Name("Company") } };
            context.Add(user);
            context.SaveChanges();
            return user;
        }

        /// <summary>A catalogue version with one style and one unit type, saved.</summary>
        public static (Style Style, UnitType UnitType) CreateStyleAndUnitType(IDataContext context, int? pricingTypeId = null, FusionCatalogueVersion catalogue = null)
        {
            // A catalogue is made only when none is passed. Its FusionCatalogue Id is set from
            // Next(), so repeated calls do not reuse an Id.
            catalogue ??= new FusionCatalogueVersion { Name = Name("Catalogue"), UniqueCatalogue = new FusionCatalogue { Id = Next(), Name = Name("Unique") } };
            var style = new Style { FusionCatalogue = catalogue };
            var unitType = new UnitType { Name = Name("Type"), FusionCatalogue = catalogue, PricingTypeId = pricingTypeId };
            context.Add(style);
            context.Add(unitType);
            context.SaveChanges();
            return (style, unitType);
        }
    }
}

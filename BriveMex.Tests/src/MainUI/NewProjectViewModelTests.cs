/*
 * Builds a database of its own, named after the shared one with "_new" appended. It gives that
 * database the schema, a project number sequence and the default states. It then checks that a
 * project created through NewProjectViewModel gets the state "Uusi". The finally block drops the
 * database whether or not the assert passes.
 */
using System.Configuration;
using System.Data.Common;
using System.Linq;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.ViewModels;
using BriveMex.Tests.DataModel;
using Common.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class NewProjectViewModelTests
    {
        [TestMethod]
        public void TheFirstProjectOfANewDatabaseCanBeMade()
        {
            // A database of its own: the shared one already holds the other tests' states.
            var builder = new DbConnectionStringBuilder { ConnectionString = TestDatabase.ConnectionStringSettings.ConnectionString };
            // Appending "_new" to Initial Catalog keeps the shared database untouched.
            builder["Initial Catalog"] += "_new";
            // A factory for the new connection string using the MySQL provider; GetResult waits
            // for it synchronously.
            var factory = DataContextFactory<DataContext>.CreateDataContextFactory(NullLoggerFactory.Instance, TestDatabase.CreateContext,
                new ConnectionStringSettings("DataContext", builder.ConnectionString, "MySql.Data.MySqlClient")).GetAwaiter().GetResult();
            using (var context = factory.GetContext())
            {
                // Deleting first clears whatever an earlier run left behind.
                context.Database.EnsureDeleted();
                context.Database.EnsureCreated();
                // The sequence is created by hand next to the schema, starting at 1.
                context.Database.ExecuteSqlRaw("CREATE SEQUENCE ProjectNrSequence START WITH 1 INCREMENT BY 1 MINVALUE 1 MAXVALUE 2147483647");
                // As the start does after bringing the database up to date.
                ProjectState.AddDefaultStates(context);
            }

            try
            {
                // Only the factory is supplied in the services.
                var viewModel = new NewProjectViewModel(null, new CommonUiServices(null, factory, null, null, null, null, null)) { Name = "Ensimmäinen" };
                viewModel.CreateCommand.Execute(null);

                using (var context = factory.GetContext())
                {
                    // Single fails if the project was not saved or was saved twice; the state must
                    // be the default "Uusi".
                    Assert.AreEqual("Uusi", context.GetQuery<Project>().Include(x => x.State).Single(x => x.Name == "Ensimmäinen").State.Name);
                }
            }
            finally
            {
                using (var context = factory.GetContext())
                {
                    // Dropping the database here keeps it from surviving a failed assert.
                    context.Database.EnsureDeleted();
                }
            }
        }
    }
}

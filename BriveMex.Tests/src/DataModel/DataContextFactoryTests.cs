/*
 * Checks the data context factory against the shared MariaDB test database. The first test saves a
 * project graph in one context and reads it back whole in a second context. The second test
 * rebuilds the test connection string in MySQL form and expects the factory to report the same
 * server and database.
 */
using System.Configuration;
using System.Data.Common;
using System.Linq;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using Common.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class DataContextFactoryTests
    {
        [TestMethod]
        public void FactoryCreatesSchemaAndSavesProjectWithHouse()
        {
            var factory = TestDatabase.Factory;
            Assert.IsTrue(factory.DatabaseExists());
            int projectId;
            // The project, its state and its one house go in with a single Add and SaveChanges,
            // and the generated Id is read only after saving.
            using (var context = factory.GetContext())
            {
                var state = new ProjectState { Name = "Open" };
                var project = new Project { Name = "Harbour view", Number = 1001, State = state };
                project.Houses = new System.Collections.Generic.List<House> { new House { Name = "A" } };
                context.Add(project);
                context.SaveChanges();
                projectId = project.Id;
            }
            // A fresh context, so the read comes from the database rather than from entities the
            // first context still tracks.
            using (var context = factory.GetContext())
            {
                // Include loads Houses eagerly, so the assertion does not depend on lazy loading.
                var project = context.GetQuery<Project>().Include(x => x.Houses).Single(x => x.Id == projectId);
                Assert.AreEqual("Harbour view", project.Name);
                Assert.AreEqual("A", project.Houses.Single().Name);
                // IsActive and CreatedDate were never set above, and the test expects both to be
                // filled in by the time the row is read back.
                Assert.IsTrue(project.IsActive);
                Assert.AreNotEqual(default, project.CreatedDate);
            }
        }

        [TestMethod]
        public void FactoryTakesMySqlConnectionStringWithPort()
        {
            // Parses the test connection string, whose keys are Data Source, Initial Catalog, User
            // ID and Password, so its parts can be put back together with MySQL keys.
            var given = new DbConnectionStringBuilder { ConnectionString = TestDatabase.ConnectionStringSettings.ConnectionString };
            var mySqlForm = $"Server={given["Data Source"]};Port=3306;Database={given["Initial Catalog"]};User ID={given["User ID"]};Password={given["Password"]}";
            var factory = DataContextFactory<DataContext>.CreateDataContextFactory(NullLoggerFactory.Instance, TestDatabase.CreateContext,
                new ConnectionStringSettings("DataContext", mySqlForm, "MySql.Data.MySqlClient")).GetAwaiter().GetResult();
            // The factory must read Server back as DataSource and Database as InitialCatalog.
            Assert.AreEqual(given["Data Source"], factory.DataSource);
            Assert.AreEqual(given["Initial Catalog"], factory.InitialCatalog);
            Assert.IsTrue(factory.DatabaseExists());
        }
    }
}

/*
 * Checks the EF migrations without a database by having EF write T-SQL and playing it through
 * SqlSchemaScript. The first test compares the full migration chain against the model's create
 * script, and the second checks that the newest migration's Down step undoes its Up step. In both
 * tests the played schema's Errors and its Differences from the expected schema must be empty.
 */
using System.Linq;
using BriveMex.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.Migrations
{
    /// <summary>
    /// The migrations checked without a server: EF's SQL Server provider writes the scripts offline,
    /// and SqlSchemaScript plays them onto an empty schema.
    /// </summary>
    [TestClass]
    public class MigrationChainTests
    {
        /// <summary>
        /// Only sets up the SQL Server provider so that EF can write scripts; none of the
        /// script-generating calls below open a connection.
        /// </summary>
        private const string ConnectionString = "Server=127.0.0.1;Database=BriveMexMigrationCheck;User Id=check;Password=check;TrustServerCertificate=True";

        /// <summary>
        /// Each test builds its own context and disposes it through a using declaration.
        /// </summary>
        private static DataContext CreateContext()
        {
            return new DataContext(new DbContextOptionsBuilder<DataContext>().UseSqlServer(ConnectionString).Options, null, null);
        }

        [TestMethod]
        public void ChainFromEmptyDatabaseEndsAtModelSchema()
        {
            using var context = CreateContext();
            // With no arguments, GenerateScript writes every migration in turn, from an empty
            // database up to the newest one.
            var chain = SqlSchemaScript.Play(context.GetService<IMigrator>().GenerateScript());
            // GenerateCreateScript writes the tables straight from the current model, so this is
            // the schema the chain must end at.
            var model = SqlSchemaScript.Play(context.Database.GenerateCreateScript());

            // Joining the lines makes a failure print every entry at once, and an empty list joins
            // to "".
            Assert.AreEqual("", string.Join("\n", chain.Errors));
            Assert.AreEqual("", string.Join("\n", chain.Differences(model)));
            // Differences would also be empty if both schemas lacked these sequences, so the chain
            // is required to hold them on its own.
            Assert.IsTrue(chain.Sequences.ContainsKey("OrderNrSequence") && chain.Sequences.ContainsKey("ProjectNrSequence"));
        }

        [TestMethod]
        public void LastMigrationDownReturnsToSchemaBeforeIt()
        {
            using var context = CreateContext();
            var migrations = context.Database.GetMigrations().ToList();
            // At least two migrations are needed; with fewer, one of these indexes throws
            // ArgumentOutOfRangeException.
            var last = migrations[migrations.Count - 1];
            var beforeLast = migrations[migrations.Count - 2];
            var migrator = context.GetService<IMigrator>();
            // Script from an empty database up to and including the second-to-last migration.
            var upToBeforeLast = migrator.GenerateScript(toMigration: beforeLast);

            var expected = SqlSchemaScript.Play(upToBeforeLast);
            // Passing a from-migration later than the to-migration makes EF write Down steps, so
            // the script goes up to last and back down to beforeLast.
            var roundTrip = SqlSchemaScript.Play(upToBeforeLast
                + migrator.GenerateScript(beforeLast, last)
                + migrator.GenerateScript(last, beforeLast));

            Assert.AreEqual("", string.Join("\n", roundTrip.Errors));
            Assert.AreEqual("", string.Join("\n", roundTrip.Differences(expected)));
        }
    }
}

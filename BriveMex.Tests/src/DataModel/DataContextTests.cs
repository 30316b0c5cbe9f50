/*
 * Tests DataContext against the database reached through TestDatabase.Factory. Each test saves its
 * own rows, named or identified through TestData, and checks them from a fresh context so values
 * come from the database. Covered: transaction commit and rollback on dispose, created and
 * modified date stamping, how SaveChanges handles concurrent edits and deleted rows, an
 * unreachable SQL Server, leaving the active contexts on dispose, untyped, interface and keyless
 * queries, and decimal precision of pricing percentages.
 */
using System;
using System.Linq;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Interfaces;
using BriveMex.DataModel.Models;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class DataContextTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// Saves in its own short-lived context and returns the entity, whose Id the tests then
        /// use.
        /// </summary>
        private static ProjectState SaveNewState()
        {
            var state = new ProjectState { Name = TestData.Name("State") };
            using (var context = Factory.GetContext())
            {
                context.Add(state);
                context.SaveChanges();
            }
            return state;
        }

        /// <summary>
        /// A new context each call, so the row is read from the database and not from a tracked
        /// copy. The result is null once the row is deleted.
        /// </summary>
        private static ProjectState ReadState(int id)
        {
            using (var context = Factory.GetContext())
            {
                return context.GetQuery<ProjectState>().SingleOrDefault(x => x.Id == id);
            }
        }

        [TestMethod]
        public void CommittedTransactionKeepsItsRows()
        {
            var name = TestData.Name("State");
            using (var context = Factory.GetContext(startTransaction: true))
            {
                context.Add(new ProjectState { Name = name });
                context.SaveChanges();
                // Commit comes before dispose, since without it the row would be rolled back as in
                // the next test.
                context.Commit();
            }
            using (var context = Factory.GetContext())
            {
                Assert.AreEqual(1, context.GetQuery<ProjectState>().Count(x => x.Name == name));
            }
        }

        [TestMethod]
        public void UncommittedTransactionIsRolledBackOnDispose()
        {
            var name = TestData.Name("State");
            using (var context = Factory.GetContext(startTransaction: true))
            {
                context.Add(new ProjectState { Name = name });
                // SaveChanges alone is not enough inside a transaction. Disposing without Commit
                // discards the row, so the count is 0.
                context.SaveChanges();
            }
            using (var context = Factory.GetContext())
            {
                Assert.AreEqual(0, context.GetQuery<ProjectState>().Count(x => x.Name == name));
            }
        }

        [TestMethod]
        public void SaveChangesStampsCreatedAndModifiedDates()
        {
            var old = new DateTime(2000, 1, 1);
            // The dates preset to 2000 are overwritten on save, so callers cannot set them.
            var state = new ProjectState { Name = TestData.Name("State"), CreatedDate = old, ModifiedDate = old };
            // One second of margin keeps the check from failing on clock resolution.
            var before = DateTime.Now.AddSeconds(-1);
            using (var context = Factory.GetContext())
            {
                context.Add(state);
                context.SaveChanges();
            }
            Assert.IsTrue(state.CreatedDate > before && state.ModifiedDate > before);

            using (var context = Factory.GetContext())
            {
                var stored = context.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                var created = stored.CreatedDate;
                var modified = stored.ModifiedDate;
                // Changing any field marks the row modified. CreatedDate must stay as it was and
                // ModifiedDate must move forward.
                stored.Index = 5;
                context.SaveChanges();
                Assert.AreEqual(created, stored.CreatedDate);
                Assert.IsTrue(stored.ModifiedDate > modified);
            }
        }

        [TestMethod]
        public void ConcurrentEditIsRetriedAndTheLastSaveWins()
        {
            var state = SaveNewState();
            using (var first = Factory.GetContext())
            using (var second = Factory.GetContext())
            {
                var a = first.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                var b = second.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                a.Index = 1;
                first.SaveChanges();
                b.Index = 2;
                // The second save conflicts with the first, is retried by default and reports 1
                // affected row, so its value 2 is the one stored.
                Assert.AreEqual(1, second.SaveChanges());
            }
            Assert.AreEqual(2, ReadState(state.Id).Index);
        }

        [TestMethod]
        public void ConcurrentEditWithoutRetryThrows()
        {
            var state = SaveNewState();
            using (var first = Factory.GetContext())
            using (var second = Factory.GetContext())
            {
                var a = first.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                var b = second.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                a.Index = 1;
                first.SaveChanges();
                b.Index = 2;
                // Passing false turns the retry off, so the conflict surfaces as the EF Core
                // exception and the first save's 1 remains.
                Assert.ThrowsExactly<DbUpdateConcurrencyException>(() => second.SaveChanges(false));
            }
            Assert.AreEqual(1, ReadState(state.Id).Index);
        }

        [TestMethod]
        public void EditOfRowDeletedMeanwhileIsIgnoredByDefault()
        {
            var state = SaveNewState();
            using (var first = Factory.GetContext())
            using (var second = Factory.GetContext())
            {
                var a = first.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                var b = second.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                first.Delete(a);
                first.SaveChanges();
                b.Index = 2;
                // By default a save whose row was deleted meanwhile returns -1 instead of
                // throwing, and the row is not recreated.
                Assert.AreEqual(-1, second.SaveChanges());
            }
            Assert.IsNull(ReadState(state.Id));
        }

        [TestMethod]
        public void EditOfRowDeletedMeanwhileThrowsWhenMissingRowsAreNotIgnored()
        {
            var state = SaveNewState();
            using (var first = Factory.GetContext())
            using (var second = Factory.GetContext())
            {
                var a = first.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                var b = second.GetQuery<ProjectState>().Single(x => x.Id == state.Id);
                first.Delete(a);
                first.SaveChanges();
                b.Index = 2;
                // The second argument false makes a missing row an error. The exception carries
                // the entry of the entity that could not be saved.
                var e = Assert.ThrowsExactly<Common.DataModel.Helpers.EntityDeletedException>(() => second.SaveChanges(true, false));
                Assert.AreSame(b, e.Entry.Entity);
            }
        }

        [TestMethod]
        public void SaveThatCannotReachSqlServerThrows()
        {
            // Nothing listens on port 1, so opening the connection raises a SqlException itself.
            var options = new DbContextOptionsBuilder<DataContext>().UseSqlServer("Data Source=127.0.0.1,1;Initial Catalog=BriveMex;Connect Timeout=1;Encrypt=False").Options;
            // The design-time collaborators are passed as null. Only the connection failure is
            // under test.
            using (var context = new DataContext(options, null, null))
            {
                context.Add(new ProjectState { Name = TestData.Name("State") });
                // ThrowsExactly requires the SqlException itself, not a wrapper.
                Assert.ThrowsExactly<Microsoft.Data.SqlClient.SqlException>(() => context.SaveChanges());
            }
        }

        [TestMethod]
        public void DisposedParameterlessContextLeavesTheActiveContexts()
        {
            // The design-time constructor; disposing it must take it out of the active contexts,
            // which every entity's custom field container searches.
            new DataContext().Dispose();
            using (var context = Factory.GetContext())
            {
                var customer = new Customer { Name = TestData.Name("Customer") };
                context.Add(customer);
                context.SaveChanges();
                // The Id is set by the save. The container's EntityId must match it, which fails
                // if the disposed context were still among the active contexts.
                Assert.AreEqual(customer.Id, customer.CustomFieldContainer.EntityId);
            }
        }

        [TestMethod]
        public void GetQueryByTypeReadsTheEntitySet()
        {
            var state = SaveNewState();
            using (var context = Factory.GetContext())
            {
                // The Type overload gives an untyped query, so Cast is needed before filtering on
                // ProjectState members.
                var query = context.GetQuery(typeof(ProjectState));
                Assert.AreEqual(state.Name, query.Cast<ProjectState>().Single(x => x.Id == state.Id).Name);
            }
        }

        [TestMethod]
        public void GetDynamicQueryJoinsEverySetOfTheInterface()
        {
            using (var context = Factory.GetContext())
            {
                var design = TestData.CreateDesign(context, TestData.CreateOrder(context));
                var user = TestData.CreateUser(context, true, DateTime.Now);
                design.LockedById = user.Id;
                context.SaveChanges();
            }
            using (var context = Factory.GetContext())
            {
                // Only Design appears in the results, and at least one of them carries the lock
                // set above.
                var locks = context.GetDynamicQuery<ILockSupport>().ToList();
                Assert.IsTrue(locks.Count > 0 && locks.All(x => x is Design));
                Assert.IsTrue(locks.Any(x => x.LockedById.HasValue));
            }
        }

        [TestMethod]
        public void GetNonEntityQueryReadsKeylessRows()
        {
            using (var context = Factory.GetContext())
            {
                // The cast exposes FromSqlRaw. {0} becomes a parameter, and the row comes back
                // with it as MigrationId.
                var rows = ((DbSet<OldMigrationHistory>)context.GetNonEntityQuery<OldMigrationHistory>())
                    .FromSqlRaw("SELECT {0} AS MigrationId", "201904011200_Initial").ToList();
                Assert.AreEqual("201904011200_Initial", rows.Single().MigrationId);
            }
        }

        [TestMethod]
        public void PricingRowPercentagesKeepTwentyDecimals()
        {
            int rowId;
            using (var context = Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                // The purchase discount has 20 decimal places and must read back unchanged.
                var row = new PricingRow { OrderId = order.Id, PurchaseDiscountPercent = 0.12345678901234567891m, GrossProfitPercent = 12.3456789m, SaleDiscountPercent = 1.25m };
                context.Add(row);
                context.SaveChanges();
                rowId = row.Id;
            }
            using (var context = Factory.GetContext())
            {
                var row = context.GetQuery<PricingRow>().Single(x => x.Id == rowId);
                Assert.AreEqual(0.12345678901234567891m, row.PurchaseDiscountPercent);
                Assert.AreEqual(12.3456789m, row.GrossProfitPercent);
                Assert.AreEqual(1.25m, row.SaleDiscountPercent);
            }
        }
    }
}

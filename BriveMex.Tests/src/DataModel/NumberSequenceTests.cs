/*
 * Creates the two number sequences on MariaDB once for the class. It then checks that orders draw
 * consecutive numbers and that projects skip a number already taken. It also checks that sequence
 * details can be read as a keyless SequenceInfo row. All tests share the same sequences, so they
 * compare values only relative to the first value they draw, never to fixed numbers.
 */
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    /// <summary>
    /// The number sequences are made by the migrations in production; here the tests create them
    /// on MariaDB, which has NEXT VALUE FOR as SQL Server does.
    /// </summary>
    [TestClass]
    public class NumberSequenceTests
    {
        /// <summary>
        /// ClassInitialize runs once before the tests of this class. IF NOT EXISTS lets the
        /// statements succeed when the sequences are already there.
        /// </summary>
        [ClassInitialize]
        public static void CreateSequences(TestContext testContext)
        {
            using (var context = TestDatabase.Factory.GetContext())
            {
                // Both sequences count up by 1 from 1 to int.MaxValue. The later asserts rely on
                // these bounds.
                context.Database.ExecuteSqlRaw("CREATE SEQUENCE IF NOT EXISTS OrderNrSequence START WITH 1 INCREMENT BY 1 MINVALUE 1 MAXVALUE 2147483647");
                context.Database.ExecuteSqlRaw("CREATE SEQUENCE IF NOT EXISTS ProjectNrSequence START WITH 1 INCREMENT BY 1 MINVALUE 1 MAXVALUE 2147483647");
            }
        }

        [TestMethod]
        public void OrderNumbersComeFromTheOrderSequence()
        {
            using (var context = TestDatabase.Factory.GetContext())
            {
                var first = Order.GetNextSequenceValue(context);
                var second = Order.GetNextSequenceValue(context);
                Assert.IsTrue(first > 0);
                // Two draws on the same context differ by exactly the increment of 1.
                Assert.AreEqual(first + 1, second);
            }
        }

        [TestMethod]
        public void ProjectNumberTakenByAProjectIsSkipped()
        {
            using (var context = TestDatabase.Factory.GetContext())
            {
                var first = Project.GetNextSequenceValue(context);
                // Saves a project under the number the sequence would hand out next.
                context.Add(new Project { Name = TestData.Name("Project"), Number = first + 1, State = new ProjectState { Name = TestData.Name("State") } });
                context.SaveChanges();
                // GetNextSequenceValue must skip the taken number. For example, if first is 7 and
                // a project now holds 8, the next call gives 9.
                Assert.AreEqual(first + 2, Project.GetNextSequenceValue(context));
            }
        }

        [TestMethod]
        public void SequenceInfoIsReadAsKeylessRow()
        {
            using (var context = TestDatabase.Factory.GetContext())
            {
                // MariaDB shows a sequence as a one-row table (SQL Server has sys.sequences).
                var info = ((DbSet<SequenceInfo>)context.GetNonEntityQuery<SequenceInfo>())
                    .FromSqlRaw("SELECT `increment`, minimum_value, maximum_value, next_not_cached_value AS current_value FROM ProjectNrSequence")
                    .ToList().Single();
                // These values match the CREATE SEQUENCE for ProjectNrSequence above.
                // current_value is the next uncached value, which is positive once MINVALUE is 1.
                Assert.AreEqual(1, info.increment);
                Assert.AreEqual(1, info.minimum_value);
                Assert.AreEqual(int.MaxValue, info.maximum_value);
                Assert.IsTrue(info.current_value > 0);
            }
        }
    }
}

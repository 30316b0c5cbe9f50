/*
 * Runs six contexts against each other, so that all ask at the same moment for a setting the
 * database lacks, and expects every one to get the default back. The race is repeated over five
 * rounds with a new key each time.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class SettingsTests
    {
        [TestMethod]
        public void ParallelFirstUsesOfASettingAllGetIt()
        {
            // As parallel room imports each load their design: several contexts ask at once for a
            // setting the database lacks.
            for (int round = 0; round < 5; round++)
            {
                // A new key each round, so every round starts without the setting in the database.
                var key = TestData.Name("Setting");
                // The barrier lets all six tasks go only once each has arrived, so the
                // GetExistingOrNew calls start together.
                var together = new Barrier(6);
                // LongRunning gives each task its own thread, so six tasks can block at the
                // barrier without waiting for free pool threads.
                var reads = Enumerable.Range(0, 6).Select(_ => Task.Factory.StartNew(() =>
                {
                    using (var context = TestDatabase.Factory.GetContext())
                    {
                        // A first query on each context is done before the barrier, so only the
                        // setting lookup itself races.
                        context.GetQuery<Settings>().Any();
                        together.SignalAndWait();
                        return Settings.GetExistingOrNew(context, key, 5, SettingType.Normal);
                    }
                }, TaskCreationOptions.LongRunning)).ToArray();

                // Every task must return the default of 5 passed in, with none failing.
                CollectionAssert.AreEqual(new[] { 5, 5, 5, 5, 5, 5 }, Task.WhenAll(reads).GetAwaiter().GetResult());
            }
        }
    }
}

/*
 * Tests that PriceEditorViewModel builds its columns as a fixed Header column followed by the
 * provider's columns and takes the provider's rows. It refreshes those rows by ascending
 * RefreshOrder, both on construction and on Refresh, and raises Refreshed once. A stub provider
 * returns two recording rows listed out of order, so the log shows the sorted refresh sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Common.UI.PriceEditor;
using Common.Utils.Pricing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    [TestCategory("WindowsDesktop")]
    public class PriceEditorViewModelTests
    {
        /// <summary>
        /// Logs its name on each Refresh, then lets the standard row do its own refresh.
        /// </summary>
        private class RecordingRow : PriceRowStandard
        {
            private readonly List<string> _log;
            private readonly string _name;

            public RecordingRow(IPriceRowProvider provider, List<string> log, string name, int refreshOrder)
                : base(provider)
            {
                _log = log;
                _name = name;
                RefreshOrder = refreshOrder;
            }

            public override void Refresh()
            {
                _log.Add(_name);
                base.Refresh();
            }
        }

        private class Provider : PriceRowProviderBase
        {
            public List<string> Log { get; } = new List<string>();

            public override IEnumerable<IPriceRow> GenerateRows()
            {
                // Rows is stored on the provider as well as returned; "late" is listed first so
                // the editor has to reorder.
                Rows = new List<IPriceRow>
                {
                    new RecordingRow(this, Log, "late", 2),
                    new RecordingRow(this, Log, "early", 1)
                };
                return Rows;
            }

            public override IEnumerable<IColumnDescription> GetColumns()
            {
                yield return new ColumnDescription("Total", "Total");
            }
        }

        [TestMethod]
        public void EditorShowsTheProvidersRowsUnderAHeaderColumnAndRefreshesThemInOrder()
        {
            var provider = new Provider();

            var vm = new PriceEditorViewModel(provider);

            CollectionAssert.AreEqual(new[] { "Header", "Total" }, vm.Columns.Select(c => c.PropertyPath).ToList());
            // The Header column cannot be hidden.
            Assert.IsFalse(vm.Columns[0].Hidable);
            Assert.AreEqual(2, vm.Rows.Count);
            // Construction has already refreshed the rows once, early before late.
            CollectionAssert.AreEqual(new[] { "early", "late" }, provider.Log);

            provider.Log.Clear();
            int refreshed = 0;
            vm.Refreshed += (s, e) => refreshed++;
            vm.Refresh();
            CollectionAssert.AreEqual(new[] { "early", "late" }, provider.Log);
            Assert.AreEqual(1, refreshed);
        }
    }
}

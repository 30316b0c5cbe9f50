/*
 * Builds three dialog view models over small plain objects and checks them through their public
 * properties and commands: the grid selector's column values and selection, the value selector's
 * live reading of a property and its cancel result, and the progress dialog's share of a
 * sub-progress.
 */
using System.Collections.Generic;
using System.Linq;
using Common.UITelerik.Dialogs;
using Common.Utils.Misc;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.UITelerik
{
    [TestClass]
    public class DialogViewModelTests
    {
        /// <summary>
        /// Flat raises no change events, so every value checked is read through the dialog objects.
        /// </summary>
        private class Flat
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [TestMethod]
        public void GridSelectorRowsCarryColumnValuesAndTheSelectionFollowsTheRows()
        {
            var columns = new ObjectSelectorGridColumnList<Flat>();
            columns.Add(x => x.Name, "Name");
            columns.Add(x => x.Count, "Amount", isReadOnly: false);
            // Only a, which is passed true, is in SelectedItems when the view model is built.
            var a = new ObjectSelectorGridRow(new Flat { Name = "A1", Count = 2 }, true);
            var b = new ObjectSelectorGridRow(new Flat { Name = "B2", Count = 3 }, null);
            var rows = new List<ObjectSelectorGridRow> { a, b };

            var vm = new ObjectSelectorGridViewModel("Pick flats", columns, rows);

            // A row carries one value per Add, in column order.
            CollectionAssert.AreEqual(new object[] { "A1", 2 }, a.CustomColumnValues.ToList());
            // A column binds to its value by index into CustomColumnValues, here 1 for "Amount".
            Assert.AreEqual("CustomColumnValues[1]", vm.Columns[1].ValuePath);
            Assert.IsFalse(vm.Columns[1].IsReadOnly);
            CollectionAssert.AreEqual(new[] { a }, vm.SelectedItems.ToList());

            // Selection changes on the rows after construction are reflected in SelectedItems.
            b.IsSelected = true;
            a.IsSelected = false;

            CollectionAssert.AreEqual(new[] { b }, vm.SelectedItems.ToList());
        }

        [TestMethod]
        public void ValueSelectorEditsThePropertyOfTheObjectAndReadsItBack()
        {
            var flat = new Flat { Name = "A1" };
            var selector = new ValueSelector<Flat, string>("Name", flat, nameof(Flat.Name));

            Assert.AreSame(flat, selector.ViewModel.Object);
            Assert.AreEqual("Name", selector.ViewModel.BindingPath);
            flat.Name = "A2";
            // Value reads the property when asked, so a direct change to the object shows through.
            Assert.AreEqual("A2", selector.Value);

            // Cancel leaves DialogResult false rather than null.
            selector.ViewModel.CancelCommand.Execute(null);
            Assert.AreEqual(false, selector.ViewModel.DialogResult);
        }

        [TestMethod]
        public void ProgressDialogShowsSubProgressesAndTheOuterShare()
        {
            var progress = new ProgressData(4, 0, "Importing");
            var vm = new ProgressDialogViewModel(true, progress);

            // The sub-progress stands for 2 of the 4 outer steps and counts to 10, so
            // AddProgress(5) puts it at 5/10 = 50%.
            var sub = progress.StartSubProgress(2, 10, "Catalogue A");
            sub.AddProgress(5);

            Assert.AreEqual(1, vm.SubProgresses.Count);
            Assert.AreEqual("Catalogue A", vm.SubProgresses[0].Status);
            Assert.AreEqual(50, vm.SubProgresses[0].ProgressValue, 1e-9);
            // One of the four steps is done: half of the two the sub-progress stands for.
            Assert.AreEqual(25, vm.ProgressValue, 1e-9);
            // The outer Status is kept, while the sub-progress's status shows only in
            // SubProgresses.
            Assert.AreEqual("Importing", vm.Status);
            Assert.IsFalse(vm.IsIndeterminate);
        }
    }
}

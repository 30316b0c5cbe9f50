/*
 * Tests ObservableCollectionEx's range methods. AddRange raises a single Reset with Count and
 * indexer property changes, and ranges that change nothing raise nothing. AddRemoveRange through
 * IRangeCollection applies removals and additions in one notification.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Common.UI.Collections;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class ObservableCollectionExTests
    {
        [TestMethod]
        public void AddRangeRaisesOneResetForTheWholeRange()
        {
            var collection = new ObservableCollectionEx<int>(new[] { 1 });
            var actions = new List<NotifyCollectionChangedAction>();
            var properties = new List<string>();
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);
            ((System.ComponentModel.INotifyPropertyChanged)collection).PropertyChanged += (s, e) => properties.Add(e.PropertyName);

            collection.AddRange(new[] { 2, 3, 4 });

            CollectionAssert.AreEqual(new[] { 1, 2, 3, 4 }, collection);
            CollectionAssert.AreEqual(new[] { NotifyCollectionChangedAction.Reset }, actions);
            // "Item[]" is the indexer property name that WPF bindings listen for.
            CollectionAssert.AreEqual(new[] { "Count", "Item[]" }, properties);
        }

        [TestMethod]
        public void RangeThatChangesNothingRaisesNothing()
        {
            var collection = new ObservableCollectionEx<string>(new[] { "a" });
            int notifications = 0;
            collection.CollectionChanged += (s, e) => notifications++;

            // Removing an absent item and adding an empty range both leave the collection as it
            // was.
            collection.RemoveRange(new[] { "missing" });
            collection.AddRange(new string[0]);

            Assert.AreEqual(0, notifications);
            Assert.AreEqual(1, collection.Count);
        }

        [TestMethod]
        public void RangeCollectionRemovesAndAddsInOneChange()
        {
            var collection = new ObservableCollectionEx<object>(new object[] { "a", "b" });
            int notifications = 0;
            collection.CollectionChanged += (s, e) => notifications++;

            ((IRangeCollection)collection).AddRemoveRange(new object[] { "a" }, new object[] { "c" });

            // Removing "a" and adding "c" arrive as one change, with "c" appended after "b".
            CollectionAssert.AreEqual(new object[] { "b", "c" }, collection);
            Assert.AreEqual(1, notifications);
        }
    }
}

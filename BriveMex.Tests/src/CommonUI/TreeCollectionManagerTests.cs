/*
 * Drives TreeCollectionManager with a small in-memory tree and checks the flat Collection it
 * keeps: which nodes are shown, in what order and at which Level. Each test builds Node trees and
 * hands the roots to CreateWithNewCollectionEx. It then changes expansion either on a node itself
 * or through ExpandAll, CollapseAll, ExpandToLevel and AddItem. Shown turns the visible list into
 * one string, so a whole expectation fits in one assertion.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Common.UI.Collections;
using Common.UI.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class TreeCollectionManagerTests
    {
        /// <summary>
        /// Minimal tree item whose Level starts at 0 and is set by the manager. The IsExpanded
        /// setter raises PropertyChanged, so setting it on a node reshapes the shown list without
        /// any call on the manager.
        /// </summary>
        private class Node : ITreeCollectionItem
        {
            private bool _isExpanded;

            public Node(string name, params Node[] children)
            {
                Name = name;
                ChildList = new ObservableCollection<ITreeCollectionItem>(children);
            }

            public string Name { get; }

            public ObservableCollection<ITreeCollectionItem> ChildList { get; }

            public int Level { get; set; }

            public bool IsExpanded
            {
                get { return _isExpanded; }
                set
                {
                    _isExpanded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
                }
            }

            public bool HasChildren => ChildList.Count > 0;

            public IEnumerable<ITreeCollectionItem> Children => ChildList;

            public event PropertyChangedEventHandler PropertyChanged;

            public override string ToString() => Name;
        }

        /// <summary>
        /// Each entry is the name followed by the level, comma separated: b1 shown at level 1
        /// appears as b11, and x at level 2 as x2.
        /// </summary>
        private static string Shown(TreeCollectionManager<Node> manager) =>
            string.Join(",", manager.Collection.Select(n => n.Name + n.Level));

        [TestMethod]
        public void ExpandingShowsChildrenUnderTheirParentOneLevelDeeper()
        {
            var b = new Node("b", new Node("b1"), new Node("b2"));
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { new Node("a"), b, new Node("c") });

            b.IsExpanded = true;

            Assert.AreEqual("a0,b0,b11,b21,c0", Shown(manager));
        }

        [TestMethod]
        public void CollapsingARootHidesItsWholeSubtree()
        {
            var b1 = new Node("b1", new Node("x"));
            var b = new Node("b", b1, new Node("b2"));
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { b, new Node("c") });
            manager.ExpandAll();
            Assert.AreEqual("b0,b11,x2,b21,c0", Shown(manager));

            b.IsExpanded = false;

            // Besides hiding b11 and x2, collapsing b also set its expanded child b1 back to
            // collapsed.
            Assert.AreEqual("b0,c0", Shown(manager));
            Assert.IsFalse(b1.IsExpanded);
        }

        [TestMethod]
        public void AddedChildGoesAfterTheShownSubtreeOfItsPreviousSibling()
        {
            var b1 = new Node("b1", new Node("x"));
            var b = new Node("b", b1);
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { b, new Node("c") });
            manager.ExpandAll();

            // b2 is inserted after x, the last shown row below b1, not straight after b1. Its
            // Level is given here, while the next test leaves it for AddItem to set.
            manager.AddItem(b, new Node("b2") { Level = 1 });

            Assert.AreEqual("b0,b11,x2,b21,c0", Shown(manager));
        }

        [TestMethod]
        public void AddedChildTakesLevelFromParentAndStaysHiddenUnderCollapsedParent()
        {
            var b = new Node("b", new Node("b1"));
            var c = new Node("c", new Node("c1"));
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { b, c });
            b.IsExpanded = true;

            manager.AddItem(b, new Node("b2"));
            // c is collapsed, so c2 joins the tree but no row appears for it.
            manager.AddItem(c, new Node("c2"));

            Assert.AreEqual("b0,b11,b21,c0", Shown(manager));
            manager.CollapseAll();
            Assert.AreEqual("b0,c0", Shown(manager));
        }

        [TestMethod]
        public void ItemsExpandedBeforeConstructionAreShown()
        {
            var b1 = new Node("b1", new Node("x")) { IsExpanded = true };
            var b = new Node("b", b1, new Node("b2")) { IsExpanded = true };
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { b, new Node("c") });

            // Although b1 was flagged expanded, only one level below b is expected, so x does not
            // appear.
            Assert.AreEqual("b0,b11,b21,c0", Shown(manager));
        }

        [TestMethod]
        public void ExpandToLevelCollapsesDeeperItems()
        {
            var b1 = new Node("b1", new Node("x"));
            var b = new Node("b", b1);
            var manager = TreeCollectionManager<Node>.CreateWithNewCollectionEx(new[] { b });
            manager.ExpandAll();

            // ExpandAll showed b0,b11,x2; limiting expansion to level 1 leaves x hidden.
            manager.ExpandToLevel(1);

            Assert.AreEqual("b0,b11", Shown(manager));
        }
    }
}

/*
 * Tests that grouping an order's designs by material puts designs together only when the selected
 * selection values of their unit styles match, and that passing DLT type ids narrows which values
 * are compared. A helper builds single-unit designs whose style sits in catalogue 5. Each test
 * feeds those designs through Order.GetMaterials and checks two things: the keys, which are groups
 * of designs in input order, and the material string of each group.
 */
using System.Collections.Generic;
using System.Linq;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class MaterialsTests
    {
        /// <summary>
        /// A design with one unit whose style selects the given (DLT type, DLT entry) values of
        /// catalogue 5.
        /// </summary>
        private static Design DesignWith(params (int Type, int Entry)[] values)
        {
            var style = new Style { FusionCatalogueId = 5, SelectedSelectionValues = new List<SelectedSelectionValue>() };
            foreach (var (type, entry) in values)
            {
                // Each value links back to its style and carries an empty colour list.
                style.SelectedSelectionValues.Add(new SelectedSelectionValue
                {
                    Style = style,
                    Value = new SelectionValue { DltEntryId = entry, SelectionType = new SelectionType { DltTypeId = type } },
                    SelectedColors = new List<SelectedSelectionValueColor>(),
                });
            }
            return new Design { Units = new List<Unit> { new Unit { Style = style } } };
        }

        [TestMethod]
        public void DesignsShareAnEntryOnlyWhenTheirMaterialsAreEqual()
        {
            var oak = DesignWith((1, 10), (2, 20));
            var oakToo = DesignWith((1, 10), (2, 20));
            // ash differs from oak only in its type-1 entry (11 against 10), so it must land in a
            // group of its own.
            var ash = DesignWith((1, 11), (2, 20));
            var order = new Order { Designs = new List<Design> { oak, oakToo, ash } };

            var groups = order.GetMaterials();

            Assert.AreEqual(2, groups.Count);
            CollectionAssert.AreEqual(new[] { oak, oakToo }, groups.Keys.First().ToArray());
            CollectionAssert.AreEqual(new[] { ash }, groups.Keys.Last().ToArray());
            // The string shows catalogue 5 followed by each DLT type with its entry in brackets,
            // as built by DesignWith above.
            Assert.AreEqual("<5:[1:(10:)][2:(20:)]>", groups.Values.First().ToString());
        }

        [TestMethod]
        public void DltTypesLimitTheMaterialsThatAreCompared()
        {
            var oak = DesignWith((1, 10), (2, 20));
            // Differs from oak only in its type-2 entry, so once only type 1 is compared both
            // designs fall into one group.
            var oakOtherHandle = DesignWith((1, 10), (2, 21));
            var order = new Order { Designs = new List<Design> { oak, oakOtherHandle } };

            var groups = order.GetMaterials(1);

            Assert.AreEqual(1, groups.Count);
            Assert.AreEqual("<5:[1:(10:)]>", groups.Values.Single().ToString());
        }
    }
}

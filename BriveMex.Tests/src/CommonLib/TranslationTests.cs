/*
 * Tests the localisation helpers. GetTranslation entries carry a uid made of the common text
 * prefix plus the entry name, fall back to their Finnish text, and follow
 * LanguageDictionary.Current when it changes. SentenceTranslation lowers the start of every part
 * after the first, pricing column strings lead back to their columns, and the stage list matches
 * OrderStage order.
 */
using System.Globalization;
using System.Linq;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Tomers.WPF.Localization;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class TranslationTests
    {
        [TestMethod]
        public void AnEntryIsKeyedByItsNameAndFallsBackToItsFinnishText()
        {
            Assert.AreEqual("Loc.BriveMex.Common.Text.Customer", GetTranslation.Customer.Uid);
            Assert.AreEqual("Text", GetTranslation.Customer.Vid);
            Assert.AreEqual("Asiakas", (string)GetTranslation.Customer);
        }

        [TestMethod]
        public void EntriesFollowALanguageChange()
        {
            // Current is global, so it is restored in finally; the assertion after the block shows
            // entries return to Finnish once the old dictionary is back.
            var previous = LanguageDictionary.Current;
            try
            {
                var english = new LanguageDictionary(new CultureInfo("en-US"));
                english.Add("Loc.BriveMex.Common.Text.FusionCustomField", "Text", "Fusion custom field");
                english.Add("Loc.BriveMex.Common.Text.FusionSalesServiceInvalidVersionFormat", "Text", "Supported {0} - {1}, found {2}");
                LanguageDictionary.Current = english;

                Assert.AreEqual("Fusion custom field", (string)GetTranslation.FusionCustomField);
                // A format entry keeps its placeholders, so string.Format fills them from the
                // arguments.
                Assert.AreEqual("Supported 1 - 2, found 3", string.Format(GetTranslation.FusionSalesServiceInvalidVersionFormat, 1, 2, 3));
            }
            finally
            {
                LanguageDictionary.Current = previous;
            }
            Assert.AreEqual("Fusion-lisäkenttä", (string)GetTranslation.FusionCustomField);
        }

        [TestMethod]
        public void ASentenceJoinsItsPartsInLowerCaseAfterTheFirst()
        {
            var sentence = new SentenceTranslation(new StaticText("Total"), new StaticText("Price"), new StaticText("With VAT"));
            // Only the first letter of each later part is lowered: "With VAT" becomes "with VAT".
            Assert.AreEqual("Total price with VAT", sentence.ToString());
        }

        [TestMethod]
        public void EveryPricingColumnHasATextThatLeadsBackToIt()
        {
            foreach (var column in PricingColumnTypeExtensions.Values.Distinct())
            {
                Assert.AreEqual(column, PricingColumnTypeExtensions.FromString(column.AsString()));
            }
        }

        [TestMethod]
        public void TheStageListHasOneEntryPerStageInStageOrder()
        {
            // The delivery batch dialogs index this list by stage and default to its last entry.
            var stages = OrderStageExtensions.ToList();
            CollectionAssert.AreEqual(new[] { "Ennakkotarjous", "Tarjous", "Tilaus" }, stages);
            // Casting the last index back to OrderStage gives Order, so the list ends with the
            // order stage.
            Assert.AreEqual(OrderStage.Order, (OrderStage)(stages.Count - 1));
        }
    }
}

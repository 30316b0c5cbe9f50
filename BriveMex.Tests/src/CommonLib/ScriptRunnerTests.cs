/*
 * Tests ScriptEditorViewModel.RunScript, which evaluates a script expression over named variables,
 * writes the result through its ref parameter and reports success as a bool.
 */
using System.Collections.Generic;
using BriveMex.CommonLib.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class ScriptRunnerTests
    {
        [TestMethod]
        public void AGroupScriptGivesItsPriceFromTheVariables()
        {
            double price = 0;
            var parameters = new Dictionary<string, object> { { "CargoUnits", 2.5 }, { "ApartmentCount", 4.0 } };

            Assert.IsTrue(ScriptEditorViewModel.RunScript("CargoUnits * 10 + ApartmentCount", parameters, true, ref price));
            // 2.5 × 10 + 4 = 29.
            Assert.AreEqual(29, price, 1e-9);
        }

        [TestMethod]
        public void AFailingScriptGivesNoPrice()
        {
            double price = 7;

            Assert.IsFalse(ScriptEditorViewModel.RunScript("UnknownVariable * 2", new Dictionary<string, object>(), true, ref price));
            // On failure the ref value keeps its earlier 7.
            Assert.AreEqual(7, price);
        }
    }
}

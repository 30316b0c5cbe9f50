/*
 * Tests how PriceRowProvider builds script inputs. GetSystemVariables sums the cargo, install and
 * manufacturing units of every unit, weighted by its entry's quantity, and takes the apartment
 * count from PricingParameters. Ignoring quantity counts each unit once and the apartments as 1.
 * CreateParameters converts each script variable's text to its declared type, lets a project value
 * override the default, and skips variables without a value. It also adds the system variables at
 * zero and refuses a name that clashes with one.
 */
using System;
using System.Collections.Generic;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class ScriptParameterTests
    {
        /// <summary>
        /// Two entries: three of a cabinet plus a panel, and one cabinet alone.
        /// </summary>
        private static List<UnitsWithQuantity> Units()
        {
            var cabinet = new UnitType { CargoUnits = 1.5, InstallUnits = 2, ManufacturingUnits = 1 };
            var panel = new UnitType { CargoUnits = 0.5, InstallUnits = 1, ManufacturingUnits = 0.25 };
            return new List<UnitsWithQuantity>
            {
                new UnitsWithQuantity(3, new[] { new Unit { UnitType = cabinet }, new Unit { UnitType = panel } }),
                new UnitsWithQuantity(1, new[] { new Unit { UnitType = cabinet } }),
            };
        }

        [TestMethod]
        public void SystemVariablesSumTheUnitsTimesTheirQuantityAndCountTheApartments()
        {
            // The apartment count 4 is the third constructor argument; the unit list is left empty
            // because GetSystemVariables receives the units separately.
            var apartments = new PricingParameters(new List<UnitsWithQuantity>(), new[] { 1 }, 4);

            var variables = PriceRowProvider.GetSystemVariables(Units(), apartments, false);

            // Cargo is 3 × (1.5 + 0.5) + 1.5 = 7.5; install is 3 × (2 + 1) + 2 = 11; manufacturing
            // is 3 × (1 + 0.25) + 1 = 4.75.
            Assert.AreEqual(7.5, variables[ScriptSystemVariable.CargoUnits], 1e-9);
            Assert.AreEqual(11, variables[ScriptSystemVariable.InstallUnits], 1e-9);
            Assert.AreEqual(4.75, variables[ScriptSystemVariable.ManufacturingUnits], 1e-9);
            Assert.AreEqual(4, variables[ScriptSystemVariable.ApartmentCount]);
        }

        [TestMethod]
        public void IgnoringQuantityCountsEveryEntryAndTheApartmentsOnce()
        {
            var apartments = new PricingParameters(new List<UnitsWithQuantity>(), new[] { 1 }, 4);

            var variables = PriceRowProvider.GetSystemVariables(Units(), apartments, true);

            // Unweighted cargo is 1.5 + 0.5 + 1.5 = 3.5.
            Assert.AreEqual(3.5, variables[ScriptSystemVariable.CargoUnits], 1e-9);
            Assert.AreEqual(1, variables[ScriptSystemVariable.ApartmentCount]);
        }

        [TestMethod]
        public void ScriptVariablesAreConvertedToTheirTypeAndTheProjectsValueWins()
        {
            var width = new ScriptVariable { VariableName = "width", TypeFullName = "System.Double", Value = "600", Values = new List<VariableValue>() };
            // The default "1" is overridden by the listed value "3", converted to Int32.
            var count = new ScriptVariable { VariableName = "count", TypeFullName = "System.Int32", Value = "1", Values = new List<VariableValue> { new VariableValue { Value = "3" } } };
            var unfinished = new ScriptVariable { VariableName = "depth", TypeFullName = "System.Double" };

            var parameters = PriceRowProvider.CreateParameters(new List<ScriptVariable> { width, count, unfinished });

            Assert.AreEqual(600.0, parameters["width"]);
            Assert.AreEqual(3, parameters["count"]);
            Assert.IsFalse(parameters.ContainsKey("depth"));
            // System variables appear under their enum names at 0.0 even though no units were
            // given.
            Assert.AreEqual(0.0, parameters[nameof(ScriptSystemVariable.CargoUnits)]);
        }

        [TestMethod]
        public void AScriptVariableNamedLikeASystemVariableIsRefused()
        {
            var clash = new ScriptVariable { VariableName = nameof(ScriptSystemVariable.ApartmentCount), TypeFullName = "System.Int32", Value = "2" };

            Assert.ThrowsExactly<ArgumentException>(() => PriceRowProvider.CreateParameters(new List<ScriptVariable> { clash }));
        }
    }
}

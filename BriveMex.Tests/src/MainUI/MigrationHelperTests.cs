using System;
using BriveMex.MainUI.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class MigrationHelperTests
    {
        [TestMethod]
        public void VersionIsTheThreeDigitsAfterThePrefix()
        {
            Assert.AreEqual(new Version(2, 4, 1), MigrationHelper.GetVersion("20210401083000_Migration_241_Orders"));
            // Migrations named without the prefix carry no version and are passed over.
            Assert.IsNull(MigrationHelper.GetVersion("20190910121743_InitialCreate"));
        }
    }
}

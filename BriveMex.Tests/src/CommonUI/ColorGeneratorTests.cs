/*
 * Checks ColorGenerator's ARGB hex sequence: seven full-intensity channel patterns from red to
 * white, then the same patterns at lower intensities.
 */
using System.Linq;
using Common.UI.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class ColorGeneratorTests
    {
        [TestMethod]
        public void ColorsCycleThroughChannelPatternsThenHalveTheIntensity()
        {
            var generator = new ColorGenerator();

            var colors = Enumerable.Range(0, 16).Select(i => generator.NextColor()).ToList();

            Assert.AreEqual("#FFFF0000", colors[0]);
            Assert.AreEqual("#FFFFFFFF", colors[6]);
            // After the seven full-intensity colours come 128, then 64, then 192.
            Assert.AreEqual("#FF800000", colors[7]);
            // Index 12 is the sixth pattern again, now at 128 (0x80).
            Assert.AreEqual("#FF008080", colors[12]);
            // Index 14 starts the 64 (0x40) round with red.
            Assert.AreEqual("#FF400000", colors[14]);
        }
    }
}

/*
 * Checks AldavexParser on two product codes. The first code is fully decoded into an AldavexInfo,
 * and the test checks its size, hand, edge, sink and stove-slot positions, holes, surface, valve
 * and print. The second goes through GetAldavexInfoText and has a bad thickness letter, so it gets
 * an error text back instead of an exception.
 */
using FusionExtensions.FusionWebIntegration;
using NUnit.Framework;

namespace BriveMex.Tests.FusionWebIntegration
{
    [TestFixture]
    public class AldavexParserTests
    {
        [Test]
        public void ParsesARightHandedCodeWithAStoveSlot()
        {
            // C sink, 2400 long, 15 thick, right-handed, straight edge off the wall, sink 300 from
            // the right end, 600 wide, no mixer hole, extra hole left, textured, valve, stove slot
            // 560 x 500 at 200 from the right end and 5 from the front, graphics G7.
            AldavexInfo info = AldavexParser.ParseProductCode("C2400LOA0300N0LKV1056050000200050G7");

            Assert.That(info, Is.Not.Null);
            Assert.That(info.SelectedSink.Type, Is.EqualTo(SinkType.CSevenR));
            Assert.That(new[] { info.Length, info.Width, info.Height }, Is.EqualTo(new[] { 2400, 600, 15 }));
            Assert.That(info.IsLeftHanded, Is.False);
            Assert.That(info.EdgeProfile, Is.EqualTo(EdgeProfiles.Straight));
            Assert.That(info.IsAgainstWall, Is.False);
            // 2400 - 340 - 300 gives an expected left offset of 1760.
            Assert.That(info.SelectedSink.Left, Is.EqualTo(2400 - 340 - 300));
            Assert.That(info.SelectedSink.Front, Is.EqualTo(100));
            Assert.That(info.MixerHole, Is.EqualTo(HolePosition.NoHole));
            Assert.That(info.ExtraHole, Is.EqualTo(HolePosition.Left));
            Assert.That(info.IsSurfaceSmooth, Is.False);
            Assert.That(info.HasSteelCableBottomValve, Is.True);
            // The slot's Left is Length minus slot length minus its distance from the right end:
            // 2400 - 560 - 200 = 1640.
            Assert.That(new[] { info.SelectedStoveSlot.Length, info.SelectedStoveSlot.Width, info.SelectedStoveSlot.Left, info.SelectedStoveSlot.Front },
                Is.EqualTo(new[] { 560, 500, 2400 - 560 - 200, 5 }));
            Assert.That(info.SurfacePrint, Is.EqualTo("G7"));
        }

        [Test]
        public void RejectsACodeWithAnUnknownThickness()
        {
            AldavexInfo info;
            // The 'Z' in the thickness position makes parsing fail, so info comes out null.
            string text = AldavexParser.GetAldavexInfoText(TableType.Seitsikko, "C2400ZOA0300N", out info);

            Assert.That(info, Is.Null);
            // Only the start of the message is checked, so detail after the parser's error prefix
            // may change.
            Assert.That(text, Does.StartWith("Virhe tuotekoodin parsinnassa"));
        }
    }
}

/*
 * Runs each plug-in entry by name in a fresh FusionSession (STA apartment), with a PagePlayer
 * feeding the designer page its payload. Each test then checks what the run left in the host room:
 * added or removed objects, their codes, sizes, positions, sub-items and prices. The player
 * records callbacks, errors and messages, and the tests read these after the run. SetUp starts the
 * session and TearDown disposes it, so no room state carries over between tests.
 */
using System.Linq;
using FusionExtensions.FusionWebIntegration;
using FusionHost;
using FusionHostExample;
using NUnit.Framework;

namespace BriveMex.Tests.FusionWebIntegration
{
    /// <summary>
    /// Each plug-in run through its entry point, found and called as Fusion does, on the host
    /// example's room; the designers' pages are played by the host example's PagePlayer.
    /// </summary>
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class PluginTests
    {
        private FusionSession session;

        [SetUp]
        public void StartFusion()
        {
            session = FusionSession.StartExample();
        }

        [TearDown]
        public void StopFusion()
        {
            session.Dispose();
        }

        /// <summary>
        /// The player must exist before session.Run so the page calls made during the run reach it.
        /// </summary>
        private PagePlayer Run(string entryName, object[] payload)
        {
            using (var player = new PagePlayer(payload))
            {
                // A non-null result from session.Run fails the test, so every test here expects
                // the entry to finish cleanly.
                Assert.That(session.Run(entryName), Is.Null);
                // The player is disposed when the using block ends, but callers only read its
                // recorded lists afterwards.
                return player;
            }
        }

        private HostRoomObj[] Named(string unitName)
        {
            // Matches the UnitName exactly, so objects of other units in the room never count.
            return session.Room.Objects.Where(x => x.UnitName == unitName).ToArray();
        }

        [Test]
        public void SeldaBexOptimiserPairsTheStripsWithinTheGroupedLength()
        {
            // SeldaBex runs without page data, so the null payload means no designer page is
            // played.
            Run("SeldaBexIntegration", null);

            // The old grouping (ref 2) goes; 900 + 300 fit the suggested 1200 of LED0OP, 700 stays alone.
            Assert.That(session.Room.FindObject(2), Is.Null);
            // Sorting longest first fixes the order: the 1200 grouping comes before the 700 one.
            var groupings = Named("LED0OP").OrderByDescending(x => x.Length).ToArray();
            Assert.That(groupings.Select(x => x.Length), Is.EqualTo(new[] { 1200.0, 700.0 }));
            // EquivalentTo is used because the order of strips inside a grouping is not pinned.
            // Their lengths add up to 900 + 300 = 1200.
            Assert.That(groupings[0].SubItems.Select(x => x.Length), Is.EquivalentTo(new[] { 900.0, 300.0 }));
            Assert.That(groupings[1].SubItems.Select(x => x.Length), Is.EqualTo(new[] { 700.0 }));
            Assert.That(groupings.All(x => x.DrawingGroup == 206 && x.DrawingNumber == 1800));
        }

        [Test]
        public void LedcutCallbackRebuildsTheOrderLineAndSplitsThePrice()
        {
            // false here, while the cancelled test below passes true.
            var player = Run("LedcutIntegration", PagePayloads.For("LedcutIntegration", false));

            // Exactly one callback with this name must come from the page, and no errors.
            Assert.That(player.Callbacks, Is.EqualTo(new[] { "LedcutWebDesigner.UtilizeLedcutCodeAndPrice" }));
            Assert.That(player.Errors, Is.Empty);
            // The earlier order (ref 6) and its strip (ref 7) are gone.
            Assert.That(session.Room.FindObject(6), Is.Null);
            Assert.That(session.Room.FindObject(7), Is.Null);
            // Single also checks that the earlier order line was not kept alongside the new one.
            var order = Named("Ledcut tilauskoodi").Single();
            Assert.That(order.Description, Is.EqualTo("LC-2026-0042"));
            // Each of the first two strips is followed by an LC-KYTKIN item, while the last strip
            // has none.
            Assert.That(order.SubItems.Select(x => x.UnitName), Is.EqualTo(new[]
            {
                "12505_3K_[2]10-20", "LC-KYTKIN", "12505_3K_[2]10-20", "LC-KYTKIN", "12505_4K_[1]1-10"
            }));
            // The StartsWith filter leaves out the connector items, so only the three strip widths
            // are compared, in order.
            Assert.That(order.SubItems.Where(x => x.UnitName.StartsWith("12505")).Select(x => x.Width), Is.EqualTo(new[] { 1500.0, 1500.0, 800.0 }));
            // The hanging strips sit their height (8) below the 1380 install height.
            Assert.That(order.SubItems[0].Z, Is.EqualTo(1372.0));
            // Each linked item takes 0.01 and the order line the rest of the 150.00.
            Assert.That(order.RetailPrice, Is.EqualTo(149.95).Within(1e-9));
            // The tolerance allows for double rounding when the order line and sub-item prices are
            // added back to the total.
            Assert.That(order.RetailPrice + order.SubItems.Sum(x => x.RetailPrice), Is.EqualTo(150.0).Within(1e-9));
        }

        [Test]
        public void LedcutModuleWithoutALengthIsReportedAndTheRestImported()
        {
            // The first module's length lacks the "Pituus:" label that the second one has, and
            // that module is the one left out.
            const string json = "{\"moduulit\":[" +
                "{\"tuote\":\"12505\",\"ColorTemperature\":\"3000\",\"pituus\":\"1.5 m\",\"johdin\":\"Johtimen paikka: V 0.2 m\",\"kpl\":\"1\",\"nimi1\":\"A\",\"nimi2\":\"B\"}," +
                "{\"tuote\":\"12505\",\"ColorTemperature\":\"4000\",\"pituus\":\"Pituus: 0.8 m\",\"johdin\":\"Johtimen paikka: O 0.1 m\",\"kpl\":\"1\",\"nimi1\":\"C\",\"nimi2\":\"D\"}" +
                "],\"summa\":\"80\"}";

            var player = Run("LedcutIntegration", new object[] { "LC-2026-0043", 80.0, json });

            Assert.That(player.Errors, Is.Empty);
            // One message reports the skipped module count, and it is not raised as an error.
            Assert.That(player.Messages.Single(), Does.Contain("1 kappaletta"));
            var order = Named("Ledcut tilauskoodi").Single();
            Assert.That(order.SubItems.Select(x => x.UnitName), Is.EqualTo(new[] { "12505_4K_[1]1-10" }));
            // Only one module is imported, so 80 minus its 0.01 leaves 79.99 on the order line.
            Assert.That(order.RetailPrice, Is.EqualTo(79.99).Within(1e-9));
        }

        [Test]
        public void LedcutModulesWithoutAConductorPlaceAreImportedByTheirLength()
        {
            // The first module has no "johdin" key at all, and the second has a conductor text
            // without the "Johtimen paikka:" label. Both are still imported.
            const string json = "{\"moduulit\":[" +
                "{\"tuote\":\"12505\",\"ColorTemperature\":\"3000\",\"pituus\":\"Pituus: 1.5 m\",\"kpl\":\"1\",\"nimi1\":\"A\",\"nimi2\":\"B\"}," +
                "{\"tuote\":\"12505\",\"ColorTemperature\":\"4000\",\"pituus\":\"Pituus: 0.8 m\",\"johdin\":\"V 0.1 m\",\"kpl\":\"1\",\"nimi1\":\"C\",\"nimi2\":\"D\"}" +
                "],\"summa\":\"80\"}";

            var player = Run("LedcutIntegration", new object[] { "LC-2026-0044", 80.0, json });

            Assert.That(player.Errors, Is.Empty);
            var order = Named("Ledcut tilauskoodi").Single();
            // Sub-items follow the module order of the JSON.
            Assert.That(order.SubItems.Select(x => x.UnitName), Is.EqualTo(new[] { "12505_3K_[2]10-20", "12505_4K_[1]1-10" }));
        }

        [Test]
        public void CancelledLedcutDesignerLeavesTheRoomAsItWas()
        {
            // The room is described as text before the run, so any change left by the cancelled
            // designer shows up as a difference.
            string before = session.DescribeRoom();

            var player = Run("LedcutIntegration", PagePayloads.For("LedcutIntegration", true));

            // A cancel still makes one page callback, but the test expects no messages from it.
            Assert.That(player.Callbacks, Has.Count.EqualTo(1));
            Assert.That(player.Messages, Is.Empty);
            Assert.That(session.DescribeRoom(), Is.EqualTo(before));
        }

        [Test]
        public void AldavexCallbackAddsTheWorktopWithItsHolesPriceAndExtras()
        {
            Run("AldavexDesignerIntegration", PagePayloads.For("AldavexDesignerIntegration", false));

            // Single: the callback adds exactly one worktop of this unit name.
            var worktop = Named("Aldavex Seitsikko").Single();
            Assert.That(worktop.OrderCode, Is.EqualTo("A2400-V-0300NM0000"));
            Assert.That(worktop.Description, Is.EqualTo("PLAN2026, A-Seven parametreilla"));
            Assert.That(new[] { worktop.Width, worktop.Length, worktop.Height }, Is.EqualTo(new[] { 600.0, 2400.0, 30.0 }));
            Assert.That(worktop.Z, Is.EqualTo(880.0));
            // The heightened edge is the solid-edge drawing (+1000) and moves the mixer hole 27.
            Assert.That(worktop.DrawingNumber, Is.EqualTo(3002));
            // 274.5 + 355 - 15 + 27 gives the expected 641.5 for parameter 10060.
            Assert.That(worktop.ParameterReplacements[10011], Is.EqualTo(274.5));
            Assert.That(worktop.ParameterReplacements[10060], Is.EqualTo(274.5 + 355 - 15 + 27));
            // No extra hole: the template's extra holes are cleared.
            Assert.That(worktop.ParameterReplacements[10072], Is.EqualTo(0.01));
            Assert.That(worktop.ParameterReplacements[10082], Is.EqualTo(0.01));
            // Stored in cents, rounded: truncating would give 1024.09.
            Assert.That(worktop.RetailPrice, Is.EqualTo(1024.10));
            // The worktop gets VAT category 1, and the room's VAT profile is switched to "ALV 24
            // %".
            Assert.That(worktop.VATCategory, Is.EqualTo(1));
            Assert.That(session.Room.VATProfileName, Is.EqualTo("ALV 24 %"));
            // The only extra added as a sub-item is the one with order code VESILUKKO.
            Assert.That(worktop.SubItems.Select(x => x.OrderCode), Is.EqualTo(new[] { "VESILUKKO" }));
            // The cursor moves on to the worktop's far end.
            Assert.That(session.Room.CursorX, Is.EqualTo(2400.0).Within(1e-9));
        }

        [Test]
        public void AldavexDesignerReplacesTheSelectedWorktopInItsPlace()
        {
            // The old worktop has to come from the Aldavex catalogue so the designer treats it as
            // one of its own.
            var catRef = session.Room.CatRefs.Single(x => x.Catalogue.LongName.Contains("Aldavex"));
            var old = session.Room.Add(catRef, null, "Aldavex Seitsikko", "C2400LOA0300N");
            old.Description = "C";
            old.X = 500; old.Y = 40; old.Z = 870; old.OrientationZ = 90;
            // Selecting the old worktop is what makes the designer replace it instead of adding a
            // new one at the cursor.
            session.Room.Selected.Add(old);

            Run("AldavexDesignerIntegration", new object[] { "C2400LOA0300N", "900", "", "" });

            var worktop = Named("Aldavex Seitsikko").Single();
            // The old object is removed and a new one added, not edited in place.
            Assert.That(worktop, Is.Not.SameAs(old));
            // The replacement keeps the old worktop's X, Y, Z and Z rotation: 500, 40, 870 and 90.
            Assert.That(new[] { worktop.X, worktop.Y, worktop.Z, worktop.OrientationZ }, Is.EqualTo(new[] { 500.0, 40.0, 870.0, 90.0 }));
            Assert.That(worktop.Description, Is.EqualTo("C-Seven (ylivuoto vasemmalla) parametreilla"));
            // This payload asks for no extras, so unlike the callback test the worktop has no
            // sub-items.
            Assert.That(worktop.SubItems, Is.Empty);
        }

        [Test]
        public void AldavexBackPanelCallbackAddsThePanelAtTheCabinetHeight()
        {
            Run("AldavexBackPanelIntegration", PagePayloads.For("AldavexBackPanelIntegration", false));

            // Named checks the unit name, and OrderCode holds the panel's size code.
            var panel = Named("PANEL300+").Single();
            Assert.That(panel.OrderCode, Is.EqualTo("PASX1200X060005"));
            Assert.That(panel.Description, Is.EqualTo("Taustalevy PA"));
            // The sizes are compared in Width, Length, Height order: 8, 1200 and 600.
            Assert.That(new[] { panel.Width, panel.Length, panel.Height }, Is.EqualTo(new[] { 8.0, 1200.0, 600.0 }));
            // The high lower cabinet's 880 plus 30 wins over the worktop top.
            Assert.That(panel.Z, Is.EqualTo(910.0));
            // The panel also switches the room to the same VAT profile as the worktop does.
            Assert.That(panel.RetailPrice, Is.EqualTo(19.99));
            Assert.That(session.Room.VATProfileName, Is.EqualTo("ALV 24 %"));
        }
    }
}

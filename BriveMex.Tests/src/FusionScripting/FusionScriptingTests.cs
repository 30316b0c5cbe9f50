/*
 * Exercises the Fusion.Scripting API on a FusionStandInSession that gives each test its own
 * folder, catalogue file, script manager and system, and is disposed after each test. Tests cover
 * reading and exclusively opening catalogues, and creating, sizing, pricing, linking, saving and
 * reopening room objects. They also cover exporting a named view, finding and running a script
 * entry by culture, assembly resolving, VAT rates from profiles and a few collection helpers.
 * Tests run serially because some change shared HostSystem.Current state such as VAT profiles and
 * categories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fusion.Scripting;
using FusionHost;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.FusionScripting
{
    /// <summary>
    /// A script as Fusion finds it: a [Main] entry taking the current room.
    /// </summary>
    public static class DemoRoomScript
    {
        /// <summary>
        /// The fi-FI name is used for that culture, and other cultures such as de-DE get the plain
        /// entry name.
        /// </summary>
        [Main, EntryName("Demo script"), EntryName("fi-FI", "Esimerkkiskripti")]
        public static void ScriptMain(Room room)
        {
            // Writes the room's title as a general text, which the run test reads back.
            room.CreateGeneralText("Ran", room.RoomTitle);
        }
    }

    [TestClass]
    [DoNotParallelize]
    public class FusionScriptingTests
    {
        private FusionStandInSession _session;
        private string _folder;
        private string _catalogue;
        private ScriptManager _scripts;
        private PPSystem _system;

        [TestInitialize]
        public void Setup()
        {
            _session = new FusionStandInSession("FusionScriptingTests");
            _folder = _session.Folder;
            _catalogue = _session.CatalogueFile;
            _scripts = _session.Scripts;
            _system = _session.System;
        }

        [TestCleanup]
        public void TearDown()
        {
            _session.Dispose();
        }

        private Room NewRoom(string name) => _session.NewRoom(name);

        [TestMethod]
        public void OpenCatalogue_ReadsUnitsTypesAndEntriesFromTheFile()
        {
            using (var manager = new CatalogueManager())
            using (var catalogue = manager.OpenCatalogue(_catalogue))
            {
                Assert.AreEqual(1001, catalogue.CatalogueUniqueID);
                Assert.AreEqual("Demo Kitchen", catalogue.CatLongName);
                Assert.AreEqual(5, catalogue.CountUnits());
                Assert.AreEqual("B600-OAK", catalogue.GetUnit("B600").OrderCode);
                DLTEntry oak = catalogue.GetDLTEntry(1, 10);
                Assert.AreEqual("Oak", oak.EntryName);
                Assert.AreEqual(2, oak.GetNthDependType(1));
                Assert.AreEqual(101, oak.GetColourList(5).GetNthColour(2));
                string description = null;
                int material = 0;
                // Fills description and material through ref, returns true, and the material 7
                // then picks the shader.
                Assert.IsTrue(catalogue.ColStrGetValue(100, ref description, ref material));
                Assert.AreEqual(7, material);
                int r = 0, g = 0, b = 0;
                catalogue.GetShader(EShaderType.ESTPiecePart, material).GetRGBColour(ref r, ref g, ref b);
                Assert.AreEqual(181, r);
            }
        }

        [TestMethod]
        public void OpenCatalogue_MissingFile_GivesNullAndTheReason()
        {
            using (var manager = new CatalogueManager())
            {
                Assert.IsNull(manager.OpenCatalogue(Path.Combine(_folder, "none.cat")));
                // A missing file gives null, not an exception, and the reason code is left in
                // LastError.
                Assert.AreEqual(2, manager.LastError);
            }
        }

        [TestMethod]
        public void CloseCatalogue_ClosesTheHostsCatalogue_SoAnExclusiveOpenSucceedsAgain()
        {
            using (var manager = new CatalogueManager())
            {
                Catalogue first = manager.OpenCatalogue(_catalogue, FileAccess.ReadWrite, true, null);
                // A second exclusive ReadWrite open of the same file fails with LastError 4 while
                // the first one is open.
                Assert.IsNull(manager.OpenCatalogue(_catalogue, FileAccess.ReadWrite, true, null));
                Assert.AreEqual(4, manager.LastError);

                manager.CloseCatalogue(first);
                // Closing resets LastError to 0 and frees the file for the exclusive open below.
                Assert.AreEqual(0, manager.LastError);
                Assert.IsNotNull(manager.OpenCatalogue(_catalogue, FileAccess.ReadWrite, true, null));
            }
        }

        [TestMethod]
        public void RoomObjects_AddedLinkedSizedAndPriced_AreReadBackAfterSaving()
        {
            Room room = NewRoom("Kitchen");
            int local = room.GetMainCatRef().LocalCatId;
            int unitRef = room.CreateObject(local, "B600", new Distance(0), new Distance(0), new Distance(0), new Distance(100), new Distance(200), new Distance(0), 90);
            int infoRef = room.AddNonStandard(local, "Dummy unit", "#", EObjectClass.ECLASS_INFO, 300, 1);
            int panelRef = room.AddNonStandardTemplate(local, "PANEL300+", "PA-2400", 2, 3);
            // An unknown unit name gives -1 instead of throwing.
            Assert.AreEqual(-1, room.CreateObject(local, "no such unit", new Distance(0), new Distance(0), new Distance(0), new Distance(0), new Distance(0), new Distance(0), 0));

            RoomObj panel = room.GetObjectByRef(panelRef);
            var dims = panel.GetDimensions();
            Distance length = new Distance(), width = new Distance(), height = new Distance();
            dims.GetGraphic(ref length, ref width, ref height);
            // Only the length changes. Width and height go back as read by GetGraphic.
            dims.SetGraphic(new Distance(2400), width, height);
            panel.SetDimensions(dims);
            panel.SetObjectPos(new Distance(10), new Distance(20), new Distance(900));
            // The price is given in hundredths: 12550 is read back as 125.5.
            panel.SetRetailPrice(12550);
            panel.LinkSubItem(infoRef);
            // Builds the chain unit → panel → info item, which is read back level by level after
            // reopening.
            room.GetObjectByRef(unitRef).LinkSubItem(panelRef);
            room.SaveRoom();
            _system.CloseRoom(room);

            // The room is reopened from its name plus ".rom" in the session folder.
            Room reopened = _system.OpenRoomForEditing(Path.Combine(_folder, "Kitchen.rom"));
            Assert.AreEqual(3, reopened.CountObjects());
            RoomObj unit = reopened.GetObjectByRef(unitRef);
            Assert.AreEqual("B600-OAK", unit.OrderCode);
            Assert.AreEqual(450.0, unit.RetailPrice);
            Distance x = new Distance(), y = new Distance(), z = new Distance();
            unit.GetObjectPos(ref x, ref y, ref z);
            // One of CreateObject's distance arguments was 200, and it comes back as y.
            Assert.AreEqual(200.0, y.Value);
            RoomObj readPanel = unit.GetNthSubItem(1);
            Assert.AreEqual("PA-2400", readPanel.OrderCode);
            // A non-standard template item has no catalogue unit behind it.
            Assert.IsNull(readPanel.GetCatUnit());
            Assert.AreEqual(125.5, readPanel.RetailPrice);
            Distance w = new Distance(), l = new Distance(), h = new Distance();
            // GetSizes takes width, length, height, which differs from GetGraphic's length, width,
            // height order.
            readPanel.GetSizes(ref w, ref l, ref h);
            Assert.AreEqual(2400.0, l.Value);
            readPanel.GetObjectPos(ref x, ref y, ref z);
            Assert.AreEqual(900.0, z.Value);
            Assert.AreEqual(infoRef, readPanel.GetSubItems().Single().ObjectRef);
            Assert.IsTrue(readPanel.GetNthSubItem(1).IsSubItem());
        }

        [TestMethod]
        public void DeleteRoomObject_LeavesItsSubItemsUnlinked()
        {
            Room room = NewRoom("Delete");
            int local = room.GetMainCatRef().LocalCatId;
            int parent = room.AddNonStandardTemplate(local, "PANEL300+", "P", 2, 3);
            int child = room.AddNonStandard(local, "x", "#", EObjectClass.ECLASS_INFO, 300, 1);
            room.GetObjectByRef(parent).LinkSubItem(child);
            Assert.IsTrue(room.DeleteRoomObject(parent));
            // A second delete of the same ref returns false.
            Assert.IsFalse(room.DeleteRoomObject(parent));
            // The child outlives its parent and is no longer marked as a sub-item.
            Assert.IsFalse(room.GetObjectByRef(child).IsSubItem());
        }

        [TestMethod]
        public void ExportNamedView_WritesAPngOfTheAskedSize()
        {
            Room room = NewRoom("Views");
            var view = new PlanNamedViewSettings(room);
            view.SetName("Plan");
            Assert.IsTrue(room.AddPlanNamedView(view));
            // A second view with the same name is refused.
            Assert.IsFalse(room.AddPlanNamedView(view));
            var export = new NamedViewExportSettings();
            export.SetExportType(EExportImageFormatType.EXPORT_IMAGE_FORMAT_PNG);
            string file = Path.Combine(_folder, "plan.png");
            export.SetExportLocation(file);
            export.SetPixelsX(320);
            export.SetPixelsY(200);

            Assert.IsTrue(room.ExportNamedView("Plan", export));
            // Export of an unknown view name returns false and writes nothing.
            Assert.IsFalse(room.ExportNamedView("Elevation", export));
            byte[] png = File.ReadAllBytes(file);
            // 0x89 is the first byte of the PNG signature. Width and height are big-endian at
            // bytes 16–19 and 20–23 of the IHDR chunk.
            Assert.AreEqual(0x89, png[0]);
            Assert.AreEqual(320, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            Assert.AreEqual(200, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
            Assert.AreEqual(1, room.NameViewsCountOfType(EViewType.VT_PLAN));
        }

        [TestMethod]
        public void ScriptManager_FindsTheEntryPointUnderItsCultureNameAndRunsItOnARoom()
        {
            string assembly = typeof(DemoRoomScript).Assembly.Location;
            // Three parallel lists come back: type names, display names in the asked culture, and
            // parameter type names. One index selects the same entry in each.
            List<string>[] methods = _scripts.GetMethods(assembly, essEntryPoint.esrMain, "fi-FI");
            int index = methods[0].IndexOf(nameof(DemoRoomScript));
            Assert.IsTrue(index >= 0);
            Assert.AreEqual("Esimerkkiskripti", methods[1][index]);
            Assert.AreEqual("Room", methods[2][index]);
            Assert.AreEqual("Demo script", _scripts.GetMethods(assembly, essEntryPoint.esrMain, "de-DE")[1][index]);

            Room room = NewRoom("Scripted");
            // RunMethod takes the native address of the edited room, and 0 is what a clean run
            // gives here.
            int result = _scripts.RunMethod(assembly, nameof(DemoRoomScript), essEntryPoint.esrMain, NativeHeap.AddressOf(HostSystem.Current.PP.EditedRoom));
            Assert.AreEqual(0, result);
            // The script wrote the room title "Scripted" as the room's first general text.
            Assert.AreEqual("Scripted", room.GetNthGeneralTextValue(1));
        }

        [TestMethod]
        public void ScriptManager_ResolvesItsOwnAssemblyAskedForUnderAnotherVersion()
        {
            // As the host asks for it for a script built against another version, with two-digit parts.
            var name = typeof(ScriptManager).Assembly.GetName();
            name.Version = new Version(10, 2, 0, 15);
            // The handler is private, so it is found by reflection and called with a null sender.
            var resolve = typeof(ScriptManager).GetMethod("OnAssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.AreSame(typeof(ScriptManager).Assembly, resolve.Invoke(_scripts, new object[] { null, new ResolveEventArgs(name.FullName) }));
        }

        [TestMethod]
        public void VATCategory_TakesItsRateFromTheRoomsVATProfile()
        {
            var profile = new HostVATProfile { Name = "Standard" };
            profile.Rates.Add(1, 25.5);
            HostSystem.Current.PP.VATProfiles.Add(profile);
            Room room = NewRoom("Vat");
            RoomObj unit = room.GetObjectByRef(room.CreateObject(room.GetMainCatRef().LocalCatId, "B600", new Distance(0), new Distance(0), new Distance(0), new Distance(0), new Distance(0), new Distance(0), 0));
            unit.SetVATCategory(1);
            // Before a profile is set, category 1 gives 24.0.
            Assert.AreEqual(24.0, unit.VAT);

            // An unknown profile name is refused and the rate stays unchanged.
            Assert.IsFalse(room.SetVATProfile("Reduced"));
            Assert.IsTrue(room.SetVATProfile(room.GetSystem().GetVATProfileNames().Single()));
            // Once the profile is set, the unit's VAT is read from the profile's rate for category
            // 1.
            Assert.AreEqual(25.5, unit.VAT);
        }

        [TestMethod]
        public void OpenRoomForEditing_MissingFile_Throws()
        {
            // A missing room file throws, unlike a missing catalogue, which gives null.
            Assert.ThrowsExactly<ScriptingException>(() => _system.OpenRoomForEditing(Path.Combine(_folder, "none.rom")));
        }

        [TestMethod]
        public void FindItemMatch_GivesThePositionOfTheNthMatch()
        {
            var array = new LegacyArray<int>(new[] { 4, 7, 4, 4 });
            // Positions are 1-based: in [4, 7, 4, 4] the matches of 4 are at 1, 3 and 4, so the
            // second is 3.
            Assert.AreEqual(3, array.FindItemMatch(4, 2));
            // There is no fourth match, so the result is 0.
            Assert.AreEqual(0, array.FindItemMatch(4, 4));
        }

        [TestMethod]
        public void CategoryEnumerator_AfterReset_StartsAtTheFirstCategory()
        {
            HostSystem.Current.PP.CustomUI.Categories.Add(new HostCategory());
            HostSystem.Current.PP.CustomUI.Categories.Add(new HostCategory());
            using (var e = _system.Categories.GetEnumerator())
            {
                // Runs the enumerator to its end so Reset is tested from an exhausted state.
                while (e.MoveNext()) { }
                e.Reset();
                Assert.IsTrue(e.MoveNext());
                Assert.AreEqual(0, e.Current.Index);
            }
        }
    }
}

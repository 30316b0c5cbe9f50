/*
 * Tests FusionActions.Execute, FusionUnitsCom and FusionOpenedScript on rooms created in a
 * FusionStandInSession. Setup makes a new session for each test and TearDown disposes it, so rooms
 * and the temporary folder do not carry over between tests. Each session restarts HostSystem,
 * whose Current state several assertions read, and DoNotParallelize keeps the tests from running
 * at the same time. Results are checked through the script Room API or
 * HostSystem.Current.PP.EditedRoom. Some are checked through FusionHelper pipe listeners, which
 * complete a TaskCompletionSource when an action sends its message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.FusionUtils;
using Common.FusionUtils.Scripts;
using Common.FusionUtils.Serialized;
using Common.Utils;
using Fusion.Scripting;
using FusionHost;
using BriveMex.Tests.FusionScripting;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.FusionUtils
{
    /// <summary>
    /// The scripts' actions on rooms of the Fusion stand-in. Paths that show a message box or a
    /// window can only be compiled where WPF runs, so their tests carry the WindowsDesktop
    /// category.
    /// </summary>
    [TestClass]
    [DoNotParallelize]
    public class FusionUtilsTests
    {
        /// <summary>
        /// The session owns the folder, script manager and system; the other three fields are
        /// shortcuts to its properties and are valid only between Setup and TearDown.
        /// </summary>
        private FusionStandInSession _session;
        private string _folder;
        private ScriptManager _scripts;
        private PPSystem _system;

        [TestInitialize]
        public void Setup()
        {
            _session = new FusionStandInSession("FusionUtilsTests");
            _folder = _session.Folder;
            _scripts = _session.Scripts;
            _system = _session.System;
        }

        [TestCleanup]
        public void TearDown()
        {
            // Disposing removes the session's folder, together with every room and catalogue copy
            // that the test made in it.
            _session.Dispose();
        }

        private Room NewRoom(string name) => _session.NewRoom(name);

        /// <summary>
        /// Builds the parameters in the order given; with no pairs the parameter list is empty, as
        /// for SetDesignImages.
        /// </summary>
        private static ActionXml Action(FusionAction action, params (string Name, string Value)[] parameters)
        {
            return new ActionXml(action, parameters.Select(x => new ParameterXml(x.Name, x.Value)).ToList());
        }

        /// <summary>
        /// Places one B600 from the room's main catalogue. Execute_UpdateData later reads back its
        /// Y of 200 and angle of 90 as Coordinates.Y and Orientation.Z. The returned reference is
        /// used to link sub-items to the unit.
        /// </summary>
        private int AddB600(Room room)
        {
            return room.CreateObject(room.GetMainCatRef().LocalCatId, "B600", new Distance(0), new Distance(0), new Distance(0),
                new Distance(100), new Distance(200), new Distance(0), 90);
        }

        [TestMethod]
        public void Execute_SetCustomerNameAndAddress_WritesThemToTheRoom()
        {
            Room room = NewRoom("Customer");

            FusionActions.Execute(_system, room, Action(FusionAction.SetCustomerName, ("Name", "Maija Virtanen")), room.RoomFileSpec);
            // Line selects the address index: with Line "2" the text ends up in
            // CustomerAddress[2].
            FusionActions.Execute(_system, room, Action(FusionAction.SetCustomerAddress, ("Address", "Kauppakatu 1"), ("Line", "2")), room.RoomFileSpec);

            // Results are read from the host's edited-room model, not from the script Room.
            HostRoom model = HostSystem.Current.PP.EditedRoom;
            Assert.AreEqual("Maija Virtanen", model.CustomerName);
            Assert.AreEqual("Kauppakatu 1", model.CustomerAddress[2]);
        }

        [TestMethod]
        public void Execute_SetCustomerAddressWithoutTheLine_ThrowsArgument()
        {
            Room room = NewRoom("Address");

            // ThrowsExactly passes only for Argument itself; a subclass would fail the test.
            Assert.ThrowsExactly<Argument>(() =>
                FusionActions.Execute(_system, room, Action(FusionAction.SetCustomerAddress, ("Address", "Kauppakatu 1")), room.RoomFileSpec));
        }

        [TestMethod]
        public void Execute_SetCustomFields_OverwritesExistingTextsAndCreatesTheOthers()
        {
            Room room = NewRoom("Texts");
            // Creates an existing "Project" text before the action runs, so the test can check
            // that it is overwritten rather than added twice.
            room.CreateGeneralText("Project", "old");

            FusionActions.Execute(_system, room, Action(FusionAction.SetCustomFields, ("Project", "P-12"), ("Floor", null)), room.RoomFileSpec);

            // The count of 2 shows that the existing title was reused. The new "Floor" text is
            // added after it. Its null value is stored as an empty string. The text indexes start
            // at 1.
            Assert.AreEqual(2, room.CountGeneralText());
            Assert.AreEqual("Project", room.GetNthGeneralTextTitle(1));
            Assert.AreEqual("P-12", room.GetNthGeneralTextValue(1));
            Assert.AreEqual("Floor", room.GetNthGeneralTextTitle(2));
            Assert.AreEqual("", room.GetNthGeneralTextValue(2));
        }

        [TestMethod]
        public void Execute_UpdateData_SendsTheUnitsToTheListenerOfTheMainProgram()
        {
            Room room = NewRoom("Units");
            AddB600(room);
            var received = new TaskCompletionSource<FusionUnitsCom>();
            FusionPipe<FusionUnitsCom> pipe = FusionHelper.StartListeningUnits(units =>
            {
                // TrySetResult is used so that a second message does not throw after the first has
                // completed the task.
                received.TrySetResult(units);
                return Task.CompletedTask;
            }, null);
            // The finally block stops the listener even when the wait times out, so the pipe is
            // not left open when the next test runs.
            try
            {
                // DesignId is passed as the text "42" and comes back as the integer 42.
                FusionActions.Execute(_system, room, Action(FusionAction.UpdateData, ("DesignId", "42")), room.RoomFileSpec);

                Assert.IsTrue(received.Task.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                pipe.StopListening();
            }

            FusionUnitsCom sent = received.Task.Result;
            Assert.AreEqual(42, sent.DesignId);
            Assert.AreEqual(room.RoomFileSpec, sent.RoomFile);
            FusionUnitCom unit = sent.Units.Single();
            // The test does not set the order code, style name or retail price; they are expected
            // from the session's catalogue.
            Assert.AreEqual("B600-OAK", unit.OrderCode);
            Assert.AreEqual(1001, unit.CatRef.UniqueId);
            Assert.AreEqual("Style 1", unit.DltBlock.Name);
            Assert.AreEqual(200.0, unit.Coordinates.Y);
            Assert.AreEqual(90.0, unit.Orientation.Z);
            Assert.AreEqual(450m, unit.Prices.Retail);
        }

        [TestMethod]
        public void FusionUnitsCom_KeepsTheBlocksOfSubUnitsAtAnyDepth_AndDropsUnusedOnes()
        {
            Room room = NewRoom("Blocks");
            CatRef catRef = room.GetMainCatRef();
            int unitRef = AddB600(room);
            // This builds a chain of unit, then panel, then info item. Only the innermost item
            // gets a duplicated block.
            int panelRef = room.AddNonStandardTemplate(catRef.LocalCatId, "PANEL300+", "PA-2400", 2, 3);
            int infoRef = room.AddNonStandard(catRef.LocalCatId, "Info", "#", EObjectClass.ECLASS_INFO, 300, 1);
            room.GetObjectByRef(unitRef).LinkSubItem(panelRef);
            room.GetObjectByRef(panelRef).LinkSubItem(infoRef);
            room.GetObjectByRef(infoRef).SetDLTBlock(catRef.DuplicateDefaultDLTBlock());
            // This second duplicate is not assigned to any object, so FusionUnitsCom should leave
            // it out.
            catRef.DuplicateDefaultDLTBlock();

            var units = new FusionUnitsCom(room, 7);

            // Only the default block and the duplicate in use are kept, in that order.
            CollectionAssert.AreEqual(new[] { "Style 1", "Style 1 2" }, units.CatRefs.Single().DltBlocks.Select(x => x.Name).ToArray());
            // The info item's block is found two levels below the unit.
            Assert.AreEqual("Style 1 2", units.Units.Single().SubUnits.Single().SubUnits.Single().DltBlock.Name);
        }

        [TestMethod]
        public void Execute_UnknownAction_ThrowsNotImplementedNamingTheAction()
        {
            Room room = NewRoom("Unknown");

            // Casting 99 gives a value with no named member, and the message is expected to name
            // that number.
            var exception = Assert.ThrowsExactly<NotImplemented>(() =>
                FusionActions.Execute(_system, room, Action((FusionAction)99), room.RoomFileSpec));
            Assert.AreEqual("Action number 99 not implemented", exception.Message);
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void Execute_SetDesignImages_AppliesTheDesignFilesStylesToTheRoom()
        {
            Room room = NewRoom("Styles");
            AddB600(room);
            // As the main program writes it for a design: styles, and no catalogue dictionary.
            var design = new BriveMexDesignCom
            {
                Styles = new List<StyleCom>
                {
                    new StyleCom
                    {
                        Order = 0,
                        CatalogueId = 1001,
                        CatalogueName = "Demo Kitchen",
                        SelectedSelectionValues = new List<SelectedSelectionValueCom>
                        {
                            new SelectedSelectionValueCom
                            {
                                // DltEntryId 11, LinkedColorRef 5 and ColStrRef 101 are the values
                                // the assertions below read back from the style.
                                ValueId = "1",
                                Value = new SelectionValueCom { Value = "White gloss", DltEntryId = 11, SelectionType = new SelectionTypeCom { Name = "Door", DltTypeId = 1 } },
                                Colors = new List<SelectedSelectionValueColorCom>
                                {
                                    new SelectedSelectionValueColorCom { ColorLink = new ColorLinkCom { LinkedColorRef = 5 }, Color = new ColorCom { ColStrRef = 101 } }
                                }
                            }
                        }
                    }
                }
            };
            // The action receives only the room file spec, so the design is written beside the
            // room with an xml extension.
            FusionHelper.WriteDesignComXML(design, Path.ChangeExtension(room.RoomFileSpec, "xml"));

            FusionActions.Execute(_system, room, Action(FusionAction.SetDesignImages), room.RoomFileSpec);

            DLTBlock style = room.GetMainCatRef().GetNthDLTBlockObj(1);
            // Entry 1 of the room's first style now has entry id 11, and material 5 maps to 101.
            Assert.AreEqual(11, style.GetDLTEntry(1).EntryID);
            Assert.AreEqual(101, style.GetDLTMaterialID(5));
            // The unit placed by AddB600 uses the updated block.
            Assert.AreEqual(11, room.GetNthObject(1).GetObjectDLTBlockObj().GetDLTEntry(1).EntryID);
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void Execute_RoomClosed_SendsThePlanImageOfANewNamedView()
        {
            Room room = NewRoom("Plan");
            AddB600(room);
            var received = new TaskCompletionSource<FusionImageCom>();
            FusionPipe<FusionImageCom> pipe = FusionHelper.StartListeningImage(image =>
            {
                received.TrySetResult(image);
                return Task.CompletedTask;
            }, null);
            try
            {
                // The system argument is null here; RoomClosed works from the room alone in this
                // test.
                FusionActions.Execute(null, room, Action(FusionAction.RoomClosed, ("DesignId", "5"), ("TransferInstallationImages", "False")), room.RoomFileSpec);

                Assert.IsTrue(received.Task.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                pipe.StopListening();
            }

            FusionImageCom sent = received.Task.Result;
            // The image file is deleted before the assertions, so it is removed even if one of
            // them fails.
            File.Delete(sent.FileFullPath);
            Assert.AreEqual(5, sent.DesignId);
            Assert.AreEqual(room.RoomFileSpec, sent.RoomFile);
            Assert.IsNull(sent.NamedView);
            Assert.AreEqual(0x89, sent.Bytes[0]);
            // Exactly one plan-type named view exists after the action.
            Assert.AreEqual(1, room.NameViewsCountOfType(EViewType.VT_PLAN));
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void FusionOpenedScript_NewRoom_CreatesItRunsItsActionsAndReportsToTheMainProgram()
        {
            string romFile = Path.Combine(_folder, "New.rom");
            var info = new RoomUpdateInfoXml { NewRoom = true };
            info.Rooms.Add(new RoomXml(romFile, new List<ActionXml> { Action(FusionAction.SetCustomerName, ("Name", "Maija Virtanen")) }));
            // FusionOpenedScript reads its instructions from this file: make a new room and run
            // one action on it.
            FusionHelper.WriteRoomUpdateXML(info, FusionScriptBase.GetFusionOpenedScriptFile());
            // The catalogue library's first group: the first two values are skipped, the third is
            // the catalogue put first.
            string legacyFile = Path.Combine(Directory.GetCurrentDirectory(), "Legacy.txt");
            string catLibFile = Path.Combine(Directory.GetCurrentDirectory(), "CatLib.ini");
            File.WriteAllText(legacyFile, "");
            // Only the first group is used, which makes 1001 the catalogue that should end up as
            // the new room's main catalogue.
            File.WriteAllText(catLibFile, "[Groups]\nGroup=\"Kitchens\",\"1\",\"1001\"\n");
            var status = new TaskCompletionSource<FusionDataObject>();
            FusionPipe<FusionDataObject> pipe = FusionHelper.StartListeningData(data =>
            {
                status.TrySetResult(data);
                return Task.CompletedTask;
            }, null);
            try
            {
                // ScriptMain is expected to return true when it has created the room and run its
                // actions.
                Assert.IsTrue(FusionOpenedScript.ScriptMain(_system));

                Assert.IsTrue(status.Task.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                pipe.StopListening();
                // Both files are written to the current directory, so they are deleted in finally
                // to keep them away from later tests.
                File.Delete(legacyFile);
                File.Delete(catLibFile);
            }

            Assert.AreEqual(FusionStatus.AllSelectionsSent, status.Task.Result.Status);
            // The instruction file is gone after the run, so it is not processed a second time.
            Assert.IsFalse(File.Exists(FusionScriptBase.GetFusionOpenedScriptFile()));
            Room edited = _system.GetCurrentEditedRoom();
            Assert.AreEqual(romFile, edited.RoomFileSpec);
            // 1001 is the third value of the group written to CatLib.ini.
            Assert.AreEqual(1001, edited.GetMainCatRef().CatUniqueId);
            Assert.AreEqual("Maija Virtanen", HostSystem.Current.PP.EditedRoom.CustomerName);
        }
    }
}

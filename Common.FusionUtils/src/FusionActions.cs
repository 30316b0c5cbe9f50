/*
 * Applies actions received as ActionXml to an open design Room and sends results back through the
 * pipes on FusionScriptBase. Execute picks a handler by action kind. Each handler reads named
 * parameters, edits the room, and most then call DocumentReset and MarkChange. Most handlers wrap
 * their failures in ActionExecuteFailed, but the VerifyParameters count checks run before the try
 * blocks, so Argument escapes unwrapped. UpdateSelections reads an XML file stored beside the room
 * file and writes the saved selections and colours into DLT blocks. ExportImage exports a plan
 * image and, if asked, exports each other named view on a background task while a modal progress
 * window is shown.
 */
using Common.FusionUtils.FusionExtensions;
using Common.FusionUtils.Scripts;
using Common.FusionUtils.Serialized;
using Common.FusionUtils.UI;
using Common.UITelerik.Dialogs;
using Common.Utils;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using Fusion.Scripting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Common.FusionUtils
{
    /// <summary>
    /// Raised with a message when writing a file fails.
    /// </summary>
    public class FileWriteFailed : Exception
    {
        public FileWriteFailed(string msg) : base(msg) { }
    }

    /// <summary>
    /// Raised with a message when reading a file fails.
    /// </summary>
    public class FileReadFailed : Exception
    {
        public FileReadFailed(string msg) : base(msg) { }
    }

    /// <summary>
    /// Raised for bad input, such as a null room or a wrong parameter count.
    /// </summary>
    public class Argument : Exception
    {
        public Argument(string msg) : base(msg) { }
    }

    /// <summary>
    /// Execute raises this for action values it has no case for.
    /// </summary>
    public class NotImplemented : Exception
    {
        public NotImplemented(string msg) : base(msg) { }
    }

    /// <summary>
    /// Wraps a failure inside a handler; only the inner exception's message is kept, not the
    /// exception itself.
    /// </summary>
    public class ActionExecuteFailed : Exception
    {
        public ActionExecuteFailed(string msg) : base(msg) { }
    }

    /// <summary>
    /// Carries only a message.
    /// </summary>
    public class FusionAlreadyRunningException : Exception
    {
        public FusionAlreadyRunningException(string msg) : base(msg) { }
    }

    /// <summary>
    /// Carries the found and the required file version records along with the message.
    /// </summary>
    public class VersionMismatchException : Exception
    {
        public System.Diagnostics.FileVersionInfo CurrentVersion { get; }
        public System.Diagnostics.FileVersionInfo RequiredVersion { get; }

        public VersionMismatchException(string msg, System.Diagnostics.FileVersionInfo currentVersion, System.Diagnostics.FileVersionInfo requiredVersion) : base(msg)
        {
            CurrentVersion = currentVersion;
            RequiredVersion = requiredVersion;
        }
    }

    /// <summary>
    /// Stateless dispatcher; every member is static and works only on the Room and parameters
    /// passed in.
    /// </summary>
    static class FusionActions
    {
        const string WireframeRenderFi = "Rautalanka";
        const string WireframeRenderEn = "Wireframe";

         /// <summary>
         /// Returns true whenever no handler throws, because returnState is never changed; failures
         /// reach the caller only as exceptions. A null room raises Argument before any dispatch.
         /// </summary>
         internal static bool Execute(PPSystem ppSystem, Room room, ActionXml action, string romFileName)
        {
            var returnState = true;
            if (room is null)
            {
                throw new Argument("room is null!");
            }

            switch (action.Action)
            {
                case FusionAction.SetCustomerAddress:
                    SetCustomerAddress(room, action.Parameters);
                    break;
                case FusionAction.SetCustomerName:
                    SetCustomerName(room, action.Parameters);
                    break;
                case FusionAction.SetDesignImages:
                    // Design images are applied by UpdateSelections, which needs the room file
                    // name to find its XML file.
                    UpdateSelections(room, action.Parameters, romFileName);
                    break;
                case FusionAction.UpdateData:
                    // UpdateData only reads units and sends them out; the room is not edited.
                    GetUnits(room, action.Parameters);
                    break;
                case FusionAction.SetCustomFields:
                    SetGeneralTexts(room, action.Parameters);
                    break;
                case FusionAction.RoomClosed:
                    // Closing a room triggers the image export.
                    ExportImage(room, action.Parameters);
                    break;
                default:
                    // Any action value without a case ends here, so a new FusionAction member
                    // needs its own case.
                    throw new NotImplemented($"Action number {action.Action} not implemented");
            }

            return returnState;
        }

        static void SetCustomerAddress(Room fusionRoom, List<ParameterXml> parameters)
        {
            VerifyParameters(parameters, 2);
            try
            {
                var text = parameters.Where(o => o.Name == "Address").Select(o => o.Value).FirstOrDefault();
                var lineNumber = Convert.ToInt32(parameters.Where(o => o.Name == "Line").Select(o => o.Value).FirstOrDefault());
                fusionRoom.SetCustomerAddressLine(text, lineNumber);
                fusionRoom.DocumentReset();
                fusionRoom.MarkChange();
            }
            catch (Exception exception)
            {
                throw new ActionExecuteFailed($"Failed to execute SetCustomerAddress: {exception.Message}");
            }
        }

        /// <summary>
        /// Needs exactly one parameter; a missing "Name" passes null to SetCustomerName.
        /// </summary>
        static void SetCustomerName(Room fusionRoom, List<ParameterXml> parameters)
        {
            VerifyParameters(parameters, 1);
            try
            {
                var text = parameters.Where(o => o.Name == "Name").Select(o => o.Value).FirstOrDefault();
                fusionRoom.SetCustomerName(text);
                fusionRoom.DocumentReset();
                fusionRoom.MarkChange();
            }
            catch (Exception exception)
            {
                throw new ActionExecuteFailed($"Failed to execute SetCustomerName: {exception.Message}");
            }
        }

        /// <summary>
        /// Takes any number of parameters with no count check and turns each one into a general
        /// text; a null value is stored as "". If a name appears twice, the second pass finds the
        /// text that now exists and overwrites it, so the last value is kept. An empty list still
        /// resets the document and marks it changed.
        /// </summary>
        private static void SetGeneralTexts(Room fusionRoom, List<ParameterXml> parameters)
        {
            try
            {
                foreach (var param in parameters)
                {
                    if (fusionRoom.GeneralTextExists(param.Name))
                    {
                        fusionRoom.SetGeneralText(param.Name, param.Value ?? "");
                    }
                    else
                    {
                        fusionRoom.CreateGeneralText(param.Name, param.Value ?? "");
                    }
                }

                fusionRoom.DocumentReset();
                fusionRoom.MarkChange();
            }
            catch (Exception ex)
            {
                throw new ActionExecuteFailed($"Failed to execute SetGeneralTexts: {ex.Message}");
            }
        }

        /// <summary>
        /// Expects no parameters. The design file is the room file with its extension changed, e.g.
        /// "C:\d\room.rom" gives "C:\d\room.xml". A null result ends the method with the room
        /// untouched.
        /// </summary>
        static void UpdateSelections(Room fusionRoom, List<ParameterXml> parameters, string romFileName)
        {
            VerifyParameters(parameters, 0);
            try
            {
                BriveMexDesignCom designCom = FusionHelper.ReadDesignComXML(Path.ChangeExtension(romFileName, "xml"));

                if (designCom is null)
                {
                    return;
                }

                bool somthingChanged = false;

                //Handle styles from open design.
                if (designCom.CataloguesDictionary.Keys.Count == 0)
                {
                    foreach (var style in designCom.Styles)
                    {
                        // Passing the catalogue name lets a catalogue that is not yet in the room
                        // be added by name.
                        CatRef matchingCatRef = GetMatchingCatRef(style.CatalogueId, fusionRoom, style.CatalogueName);
                        if (matchingCatRef is null) { continue; }
                        somthingChanged = true;
                        DLTBlock matchingDltBlock = GetMatchingDLTBlock(style.Order, matchingCatRef, true, fusionRoom);

                        int previousVale;
                        // Repeats passes while a pass removes something. Example: three values,
                        // and the first pass removes two, so 3 > 1 and a second pass runs; if that
                        // pass removes nothing, 1 > 1 is false and the loop stops with one value
                        // left.
                        do
                        {
                            previousVale = style.SelectedSelectionValues.Count;
                            // Iterates a copy because the list shrinks inside the loop; the
                            // Contains check skips values that an earlier RemoveAll in the same
                            // pass has already dropped.
                            foreach (SelectedSelectionValueCom selectedSelectionValueCom in style.SelectedSelectionValues.ToList())
                            {
                                if (!style.SelectedSelectionValues.Contains(selectedSelectionValueCom)) { continue; }
                                // A value is removed once applied; SetValue returns false only
                                // when the block has no entry for the value's type.
                                if (SetValue(matchingDltBlock, selectedSelectionValueCom, out List<int> changedDependencyTypes)) //When new dependency type is created changedDependencyTypes contains list of types changed when setting currect type.
                                {
                                    style.SelectedSelectionValues.Remove(selectedSelectionValueCom);
                                }
                                // Values whose type was just changed as a dependency of another
                                // value are dropped so they do not overwrite it. After a false
                                // result the list is empty and nothing is removed.
                                style.SelectedSelectionValues.RemoveAll(x => changedDependencyTypes.Contains(x.Value.SelectionType.DltTypeId));
                            }
                        } while (style.SelectedSelectionValues.Count > 0 && previousVale > style.SelectedSelectionValues.Count);
                    }
                }
                else //Handle styles from new catalogue design.
                {
                    // Catalogue-keyed design: catalogues are looked up without a name, so a
                    // catalogue that is missing is skipped and never added.
                    foreach (var catalogueId in designCom.CataloguesDictionary.Keys)
                    {
                        var matchingCatRef = GetMatchingCatRef(catalogueId, fusionRoom);
                        if (matchingCatRef is null) { continue; }
                        somthingChanged = true;

                        var catalogueColors = matchingCatRef.GetCat().GetColors();
                        var catalogueDltBlocks = matchingCatRef.GetDltBlocks();

                        // Every DLT block of the catalogue is checked against the same stored
                        // values for that catalogue.
                        foreach (var dltBlock in catalogueDltBlocks)
                        {
                            var retailDLTBlock = designCom.CataloguesDictionary[catalogueId];

                            foreach (var retailTypeKey in retailDLTBlock.Keys)
                            {
                                var dltType = retailTypeKey.Value.SelectionType.DltTypeId;
                                var retailTypeValueList = retailDLTBlock[retailTypeKey];

                                // Types the block has no entry for are skipped.
                                var entry = dltBlock.GetDLTEntry(dltType);
                                if (entry is null) { continue; }

                                // Only stored values for the entry currently selected in this
                                // block are candidates; the value written later is the dictionary
                                // key.
                                var matchingRetailTypeValue = retailTypeValueList.Where(x => x.Value.DltEntryId == entry.EntryID);

                                var colorLinkIds = entry.GetColorLinkIds();

                                List<int> colorIds = new List<int>();

                                // Collects the material ids behind the entry's colour links,
                                // keeping only ids found among the catalogue's colours.
                                foreach (var colorLinkId in colorLinkIds)
                                {
                                    var colorId = dltBlock.GetDLTMaterialID(colorLinkId);
                                    if (catalogueColors.Any(x => x.colStrRef == colorId))
                                    {
                                        colorIds.Add(colorId);
                                    }
                                }

                                // Sorting lets the comparison below ignore order. Block ids {7,3}
                                // become [3,7] and match stored refs 7 and 3 once ordered.
                                // SequenceEqual also needs equal counts, so an extra or repeated
                                // id prevents a match.
                                colorIds.Sort();

                                if (matchingRetailTypeValue.Any(x => x.Colors.Select(y => y.Color.ColStrRef).OrderBy(y => y).SequenceEqual(colorIds)))
                                {
                                    SetValue(dltBlock, retailTypeKey, entry, out List<int> changedDependencyTypes);
                                }
                            }
                        }
                    }
                }

                // Set when at least one catalogue was found, even if no value was written. Each
                // room object then gets its unit DLT block set from its object DLT block, and the
                // document is reset once at the end.
                if (somthingChanged)
                {
                    foreach (var roomObject in fusionRoom.GetRoomObjects())
                    {
                        roomObject.SetUnitDltBlock(roomObject.GetObjectDLTBlockObj());
                    }

                    fusionRoom.DocumentReset();
                    fusionRoom.MarkChange();
                }
            }
            catch (Exception exception)
            {
                throw new ActionExecuteFailed($"Failed to execute UpdateSelections: {exception.Message}");
            }
        }

        /// <summary>
        /// Parameters are read by name with no count check; a missing "DesignId" yields null, which
        /// is passed on with the image.
        /// </summary>
        private static void ExportImage(Room room, List<ParameterXml> parameters)
        {
            try
            {
                string designId = parameters.Where(o => o.Name == "DesignId").Select(o => o.Value).FirstOrDefault();
                // A missing value or text other than true or false turns off installation image
                // transfer.
                if (!bool.TryParse(parameters.Where(x => x.Name == "TransferInstallationImages").Select(x => x.Value).FirstOrDefault(), out bool transferInstallationImages))
                {
                    transferInstallationImages = false;
                }
                // The image file is named after the room title inside the temp folder.
                String fullPath = Path.Combine(IOHelper.GetTempPath("BriveMex"), $"{room.RoomTitle}.png");
                bool imageExportOk = false;

                //Set image size (size of the exported image)
                String viewName = "BriveMex";

                // These values are used only when the named plan view has to be created below.
                Int32 scaleSelected = 1;      // 1:x 
                Int32 scaleBoxValue = 1;      // x is the value of the slider
                Boolean gridActive = false;
                Distance gridSize = new Distance(500);
                var gridVisibleSize = new Distance(100);
                Boolean gridSnap = false;
                Boolean objectSnap = true;
                Boolean wallSnap = true;
                Boolean snapObjectAlign = false;
                Boolean includeUnknownLayers = true;
                string infoBlockName = "";
                Boolean savePrefs = false;

                Int32 backGroundId = 0;
                string backgroundName = "";
                Int32 lightingThemeId = 0;
                Int32 sceneLightIntensity = 50;
                Int32 sunlightIntensity = 49;
                Int32 sunlightIncline = 45;
                Int32 sunlightDirection = 120;
                Int32 backgroundBrightness = 100;
                int pixelsX = 256;
                int pixelsY = 256;

                //Check and create new view if not exists, otherwise get it from there.
                var namedViewIndex = FusionExtensions.FusionExtensions.GetNamedViews(room, EViewType.VT_PLAN).IndexOf(viewName) + 1;
                if (namedViewIndex <= 0)
                {
                    // Settings are applied only when the view is created. An existing "BriveMex"
                    // view is exported with whatever settings it already has.
                    var namedView = new PlanNamedViewSettings(room);
                    namedView.SetName(viewName);
                    namedView.SetRenderMode(ERenderMode.RM_WIREFRAME);
                    namedView.SetScaleSelected(scaleSelected);
                    namedView.SetScaleBoxValue(scaleBoxValue);
                    namedView.SetGridOn(gridActive);
                    namedView.SetGridSize(gridSize);
                    namedView.SetGridSnap(gridSnap);
                    namedView.SetObjectSnap(objectSnap);
                    namedView.SetWallSnap(wallSnap);
                    namedView.SetSnapObjectAlign(snapObjectAlign);
                    namedView.SetIncludeUnknownLayers(includeUnknownLayers);
                    namedView.SetInfoBlockName(infoBlockName);
                    namedView.SetSaveToPrefs(savePrefs);
                    namedView.SetBackgroundID(backGroundId);
                    namedView.SetBackgroundName(backgroundName);
                    namedView.SetLightingThemeID(lightingThemeId);
                    namedView.SetSceneLightIntensity(sceneLightIntensity);
                    namedView.SetSunlightIntensity(sunlightIntensity);
                    namedView.SetSunlightIncline(sunlightIncline);
                    namedView.SetSunlightDirection(sunlightDirection);
                    namedView.SetBackgroundBrightness(backgroundBrightness);

                    // If adding the view fails, the index stays 0, the named export is skipped,
                    // and the screen export below is tried.
                    if (room.AddPlanNamedView(namedView))
                    {
                        // Dimension settings from the room's temporary preference list are applied
                        // to the new view before it is looked up again.
                        room.ApplyPrefsDefinedDimsToNamedView(room.GetTempRoomPrefList(), viewName, false, false, false);

                        namedViewIndex = FusionExtensions.FusionExtensions.GetNamedViews(room, EViewType.VT_PLAN).IndexOf(viewName) + 1;
                    }
                }

                //Take picture.
                if (namedViewIndex > 0)
                {
                    // The named view is exported as a 256 by 256 pixel PNG to the temp path.
                    var exportSet = new NamedViewExportSettings();
                    exportSet.SetExportType(Fusion.Scripting.EExportImageFormatType.EXPORT_IMAGE_FORMAT_PNG);
                    exportSet.SetExportLocation(fullPath);
                    exportSet.SetPixelsX(pixelsX);
                    exportSet.SetPixelsY(pixelsY);

                    imageExportOk = room.ExportNamedView(viewName, exportSet);
                }

                if (!imageExportOk)
                {
                    // A return value of 1 counts as success. After that, the path sent on uses the
                    // room title with a .jpeg extension.
                    imageExportOk = room.ExportCurrentScreen(fullPath, room.RoomTitle, 1, 100) == 1;

                    if (imageExportOk)
                    {
                        fullPath = Path.Combine(IOHelper.GetTempPath("BriveMex"), $"{room.RoomTitle}.jpeg");
                    }
                }

                if (imageExportOk)
                {
                    // The image is sent only if one of the two exports reported success.
                    FusionScriptBase.FusionImagePipe.SendObject(new FusionImageCom(room, fullPath, designId));
                }

                if (transferInstallationImages)
                {
                    //Handle installation images. Transfer one candidate image for each named view.
                    //Do not include named view, that was just used for main image generation.
                    var allNamedViews = FusionExtensions.FusionExtensions.GetNamedViews(room).Except(new[] { viewName }).ToList();
                    // Progress is sized to the number of views to export.
                    var progress = new ProgressData(allNamedViews.Count);
                    var dialogVm = new ProgressDialogViewModel(true , progress);
                    var window = new MainWindow
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Title = "Siirretään asennuskuvia...",
                        Content = dialogVm,
                        Width = 400, Height = 100,
                        ResizeMode =ResizeMode.CanResizeWithGrip,
                        HorizontalAlignment =HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };

                    // The dispatcher is captured on the calling thread. RequestClose may be raised
                    // from the worker, so the close is queued back onto this thread.
                    var uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    dialogVm.RequestClose += (o, e) =>
                    {
                        uiDispatcher.BeginInvoke(new Action(()=> window.Close()));
                    };

                    // Exports run on the thread pool while ShowDialog blocks this thread and keeps
                    // the window responsive until it is closed.
                    Task<bool> task = Task.Run(()=> LoadInstallationImages(room, designId, allNamedViews, progress));

                    window.ShowDialog();

                    // Result waits for the worker to finish and is false when any view export ran
                    // past its time limit.
                    if (!task.Result)
                    {
                        MessageBox.Show("Kuvien siirtäminen epäonnistui");
                    }
                }
            }
            catch (Exception exception)
            {
                throw new ActionExecuteFailed($"Failed to execute ExportImage: {exception.Message}");
            }
        }

        /// <summary>
        /// Exports the views one at a time through progress.LoopCollection. Each export gets up to
        /// one minute (60000 ms). An export that has not finished by then sets the result to false,
        /// and the remaining views are still tried.
        /// </summary>
        static bool LoadInstallationImages(Room room, string designId, List<string> allNamedViews, ProgressData progress)
        {
            bool answer = true;
            foreach (var namedView in progress.LoopCollection(allNamedViews))
            {
                Task task = Task.Run(()=> LoadInstallationImage(room, designId, namedView));

                task.Wait((int)TimeSpan.FromMinutes(1).TotalMilliseconds);
                if (!task.IsCompleted)
                {
                    answer = false;
                }
            }
            return answer;
        }

        private static async Task LoadInstallationImage(Room room, string designId, string namedView)
        {
            // Characters that are not allowed in file names are stripped, e.g. room "Kitchen" and
            // view "A/B" give "Kitchen_AB.png".
            var imageFile = $"{room.RoomTitle}_{namedView}.png";
            Path.GetInvalidFileNameChars().ToList().ForEach(c => imageFile = imageFile.Replace(new string(c,1), ""));
            var filePath = Path.Combine(IOHelper.GetTempPath("BriveMex"), imageFile);

            var imgExpSet = new NamedViewExportSettings();
            imgExpSet.SetExportType(Fusion.Scripting.EExportImageFormatType.EXPORT_IMAGE_FORMAT_PNG);
            imgExpSet.SetExportLocation(filePath.Replace("*", ""));

            // No pixel size is set here, unlike for the main image. The view name is sent along so
            // each image can be told apart.
            if (room.ExportNamedView(namedView, imgExpSet))
            {
                FusionScriptBase.FusionImagePipe.SendObject(new FusionImageCom(room, filePath, designId, namedView));
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns false, with an empty change list, when the block has no entry for the value's
        /// type; otherwise it applies the value and returns true.
        /// </summary>
        private static bool SetValue(DLTBlock dltBlock, SelectedSelectionValueCom targetValue, out List<int> changedDependencyTypes)
        {
            changedDependencyTypes = new List<int>();
            var dltType = targetValue.Value.SelectionType.DltTypeId;
            var entry = dltBlock.GetDLTEntry(dltType);
            if (entry is null) { return false; }
            SetValue(dltBlock, targetValue, entry, out changedDependencyTypes);

            return true;
        }

        /// <summary>
        /// The caller passes the entry for the value's type as it stands before the change. Its
        /// dependencies are read first, the value's entry id is set, and the new entry's
        /// dependencies are compared with the old ones.
        /// </summary>
        private static void SetValue(DLTBlock dltBlock, SelectedSelectionValueCom targetValue, DLTEntry entry, out List<int> changedDependencyTypes)
        {
            changedDependencyTypes = new List<int>();

            var styleValue = targetValue.Value;
            var dltType = styleValue.SelectionType.DltTypeId;

            // Read before SetDLTEntryID so these are the dependencies of the entry being replaced.
            var baseCatDependencies = entry.GetDependencies();

            //Set wanted value.
            dltBlock.SetDLTEntryID(dltType, styleValue.DltEntryId);

            //Compare dependencies.
            //Check for affected dependency changed types.
            var currectDependencies = dltBlock.GetDLTEntry(dltType).GetDependencies();
            // Only dependency types present both before and after are compared. Example: before
            // {5: [10, 11]}, after {5: [11, 12]}. The new-only id 12 is found, so type 5 is
            // recorded and set to 12. Types present only after are ignored.
            foreach (var dependencyType in baseCatDependencies.Keys)
            {
                var baseCatDependencyIDList = baseCatDependencies[dependencyType];

                //Check if this dependency has it's value already set. Dependency might not be set yet if it is related to object that has not been created yet.
                if (currectDependencies.ContainsKey(dependencyType))
                {
                    var currectDependencyIDList = currectDependencies[dependencyType];

                    //Mark dependency type as changed, if any.
                    var changedDependencyList = currectDependencyIDList.Except(baseCatDependencyIDList).ToList();
                    if (changedDependencyList.Count > 0)
                    {
                        changedDependencyTypes.Add(dependencyType);

                        //Change dependency value, if any.
                        dltBlock.SetDLTEntryID(dependencyType, changedDependencyList[0]);
                    }
                }
            }

            //Set wanted colors.
            foreach (var selectionValueColor in targetValue.Colors)
            {
                dltBlock.SetDLTMaterialID(selectionValueColor.ColorLink.LinkedColorRef, selectionValueColor.Color.ColStrRef);
            }
        }

        /// <summary>
        /// Needs exactly one parameter. "DesignId" is converted to an int: null becomes 0, and
        /// non-numeric text throws FormatException unwrapped, since there is no try block here. The
        /// units object built from the room is sent through the units pipe.
        /// </summary>
        private static void GetUnits(Room room, List<ParameterXml> parameters)
        {
            VerifyParameters(parameters, 1);

            var designIdStr = parameters.Where(o => o.Name == "DesignId").Select(o => o.Value).FirstOrDefault();

            var fusionUnitList = new FusionUnitsCom(room, Convert.ToInt32(designIdStr));
            FusionScriptBase.FusionUnitsPipe.SendObject(fusionUnitList);
        }

        /// <summary>
        /// Try get matching CatRef for catUniqueId. If not found and catalogue name is defined, add new one.
        /// </summary>
        private static CatRef GetMatchingCatRef(int catUniqueId, Room room, string newCatalogueNameIfNotFound = null)
        {
            // Takes the first CatRef in the room with an equal unique id. Only when none matches
            // and a name is given does it look for an installed catalogue with exactly that name.
            // If there is none, a message box is shown and null is returned.
            CatRef matchingCatRef = null;

            //Search matching CatRef in the open design.
            foreach (CatRef catRef in room.GetCatRefs())
            {
                if (catRef.CatUniqueId == catUniqueId)
                {
                    matchingCatRef = catRef;
                    break;
                }
            }

            //Catalogue was not found in open design and catalogue name is defined to add new one. Try find installed catalogue matching the name.
            if (newCatalogueNameIfNotFound is object && matchingCatRef is null)
            {
                var details = room.GetSystem().CatLib.Details.FirstOrDefault(x => x.Name == newCatalogueNameIfNotFound);

                if (details is null)
                {
                    MessageBox.Show($"BriveMex has styles for catalogue \"{newCatalogueNameIfNotFound}\" which is not installed in Fusion!");
                    return null;
                }

                var fileName = Path.GetFileName(details.FileName);

                // The catalogue is added by its file name alone, and the CatRef is then fetched by
                // the index AddCatalogue returns.
                var catalogueIndex = room.AddCatalogue(fileName);
                matchingCatRef = room.GetCatRef(catalogueIndex);
            }

            return matchingCatRef;
        }

        /// <summary>
        /// Try get matching DLTBlock from CatRef by given style order.
        /// </summary>
        private static DLTBlock GetMatchingDLTBlock(int styleOrder, CatRef matchingCatRef)
        {
            // Equivalent to an index lookup: styleOrder 0 to Count-1 returns that block, and a
            // negative or too-large order returns null. With three blocks, order 3 gives null.
            DLTBlock matchingDltBlock = null;

            //Catalogue document has all possible styles in defined order. Use index to get matching style.
            var catalogueDLTBlocks = matchingCatRef.GetDltBlocks();
            for (int i = 0; i < catalogueDLTBlocks.Count; i++)
            {
                if (i == styleOrder)
                {
                    matchingDltBlock = catalogueDLTBlocks[i];
                    break;
                }
            }

            return matchingDltBlock;
        }

        /// <summary>
        /// When no block sits at styleOrder and creation is allowed, a hidden dummy info object is
        /// added, and a duplicate of the default DLT block is given to it and returned. That block
        /// is not placed at the requested index.
        /// </summary>
        private static DLTBlock GetMatchingDLTBlock(int styleOrder, CatRef matchingCatRef, bool createNewIfNotFound, Room room)
        {
            DLTBlock matchingDltBlock = GetMatchingDLTBlock(styleOrder, matchingCatRef); //Get specified DLT block.

            //If catalogue does not have wanted style, we need to create temp object having wanted style.
            if (createNewIfNotFound && matchingDltBlock is null)
            {
                //Catalogue document might not have matching style at all, try create new dummy object and create new DLT block.
                Catalogue catDoc = matchingCatRef.GetCat().GetBaseCatalogue();

                //Find first drawing group that has drawings.
                int drawingGroupId = 0;
                // Groups are walked from index 1. If no group has drawings, the last group's id is
                // kept with drawing number 0; with no groups at all, both stay 0.
                int drawingNumber = 0;
                for (int i = 1; i <= catDoc.CountDrawingGroups(); i++)
                {
                    drawingGroupId = catDoc.GetNthDrawingGroupID(i);
                    if (catDoc.CountDrawingsFromGroup(drawingGroupId) > 0)
                    {
                        drawingNumber = catDoc.GetNthDrawingNumFromGroup(drawingGroupId, 1);
                        break;
                    }
                }

                //Create new object with wanted style.
                int tempObjRef = room.AddNonStandard(matchingCatRef.LocalCatId, "Dummy unit", "#", EObjectClass.ECLASS_INFO, drawingGroupId, drawingNumber);
                // Only a positive object reference counts as created; otherwise null is returned.
                if (tempObjRef > 0)
                {
                    RoomObj tempObject = room.GetObjectByRef(tempObjRef);
                    // Hidden so the dummy object does not show in the design.
                    tempObject.SetIsVisible(false);

                    matchingDltBlock = matchingCatRef.DuplicateDefaultDLTBlock();
                    tempObject.SetDLTBlock(matchingDltBlock);
                }
            }

            //If code got this far and DLTBlock was still not found. Return null and give up with this Product.

            return matchingDltBlock;
        }

        /// <summary>
        /// Requires an exact count, not a minimum; a mismatch throws Argument showing the expected
        /// and the actual count.
        /// </summary>
        private static void VerifyParameters(List<ParameterXml> parameters, int count)
        {
            if (parameters.Count != count)
            {
                throw new Argument($"Parameter count must be {count} instead of {parameters.Count}");
            }
        }
    }
}

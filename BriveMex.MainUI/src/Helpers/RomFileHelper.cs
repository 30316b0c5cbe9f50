/*
 * Prepares one or more designs for a batch run of the external Fusion program and then launches
 * it. UpdateRomFiles builds each design's Com data from the database when it is missing, saves a
 * temporary room file with a matching XML file beside it, and writes the script XML files that
 * tell Fusion which rooms to open and what to do with them. The newRooms flag chooses which action
 * set goes into those scripts. Once Fusion starts, one backup line per design records its id and
 * temp path, and only then does the caller's start action run. HandleFusionExceptions turns launch
 * failures into error dialogs and a false result, while GetBriveMexDesignCom and
 * GetSelectedSelectionValueCom copy a design's styles, selections and colours into the Com objects
 * that are written to XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Common.DataModel.Interfaces;
using Common.FusionUtils;
using Common.FusionUtils.Scripts;
using Common.FusionUtils.Serialized;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Properties;
using BriveMex.MainUI.ViewModels;
using ZALRIRO.Common.Utils; // for extension
using Common.UITelerik.Interfaces;

namespace BriveMex.MainUI.Helpers
{
    /// <summary>
    /// Holds only the factory and dialog service passed in; each method that needs the database
    /// opens its own context inside a using block and disposes it before returning.
    /// </summary>
    public class RomFileHelper
    {
        private IDataContextFactory _contextFactory;
        private IDialogService _dialogService;

        public RomFileHelper(IDataContextFactory contextFactory, IDialogService dialogService)
        {
            _contextFactory = contextFactory;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Returns true only when every design that passed the catalogue check saved a room file,
        /// at least one did, and Fusion launched without an exception. Every other path ends at the
        /// final return false. fusionExited goes straight to the launch, and onStartAction runs
        /// inside the launch callback.
        /// </summary>
        public async Task<bool> UpdateRomFiles(IEnumerable<DesignViewModel> designVMs, EventHandler fusionExited, bool newRooms, Action<Process> onStartAction)
        {
            // Clears the temp paths first, so a design that is skipped or not reached in this run
            // carries no path left over from an earlier run.
            designVMs.ForEach(x => x.RomFileTempPath = null);

            using (var context = _contextFactory.GetContext(false))
            {
                bool allFilesSaved = true;

                bool atleastOneFileSaved = false;
                List<DesignViewModel> validDesignVms = new List<DesignViewModel>();
                foreach (var designVM in designVMs)
                {
                    // The Com data is built from the database only when the view model doesn't
                    // already hold it.
                    if (designVM.DesignCom == null)
                        designVM.DesignCom = GetBriveMexDesignCom(context, designVM.Id);

                    // A design whose catalogue dictionary exists but is empty is skipped without
                    // counting as a failure. A null dictionary does not cause a skip.
                    if (designVM.DesignCom.CataloguesDictionary != null && designVM.DesignCom.CataloguesDictionary.Count == 0)
                        continue;

                    var deleteWhenCompleted = false;
                    // A null or empty path marks a failed save.
                    var tempFilePath = designVM.SaveRomFile(context, out deleteWhenCompleted);
                    if (!string.IsNullOrEmpty(tempFilePath))
                    {
                        atleastOneFileSaved = true;

                        // The temp path is stored on the view model because the script builders
                        // and the backup lines below read it from there.
                        designVM.RomFileTempPath = tempFilePath;

                        // Write Com XML into the RoomTemp folder
                        string comDataPath = Path.ChangeExtension(tempFilePath, "xml");
                        // The XML takes the room file's name with the extension swapped, e.g. a
                        // path ending in Room12.dat becomes one ending in Room12.xml.
                        FusionHelper.WriteDesignComXML(designVM.DesignCom, comDataPath);

                        // A later run rebuilds the Com from the database, because the null check
                        // above fills it again.
                        designVM.DesignCom = null; // release the com to lower memory footprint.

                        validDesignVms.Add(designVM);
                    }
                    else
                    {
                        // One failed save stops the loop, and Fusion is not launched. Temp paths
                        // already set on earlier designs in this run stay on them.
                        allFilesSaved = false;
                        break;
                    }
                }

                // Both flags are needed: if every design is skipped for an empty catalogue, the
                // loop ends with allFilesSaved still true but nothing saved.
                if (allFilesSaved && atleastOneFileSaved)
                {
                    // The executable name is fixed and joined to the folder taken from the
                    // application settings.
                    string fusionExecutable = Path.Combine(Properties.Settings.Default.FusionPath, "2020 Fusion.exe");

                    RoomUpdateInfoXml roomUpdateXML = null;
                    // Existing rooms get a script with set-images and update-data actions. New
                    // rooms get per-design opened entries, plus a separate saved script written to
                    // its own file.
                    if (newRooms == false)
                        roomUpdateXML = GetRoomSelectionsInfoXML(validDesignVms);
                    else
                    {
                        roomUpdateXML = GetRoomOpenedXmlForNewRooms(validDesignVms);
                        FusionHelper.WriteRoomUpdateXML(GetRoomSavedXmlForRooms(validDesignVms), FusionScriptBase.GetRoomSavedScriptFile());
                    }

                    // In both branches, the opened script is written before the launch.
                    FusionHelper.WriteRoomUpdateXML(roomUpdateXML, FusionScriptBase.GetFusionOpenedScriptFile());


                    // The method returns the result of HandleFusionExceptions: true if the launch
                    // completed, false after an error dialog was shown.
                    return await HandleFusionExceptions(async () =>
                    {
                        bool showProgress = false;
                        bool openRoomForEdit = false;
                        await FusionHelper.LaunchFusion(showProgress, openRoomForEdit, fusionExecutable, fusionExited, (process) =>
                        {
                            // Write a file into each of the room folders that show that the performance data is waiting to be put back into the database
                            foreach (DesignViewModel designVM in validDesignVms)
                            {
                                // A parser is fetched for each design, and each written line pairs
                                // the design id with its temp room path.
                                var sessionFile = App.GetBackupFileParser();

                                sessionFile.WriteLine(_contextFactory, designVM.Id, designVM.RomFileTempPath);
                            }

                            // The caller's action runs only after every backup line has been
                            // written.
                            onStartAction(process);
                        });
                    }, _dialogService);
                }
            }
            // Reached when a save failed, nothing was saved, or the sequence of designs was empty.
            return false;
        }

        /// <summary>
        /// Awaits openAction and maps the known failures to translated messages: Fusion already
        /// running, file not found, and version mismatch. Any other exception is shown as it is.
        /// Every failure returns false. finallyAction, when given, runs after both success and
        /// failure.
        /// </summary>
        public static async Task<bool> HandleFusionExceptions(Func<Task> openAction, IDialogService dialogService, Action finallyAction = null)
        {
            try
            {
                await openAction();
            }
            catch (FusionAlreadyRunningException)
            {
                dialogService.ShowErrorDialog(GetTranslation.FusionIsAlreadyRunning);
                return false;
            }
            catch (FileNotFoundException)
            {
                dialogService.ShowErrorDialog(GetTranslation.FusionNotFound);
                return false;
            }
            catch (VersionMismatchException versionMismatchException)
            {
                // The format receives the current file version first and the required file version
                // second.
                string message = string.Format(GetTranslation.FusionVersionMismatchExceptionFormat,
                    versionMismatchException.CurrentVersion.FileVersion, versionMismatchException.RequiredVersion.FileVersion);
                dialogService.ShowErrorDialog(message);
                return false;
            }
            catch (Exception exception)
            {
                dialogService.ShowErrorDialog(exception);
                return false;
            }
            finally
            {
                if (finallyAction != null)
                {
                    finallyAction();
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one room entry per design, with two actions in this order: set design images,
        /// then update data with the design id as a string parameter. The script asks Fusion to
        /// exit at the end, not to open rooms for edit, and to send progress.
        /// </summary>
        private RoomUpdateInfoXml GetRoomSelectionsInfoXML(IEnumerable<DesignViewModel> designVMs)
        {
            RoomUpdateInfoXml roomUpdateInfo = new RoomUpdateInfoXml();
            roomUpdateInfo.ExitFusionAtEnd = true;
            roomUpdateInfo.OpenRoomForEdit = false;
            roomUpdateInfo.SendProgress = true;

            var roomList = new List<RoomXml>();
            foreach (var designVM in designVMs)
            {
                var actionList = new List<ActionXml>();

                ActionXml setProgressAction = new ActionXml(FusionAction.SetDesignImages, new List<ParameterXml>());
                actionList.Add(setProgressAction);

                var designIdParam = new List<ParameterXml> { new ParameterXml("DesignId", designVM.Id.ToString()) };
                ActionXml updateFusiomDataAction = new ActionXml(FusionAction.UpdateData, designIdParam);
                actionList.Add(updateFusiomDataAction);

                var roomXml = new RoomXml(designVM.RomFileTempPath, actionList);
                roomList.Add(roomXml);
            }

            roomUpdateInfo.Rooms = roomList;

            return roomUpdateInfo;
        }

        /// <summary>
        /// Uses the same script settings as the existing-room case, but each room entry comes from
        /// the view model. The view model reads the database through a context that is opened for
        /// this build and disposed afterwards.
        /// </summary>
        private RoomUpdateInfoXml GetRoomOpenedXmlForNewRooms(IEnumerable<DesignViewModel> designVMs)
        {
            RoomUpdateInfoXml roomUpdateInfo = new RoomUpdateInfoXml();
            roomUpdateInfo.ExitFusionAtEnd = true;
            roomUpdateInfo.OpenRoomForEdit = false;
            roomUpdateInfo.SendProgress = true;

            var roomList = new List<RoomXml>();
            using (var context = _contextFactory.GetContext(false))
            {
                foreach (var designVM in designVMs)
                {
                    var roomXml = designVM.GetRoomOpenedXmlForNewRoom(designVM.RomFileTempPath, context);
                    roomList.Add(roomXml);
                }
            }
            
            roomUpdateInfo.Rooms = roomList;

            return roomUpdateInfo;
        }

        /// <summary>
        /// Uses the same script settings again. Each room entry comes from the view model's
        /// saved-room builder, given that design's temp path.
        /// </summary>
        private RoomUpdateInfoXml GetRoomSavedXmlForRooms(List<DesignViewModel> designVMs)
        {
            RoomUpdateInfoXml roomUpdateInfo = new RoomUpdateInfoXml();
            roomUpdateInfo.ExitFusionAtEnd = true;
            roomUpdateInfo.OpenRoomForEdit = false;
            roomUpdateInfo.SendProgress = true;

            var roomList = new List<RoomXml>();
            using (var context = _contextFactory.GetContext(false))
            {
                foreach (var designVM in designVMs)
                {
                    var roomXml = designVM.GetRoomSavedXml(designVM.RomFileTempPath);
                    roomList.Add(roomXml);
                }
            }

            roomUpdateInfo.Rooms = roomList;

            return roomUpdateInfo;
        }

        /// <summary>
        /// Always returns a Com with a non-null Styles list. The list stays empty when the design
        /// isn't found, has no style collection id, or its collection has no styles.
        /// </summary>
        public static BriveMexDesignCom GetBriveMexDesignCom(IDataContext context, int designId)
        {
            var com = new BriveMexDesignCom();

            com.Styles = new List<StyleCom>();

            // Loads the design only to read its style collection id.
            var design = context.GetQuery<Design>().FirstOrDefault(x => x.Id == designId);

            if (design?.StyleCollectionId != null)
            {
                // Loads each style's catalogue, and for every selected value its selection type,
                // colours and colour links, in one query, because the copy below reads all of
                // these navigations.
                StyleCollection styleCollection = context.GetQuery<StyleCollection>().Where(x => x.Id == design.StyleCollectionId)
                    .Include(x => x.Styles)
                    .ThenInclude(x => x.FusionCatalogue)
                    .Include(x => x.Styles)
                    .ThenInclude(y => y.SelectedSelectionValues)
                    .ThenInclude(z => z.Value)
                    .ThenInclude(a => a.SelectionType)
                    .Include(x => x.Styles)
                    .ThenInclude(y => y.SelectedSelectionValues)
                    .ThenInclude(z => z.SelectedColors)
                    .ThenInclude(x => x.Color)
                    .Include(x => x.Styles)
                    .ThenInclude(y => y.SelectedSelectionValues)
                    .ThenInclude(z => z.SelectedColors)
                    .ThenInclude(a => a.ColorLink)
                    .FirstOrDefault();

                if (styleCollection != null && styleCollection.Styles != null && styleCollection.Styles.Any())
                {
                    foreach (var style in styleCollection.Styles)
                    {
                        var styleCom = new StyleCom();
                        // Each style's FusionCatalogue must be present, since it is dereferenced
                        // here without a check.
                        styleCom.CatalogueName = style.FusionCatalogue.Name;
                        styleCom.CatalogueId = style.FusionCatalogue.UniqueCatalogueId;
                        styleCom.SelectedSelectionValues = new List<SelectedSelectionValueCom>();
                        styleCom.Order = style.Order;//added to save the order, else its null
                        foreach (var value in style.SelectedSelectionValues)
                        {
                            styleCom.SelectedSelectionValues.Add(GetSelectedSelectionValueCom(value));
                        }

                        com.Styles.Add(styleCom);
                    }
                }
            }

            return com;
        }

        /// <summary>
        /// Copies one selected value into Com form. Value and its SelectionType are required. Color
        /// and ColorLink on each selected colour are optional and stay null on the Com when absent.
        /// </summary>
        public static SelectedSelectionValueCom GetSelectedSelectionValueCom(SelectedSelectionValue value)
        {
            var selectedSelectionValueCom = new SelectedSelectionValueCom();

            selectedSelectionValueCom.Value = new SelectionValueCom();

            // Ids and the sort sequence are stored as strings in the Com model.
            selectedSelectionValueCom.ValueId = value.ValueId.ToString();
            var selectionValue = value.Value;

            // Formats the price with two decimals, e.g. 12.5 becomes "12.50"; the decimal
            // separator follows the current culture.
            selectedSelectionValueCom.Value.FixedPrice = string.Format("{0:F2}", selectionValue.FixedPrice);

            selectedSelectionValueCom.Value.PriceGroupName = selectionValue.PriceGroupName;

            selectedSelectionValueCom.Value.Value = selectionValue.Value;

            selectedSelectionValueCom.Value.DltEntryId = selectionValue.DltEntryId;

            selectedSelectionValueCom.Value.SelectionType = new SelectionTypeCom();
            var selectionType = value.Value.SelectionType;
            selectedSelectionValueCom.Value.SelectionType.Name = selectionType.Name;
            selectedSelectionValueCom.Value.SelectionType.SortSequence = selectionType.SortSequence.ToString();
            selectedSelectionValueCom.Value.SelectionType.DltTypeId = selectionType.DltTypeId;

            selectedSelectionValueCom.Colors = new List<SelectedSelectionValueColorCom>();
            foreach (var color in value.SelectedColors)
            {
                var colorCom = new SelectedSelectionValueColorCom();

                // A colour entry is added even when both parts are null, so Colors keeps one entry
                // per selected colour.
                if (color.Color != null)
                {
                    colorCom.Color = new ColorCom();
                    colorCom.Color.ColStrRef = color.Color.FusionId;
                    colorCom.Color.Blue = color.Color.Blue;
                    colorCom.Color.Green = color.Color.Green;
                    colorCom.Color.Red = color.Color.Red;
                    colorCom.Color.Name = color.Color.Name;
                }

                if (color.ColorLink != null)
                {
                    colorCom.ColorLink = new ColorLinkCom();
                    colorCom.ColorLink.LinkedColorRef = color.ColorLink.LinkedColorRef;
                    colorCom.ColorLink.Name = color.ColorLink.Name;
                }

                selectedSelectionValueCom.Colors.Add(colorCom);
            }

            return selectedSelectionValueCom;
        }


    }
}

/*
 * Shared base for Fusion scripts: it gets a room to edit through PPSystem by reusing, opening or
 * creating it, finds the catalogue library INI file, builds per-user temp paths for the script XML
 * files, and exposes four static pipes, each carrying one serialized type. CreateNewRoom relies on
 * GetCorrectCatLibPath to locate the INI. All members are static, so Log and the pipes are shared
 * by every subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.FusionUtils.FusionExtensions;
using Common.Utils;
using ZALRIRO.Common.Utils;
using Fusion.Scripting;

namespace Common.FusionUtils.Scripts
{
    public abstract class FusionScriptBase
    {
        private const string LegacyFile = "Legacy.txt";
        private const string PPPrefsFile = "PPPrefs.ini";
        private const string CatLibFile = "CatLib.ini";
        /// <summary>
        /// Count of leading quoted values in the group line that are skipped; the value at this
        /// position is the one moved to the front of the catalogue list.
        /// </summary>
        private const int CatalogueStartIndex = 2;
        private const string CatLibGroupsSection = "Groups";
        private const string CatLibGroupKey = "Group";
        /// <summary>
        /// The log writer the process registered, if any. Declared before the pipes, so they are
        /// created with it.
        /// </summary>
        public static ILogWriter Log { get; set; } = Services.TryGet<ILogWriter>();

        public static void Initialize()
        {
        }

        /// <summary>
        /// Reuses the edited room only when its RoomFileSpec equals romFileName exactly (ordinal,
        /// case-sensitive); any other edited room is closed first, and the file is then opened for
        /// editing.
        /// </summary>
        protected static Room GetFusionRoom(PPSystem ppSystem, string romFileName)
        {
            Room room = null;
            var currentRoom = ppSystem.GetCurrentEditedRoom();
            if (currentRoom != null)
            {
                if (currentRoom.RoomFileSpec == romFileName)
                {
                    room = currentRoom;
                }
                else
                {
                    ppSystem.CloseEditedRoom();
                }
            }

            if (room == null)
            {
                room = ppSystem.OpenRoomForEditing(romFileName);
            }

            return room;
        }

        /// <summary>
        /// Legacy.txt is looked for relative to the working directory; if it exists the folder
        /// stays empty and the result is the relative path CatLib.ini, otherwise it is CatLib.ini
        /// under Fusion\Settings in the user's Personal folder.
        /// </summary>
        public static string GetCorrectCatLibPath()
        {
            var settingsFolder = "";
            if (!File.Exists(LegacyFile))
            {
                settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fusion", "Settings");
            }

            return Path.Combine(settingsFolder, CatLibFile);
        }

        /// <summary>
        /// Returns null without creating anything when the INI has no Groups section; a Groups
        /// section without a Group key creates a room with no catalogues.
        /// </summary>
        protected static Room CreateNewRoom(PPSystem ppSystem, string romFileName)
        {
            var catLibIniFile = new IniFile(GetCorrectCatLibPath());
            var catLibDictionary = catLibIniFile.ParseSpecialIni();
            var catalogueIds = new List<int>();
            var catIdSb = new System.Text.StringBuilder();

            // Parses the buffered digits, appends the id and starts a new buffer; with an empty
            // buffer it adds nothing and returns 0. int.Parse throws FormatException if a
            // collected value is not an integer.
            int AddNewCatId(List<int> catalogueIds)
            {
                var catId = 0;
                if (catIdSb.Length > 0)
                {
                    catId = int.Parse(catIdSb.ToString());
                    catalogueIds.Add(catId);
                    catIdSb = new System.Text.StringBuilder();
                }

                return catId;
            }
            
            if (catLibDictionary.ContainsKey(CatLibGroupsSection))
            {
                var groupsDict = catLibDictionary[CatLibGroupsSection];
            
            
                if (groupsDict.ContainsKey(CatLibGroupKey))
                {
                    var groups = groupsDict[CatLibGroupKey];
                    var group = groups.FirstOrDefault();
                    
                    if (group != null)
                    {
                        var ignoreCatalogueCounter = 0;
                        var isInString = false;
                        var catalogueIdToMoveToOrderTop = 0;
                        // Each double quote toggles isInString; characters outside quotes, such as
                        // separators, are ignored. Trace for "x","y","12","34","56": the first two
                        // values are not collected, 12 is read and held aside, 34 and 56 are
                        // added, and the final step yields [12, 34, 56].
                        foreach (var c in group)
                        {
                            if (c == '"') // this means new id is starting, or ending
                            {
                                if (isInString)
                                {
                                    var catId = AddNewCatId(catalogueIds);
                                    //set correctly order for division catalogue - first is design number, second is division
                                    if (ignoreCatalogueCounter == CatalogueStartIndex)
                                    {
                                        catalogueIdToMoveToOrderTop = catId;
                                        catalogueIds.Remove(catalogueIdToMoveToOrderTop);
                                    }

                                    ignoreCatalogueCounter++;
                                }

                                isInString = !isInString;
                            }
                            else if (ignoreCatalogueCounter >= CatalogueStartIndex && isInString)
                            {
                                catIdSb.Append(c);
                            }
                        }
                        //set correctly order for division catalogue - first is design number, second is division
                        {
                            AddNewCatId(catalogueIds); // once no new " is found and catIdSb is not empty, add its content.
                            // Only a lifted value moves: a group of fewer than three values keeps its order.
                            if (ignoreCatalogueCounter > CatalogueStartIndex)
                            {
                                // Remove drops a later duplicate of the held id, if any, before
                                // the id is put at index 0.
                                catalogueIds.Remove(catalogueIdToMoveToOrderTop);
                                catalogueIds.Insert(0, catalogueIdToMoveToOrderTop);
                            }
                        }
                    }
                }

                // Closing and reopening hands the caller a room opened for editing.
                var roomToClose = ppSystem.CreateNewRoomWithCatalogues(romFileName, catalogueIds);
                ppSystem.CloseRoom(roomToClose);
            
                return ppSystem.OpenRoomForEditing(romFileName);
            }

            return null;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so this runs whether or not the scripts
        /// were written.
        /// </summary>
        public static void DeleteAllScriptFiles()
        {
            File.Delete(GetFusionOpenedScriptFile());
            File.Delete(GetRoomSavedScriptFile());
            File.Delete(GetRoomClosedScriptFile());
        }

        /// <summary>
        /// Each path includes Environment.UserName, so users on one machine get separate files.
        /// </summary>
        public static string GetFusionOpenedScriptFile() =>
            Path.Combine(IOHelper.GetTempPath(AppName), $"BriveMex_FusionOpenedScript_{Environment.UserName}.xml");
        public static string GetRoomSavedScriptFile() =>
            Path.Combine(IOHelper.GetTempPath(AppName), $"BriveMex_RoomSavedScript_{Environment.UserName}.xml");
        public static string GetRoomClosedScriptFile() =>
            Path.Combine(IOHelper.GetTempPath(AppName), $"BriveMex_RoomClosedScript_{Environment.UserName}.xml");

        public static string GetTempFile() =>
            Path.Combine(IOHelper.GetTempPath(AppName), $"BriveMex_TempFile_{Environment.UserName}.xml");
        public const string AppName = "BriveMex";
        /// <summary>
        /// Each pipe is created once, at type initialization, and receives the Log value set by
        /// then.
        /// </summary>
        public static FusionPipe<Serialized.FusionDataObject> FusionDataPipe { get; } = new FusionPipe<Serialized.FusionDataObject>("fusion_data_pipe", Log);
        public static FusionPipe<Serialized.ProgressInfoCom> FusionProgressPipe { get; } = new FusionPipe<Serialized.ProgressInfoCom>("fusion_progress_pipe", Log);
        public static FusionPipe<Serialized.FusionImageCom> FusionImagePipe { get; } = new FusionPipe<Serialized.FusionImageCom>("fusion_image_pipe", Log);
        public static FusionPipe<Serialized.FusionUnitsCom> FusionUnitsPipe { get; } = new FusionPipe<Serialized.FusionUnitsCom>("fusion_units_pipe", Log);
    }
}

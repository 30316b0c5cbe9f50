namespace Common.FusionUtils.Scripts;

using Common.Utils;
using Fusion.Scripting;
using System;
using System.IO;
using System.Linq;
using System.Windows;

/// <summary>
/// Script used to allow Fusion actions based on an xml file.
/// </summary>
public class RoomClosedScript : FusionScriptBase
{
    /// <summary>
    /// Script to run when closing a room.
    /// </summary>
    /// <param name="room">The current room.</param>
    /// <returns>Whether the room should be closed or not. At the moment this is always true. This is for future use</returns>
    [Main]
    public static bool ScriptMain(Room room)
    {
        // No point in running if the file doesn't exist.
        if (File.Exists(GetRoomClosedScriptFile()))
        {
            // The file is read inside the try, so a read failure is shown in a message box and
            // the room still closes.
            try
            {
                FusionScriptBase.Initialize();
                // Read the xml file generated from BriveMex
                RoomUpdateInfoXml roomUpdateInfo = FusionHelper.ReadRoomUpdateXML(GetRoomClosedScriptFile());

                // Actions run only for a saved room. As in the save script, a single room entry is
                // used whatever its file name; with several, the entry whose RomFileName equals
                // RoomFileSpec, and none matching throws, which is shown. No PPSystem is passed to
                // the actions.
                if (roomUpdateInfo.Rooms.Any() && room.IsRoomSaved())
                {
                    var roomActions = roomUpdateInfo.Rooms.Count == 1 ? roomUpdateInfo.Rooms.First() : roomUpdateInfo.Rooms.First(x => x.RomFileName == room.RoomFileSpec);
                    foreach (var action in roomActions.Actions)
                    {
                        // Now run actions. 
                        FusionActions.Execute(null, room, action, roomActions.RomFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        // Always true, even after an error, so closing is never blocked.
        return true; // true to close the room.
    }

}

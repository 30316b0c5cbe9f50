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
public class RoomSavedScript : FusionScriptBase
{
    /// <summary>
    /// Script to run when saving a room.
    /// </summary>
    /// <param name="room">The current room.</param>
    [Main]
    public static void ScriptMain(Room room)
    {
        // No point in running if the file doesn't exist.
        if (File.Exists(GetRoomSavedScriptFile()))
        {
            // Unlike the close script, reading happens inside the try, so read errors are shown.
            // The file is not deleted here, so its actions run again on every save while it
            // exists.
            try
            {
                FusionScriptBase.Initialize();
                // Read the xml file generated from BriveMex
                RoomUpdateInfoXml roomUpdateInfo = FusionHelper.ReadRoomUpdateXML(GetRoomSavedScriptFile());
                if (roomUpdateInfo.Rooms.Any())
                {
                    RoomXml roomActions;
                    // A single entry is used whatever its file name. With several entries,
                    // RomFileName must equal RoomFileSpec exactly, or First throws
                    // InvalidOperationException, which is caught and shown.
                    if (roomUpdateInfo.Rooms.Count == 1)
                    {
                        roomActions = roomUpdateInfo.Rooms.First();
                    }
                    else
                    {
                        roomActions = roomUpdateInfo.Rooms.First(x=> x.RomFileName == room.RoomFileSpec);
                    }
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
    }
}

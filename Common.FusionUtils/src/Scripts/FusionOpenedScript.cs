namespace Common.FusionUtils.Scripts;

using Common.FusionUtils.Serialized;
using Common.Utils;
using Fusion.Scripting;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Path = System.IO.Path;

/// <summary>
/// Script used to allow Fusion actions based on an xml file.
/// </summary>
public class FusionOpenedScript : FusionScriptBase
{
    /// <summary>
    /// Script to run when Fusion is opened.
    /// </summary>
    /// <param name="ppSystem">The current pp system object.</param>
    /// <returns>At the moment this is always true. This is for future use</returns>
    [Main]
    public static bool ScriptMain(PPSystem ppSystem)
    {
        // No point in running the script if the file doesn't exist.
        if (File.Exists(GetFusionOpenedScriptFile()))
        {
            // Signal that Fusion has opened to prevent timeout.
            FusionDataPipe.SendObject(new FusionDataObject(FusionStatus.AllSelectionsSent));
            // Read the xml file generated from BriveMex
            RoomUpdateInfoXml roomUpdateInfo = FusionHelper.ReadRoomUpdateXML(GetFusionOpenedScriptFile());
            ProgressInfoCom progressObject = new ProgressInfoCom();
            try
            {

                FusionScriptBase.Initialize();
                // The file is deleted before any action runs, so a failure partway through does
                // not repeat the batch on the next start.
                File.Delete(GetFusionOpenedScriptFile());
                progressObject.TotalCount = roomUpdateInfo.Rooms.Count;
                int count = 0;
                foreach(var room in roomUpdateInfo.Rooms)
                {
                    // Load Room to perform Operations on.
                    Room currentRoom = null;
                    // A room that fails to open is reported and skipped because currentRoom stays
                    // null, but count still advances.
                    if (!roomUpdateInfo.NewRoom)
                    {
                        try
                        {
                            currentRoom = GetFusionRoom(ppSystem, room.RomFileName);
                        }
                        catch
                        {
                            MessageBox.Show(string.Format("Error when opening file \"{0}\"", room.RomFileName));
                        }
                    }
                    else
                    {
                        currentRoom = CreateNewRoom(ppSystem, room.RomFileName);
                    }
                    if (currentRoom != null)
                    {
                        
                        if (roomUpdateInfo.SendProgress)
                        {
                            progressObject.CurrentCount = count;
                            progressObject.Title = currentRoom.RoomTitle;
                            // Progress is reported before the room is processed. With 4 rooms, the
                            // third reports 2/4, which is 50%. 100% is sent only in the finally
                            // block.
                            progressObject.Percent = ((double)count / (double)progressObject.TotalCount) * 100.0;
                            FusionProgressPipe.SendObject(progressObject);
                        }
                        foreach (var action in room.Actions)
                        {
                            // Now run actions. 
                            FusionActions.Execute(ppSystem, currentRoom, action, room.RomFileName);
                        }
                        // Now save the room.
                        if (roomUpdateInfo.OpenRoomForEdit)
                        {
                            // Returns after the first room that loads, leaving it open and
                            // unsaved; the remaining rooms are not processed. The finally block
                            // still runs, so ExitFusionAtEnd quits anyway.
                            currentRoom.DocumentReset();
                            currentRoom.MarkChange();
                            return true;
                        }
                        else
                        {
                            currentRoom.SaveRoom();
                            ppSystem.CloseRoom(currentRoom);
                        }
                    }
                    count += 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // Rethrows after showing the error so the host sees the failure. The finally block
                // runs first.
                throw;
            }
            finally
            {
                // This runs on normal end, early return and exception alike, so the finished
                // signal and quit always follow when requested.
                if (roomUpdateInfo.ExitFusionAtEnd)
                {

                    if (roomUpdateInfo.SendProgress)
                    {
                        progressObject.CurrentCount = progressObject.TotalCount;
                        progressObject.Title = "";
                        progressObject.Percent = 100;
                        progressObject.IsFinished = true;
                        FusionProgressPipe.SendObject(progressObject);
                    }
                    ppSystem.QuitPP();
                }
            }
        }
        return true;
    }
}

/*
 * Script entry point that opens the AldavexWebDesigner form for the given room as a modal dialog
 * and returns true once it closes. Any exception is first shown to the user in a message box and
 * then rethrown to the host.
 */
using System;
using Fusion.Scripting;
using System.Windows.Forms;
using FusionExtensions.FusionWebIntegration;

namespace FusionExtensions.FusionWebIntegration
{
    /// <summary>
    /// Entry point that opens the Aldavex designer for the current room.
    /// </summary>
    public static class AldavexDesignerIntegration
    {
        [Main, EntryName("AldavexDesignerIntegration"), EntryName("en-GB", "AldavexDesignerIntegration")]
        public static bool ScriptMain(Room room)
        {
            try
            {
                AldavexWebDesigner form = new AldavexWebDesigner(room);
                // A form already disposed by its own constructor is not shown, and the run still
                // counts as successful.
                if (form.IsDisposed) return true;

                form.Name = "Aldavex*Designer";
                
                form.CurRoom = room;
                form.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                throw;
            }
            return true;
        }
    }
}

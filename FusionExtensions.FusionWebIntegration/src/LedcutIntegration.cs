/*
 * Script entry point that opens the LedcutWebDesigner form for the given room as a modal dialog.
 * Errors are shown in a message box and not rethrown, so the method reports true whether or not
 * one occurred.
 */
using System;
using System.Windows.Forms;
using Fusion.Scripting;

namespace FusionExtensions.FusionWebIntegration
{
    public static class LedcutIntegration
    {
        [Main, EntryName("LedcutIntegration"), EntryName("en-GB", "LedcutIntegration")]
        public static  bool ScriptMain(Room room)
        { 
            try 
            {
                LedcutWebDesigner form = new LedcutWebDesigner(room);
                if (form.IsDisposed) return true;

                form.Name = "Valvidex LEDCUT";

                form.CurRoom = room;
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return true;
        }
    }
}

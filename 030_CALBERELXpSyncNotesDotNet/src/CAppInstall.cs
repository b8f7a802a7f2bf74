/*
 * Installs the add-in for the current user by running CInstall.Update. Only when that succeeds
 * does it write a UTC timestamp in universal sortable "u" format under the user's XPSyncNotes
 * registry key. Exceptions are logged and not rethrown.
 */
using Microsoft.Win32;
using System;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSyncNotesDotNet
{
    public class CAppInstall : IC4BGroupWareInstall
    {
        public void Install(object a_options)
        {
            try
            {
                Log.Write.INFO("Begin");
                CInstall installUpdater = new CInstall();
                // A failed update returns before the registry write, so the marker value appears
                // only after a successful update.
                if (!installUpdater.Update())
                {
                    Log.Write.ERROR("Cannot update notes.ini");
                    return;
                }
                //Versionskennung 
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\CALBEREL\XPSyncNotes", "V5AddinInstalled", DateTime.UtcNow.ToString("u"));

            }
            catch (Exception Ex)
            {
                Log.Write.ERROR($"Exception: {Ex}");
            }
        }
    }
}

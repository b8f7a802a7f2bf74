/*
 * Removes leftover per-user registry entries under HKEY_CURRENT_USER: one Outlook form-region key
 * and three Outlook add-in keys. In_Execute calls Delete once per key. Each call opens the parent
 * key writable, deletes the child only if it is listed, and logs success, absence or the
 * exception. A failure on one key does not stop the others.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace CALBEREL.Outlook.Forms.Core
{
  internal class RemoveRegistryKeysFromOldVersion
  {
    #region Constants

    private const string LogPrefix = "RemoveRegistryKeysFromOldVersion - ";

    #endregion

    #region Outgoings

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    #endregion 

    #region Registry Assets

    private const string Path_2_FormRegions = @"SOFTWARE\Microsoft\Office\Outlook\FormRegions";
    private const string Path_2_Outlook_AddIns = @"SOFTWARE\Microsoft\Office\Outlook\Addins";

    private const string FormRegion_CALBEREL = @"IPM.Note.CALBEREL";
    private const string AddIn_Cti = @"XPhoneOutlookCOMAddIn.Connect";
    private const string AddIn_Sync = @"XpSyncOutlookAddin.Connect";
    private const string AddIn_XpUms = @"XpUms.Connect";

    #endregion

    public void In_Execute()
    {
      Delete(Path_2_FormRegions, FormRegion_CALBEREL);
      Delete(Path_2_Outlook_AddIns, AddIn_Cti);
      Delete(Path_2_Outlook_AddIns, AddIn_Sync);
      Delete(Path_2_Outlook_AddIns, AddIn_XpUms);
    }

    /// <summary>
    /// DeleteSubKey only removes a key that has no subkeys, so a key with children throws and is
    /// logged as an error. A missing parent key returns without any log entry.
    /// </summary>
    private void Delete(string a_root, string a_key_2_delete)
    {
      RegistryKey regKey = null;
      // Builds the full path only for log text. The HKCU prefix is not used to open anything.
      Func<string> key_2_delete_abs = () => { return $@"HKCU\{a_root}\{a_key_2_delete}"; };
      try
      {
        regKey = Registry.CurrentUser.OpenSubKey(a_root, true);
        if (regKey == null)
          return;

        // The child name must equal a listed subkey name exactly, including case.
        if (regKey.GetSubKeyNames().Contains(a_key_2_delete))
        {
          regKey.DeleteSubKey(a_key_2_delete);
          Out_Log_Debug($"{LogPrefix}Delete Key '{key_2_delete_abs()}' succeeded");
        }
        else
        {
          Out_Log_Debug($"{LogPrefix}Registry Key '{key_2_delete_abs()}' not found");
        }
      }
      catch (Exception ex)
      {
        Out_Log_Error($"{LogPrefix}Delete '{key_2_delete_abs()}' failed: Exception: {ex.ToString()}");
      }
      finally
      {
        // Closing in finally releases the writable handle on every path, including after an
        // exception.
        if(regKey != null)
          regKey.Close();
      }
    }
  }
}

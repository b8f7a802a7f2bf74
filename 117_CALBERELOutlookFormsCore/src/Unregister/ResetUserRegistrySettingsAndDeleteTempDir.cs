/*
 * Clears per-user forms settings and removes a local temporary directory during unregistration.
 * In_Execute runs both steps even when the first one fails, and only logs their two success flags
 * without returning them.
 */
using CALBEREL.AddIn.Outlook.Common;
using System;
using System.IO;
using System.Linq;

namespace CALBEREL.Outlook.Forms.Core.Unregister
{
  internal class ResetUserRegistrySettingsAndDeleteTempDir
  {
    #region Constants

    private const string LogPrefix = "ResetUserRegistrySettingsAndDeleteTempDir - ";

    #endregion

    #region Outgoings

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    #endregion

    /// <summary>
    /// Resetting all registry settings found in "FormsRegistryValues" (except the temp directory setting)
    /// and deleting the temp directory.
    /// </summary>
    public void In_Execute()
    {
      bool success_reset_registry = Try_Reset_User_Forms_Registry_Settings();
      bool success_delete_temp_dir = Try_Delete_Temp_Directory();

      Out_Log_Debug($"{LogPrefix}Reset registry Settings success state '{success_reset_registry}' - Delete TempDirectory success state: '{success_delete_temp_dir}'");
    }

    /// <summary>
    /// A failed write clears the success flag, but the remaining values are still written. The
    /// result is true only if every write succeeded.
    /// </summary>
    private bool Try_Reset_User_Forms_Registry_Settings()
    {
      bool success = true;
      Enum.GetValues(typeof(AddIn.Outlook.Common.FormsRegistryValues)).Cast<AddIn.Outlook.Common.FormsRegistryValues>().ToList()
                                                                      .Where(frmRegVal => frmRegVal != AddIn.Outlook.Common.FormsRegistryValues.ValTempDir2Use).ToList()
                                                                      .ForEach(regVal => 
                                                                      {
                                                                        if(AddIn.Outlook.Common.FormsRegistrySettings.Try_Write(regVal, string.Empty, ex => { Out_Log_Error($"{LogPrefix}Reset '{regVal}' in HKCU Exception: {ex}" ); }) == false)
                                                                        {
                                                                          success = false;
                                                                        }
                                                                        else
                                                                        {
                                                                          Out_Log_Debug($"{LogPrefix}Succeeded to set RegVals '{regVal}' value to string.Empty");
                                                                        }
                                                                       });
      return success;
    }

    /// <summary>
    /// Returns true both when the directory was deleted and when it did not exist. Only an
    /// exception, for example from a file in use, yields false. The delete is recursive and removes
    /// all contents.
    /// </summary>
    private bool Try_Delete_Temp_Directory()
    {
      bool success = false;

      try
      {
        if (Directory.Exists(Temp_Directory))
        {
          Out_Log_Debug($"{LogPrefix} Try to delete: '{Temp_Directory}'");
          Directory.Delete(Temp_Directory,true);
        }
        
        success = true;
      }
      catch (Exception ex)
      {
        Out_Log_Error($"{LogPrefix} Delete Directory '{Temp_Directory}' Exception: {ex}");
      }

      return success;
    }

    /// <summary>
    /// Recomputed on every access from the current user's local application data folder, with a
    /// fixed subfolder name appended.
    /// </summary>
    private static string Temp_Directory
    {
      get
      {
        return $@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\XPhoneUM";
      }
    }
  }
}

/*
 * Reads and writes the sender's personal details and resolves the user and group directories, all
 * stored in the Windows registry. Each sender property maps to one string value under a fixed
 * HKEY_CURRENT_USER subkey and goes through the ReadValue and WriteValue helpers. Both helpers
 * swallow errors, so a failed read gives an empty string and a failed write does nothing. A
 * directory lookup tries the current-user hive first and falls back to the local-machine hive when
 * that gives an empty string. It then expands %%APPDATA%%-style placeholders using a folder map
 * that is built on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace CALBEREL.AddIn.Word.Fax.GetSettings
{
  internal static class RegistryHelper
  {
    #region Constants

    private const string XPHONE_REGISTRY_ROOT = @"Software\CALBEREL\XPhone40";
    private const string XPHONE_REGISTRY_USER = @"Software\CALBEREL\XPhone40\User";

    private const string USER_KEY_FIRSTNAME = @"FirstName";
    private const string USER_KEY_NAME = @"Name";
    private const string USER_KEY_COMPANY = @"Company";
    private const string USER_KEY_DEPARTMENT = @"Department";
    private const string USER_KEY_TITLE = @"Title";
    private const string USER_KEY_FAXNUMBER = @"FaxNumber";
    private const string USER_KEY_PHONENUMBER = @"PhoneNumber";
    private const string USER_KEY_POSITION = @"Position";
    private const string USER_KEY_EMAIL = @"Email";

    private const string OFFICE_REGISTRY_ROOT = @"Software\CALBEREL\XPhone40\AddIn012";
    private const string DEFAULTPATH_REGISTRY_ROOT = @"Software\CALBEREL\XPhone40\DefaultPaths";
    private const string PRINTERS_REGISTRY_ROOT = @"Software\CALBEREL\Printers";
    private const string PRINTERS_KEY_FAX = @"Fax";

    private const string USERDIR = @"UserDir";
    private const string GROUPDIR = @"GroupDir";

    #endregion

    #region special folders

    /// <summary>
    /// Null until the first ReplaceSpecialFolders call, which builds it once; later calls reuse it.
    /// </summary>
    private static Dictionary<string, string> s_DictSpecialFolder;

    private static Dictionary<string, string> CreateSpecialFolderDict()
    {
      Dictionary<string, string> l_dictSpecialFolder = new Dictionary<string, string>();
      // The trailing backslash is trimmed so a stored value such as "%%APPDATA%%\Fax" expands to a
      // path with a single separator, for example "C:\Data\Roaming\Fax".
      l_dictSpecialFolder.Add("%%APPDATA%%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd(new char[] { '\\' }));
      l_dictSpecialFolder.Add("%%COMMONAPPDATA%%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).TrimEnd(new char[] { '\\' }));
      l_dictSpecialFolder.Add("%%LOCALAPPDATA%%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).TrimEnd(new char[] { '\\' }));
      return l_dictSpecialFolder;
    }

    /// <summary>
    /// Replaces every occurrence of each known placeholder with its folder path, matching
    /// case-sensitively. Text without placeholders comes back unchanged. The only caller passes
    /// ReadValue results, which are never null.
    /// </summary>
    private static string ReplaceSpecialFolders(string a_baseFolder)
    {
      if (s_DictSpecialFolder == null)
      {
        s_DictSpecialFolder = CreateSpecialFolderDict();
      }
      foreach (KeyValuePair<string, string> l_CurrentSpecialFolder in s_DictSpecialFolder)
      {
        // The Contains check only skips a Replace that would change nothing; the result is the
        // same either way.
        if (a_baseFolder.Contains(l_CurrentSpecialFolder.Key))
        {
          a_baseFolder = a_baseFolder.Replace(l_CurrentSpecialFolder.Key, l_CurrentSpecialFolder.Value);
        }
      }
      return a_baseFolder;
    }

    #endregion

    #region ReadValue

    /// <summary>
    /// Opens the subkey read-only and returns the value as text. A DWORD value comes back as its
    /// decimal string. A missing key, a missing value or any exception gives string.Empty, so
    /// callers cannot tell "absent" from "empty".
    /// </summary>
    private static string ReadValue(this RegistryKey a_registryKey, string a_subKey, string a_valueID)
    {
      string l_retVal = string.Empty;
      try
      {
        RegistryKey l_RegKey = a_registryKey.OpenSubKey(a_subKey);
        if (l_RegKey != null)
        {
          object l_o = l_RegKey.GetValue(a_valueID);
          if (l_o != null)
            l_retVal = l_o.ToString();
        }
      }
      catch
      {
        l_retVal = string.Empty;
      }
      return l_retVal;
    }

    #endregion

    #region WriteValue

    /// <summary>
    /// CreateSubKey opens the key for writing and creates it if it does not exist. Any exception,
    /// including a denied write, is dropped, so the previously stored value stays in place without
    /// any signal to the caller.
    /// </summary>
    private static void WriteValue(this RegistryKey a_registryKey, string a_subKey, string a_valueID, string a_newValue)
    {
      try
      {
        RegistryKey l_RegKey = a_registryKey.CreateSubKey(a_subKey);
        if (l_RegKey != null)
        {
          l_RegKey.SetValue(a_valueID, a_newValue);
        }
      }
      catch (Exception)
      { }
    }

    #endregion

    #region Sender - User Properties

    /// <summary>
    /// Each sender property follows the same pattern: the setter writes a string value under the
    /// XPhone user key in HKEY_CURRENT_USER, and the getter reads it back, returning an empty
    /// string when it is not set.
    /// </summary>
    public static string SenderFirstName
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_FIRSTNAME, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_FIRSTNAME);
      }
    }

    public static string SenderName
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_NAME, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_NAME);
      }
    }

    public static string SenderCompany
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_COMPANY, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_COMPANY);
      }
    }

    public static string SenderDepartment
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_DEPARTMENT, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_DEPARTMENT);
      }
    }

    public static string SenderFax
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_FAXNUMBER, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_FAXNUMBER);
      }
    }

    public static string SenderPhone
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_PHONENUMBER, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_PHONENUMBER);
      }
    }

    public static string SenderTitle
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_TITLE, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_TITLE);
      }
    }

    public static string SenderPosition
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_POSITION, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_POSITION);
      }
    }

    public static string SenderEmail
    {
      set
      {
        WriteValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_EMAIL, value);
      }
      get
      {
        return ReadValue(Registry.CurrentUser, XPHONE_REGISTRY_USER, USER_KEY_EMAIL);
      }
    }

    #endregion

    #region UserDir

    /// <summary>
    /// Example: if the HKCU value is empty and the HKLM value is "%%COMMONAPPDATA%%\Fax", the
    /// result is the common application-data path followed by "\Fax". If both are unset, the result
    /// is an empty string.
    /// </summary>
    private static string GetDir(String a_subkey, String a_valueID)
    {
      string l_retVal = string.Empty;
      l_retVal = ReadValue(Registry.CurrentUser, a_subkey, a_valueID);
      // An explicitly empty per-user value counts as unset and also falls through to the
      // machine-wide value.
      if (string.IsNullOrEmpty(l_retVal))
      {
        l_retVal = ReadValue(Registry.LocalMachine, a_subkey, a_valueID);
      }
      l_retVal = ReplaceSpecialFolders(l_retVal);
      return l_retVal;
    }

    /// <summary>
    /// Reads the UserDir value under the add-in subkey; GetGroupDir reads GroupDir from the same
    /// subkey.
    /// </summary>
    public static string GetUserDir()
    {
      return GetDir(OFFICE_REGISTRY_ROOT, USERDIR);
    }

    #endregion

    #region GroupDir

    public static string GetGroupDir()
    {
      return GetDir(OFFICE_REGISTRY_ROOT, GROUPDIR);
    }

    #endregion
  }
}

using CALBEREL.Atlas;
using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
  /// <summary>
  /// Standard logic for determining window locations. Contains all the common logic used in the client to decide whether last location/size 
  /// should be restored or a new location and size should be calculated.
  /// </summary>
  public static class StandardWindowLocationHelper
  {
    /// <summary>
    /// Returns true only when the registry value reads exactly "1"; a missing value, any other text
    /// or a failed registry read all count as false.
    /// </summary>
    public static bool IgnoreLastWindowPosition()
    {
      try
      {
        var paramX86 = "";
        if (RegistryAccess.GetRegistryValue(RegistryHive.CurrentUser, "Software\\Wow6432Node\\CALBEREL\\Garvenix50\\Instance", "IgnoreLastWindowPosition") != null)
        {
          paramX86 = RegistryAccess.GetRegistryValue(RegistryHive.CurrentUser, "Software\\Wow6432Node\\CALBEREL\\Garvenix50\\Instance", "IgnoreLastWindowPosition").ToString();
        }
        // The Wow6432Node key is read first; the plain key is consulted only when that one gave no
        // value, so a value under Wow6432Node wins.
        if (string.IsNullOrEmpty(paramX86) && RegistryAccess.GetRegistryValue(RegistryHive.CurrentUser, "Software\\CALBEREL\\Garvenix50\\Instance", "IgnoreLastWindowPosition") != null)
        {
          paramX86 = RegistryAccess.GetRegistryValue(RegistryHive.CurrentUser, "Software\\CALBEREL\\Garvenix50\\Instance", "IgnoreLastWindowPosition").ToString();
        }

        if (!string.IsNullOrEmpty(paramX86) && paramX86.Equals("1"))
        {
          return true;
        }
      }
      catch (System.Exception ex)
      {
        // Errors are logged and swallowed, so callers fall back to restoring the last position.
        Log.Common.ERROR(ex, new[] { "IgnoreLastWindowPosition" });
      }

      return false;
    }
  }
}

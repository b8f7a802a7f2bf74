using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Tells whether the Notes or Outlook calendar sync part (COM class XpSyncNotes.CAppSync / XpSyncOutlook.CAppSync) is
    /// registered on this machine.
    /// </summary>
    public static class XpSyncHelper
    {
        public static bool IsNotesCAppSyncInstalled()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("XpSyncNotes.CAppSync"))
            {
                return key != null;
            }
        }

        public static bool IsOutlookCAppSyncInstalled()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("XpSyncOutlook.CAppSync"))
            {
                return key != null;
            }
        }
    }
}

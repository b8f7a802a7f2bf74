using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Tells whether the Notes calendar sync part (COM class XpSyncNotes.CAppSync) is registered on this machine.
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
    }
}

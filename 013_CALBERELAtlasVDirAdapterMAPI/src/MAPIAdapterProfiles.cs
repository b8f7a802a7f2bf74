/*
 * Removes the adapter's own MAPI profile files: it reads the profile directory from the Windows
 * Messaging Subsystem key under HKLM and deletes each file there matching VD*Prof*.mmp.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public class MAPIAdapterProfiles
    {
        public static void Delete()
        {
            // Any failure, including a missing key, ends the whole cleanup silently, so files
            // after a failing one stay in place.
            try
            {
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows Messaging Subsystem");
                string profilepath = regKey.GetValue("ProfileDirectory") as string;

                if ((profilepath != null) && (profilepath.Length > 0))
                {
                    string[] files = System.IO.Directory.GetFiles(profilepath, "VD*Prof*.mmp");
                    if (files.Length > 0)
                    {
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                }
            }
            catch
            {
                // ignore exceptions
            }
        }
    }
}

/*
 * Reads the current process name once, in the static constructor, and marks the process as
 * external when that name lacks "atlas" in any letter case; if this throws, both properties keep
 * their defaults.
 */
using System;
using System.Diagnostics;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Shared
{
    public static class VDProcessInfo
    {
        public static bool IsInExternalProcess { get; private set; }
        public static string ProcessName { get; private set; }

        static VDProcessInfo()
        {
            try
            {
                ProcessName = Process.GetCurrentProcess().ProcessName;
                IsInExternalProcess = !ProcessName.ToLower().Contains("atlas");
            }
            catch (Exception)
            {

            }
        }
    }
}

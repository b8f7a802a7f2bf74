/*
 * Finds the directory of the global assembly cache once per process and caches it in a static
 * field. GetGacPath first tries the Fusion CacheLocation value under HKEY_LOCAL_MACHINE. If that
 * is empty, it builds a path from the system directory. Any exception is logged at debug level,
 * and whatever was found so far, possibly an empty string, is cached.
 */
using Microsoft.Win32;
using System;
using System.IO;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.License
{
    #region class ATGacHelper

    public static class ATGacHelper
    {
        private const string GacRegPath = @"Software\Microsoft\Fusion";
        private const string GacRegValue = @"CacheLocation";
        private const string GacDefaultFilePath = @"Assembly\GAC";

        /// <summary>
        /// Null only until the first GetGacPath call. After that it is non-null even when the
        /// lookup failed, so an empty result is cached and never retried.
        /// </summary>
        private static string s_gacPath;

        public static string GetGacPath()
        {
            if (s_gacPath != null)
            {
                return s_gacPath;
            }

            string gacPathValue = String.Empty;

            try
            {
                gacPathValue = GetGacPathFromRegistry();

                if (String.IsNullOrEmpty(gacPathValue))
                {
                    gacPathValue = GetGacPathFromDefault();
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Common.TRACE(ex, null, ATLogEventType.Auto, ATLogLevel.Debug);
            }

            s_gacPath = gacPathValue;
            return s_gacPath;
        }

        private static string GetGacPathFromRegistry()
        {
            RegistryKey gacKey;
            String gacPath = String.Empty;

            gacKey = Registry.LocalMachine.OpenSubKey(GacRegPath);

            if (gacKey != null)
            {
                gacPath = gacKey.GetValue(GacRegValue, String.Empty).ToString();
            }

            return gacPath;
        }

        private static string GetGacPathFromDefault()
        {
            String gacPath = String.Empty;
            // Parent of the system directory: C:\Windows\System32 gives C:\Windows, which gives
            // C:\Windows\Assembly\GAC.
            string drive = Path.GetDirectoryName(Environment.SystemDirectory);

            if (!String.IsNullOrEmpty(drive))
            {
                gacPath = Path.Combine(drive, GacDefaultFilePath);
            }

            return gacPath;
        }
    }

    #endregion
}

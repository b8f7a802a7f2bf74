using System;
using System.Diagnostics;
using System.Linq;

namespace CALBEREL.Atlas.ExternalProcess
{
    /// <summary>
    /// Where this code runs: in the server process (its AtlasSrvExport assembly is loaded or beside
    /// the program), in an external adapter process started by the server, or in a client program.
    /// </summary>
    public static class ATProcessInfo
    {
        private static readonly Lazy<bool> s_isInServerProcess = new Lazy<bool>(() =>
        {
            try
            {
                return AppDomain.CurrentDomain.GetAssemblies().Any(a => string.Equals(a.GetName().Name, "AtlasSrvExport", StringComparison.OrdinalIgnoreCase))
                    || System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AtlasSrvExport.dll"));
            }
            catch (Exception)
            {
                return false;
            }
        });

        public static bool IsInServerProcess => s_isInServerProcess.Value;

        /// <summary>
        /// Set by the process host of an external adapter process.
        /// </summary>
        public static bool IsInExternalProcess { get; set; }

        public static bool IsClientProcess => !IsInServerProcess && !IsInExternalProcess;
    }
}

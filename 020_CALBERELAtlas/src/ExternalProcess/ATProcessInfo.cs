using System;

namespace CALBEREL.Atlas.ExternalProcess
{
    /// <summary>
    /// Where this code runs: in the server process (the server host's loader has its configuration
    /// file), in an external adapter process started by the server, or in a client program. A client
    /// that merely has the loader assembly beside it or loaded stays a client.
    /// </summary>
    public static class ATProcessInfo
    {
        private static readonly Lazy<bool> s_isInServerProcess = new Lazy<bool>(() =>
        {
            try
            {
                var loader = Type.GetType("CALBEREL.Atlas.Loader.ATLoaderServices, atlassrvexport");
                return loader != null && loader.GetProperty("ConfigFilePath")?.GetValue(null) != null;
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

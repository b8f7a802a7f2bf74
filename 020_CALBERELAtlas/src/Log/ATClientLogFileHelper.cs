using System;
using System.Diagnostics;
using System.IO;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Folder and file names of the client log files.
    /// </summary>
    public static class ATClientLogFileHelper
    {
        /// <summary>
        /// The default log folder of the user: %LOCALAPPDATA%\CALBEREL\Log.
        /// </summary>
        public static string GetFullLogPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL", "Log");
        }

        /// <summary>
        /// Log file base name (without extension) of a process: folder (a_logPath or the default),
        /// process name (a_processName or the running one) and an optional suffix.
        /// </summary>
        public static string GetFullProcessLogFilename(string a_processName, string a_suffix, string a_logPath, bool a_createFolder)
        {
            string folder = string.IsNullOrEmpty(a_logPath) ? GetFullLogPath() : a_logPath;
            if (a_createFolder && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            string processName = a_processName;
            if (string.IsNullOrEmpty(processName))
            {
                using (Process process = Process.GetCurrentProcess())
                    processName = process.ProcessName;
            }
            return Path.Combine(folder, string.IsNullOrEmpty(a_suffix) ? processName : processName + "_" + a_suffix);
        }
    }

    internal static class ATLogManagerBaseResolver
    {
        /// <summary>
        /// The log manager used when none is registered: the user registry one in client programs,
        /// the configuration file one elsewhere.
        /// </summary>
        public static ATLogManagerBase CreateDefaultLogManger()
        {
            return ATLogManagerBase.IsClientProcess ? (ATLogManagerBase)new ATClientLogManagerUserRegistry() : new ATClientLogManagerMemory();
        }
    }

    /// <summary>
    /// Writes the common facts (program, versions, machine, server) at the start of a log.
    /// </summary>
    public static class ATLogCommonInformation
    {
        private static object s_serverInformation;

        public static void SetServerInformation(object a_serverInformation)
        {
            s_serverInformation = a_serverInformation;
        }

        public static void WriteLogInformation()
        {
            AtlasCltLog.Common.INFO("Program: {0} {1}, Atlas: {2}, Machine: {3}, OS: {4}, 64 bit process: {5}, Server: {6}",
                ATSystemInfo.GetApplicationName(), ATSystemInfo.GetApplicationVersion(), ATAssemblyInfo.InformationalVersion,
                Environment.MachineName, Environment.OSVersion, Environment.Is64BitProcess, s_serverInformation);
        }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Facts about the machine, the session and the running program, as the client reports them to the server.
    /// </summary>
    public static class ATSystemInfo
    {
        public static bool IsTerminalServerSession => SystemInformation.TerminalServerSession;

        /// <summary>
        /// True when the client runs as a RemoteApp: a terminal server session whose shell is the RemoteApp
        /// host (rdpinit) rather than a desktop.
        /// </summary>
        public static bool IsRemoteApp
        {
            get
            {
                if (!IsTerminalServerSession)
                    return false;
                using (Process current = Process.GetCurrentProcess())
                    return Process.GetProcessesByName("rdpinit").Any(p => p.SessionId == current.SessionId);
            }
        }

        public static bool Is64BitProcess => Environment.Is64BitProcess;

        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

        /// <summary>
        /// Identifies the console of this client: machine, session and user ("MACHINE/1/DOMAIN\user").
        /// </summary>
        public static string GetConsoleIdentification()
        {
            int sessionId = 0;
            try
            {
                using (Process process = Process.GetCurrentProcess())
                    sessionId = process.SessionId;
            }
            catch (Exception)
            {
            }
            return string.Format("{0}/{1}/{2}\\{3}", Environment.MachineName, sessionId, Environment.UserDomainName, Environment.UserName);
        }

        public static string GetApplicationName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
        }

        /// <summary>
        /// True when the Windows taskbar uses the light theme (HKCU ...\Themes\Personalize, SystemUsesLightTheme = 1).
        /// </summary>
        public static bool SystemUsesLightTheme()
        {
            return ATRegistryHelper.ReadCurrentUser("Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", 0, Microsoft.Win32.RegistryView.Default) == 1;
        }

        public static string GetApplicationVersion()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.GetName().Version.ToString() : ATAssemblyInfo.AssemblyVersion;
        }
    }
}

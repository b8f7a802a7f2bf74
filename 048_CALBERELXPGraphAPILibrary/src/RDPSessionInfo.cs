using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Snapshot of the current Windows session. Values can only be set inside this class or
    /// subclasses, and they are not refreshed after creation.
    /// </summary>
    public class RdpSessionInfo
    {
        /// <summary>
        /// GetSystemMetrics returns nonzero for this index when the process runs in a remote
        /// desktop session.
        /// </summary>
        protected const int SM_REMOTESESSION = 0x1000; // Value of SM_REMOTESESSION from WinUser.h


        [DllImport("user32.dll")]
        protected static extern int GetSystemMetrics(int nIndex);



        /// <summary>
        /// Default constructor
        /// </summary>
        protected RdpSessionInfo()
        {
        }





        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="src">copies all properties</param>
        protected RdpSessionInfo(RdpSessionInfo src)
        {
            // A null source leaves the defaults: false for both flags and null for both names.
            if (src != null)
            {
                IsRemote = src.IsRemote;
                SessionName = src.SessionName;
                ClientName = src.ClientName;
                TerminalServicesSession = src.TerminalServicesSession;
            }
        }







        /// <summary>
        /// Checks if the current session is a remote session
        /// </summary>
        /// <returns>true on remote sessions</returns>
        public static bool IsRemoteSession()
        {
            // A failed native call, such as the entry point not being found, is reported as a
            // local session instead of throwing.
            try
            {
                return GetSystemMetrics(SM_REMOTESESSION) != 0;
            }
            catch (Exception)
            {
                // Handle any exceptions (unlikely for GetSystemMetrics)
            }

            return false;
        }




        /// <summary>
        /// Checks if running in an RDP session via environment variable
        /// </summary>
        /// <returns>true on a remote session</returns>
        public static bool IsRemoteSessionViaEnvironment()
        {
            string sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
            // Unset or empty SESSIONNAME counts as local. The prefix match ignores case, so
            // "rdp-tcp#1" also counts as remote.
            return !string.IsNullOrEmpty(sessionName) && sessionName.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
        }




        /// <summary>
        /// Checks if the current session is a remote session
        /// </summary>
        public bool IsRemote
        {
            get;
            protected set;
        }




        /// <summary>
        /// Returns the session name, or null is SESSIONNAME not set.
        /// </summary>
        public string SessionName
        {
            get;
            protected set;
        }


        /// <summary>
        /// Returns the client name, or null is CLIENTNAME not set.
        /// </summary>
        public string ClientName
        {
            get;
            protected set;
        }

        
        
        /// <summary>
        /// Checks if the current session is a terminal services session
        /// </summary>
        public bool TerminalServicesSession
        {
            get;
            protected set;
        }





        /// <summary>
        /// generates a string with all properties from this class
        /// </summary>
        /// <returns>a printable string with all infos</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.AppendLine($"Remote Session: {IsRemote}\n");
            builder.AppendLine($"Session Name: {SessionName ?? "N/A"}\n");
            builder.AppendLine($"Client Name: {ClientName ?? "N/A"}\n");
            builder.AppendLine($"Terminal Services: {TerminalServicesSession}");

            return builder.ToString();
        }






        /// <summary>
        /// Collects all infos about the current session in a RdpSessionInfo
        /// </summary>
        /// <returns>a RdpSessionInfo, always != null</returns>
        public static RdpSessionInfo GetSessionInfo()
        {
            // Each property is read from its own source. IsRemote comes from GetSystemMetrics,
            // while the others come from environment variables, so they can disagree.
            return new RdpSessionInfo
            {
                IsRemote = IsRemoteSession(),
                SessionName = Environment.GetEnvironmentVariable("SESSIONNAME"),
                ClientName = Environment.GetEnvironmentVariable("CLIENTNAME"),
                TerminalServicesSession = Environment.GetEnvironmentVariable("SESSIONNAME") != "Console"
            };

        }
    }
}

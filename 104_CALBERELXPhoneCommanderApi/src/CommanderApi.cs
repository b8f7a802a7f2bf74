using System;
using System.Diagnostics;
using System.Threading;

namespace CALBEREL.XPhone.Commander.Api
{
    /// <summary>
    /// Values shared by the client and the API users of one terminal session.
    /// </summary>
    public static class CommanderApi
    {
        /// <summary>
        /// Wait time of the auto-start when a zero timeout is given.
        /// </summary>
        public static readonly TimeSpan DefaultAutostartTime = TimeSpan.FromSeconds(30);

        /// <summary>
        /// User and terminal session: each session on the machine has its own client, pipe and
        /// single-instance mutex.
        /// </summary>
        public static string UniqueTerminalKey
        {
            get { return string.Format("{0}_{1}", Environment.UserName, Process.GetCurrentProcess().SessionId); }
        }

        /// <summary>
        /// Returns the owned single-instance mutex when this is the first client of the terminal
        /// session, else null. The caller keeps it until the client exits.
        /// </summary>
        public static IDisposable IsFirstInstance()
        {
            bool bCreatedNew;
            var mutex = new Mutex(true, "CALBEREL.XPhone.Commander_" + UniqueTerminalKey, out bCreatedNew);
            if (bCreatedNew == true)
            {
                return mutex;
            }
            mutex.Dispose();
            return null;
        }
    }
}

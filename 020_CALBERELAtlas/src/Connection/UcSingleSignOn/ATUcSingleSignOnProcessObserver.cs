/*
 * Finds or kills processes named UcSingleSignOn that run in the same session as the current
 * process, leaving processes in other sessions alone. Both public methods catch and trace any
 * failure. On failure, IsRunning returns null, meaning unknown, and KillIfExist simply returns.
 */
using CALBEREL.Atlas.Log;
using System;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    internal static class ATUcSingleSignOnProcessObserver
    {
        /// <summary>
        /// True when at least one same-session match hasn't exited, false when there is none, and
        /// null when the lookup itself fails.
        /// </summary>
        public static bool? IsRunning()
        {
            try
            {
                var sessionId = GetCurrentProcessSessionId();
                return IsAnyProcessRunning(sessionId, "UcSingleSignOn");
            }
            catch(Exception exc)
            {
                AtlasCltLog.Connection.TRACE(exc);
                return null;
            }
        }

        public static void KillIfExist()
        {
            try
            {
                var sessionId = GetCurrentProcessSessionId();
                KillAllProcessByName(sessionId, "UcSingleSignOn");
            }
            catch (Exception exc)
            {
                AtlasCltLog.Connection.TRACE(exc);
            }
        }

        // Process::get_SessionId returns the Terminal Server session identifier for the associated process.
        //  For nonterminal server sessions, this identifier is zero.
        //  https://msdn.microsoft.com/de-de/library/system.diagnostics.process.sessionid(v=vs.110).aspx
        private static int GetCurrentProcessSessionId()
        {
            using (var processObserver = System.Diagnostics.Process.GetCurrentProcess())
            {
                var sessionId = processObserver.SessionId;
                return sessionId;
            }
        }

        // Process::HasExited returns true if process was exited, else false
        // if process handle was invalidated before, then an exceptin is thrown
        private static bool IsAnyProcessRunning(int a_sessionId, string a_name)
        {
            // A process whose session or exit state can't be read is skipped rather than failing
            // the whole scan, and each Process object is disposed after it is checked.
            bool retVal = false;
            var processes = System.Diagnostics.Process.GetProcessesByName(a_name);
            foreach (var process in processes)
            {
                using (process)
                {
                    try
                    {
                        if (process.SessionId == a_sessionId && !process.HasExited)
                        {
                            retVal = true;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Kills every same-session match. A process that can't be read or killed, for example one
        /// that has already exited, is skipped and the rest are still tried.
        /// </summary>
        private static void KillAllProcessByName(int a_sessionId, string a_name)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName(a_name);
            foreach (var process in processes)
            {
                using (process)
                {
                    try
                    {
                        if (process.SessionId == a_sessionId)
                        {
                            process.Kill();
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }
    }
}

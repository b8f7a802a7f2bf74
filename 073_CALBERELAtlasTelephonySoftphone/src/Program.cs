/*
 * Keeps the process alive while a named system mutex exists: every 300 ms it opens the mutex,
 * waits up to ten minutes to acquire and release it, and closes its handle, exiting when the mutex
 * is gone or any exception occurs.
 */
using System;
using System.Security.AccessControl;
using System.Threading;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    internal class Program
    {
        const string MutexName = "CALBERELTelephonyHIDTeamsFakeMutex";

        private static void Main(string[] args)
        {
            Mutex m = null;
            try {
                TimeSpan remainInterval = TimeSpan.FromSeconds(600);

                while (true)
                {
                    Thread.Sleep(300);

                    // This fails once no process holds a handle to the mutex, which is the loop's
                    // only normal exit.
                    if (!Mutex.TryOpenExisting(Program.MutexName, MutexRights.Synchronize | MutexRights.Modify, out m))
                    {
                        break;
                    }

                    if (m.WaitOne(remainInterval))
                    {
                        m.ReleaseMutex();
                    }

                    m.Close();
                    // Cleared so the finally block disposes only a handle left open by an
                    // exception.
                    m = null;
                }
            }
            catch
            {
                // ignore
            }
            finally
            {
                if (m != null)
                {
                    m.Dispose();
                    m = null;
                }
            }
        }

    }
}

/*
 * COM-visible entry point that forwards each IC4BGroupWareSync call to the shared ModSync instance
 * and logs, rather than rethrows, any exception. Start runs the sync on its own STA thread and
 * Unadvise removes a client on another new thread, so both return before that work finishes, while
 * Stop and Advise run on the caller's thread. Update and GetInfo do nothing.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CALBEREL.XpSyncOutlookOM
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("DF707277-7283-44CF-8FF5-057CE04EFD58")]
    [ProgId("XpSyncOutlookOM.CAppSync")]
    [ComVisible(true)]
    public class CAppSync : ReferenceCountedObject, IC4BGroupWareSync
    {
        public const string _ModuleName = "CAppSync";

        /// <summary>
        /// Returns true once the thread is launched, and also when creating or starting it throws,
        /// so the result doesn't show whether the sync began.
        /// </summary>
        public bool Start([In] EnCALBERELGroupWareSyncFlags a_flags, [In] object a_options)
        {
            try
            {
                var thread = new Thread(() => { ModSync.StartSync(a_flags, a_options, true); });
                // The apartment state has to be set before Start, because setting it on a running
                // thread throws.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return true;
        }

        public void Stop([In] object a_options)
        {
            try
            {
                ModSync.StopSync(a_options);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        public bool IsStarted => ModSync.IsSyncRunning;

        public int Advise([In] IC4BGroupWareSyncEvents a_events)
        {
            try
            {
                return ModSync.AddClient(a_events);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            // Cookie 0 is returned when AddClient throws.
            return 0;
        }

        public void Unadvise([In] int a_cookie)
        {
            try
            {
                var t1 = new Thread(() => ModSync.RemoveClient(a_cookie));
                t1.Start();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        public EnCALBERELGroupWareSyncFlags Update([In] EnCALBERELGroupWareSyncFlags a_flagsAdd,
            [In] EnCALBERELGroupWareSyncFlags a_flagsRemove, [In] object a_options)
        {
            return EnCALBERELGroupWareSyncFlags.Empty;
        }

        public void GetInfo([In, Out] ref EnCALBERELGroupWareSync a_client, [In, Out] ref string a_name, [In, Out] ref string a_description)
        {
        }

        protected static IATLog Logger => Log.Write;

        private static ModSync ModSync => ModSync.Instance;
    }
}

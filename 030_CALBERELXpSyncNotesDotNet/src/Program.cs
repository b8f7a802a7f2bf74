/*
 * Reads the command line and either performs one-off tasks, registers or unregisters the COM
 * class, runs as a COM server, or starts a sync with the UI. Install and category updates can both
 * run in one call. A sync switch then takes over, and otherwise the process exits. Each sync start
 * happens on a foreground STA thread, so Main can return while that thread keeps the process
 * alive.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;
using CALBEREL.XpSyncNotesDotNet.COM_Server;

namespace CALBEREL.XpSyncNotesDotNet
{
    static class Program
    {

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool hasCMDLine = false;

            // Each switch matches case-insensitively, with either a dash or a slash prefix,
            // anywhere in args.
            if (args.Any(s => s.ToLower().Equals("-install") || s.ToLower().Equals("/install")))
            {
                Log.Write.INFO("XPSyncNotes -install");

                CAppInstall ins = new CAppInstall();
                ins.Install(null);
                // The flag lets -install and -updatecategories both run before exiting. For
                // example, "/INSTALL -updatecategories" runs both and then returns, while
                // "-install -forceupdate" installs first and then forces a sync.
                hasCMDLine = true;
            }

            if (args.Any(s => s.ToLower().Equals("-updatecategories") || s.ToLower().Equals("/updatecategories")))
            {

                Log.Write.INFO("XPSyncNotes -updatecategories");


                ModMasterCategories.UpdateMasterCategories();
                hasCMDLine = true;
            }

            if (args.Any(s => s.ToLower().Equals("-showwithstartautosync") || s.ToLower().Equals("/showwithstartautosync")))
            {

       
                Log.Write.INFO("XPSyncNotes -showwithstartautosync");

                // Main returns straight after starting the thread; the foreground sync thread
                // keeps the process running.
                StartAutoSyncCalendarShowUI();
                return;
            }



            if (args.Any(s => s.ToLower().Equals("-forceupdate") || s.ToLower().Equals("/forceupdate")))
            {


                Log.Write.INFO("XPSyncNotes -forceupdate");

                StartSyncCalendarForceUpdate();
                return;
            }

            if (hasCMDLine)
            {
                return;
            }

            bool isEmbedding = false;

            // Registration switches are reached only when none of the earlier switches were given.
            if (args.Any(s => s.ToLower().Equals("-regserver") || s.ToLower().Equals("/regserver")))
            {
                COMHelper.Register(typeof(CAppSync));
                return;
            }
            else if (args.Any(s => s.ToLower().Equals("-unregserver") || s.ToLower().Equals("/unregserver")))
            {
                COMHelper.Unregister(typeof(CAppSync));
                return;
            }

            // Unlike the other switches, only the exact, case-sensitive text "-Embedding" marks a
            // COM launch.
            foreach (string arg in args)
            {
                if (arg.Equals("-Embedding"))
                    isEmbedding = true;
            }

            if (isEmbedding)
            {
                ExeCOMServer.Instance.Run();
            }
            else
            {

                // Without any recognised switch, a UI sync is started.
                StartSyncCalendarShowUI();
            }
        }


        static void StartSyncCalendarForceUpdate()
        {
            try
            {

                Log.Write.INFO("StartSyncCalendarForceUpdate: Start sync");

                // Passes the default flag value with "ForceUpdate" and true for closeWhenFinished.
                System.Threading.Thread syncThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.Instance.StartSync(default(CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags), "ForceUpdate", true)))
                {
                    IsBackground = false
                };
                syncThread.SetApartmentState(System.Threading.ApartmentState.STA);
                syncThread.Start();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", (object)ex));
                if (ex.InnerException != null)
                {
                    Log.Write.ERROR(string.Format("InnerException: {0}", (object)ex.InnerException));
                }
            }
        }


        static void StartSyncCalendarShowUI()
        {
            try
            {

                Log.Write.INFO("StartSyncCalendarShowUI: Start sync");
                
                // Passes "StartModeApplication" with false for closeWhenFinished, so the form
                // stays open after the sync.
                System.Threading.Thread syncThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.Instance.StartSync(default(CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags), "StartModeApplication", false)))
                {
                    IsBackground = false
                };
                syncThread.SetApartmentState(System.Threading.ApartmentState.STA);
                syncThread.Start();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", (object)ex));
                if (ex.InnerException != null)
                {
                    Log.Write.ERROR(string.Format("InnerException: {0}", (object)ex.InnerException));
                }
            }
        }

        static void StartAutoSyncCalendarShowUI()
        {
            try
            {

                Log.Write.INFO("StartAutoSyncCalendarShowUI: Start sync");

                // Differs from StartSyncCalendarShowUI only in passing true for closeWhenFinished.
                System.Threading.Thread syncThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.Instance.StartSync(default(CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags), "StartModeApplication", true)))
                {
                    IsBackground = false
                };
                syncThread.SetApartmentState(System.Threading.ApartmentState.STA);
                syncThread.Start();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", (object)ex));
                if (ex.InnerException != null)
                {
                    Log.Write.ERROR(string.Format("InnerException: {0}", (object)ex.InnerException));
                }
            }
        }

    }
}

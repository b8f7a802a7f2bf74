/*
 * Keeps one lazily created synchronizer that opens the sync form and starts appointment
 * synchronization. StartSync uses the options string and the UI flags to decide whether to start a
 * dedicated STA thread that runs the form's message loop. On the COM path it also fires the
 * started event and starts synchronization. The static helpers for settings and language go
 * through the same singleton and create it on first use.
 */
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Threading;
using System.Windows.Forms;

namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Module synchronizer
    /// </summary>
    internal class ModSync : ModSynchronizerBase
    {
        private static ModSync s_Instance;

        private static readonly object s_lock = new object();

        public static ModSync Instance
        {
            get
            {
                // Double-checked read: an existing instance is returned without locking, and the
                // lock guards only creation, so concurrent first callers share one object.
                ModSync sync = s_Instance;
                if (sync != null) return sync;
                lock (s_lock)
                {
                    if (s_Instance != null) return s_Instance;
                    s_Instance = new ModSync();
                    return s_Instance;
                }
            }
            set
            {
                lock (s_lock)
                {
                    // Only null is handled: it closes the current instance and clears it so the
                    // next read creates a new one; any other assigned value is ignored.
                    if (value == null)
                    {
                        s_Instance.CloseSafe();
                        s_Instance = null;
                    }
                }
            }
        }

        #region Toplevel Methods

        public void StartSync(EnCALBERELGroupWareSyncFlags a_flags, object a_options, bool a_closeWhenFinished)
        {
            // A second call while a sync is running does nothing.
            if (this.IsSyncRunning) return;

            bool start = false;

            try
            {

                Thread T = new Thread(new ThreadStart(RunSyncForm));

                // A foreground thread keeps the process alive while the form is open, and STA is
                // the apartment Windows Forms requires for its message loop.
                T.IsBackground = false;

                T.SetApartmentState(ApartmentState.STA);

                StopRequested = false;

                SyncForm.CloseWhenFinished = a_closeWhenFinished;

               // Convert.ToString turns a null options object into an empty string, so null takes
               // the COM branch. The application start mode only starts the form thread; it
               // neither fires the started event nor starts synchronization here.
               if(Convert.ToString(a_options) == "StartModeApplication")
                {
                    Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " StartSync via Explorer...");
                    start = true;
                    T.Start();
                }
               else
                {
                    Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " StartSync via COM...");
                    if (a_flags == EnCALBERELGroupWareSyncFlags.ShowUI)
                    {
                        start = true;
                        T.Start();
                    }
                    else if (a_flags == EnCALBERELGroupWareSyncFlags.ShowExistingUI)
                    {
                        // The form may belong to the form thread, so its visibility is changed
                        // through Invoke when the call comes from another thread.
                        if (SyncForm.InvokeRequired) SyncForm.Invoke(new MethodInvoker(() => { SyncForm.Visible = true; }));
                        else SyncForm.Visible = true;
                    }
                    else if (a_flags == EnCALBERELGroupWareSyncFlags.NoUI)
                    {
                        if (SyncForm.InvokeRequired) SyncForm.Invoke(new MethodInvoker(() => { SyncForm.Visible = false; }));
                        else SyncForm.Visible = false;
                        // With ShowExistingUI or NoUI no form thread is started, and start stays
                        // false for StartSynchronization.
                        start = false;
                    }

                    Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " ...FireOnStarted begin...");

                    // fire onstarted event
                    FireOnStarted(a_flags, a_options);

                    Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " ...FireOnStarted complete...");

                    // Start synchronization
                    StartSynchronization(a_closeWhenFinished, start);

                    Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " ...SyncForm loaded complete...");
                }

                Logger.INFO("ModSync." + System.Reflection.MethodBase.GetCurrentMethod().Name + " ... done (StartSync)!");
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        #endregion

        #region Connector Methods

        protected void ShowAUPSettings()
        {
            try
            {
                var form = SyncForm;
                // The form is passed as the dialog owner only when it exists; errors are logged as
                // warnings rather than raised.
                if (form != null) _aupClient.ShowAUPSettings(form);
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        }
        #endregion Connector Methods

        /// <summary>
        /// Call this method to open the settings from a different place then the 
        /// synchronization form.
        /// </summary>
        public static void ShowSettings()
        {
            try
            {
                ModSync.Instance.ShowAUPSettings();
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Loads the language from the registry from a different place. 
        /// Method calls <see cref="LoadLanguageFromRegistry"/>.
        /// </summary>
        public static void GetLanguageFromRegistry()
        {
            ModSync.Instance.LoadLanguageFromRegistry();
        }





        [STAThread]
        private static void RunSyncForm()
        {
            try
            {
                // Application.Run blocks this thread until the form closes; after that, the
                // remaining lock count of the COM server is logged.
                Application.Run(ModSync.Instance.SyncForm);

                Logger.INFO("frmSync closed! - Instances open: " + ExeCOMServer.Instance.GetLockCount().ToString());
            }
            catch (Exception e)
            {
                Logger.ERROR(e);

                // give this one more exposure
                if (e.InnerException != null) Log.Write.ERROR($"InnerException: {e.InnerException}");

            }
        }


        
       

        #region Construction


        public ModSync() : base()
        {

        }

        #endregion Construction
    }
}

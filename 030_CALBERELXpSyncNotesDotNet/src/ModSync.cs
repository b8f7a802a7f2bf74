/*
 * Runs one shared synchronizer behind a lazily created singleton and starts a sync in one of
 * several modes, chosen by a string option or by a flag value. Callers go through Instance, then
 * StartSync. StartSync hides the sync form and then either starts the form's message loop on its
 * own STA thread (RunSyncForm), re-shows an existing form, or runs without UI. Runs it starts
 * raise OnStarted before StartSynchronization. A second request while a sync is running, or while
 * the COM server holds more than one lock, is answered only with an OnStopped event. Settings and
 * language loading are static helpers that reach the same singleton.
 */
using System;
using System.Windows.Forms;
using CALBEREL.XpSyncNotesDotNet.COM_Server;

namespace CALBEREL.XpSyncNotesDotNet
{
    internal class ModSync : ModSynchronizerBase
    {
        /// <summary>
        /// Guards creation and teardown of the singleton so both happen under one lock.
        /// </summary>
        private static readonly object s_lock = new object();
        private static ModSync s_Instance;

        public static ModSync Instance
        {
            get
            {
                // The unlocked read into a local lets the common path return without taking the
                // lock; the second check under the lock keeps two racing threads from building two
                // instances.
                ModSync instance = s_Instance;
                if (instance != null)
                    return instance;
                lock (s_lock)
                {
                    if (s_Instance != null)
                        return s_Instance;
                    s_Instance = new ModSync();
                    return s_Instance;
                }
            }
            set
            {
                lock (s_lock)
                {
                    // Assigning any non-null value is ignored; assigning null closes the current
                    // instance with CloseSafe and clears it, so the next get builds a fresh
                    // ModSync.
                    if (value != null)
                        return;
                    s_Instance.CloseSafe();
                    s_Instance = (ModSync)null;
                }
            }
        }

        /// <summary>
        /// The string in a_options is checked first and a_flags only when no option string matches.
        /// For example, Program passes the default flag value with "ForceUpdate", so the
        /// ForceUpdate branch runs whatever the flags are. The method returns true whenever no
        /// exception escapes, even if no branch matched, and false only after a logged exception.
        /// </summary>
        public bool StartSync(CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags a_flags, object a_options, bool closeWhenFinished)
        {
            if (this.IsSyncRunning || ExeCOMServer.Instance.GetLockCount() > 1)
            {
                Log.Write.INFO(string.Format("Sync is already running"));
                // OnStopped is raised with zero counts and no date on a separate thread, so a
                // caller waiting for a stop event still gets one even though no new run starts.
                new System.Threading.Thread((System.Threading.ThreadStart)(() => this.FireOnStopped(0, 0, 0, (DateTime?)null))).Start();
                return true;
            }
            try
            {
                // The stop flag is reset and the form hidden before any branch runs; only
                // ShowExistingUI makes it visible again here.
                this.StopRequested = false;
                this.SyncForm.CloseWhenFinished = closeWhenFinished;
                this.SyncForm.SetVisibleSafe(false);
                if (Convert.ToString(a_options) == "StartModeApplication")
                {
                    ModSynchronizerBase.Logger.INFO(string.Format("StartSync via Explorer, flags={0} ...", (object)a_flags));
                    // Application.Run blocks, so the form gets its own foreground STA thread and
                    // this thread goes on. In this branch no sync is started here; the form's
                    // message loop also keeps the process alive.
                    System.Threading.Thread syncFormThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.RunSyncForm()))
                    {
                        IsBackground = false
                    };
                    syncFormThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    syncFormThread.Start();
                }
                else if (Convert.ToString(a_options) == "ForceUpdate")
                {
                    // ForceUpdate is set before the form thread starts and before
                    // StartSynchronization runs.
                    this.ForceUpdate = true;
                    Log.Write.INFO(string.Format("StartSync via cmd, forcing update."));
                    System.Threading.Thread syncFormThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.RunSyncForm()))
                    {
                        IsBackground = false
                    };
                    syncFormThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    syncFormThread.Start();
                    this.SyncForm.BringToFrontSafe();
                    if (this.SyncForm.Visible)
                    {
                        // Invoke runs SetCaptions on the form's own message-loop thread rather
                        // than on this thread.
                        this.SyncForm.Invoke((MethodInvoker)(() => this.SyncForm.SetCaptions(true, false)));
                    }

                    this.StartSynchronization(closeWhenFinished, true);
                }
                else if (Convert.ToString(a_options) == "ShowWithStartAutoSync")
                {
                    Log.Write.INFO(string.Format("StartSync via COM in UI AutoSyncStart Mode, flags={0} ...", (object)a_flags));

                    System.Threading.Thread syncFormThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.RunSyncForm()))
                    {
                        IsBackground = false
                    };
                    syncFormThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    syncFormThread.Start();
                    this.SyncForm.BringToFrontSafe();
                    if (this.SyncForm.Visible)
                    {
                        this.SyncForm.Invoke((MethodInvoker)(() => this.SyncForm.SetCaptions(true, false)));
                    }

                    Log.Write.INFO("FireOnStarted begin");
                    // OnStarted is raised before StartSynchronization, so listeners hear of the
                    // start before the work begins.
                    this.FireOnStarted(a_flags, a_options);
                    Log.Write.INFO("FireOnStarted complete");


                    this.StartSynchronization(closeWhenFinished, true);

                    Log.Write.INFO("SyncForm loaded complete");
                }
                else if (a_flags == CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.ShowUI)
                {
                    ModSynchronizerBase.Logger.INFO(string.Format("StartSync via COM, flags={0} ...", (object)CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.ShowUI));
                    System.Threading.Thread syncFormThread = new System.Threading.Thread((System.Threading.ThreadStart)(() => ModSync.RunSyncForm()))
                    {
                        IsBackground = false
                    };
                    syncFormThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    syncFormThread.Start();

                    Log.Write.INFO("FireOnStarted begin");
                    this.FireOnStarted(a_flags, a_options);
                    Log.Write.INFO("FireOnStarted complete");

                    this.StartSynchronization(closeWhenFinished, true);
                    ModSynchronizerBase.Logger.INFO("SyncForm loaded complete");
                }
                else if (a_flags == CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.ShowExistingUI)
                {
                    ModSynchronizerBase.Logger.INFO(string.Format("StartSync via COM, flags={0} ...", (object)CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.ShowExistingUI));

                    // Only the existing form is shown and OnStarted raised; no form thread is
                    // started and no synchronization begins.
                    this.SyncForm.SetVisibleSafe(true);

                    Log.Write.INFO("FireOnStarted begin");
                    this.FireOnStarted(a_flags, a_options);
                    Log.Write.INFO("FireOnStarted complete");
                }
                else if (a_flags == CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.NoUI)
                {
                    Log.Write.INFO(string.Format("StartSync via COM, flags={0} ...", (object)CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.NoUI));

                    this.SyncForm.SetVisibleSafe(false);

                    Log.Write.INFO("FireOnStarted begin");
                    this.FireOnStarted(a_flags, a_options);
                    Log.Write.INFO("FireOnStarted complete");

                    // Unlike the other branches that start a sync, this one passes false as the
                    // second argument.
                    this.StartSynchronization(closeWhenFinished, false);

                    Log.Write.INFO("SyncForm loaded complete");
                }
                ModSynchronizerBase.Logger.INFO("... done (StartSync)!");
                // Without UI the form is closed once StartSynchronization returns, and any
                // exception from Close is ignored.
                if (a_flags == CALBEREL.Atlas.XPhoneConnector.EnCALBERELGroupWareSyncFlags.NoUI && !this.SyncForm.IsDisposed)
                {
                    try
                    {
                        this.SyncForm.Close();
                    }
                    catch
                    {
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ModSynchronizerBase.Logger.ERROR(string.Format("Exception: {0}", (object)ex));

            }
            return false;
        }

        /// <summary>
        /// Does nothing when there is no SyncForm; otherwise passes the form to _aupClient.
        /// Failures are only logged as warnings.
        /// </summary>
        protected void ShowAUPSettings()
        {
            try
            {
                if (this.SyncForm == null)
                    return;
                this._aupClient.ShowAUPSettings(this.SyncForm);
            }
            catch (Exception ex)
            {
                ModSynchronizerBase.Logger.WARNING((object)ex);
            }
        }

        /// <summary>
        /// Reaches the singleton, creating it on first use, and logs any exception instead of
        /// letting it escape.
        /// </summary>
        public static void ShowSettings()
        {
            try
            {
                ModSync.Instance.ShowAUPSettings();
            }
            catch (Exception ex)
            {
                ModSynchronizerBase.Logger.ERROR((object)ex);
            }
        }

        public static void GetLanguageFromRegistry()
        {
            ModSync.Instance.LoadLanguageFromRegistry();
        }

        /// <summary>
        /// The STA apartment is set by the callers through SetApartmentState on the thread they
        /// start.
        /// </summary>
        [STAThread]
        private static void RunSyncForm()
        {
            try
            {
                // Blocks until the form closes; the log line after it then reports how many COM
                // locks are still open.
                Application.Run((Form)ModSync.Instance.SyncForm);
                ModSynchronizerBase.Logger.INFO("frmSync closed! - Instances open: " + (object)ExeCOMServer.Instance.GetLockCount());
            }
            catch (Exception ex)
            {
                ModSynchronizerBase.Logger.ERROR((object)ex);
                if (ex.InnerException != null)
                    Log.Write.ERROR(string.Format("InnerException: {0}", (object)ex.InnerException));
            }
        }
    }
}

/*
 * Runs a small sync dialog whose start button toggles between starting and stopping the
 * synchronization held by the ModSync singleton. The caption methods re-localize the title and
 * button texts from ResX, using ModSync.Language. Callers outside the form push progress and label
 * values in through write-only properties. SetCaptions can route each text change through Invoke,
 * partly via ModSync.SyncForm, while SetCaptionsRunning writes the texts directly and so belongs
 * on the thread that owns the controls. Exceptions in the handlers and caption methods are logged,
 * not rethrown.
 */
using System;
using System.Windows.Forms;

namespace CALBEREL.XpSyncNotesDotNet
{
    public partial class frmSync : Form
    {
        #region Variables
        /// <summary>
        /// Passed as the first argument to StartSynchronization; it is set only through
        /// CloseWhenFinished.
        /// </summary>
        private bool _closeWhenFinished;
        /// <summary>
        /// When true, StartSynchronization receives false as its second argument instead of true.
        /// </summary>
        private bool _silent;
        #endregion

        #region Properties
        public int PgbMax { set { pgb_Sync.Maximum = value; } }
        public int PgbMin { set { pgb_Sync.Minimum = value; } }
        /// <summary>
        /// ProgressBar.Value throws outside Minimum..Maximum, so set PgbMin and PgbMax before
        /// PgbValue.
        /// </summary>
        public int PgbValue { set { pgb_Sync.Value = value; } }
        public int PgbStep { set { pgb_Sync.Step = value; } }
        public string LblSync { set { lbl_Sync.Text = value; } }
        public bool CloseWhenFinished { set { _closeWhenFinished = value; } }
        /// <summary>
        /// Each use reads ModSync.Instance afresh, so the form always talks to the current
        /// singleton.
        /// </summary>
        private static ModSync ModSync { get { return ModSync.Instance; } }
        #endregion

        #region Methods
        // safe invoke helper
        private void InvokeSafe(Action fnAction)
        {
            // A null action is ignored instead of throwing.
            if (fnAction == null)
                return;
            // From a worker thread the action is marshalled to the UI thread and run
            // synchronously; on the UI thread it runs directly.
            if (InvokeRequired)
                Invoke(new MethodInvoker(() => { fnAction(); }));
            else
                fnAction();
        }

        // form wurde geladen
        private void FormLoad(object sender, EventArgs e)
        {
            // init is true only when the form is not visible at load time, which makes SetCaptions
            // end on the cancel text.
            InvokeSafe(() => { SetCaptions(true, !Visible); });
        }
        #endregion

        #region Constructor

        public frmSync()
        {
            InitializeComponent();
        }
        #endregion

        #region Click-Events
        private void btn_StartSync_Click(object sender, EventArgs e)
        {
            try
            {
                // A running sync is stopped and the captions are refreshed; otherwise the captions
                // are refreshed, the button gets the cancel text, and the sync starts.
                if (ModSync.IsSyncRunning)
                {
                    ModSync.StopSync(null);
                    Invoke(new MethodInvoker(() =>
                        {
                            SetCaptions(true);
                        }));
                }
                else
                {
                    Invoke(new MethodInvoker(() =>
                        {
                            SetCaptions(true);
                        }));
                    // Puts the cancel text on the button before the sync starts.
                    if (InvokeRequired)
                    {
                        Invoke(new MethodInvoker(() =>
                        {
                            btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                        }));
                    }
                    else
                    {
                        btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                    }
                    if (_silent)
                    {
                        ModSync.StartSynchronization(_closeWhenFinished, false);
                    }
                    else
                    {
                        ModSync.StartSynchronization(_closeWhenFinished, true);                        
                    }
                }
            }
            catch (Exception ex)
            {
                // The whole exception, stack trace included, goes to the log, and the click ends
                // quietly.
                Log.Write.ERROR(string.Format("Exception: {0}", ex));
            }
        }

        /// <summary>
        /// With a_invoke true, the title is set through this form's Invoke and the buttons through
        /// ModSync.SyncForm.Invoke; with false, every text is set directly. init forces the cancel
        /// text after the running or idle choice.
        /// </summary>
        internal void SetCaptions(bool a_invoke, bool init=false)
        {
            try
            {
                // The culture is set first so every ResX lookup below uses ModSync.Language.
                ResX.Culture = ModSync.Language;
                if (a_invoke)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        Text = string.Format("{0} {1}", ResX.RES_ProductName, ResX.RES_CmdStartSyncTip);
                    }));
                    if (ModSync.IsSyncRunning)
                    {
                        ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                        {
                            btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                        }));
                    }
                    else
                    {
                        ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                        {
                            btn_StartSync.Text = ResX.RES_CmdStartSyncExe;
                        }));
                    }
                    ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                    {
                        btn_Settings.Text = ResX.RES_CmdSyncSettings;
                    }));
                    
                }
                else
                {
                    Text = string.Format("{0} {1}", ResX.RES_ProductName, ResX.RES_CmdStartSyncTip);
                    if (ModSync.IsSyncRunning)
                    {
                        btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                    }
                    else
                    {
                        btn_StartSync.Text = ResX.RES_CmdStartSyncExe;
                    }
                    btn_Settings.Text = ResX.RES_CmdSyncSettings;
                }
                // For example, with IsSyncRunning false, the start text set above is replaced here
                // by the cancel text.
                if (init)
                {
                    if (a_invoke)
                    {
                        ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                        {
                            btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                        }));
                    }
                    else
                    {
                        btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                    }
                }
                // Raises the form and repaints at once so the new texts show without waiting for
                // the message loop.
                BringToFront();
                Refresh();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", ex));
            }
        }

        /// <summary>
        /// Takes the running state from ModSync at call time.
        /// </summary>
        internal void SetCaptionsRunning()
        {
            SetCaptionsRunning(ModSync.IsSyncRunning);
        }

        /// <summary>
        /// Same texts as SetCaptions with a_invoke false, but the running state comes from the
        /// caller and no init override applies.
        /// </summary>
        private void SetCaptionsRunning(bool bRunning)
        {
            try
            {
                ResX.Culture = ModSync.Language;
                Text = string.Format("{0} {1}", ResX.RES_ProductName, ResX.RES_CmdStartSyncTip);
                if (bRunning)
                {
                    btn_StartSync.Text = ResX.RES_CmdCancelSyncExe;
                }
                else
                {
                    btn_StartSync.Text = ResX.RES_CmdStartSyncExe;
                }
                btn_Settings.Text = ResX.RES_CmdSyncSettings;
                BringToFront();
                Refresh();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", ex));
            }
        }
        #endregion

        #region Form_Events

        private void frmSync_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void btn_Settings_Click(object sender, EventArgs e)
        {
            try
            {
                // Failures while showing settings are logged so the dialog stays usable.
                ModSync.ShowSettings();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", ex));
            }
        }
        #endregion
    }
}

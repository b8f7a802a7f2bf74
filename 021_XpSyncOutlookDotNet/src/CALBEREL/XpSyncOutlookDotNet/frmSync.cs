/*
 * Runs the synchronization window. The constructor reads the language from the user registry,
 * applies it to the resource strings and sets the captions. The start button either starts or
 * stops the sync in ModSync. Closing the window while a sync runs hides it and stops the sync
 * instead. The Pgb and LblSync setters let other code drive the progress bar and the status label.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ClientConfig;
using Microsoft.Win32;


namespace CALBEREL.XpSyncOutlookDotNet
{
    public partial class frmSync : Form
    {
        /// <summary>
        /// Passed to ModSync.StartSyncronization when the user starts a sync; it stays false until
        /// CloseWhenFinished is set.
        /// </summary>
        private bool _closeWhenFinished;

        #region Interface


        public int PgbMax
        {
            set { pgb_Sync.Maximum = value; }
        }

        public int PgbMin
        {
            set { pgb_Sync.Minimum = value; }
        }

        public int PgbValue
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
            // set PgbMin and PgbMax before this.
            set { pgb_Sync.Value = value; }
        }

        public int PgbStep
        {
            set { pgb_Sync.Step = value; }
        }

        public string LblSync
        {
            set { lbl_Sync.Text = value; }
        }

        public bool CloseWhenFinished
        {
            set { _closeWhenFinished = value; }
        }

        #endregion

        #region Construction

        private void FormLoad(object sender, EventArgs e)
        {
            ModSync.ConnectionStart();
        }

        private string _moduleName = nameof(frmSync);

        public frmSync()
        {
            InitializeComponent();

            // Must run before the captions are set, so ModSync.Language already holds the registry
            // language; it sits outside the try below, so its exceptions leave the constructor.
            GetLanguageFromRegistry();

            try
            {
                Text = $"{ResX.RES_ProductName} {ResX.RES_CmdStartSyncTip}";
                // Passing false sets the controls directly, because Invoke needs a window handle
                // and the constructor runs before one is created.
                SetCaptions(false);
            }
            catch (Exception e)
            {
                Log.Write.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} {e}");
            }
        }

        #endregion

        #region Actions
        internal void ConnectionStart()
        {
            ModSync.ConnectionStart();
        }

        private void btn_StartSync_Click(object sender, EventArgs e)
        {
            try
            {
                // One button serves both ways: a running sync is stopped, otherwise a sync is
                // started. In each branch, SetCaptions reads IsSyncRunning at the moment it runs.
                if (ModSync.IsSyncRunning)
                {
                    ModSync.StopSync(null);
                    SetCaptions();
                }
                else
                {
                    SetCaptions();
                    ModSync.StartSyncronization(_closeWhenFinished, true);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} {ex}"); ;
            }
        }

        internal void SetCaptions(bool a_invoke = true)
        {
            // The culture is reapplied on every call, so a language changed in ModSync takes
            // effect before any resource string is read.
            ResX.Culture = ModSync.Language;

            Text = $"{ResX.RES_ProductName} {ResX.RES_CmdStartSyncTip}";

            try
            {
              
                // With a_invoke set, the control updates go through Invoke and so run on the
                // form's UI thread; callers on other threads use this path.
                if (a_invoke)
                {
                    if (ModSync.IsSyncRunning)
                    {
                        Invoke(new MethodInvoker(() => { btn_StartSync.Text = ResX.RES_CmdCancelSyncExe; }));
                    }
                    else
                    {
                        Invoke(new MethodInvoker(() => { btn_StartSync.Text = ResX.RES_CmdStartSyncExe; }));
                    }

                    Invoke(new MethodInvoker(() => { btn_Settings.Text = ResX.RES_CmdSyncSettings; }));
                }
                else
                {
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
            }
            catch (Exception e)
            {
                Log.Write.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {e}");
            }
        }

        private void frmSync_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A running sync keeps the form alive: it is hidden, the close is cancelled and a
                // stop is requested.
                if (ModSync.IsSyncRunning == true)
                {
                    Hide();
                    e.Cancel = true;
                    ModSync.StopSync(null);
                }
                else
                {
                    // Raises FireOnStopped on its own thread, with -1 for the three numeric
                    // arguments and null, so the close does not wait for the handlers; then it
                    // closes the client connection if one exists.
                    Thread thr = new Thread(() => ModSync.FireOnStopped(-1, -1, -1, null));
                    thr.Start();
                    if (ModSync.ClientConnector != null) { ModSync.ClientConnector.Close(""); ; }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {ex}"); ;
            }
        }

        /// <summary>
        /// btn_Settings starts hidden in the designer; it is public so other code can show it.
        /// </summary>
        private void btn_Settings_Click(object sender, EventArgs e)
        {
            try
            {
                ModSync.ShowSettings();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {ex}"); ;
            }
        }

        #endregion

        #region Language

        private void GetLanguageFromRegistry()
        {
            string strRegistry          = "";
            // The Wow6432Node key is tried first; the plain key is read only when the first gave
            // null or an empty string.
            if (CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\Wow6432Node\CALBEREL\XPhone50\Localization\LangID", "LangID") != null)
            {
                strRegistry = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\Wow6432Node\CALBEREL\XPhone50\Localization\LangID", "LangID").ToString();
            }
            if (string.IsNullOrEmpty(strRegistry)) 
            {
                if (CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\CALBEREL\XPhone50\Localization\LangID", "LangID") != null)
            {
                strRegistry = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\CALBEREL\XPhone50\Localization\LangID", "LangID").ToString();
            }
            }
            if (!String.IsNullOrEmpty(strRegistry))
            {
                // The value is parsed as a numeric culture ID, so "1033" becomes new
                // CultureInfo(1033). A non-numeric value makes Convert.ToInt32 throw. If both keys
                // are empty, the language stays unchanged.
                ModSync.Language = new CultureInfo(Convert.ToInt32(strRegistry));
                ResX.Culture = ModSync.Language;
            }
        }

        #endregion
    }
}

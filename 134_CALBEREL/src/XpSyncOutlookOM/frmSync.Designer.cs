using System;
using System.Windows.Forms;

namespace CALBEREL.XpSyncOutlookOM
{
    public class frmSync : System.Windows.Forms.Form
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose( bool disposing)
        {
            if ( disposing && ( components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSync));
            this.btn_StartSync = new System.Windows.Forms.Button();
            this.btn_Settings = new System.Windows.Forms.Button();
            this.pgb_Sync = new System.Windows.Forms.ProgressBar();
            this.lbl_Sync = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_StartSync
            // 
            this.btn_StartSync.Location = new System.Drawing.Point(6, 12);
            this.btn_StartSync.Name = "btn_StartSync";
            this.btn_StartSync.Size = new System.Drawing.Size(200, 26);
            this.btn_StartSync.TabIndex = 0;
            this.btn_StartSync.Text = "Start appointment synchronization";
            this.btn_StartSync.UseVisualStyleBackColor = true;
            this.btn_StartSync.Click += new System.EventHandler(this.btn_StartSync_Click);
            // 
            // btn_Settings
            // 
            this.btn_Settings.Location = new System.Drawing.Point(212, 12);
            this.btn_Settings.Name = "btn_Settings";
            this.btn_Settings.Size = new System.Drawing.Size(80, 26);
            this.btn_Settings.TabIndex = 1;
            this.btn_Settings.Text = "Einstellungen";
            this.btn_Settings.UseVisualStyleBackColor = true;
            this.btn_Settings.Visible = false;
            this.btn_Settings.Click += new System.EventHandler(this.btn_Settings_Click);
            // 
            // pgb_Sync
            // 
            this.pgb_Sync.Location = new System.Drawing.Point(6, 48);
            this.pgb_Sync.Name = "pgb_Sync";
            this.pgb_Sync.Size = new System.Drawing.Size(286, 19);
            this.pgb_Sync.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pgb_Sync.TabIndex = 3;
            // 
            // lbl_Sync
            // 
            this.lbl_Sync.Location = new System.Drawing.Point(6, 76);
            this.lbl_Sync.Name = "lbl_Sync";
            this.lbl_Sync.Size = new System.Drawing.Size(286, 23);
            this.lbl_Sync.TabIndex = 4;
            // 
            // frmSync
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 102);
            this.Controls.Add(this.lbl_Sync);
            this.Controls.Add(this.pgb_Sync);
            this.Controls.Add(this.btn_Settings);
            this.Controls.Add(this.btn_StartSync);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 105);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSync";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "XPhone Calendar Sync";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSync_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btn_StartSync;
        private System.Windows.Forms.ProgressBar pgb_Sync;
        private System.Windows.Forms.Label lbl_Sync;
        public System.Windows.Forms.Button btn_Settings;

        /// <summary>
        /// Maximal zulässiger Wert des ProgressBar-Controls.
        /// </summary>
        public int PgbMax
        {
            get { return pgb_Sync.Maximum; }
            set { pgb_Sync.Maximum = value; }
        }

        /// <summary>
        /// Minimal zulässiger Wert des ProgressBar-Controls.
        /// </summary>
        public int PgbMin
        {
            get { return pgb_Sync.Minimum; }
            set { pgb_Sync.Minimum = value; }
        }

        /// <summary>
        /// Aktueller Wert des ProgressBar-Controls.
        /// </summary>
        public int PgbValue
        {
            get { return (pgb_Sync.Value); }
            set { pgb_Sync.Value = Math.Min( value, pgb_Sync.Maximum); }
        }

        /// <summary>
        /// Schrittweite bei Aufruf der ProgressBar-Methode 'PerformStep()'.
        /// </summary>
        public int PgbStep
        {
            get { return pgb_Sync.Step; }
            set { pgb_Sync.Step = value; }
        }

        /// <summary>
        /// Mit diesem Property kann der Label-Control-Text gesetzt werden.
        /// </summary>
        public string LblSync
        {
            set { lbl_Sync.Text = value; }
        }

        /// <summary>
        /// Ist dieses Kennzeichen gesetzt, wird nach Beendigung des Downloads der
        /// Download-Dialog geschlossen.
        /// </summary>
        public bool CloseWhenFinished
        {
            set { _closeWhenFinished = value; }
        }

        private bool _closeWhenFinished = false;

        private static ModSync ModSync { get { return ModSync.Instance; } }

        private void FormLoad(object sender, EventArgs e)
        {

        }

        #region Construction
        
        private readonly string _moduleName = "frmSync";

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public frmSync()
        {
            InitializeComponent();

            try
            {
                this.Text = String.Format("{0} {1}", ResX.RES_ProductName, ResX.RES_CmdStartSyncTip);

                SetCaptions(false);

            }
            catch (Exception exc)
            {
                Log.Write.ERROR(String.Format("{0}.{1} {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, exc));
            }

        }

        #endregion Construction
        

        private void btn_StartSync_Click(object sender, EventArgs e)
        {
            try
            {
                if (ModSync.IsSyncRunning)
                {
                    ModSync.StopSync(null);
                    SetCaptions(true);
                }
                else
                {
                    SetCaptions(true);
                    ModSync.StartSynchronization(_closeWhenFinished, true);
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(String.Format("{0}.{1} {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, exc));
            }
        }

        internal void SetCaptions(bool a_invoke)
        {
            ResX.Culture = ModSync.Language;

            this.Text = String.Format("{0} {1}", ResX.RES_ProductName, ResX.RES_CmdStartSyncTip);

            try
            {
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
            catch (Exception exc)
            {
                Log.Write.ERROR(String.Format("{0}.{1} ERR {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, exc));
            }
        }

        private void frmSync_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (ModSync.IsSyncRunning)
                {
                    this.Hide();
                    e.Cancel = true;
                    ModSync.StopSync(null);
                }
                else
                {
                    System.Threading.Thread t = new System.Threading.Thread(() => ModSync.FireOnStopped(-1, -1, -1, null));
                    t.Start();
                    ModSync.CloseConnection();
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(String.Format("{0}.{1} ERR {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, exc));
            }
        }

        private void btn_Settings_Click(object sender, EventArgs e)
        {
            try
            {
                ModSync.ShowSettings();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(String.Format("{0}.{1} ERR {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, exc));
            }
        }
    }
}

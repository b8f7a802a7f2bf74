namespace CALBEREL.XpSyncOutlookDotNet
{
    partial class frmSync
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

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
    }
}

using System.Windows.Forms;

namespace CALBEREL.XpSyncNotesDotNet
{
    partial class frmSync
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btn_StartSync;
        private ProgressBar pgb_Sync;
        private Label lbl_Sync;
        public Button btn_Settings;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.btn_StartSync.Size = new System.Drawing.Size(233, 26);
            this.btn_StartSync.TabIndex = 0;
            this.btn_StartSync.Text = "Start Sync";
            this.btn_StartSync.UseVisualStyleBackColor = true;
            this.btn_StartSync.Click += new System.EventHandler(this.btn_StartSync_Click);
            // 
            // btn_Settings
            // 
            this.btn_Settings.Location = new System.Drawing.Point(245, 12);
            this.btn_Settings.Name = "btn_Settings";
            this.btn_Settings.Size = new System.Drawing.Size(90, 26);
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
            this.pgb_Sync.Size = new System.Drawing.Size(329, 19);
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
            this.ClientSize = new System.Drawing.Size(342, 102);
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
            this.Load += new System.EventHandler(this.FormLoad);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

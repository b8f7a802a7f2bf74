namespace AddinOutlookApp.Sync
{
    partial class frmStartUp
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblInfo1;
        private System.Windows.Forms.Label lblInfo2;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkDoNotShowAgain;
        private System.Windows.Forms.PictureBox pctSyncIcon;
        private System.Windows.Forms.LinkLabel llblClick2ShowSettings;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.lblInfo2 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDoNotShowAgain = new System.Windows.Forms.CheckBox();
            this.pctSyncIcon = new System.Windows.Forms.PictureBox();
            this.llblClick2ShowSettings = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pctSyncIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(13, 13);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(326, 59);
            this.lblInfo1.TabIndex = 0;
            this.lblInfo1.Text = "XPhone CTI Team kann automatisch Ihre Termine aus Outlook\r\nübernehmen und Präsenzp" +
    "rofile zeitgesteuert aktivieren";
            // 
            // lblInfo2
            // 
            this.lblInfo2.Location = new System.Drawing.Point(13, 93);
            this.lblInfo2.Name = "lblInfo2";
            this.lblInfo2.Size = new System.Drawing.Size(288, 62);
            this.lblInfo2.TabIndex = 1;
            this.lblInfo2.Text = "Die Funktion kann zu einem späteren Zeitpunkt\r\nüber die Outlook-Symbolleiste oder d" +
    "ie \r\nEigenschaften von XPhone CTI Team konfiguriert\r\nwerden.";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(13, 158);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(326, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(1, 187);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(352, 13);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // chkDoNotShowAgain
            // 
            this.chkDoNotShowAgain.AutoSize = true;
            this.chkDoNotShowAgain.Checked = true;
            this.chkDoNotShowAgain.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDoNotShowAgain.Location = new System.Drawing.Point(13, 206);
            this.chkDoNotShowAgain.Name = "chkDoNotShowAgain";
            this.chkDoNotShowAgain.Size = new System.Drawing.Size(195, 17);
            this.chkDoNotShowAgain.TabIndex = 4;
            this.chkDoNotShowAgain.Text = "Diese Meldung nicht mehr anzeigen";
            this.chkDoNotShowAgain.UseVisualStyleBackColor = true;
            // 
            // pctSyncIcon
            // 
            this.pctSyncIcon.Location = new System.Drawing.Point(307, 93);
            this.pctSyncIcon.Name = "pctSyncIcon";
            this.pctSyncIcon.Size = new System.Drawing.Size(32, 32);
            this.pctSyncIcon.TabIndex = 5;
            this.pctSyncIcon.TabStop = false;
            // 
            // llblClick2ShowSettings
            // 
            this.llblClick2ShowSettings.AutoSize = true;
            this.llblClick2ShowSettings.Location = new System.Drawing.Point(13, 61);
            this.llblClick2ShowSettings.Name = "llblClick2ShowSettings";
            this.llblClick2ShowSettings.Size = new System.Drawing.Size(228, 13);
            this.llblClick2ShowSettings.TabIndex = 6;
            this.llblClick2ShowSettings.TabStop = true;
            this.llblClick2ShowSettings.Text = "Hier klicken für Konfiguration Kalenderabgleich";
            this.llblClick2ShowSettings.Click += new System.EventHandler(this.llblClick2ShowSettings_Click);
            // 
            // frmStartUp
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 230);
            this.Controls.Add(this.llblClick2ShowSettings);
            this.Controls.Add(this.pctSyncIcon);
            this.Controls.Add(this.chkDoNotShowAgain);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblInfo2);
            this.Controls.Add(this.lblInfo1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmStartUp";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Präsenz-Einstellungen";
            ((System.ComponentModel.ISupportInitialize)(this.pctSyncIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

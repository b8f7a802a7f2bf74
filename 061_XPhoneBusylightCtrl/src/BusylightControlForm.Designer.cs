namespace XPhoneBusylightCtrl
{
    partial class BusylightControlForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BusylightControlForm));
            this.txtBLVersion = new System.Windows.Forms.TextBox();
            this.cbPatterns = new System.Windows.Forms.ComboBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.cbSound = new System.Windows.Forms.ComboBox();
            this.cbVol = new System.Windows.Forms.ComboBox();
            this.txtSnd = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtBLVersion
            // 
            this.txtBLVersion.Location = new System.Drawing.Point(22, 41);
            this.txtBLVersion.Multiline = true;
            this.txtBLVersion.Name = "txtBLVersion";
            this.txtBLVersion.ReadOnly = true;
            this.txtBLVersion.Size = new System.Drawing.Size(237, 48);
            this.txtBLVersion.TabIndex = 2;
            // 
            // cbPatterns
            // 
            this.cbPatterns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPatterns.FormattingEnabled = true;
            this.cbPatterns.Items.AddRange(new object[] {
            "unchanged",
            "off",
            "red",
            "yellow",
            "green",
            "blue",
            "bl_red",
            "bl_yellow",
            "flash_green",
            "flash_yellow",
            "flash_blue"});
            this.cbPatterns.Location = new System.Drawing.Point(22, 104);
            this.cbPatterns.Name = "cbPatterns";
            this.cbPatterns.Size = new System.Drawing.Size(236, 21);
            this.cbPatterns.TabIndex = 1;
            this.cbPatterns.SelectionChangeCommitted += new System.EventHandler(this.BusylightControlForm_CbPatternChanged);
            // 
            // textBox3
            // 
            this.textBox3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox3.Location = new System.Drawing.Point(24, 18);
            this.textBox3.Name = "textBox3";
            this.textBox3.ReadOnly = true;
            this.textBox3.Size = new System.Drawing.Size(118, 13);
            this.textBox3.TabIndex = 4;
            this.textBox3.Text = "Version";
            // 
            // cbSound
            // 
            this.cbSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSound.FormattingEnabled = true;
            this.cbSound.Items.AddRange(new object[] {
            "FairyTale",
            "Funky",
            "IM1",
            "IM2",
            "KuandoTrain",
            "OpenOffice",
            "Quiet",
            "TelephoneNordic",
            "TelephoneOriginal",
            "TelephonePickMeUp"});
            this.cbSound.Location = new System.Drawing.Point(81, 141);
            this.cbSound.Name = "cbSound";
            this.cbSound.Size = new System.Drawing.Size(121, 21);
            this.cbSound.TabIndex = 2;
            // 
            // cbVol
            // 
            this.cbVol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVol.FormattingEnabled = true;
            this.cbVol.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4"});
            this.cbVol.Location = new System.Drawing.Point(213, 141);
            this.cbVol.Name = "cbVol";
            this.cbVol.Size = new System.Drawing.Size(46, 21);
            this.cbVol.TabIndex = 3;
            // 
            // txtSnd
            // 
            this.txtSnd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSnd.Location = new System.Drawing.Point(22, 145);
            this.txtSnd.Name = "txtSnd";
            this.txtSnd.ReadOnly = true;
            this.txtSnd.Size = new System.Drawing.Size(49, 13);
            this.txtSnd.TabIndex = 7;
            this.txtSnd.Text = "Snd & Vol";
            // 
            // BusylightControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 175);
            this.Controls.Add(this.txtSnd);
            this.Controls.Add(this.cbVol);
            this.Controls.Add(this.cbSound);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.cbPatterns);
            this.Controls.Add(this.txtBLVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BusylightControlForm";
            this.ShowInTaskbar = false;
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.BusylightControlForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox txtBLVersion;
        private System.Windows.Forms.ComboBox cbPatterns;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.ComboBox cbSound;
        private System.Windows.Forms.ComboBox cbVol;
        private System.Windows.Forms.TextBox txtSnd;
    }
}

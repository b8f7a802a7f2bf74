namespace CALBEREL.XpSmsDialog
{
    partial class FormRecipient
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRecipient));
            this.groupBoxRecipients = new System.Windows.Forms.GroupBox();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxExRecipientPhone = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientSalutation = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientSurname = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientFirstname = new CALBEREL.XpGUI.TextBoxEx();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxRecipients.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxRecipients
            // 
            this.groupBoxRecipients.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxRecipients.Controls.Add(this.buttonAccept);
            this.groupBoxRecipients.Controls.Add(this.buttonCancel);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientPhone);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientSalutation);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientSurname);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientFirstname);
            this.groupBoxRecipients.Location = new System.Drawing.Point(15, 16);
            this.groupBoxRecipients.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxRecipients.Name = "groupBoxRecipients";
            this.groupBoxRecipients.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxRecipients.Size = new System.Drawing.Size(482, 160);
            this.groupBoxRecipients.TabIndex = 1000;
            this.groupBoxRecipients.TabStop = false;
            this.groupBoxRecipients.Text = "Empfänger bearbeiten";
            // 
            // buttonAccept
            // 
            this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonAccept.Location = new System.Drawing.Point(140, 96);
            this.buttonAccept.Margin = new System.Windows.Forms.Padding(4);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(165, 38);
            this.buttonAccept.TabIndex = 1005;
            this.buttonAccept.Text = "&Übernehmen";
            this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new System.EventHandler(this.buttonAccept_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(310, 96);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(165, 38);
            this.buttonCancel.TabIndex = 1006;
            this.buttonCancel.Text = "&Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxExRecipientPhone
            // 
            this.textBoxExRecipientPhone.Hint = "Fax";
            this.textBoxExRecipientPhone.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientPhone.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientPhone.Location = new System.Drawing.Point(9, 26);
            this.textBoxExRecipientPhone.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxExRecipientPhone.MaxLength = 32;
            this.textBoxExRecipientPhone.Name = "textBoxExRecipientPhone";
            this.textBoxExRecipientPhone.Size = new System.Drawing.Size(186, 22);
            this.textBoxExRecipientPhone.TabIndex = 1001;
            this.textBoxExRecipientPhone.TextFormatted = "";
            // 
            // textBoxExRecipientSalutation
            // 
            this.textBoxExRecipientSalutation.Hint = "Anrede";
            this.textBoxExRecipientSalutation.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientSalutation.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientSalutation.Location = new System.Drawing.Point(9, 61);
            this.textBoxExRecipientSalutation.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxExRecipientSalutation.MaxLength = 64;
            this.textBoxExRecipientSalutation.Name = "textBoxExRecipientSalutation";
            this.textBoxExRecipientSalutation.Size = new System.Drawing.Size(124, 22);
            this.textBoxExRecipientSalutation.TabIndex = 1002;
            this.textBoxExRecipientSalutation.TextFormatted = "";
            // 
            // textBoxExRecipientSurname
            // 
            this.textBoxExRecipientSurname.Hint = "Nachname";
            this.textBoxExRecipientSurname.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientSurname.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientSurname.Location = new System.Drawing.Point(311, 61);
            this.textBoxExRecipientSurname.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxExRecipientSurname.MaxLength = 64;
            this.textBoxExRecipientSurname.Name = "textBoxExRecipientSurname";
            this.textBoxExRecipientSurname.Size = new System.Drawing.Size(162, 22);
            this.textBoxExRecipientSurname.TabIndex = 1004;
            this.textBoxExRecipientSurname.TextFormatted = "";
            // 
            // textBoxExRecipientFirstname
            // 
            this.textBoxExRecipientFirstname.Hint = "Vorname";
            this.textBoxExRecipientFirstname.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientFirstname.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientFirstname.Location = new System.Drawing.Point(141, 61);
            this.textBoxExRecipientFirstname.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxExRecipientFirstname.MaxLength = 64;
            this.textBoxExRecipientFirstname.Name = "textBoxExRecipientFirstname";
            this.textBoxExRecipientFirstname.Size = new System.Drawing.Size(162, 22);
            this.textBoxExRecipientFirstname.TabIndex = 1003;
            this.textBoxExRecipientFirstname.TextFormatted = "";
            // 
            // FormRecipient
            // 
            this.AcceptButton = this.buttonAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(512, 178);
            this.Controls.Add(this.groupBoxRecipients);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRecipient";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "XPhone SMS";
            this.Shown += new System.EventHandler(this.FormRecipient_Shown);
            this.groupBoxRecipients.ResumeLayout(false);
            this.groupBoxRecipients.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxRecipients;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientPhone;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientSalutation;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientSurname;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientFirstname;
        private System.Windows.Forms.Button buttonAccept;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ToolTip toolTip;
    }
}

namespace CALBEREL.XpFaxDialog
{
    partial class FormRecipient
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRecipient));
            this.groupBoxRecipients = new System.Windows.Forms.GroupBox();
            this.textBoxExRecipientPhone = new CALBEREL.XpGUI.TextBoxEx();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxExRecipientEMail = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientFax = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientDepartment = new CALBEREL.XpGUI.TextBoxEx();
            this.textBoxExRecipientCompany = new CALBEREL.XpGUI.TextBoxEx();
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
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientPhone);
            this.groupBoxRecipients.Controls.Add(this.buttonAccept);
            this.groupBoxRecipients.Controls.Add(this.buttonCancel);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientEMail);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientFax);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientDepartment);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientCompany);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientSalutation);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientSurname);
            this.groupBoxRecipients.Controls.Add(this.textBoxExRecipientFirstname);
            this.groupBoxRecipients.Location = new System.Drawing.Point(12, 13);
            this.groupBoxRecipients.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBoxRecipients.Name = "groupBoxRecipients";
            this.groupBoxRecipients.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBoxRecipients.Size = new System.Drawing.Size(387, 226);
            this.groupBoxRecipients.TabIndex = 1000;
            this.groupBoxRecipients.TabStop = false;
            this.groupBoxRecipients.Text = "Empfänger bearbeiten";
            // 
            // textBoxExRecipientPhone
            // 
            this.textBoxExRecipientPhone.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientPhone.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientPhone.Location = new System.Drawing.Point(7, 49);
            this.textBoxExRecipientPhone.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientPhone.MaxLength = 32;
            this.textBoxExRecipientPhone.Name = "textBoxExRecipientPhone";
            this.textBoxExRecipientPhone.Size = new System.Drawing.Size(150, 20);
            this.textBoxExRecipientPhone.TabIndex = 1002;
            this.textBoxExRecipientPhone.TextFormatted = "";
            // 
            // buttonAccept
            // 
            this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonAccept.Location = new System.Drawing.Point(112, 189);
            this.buttonAccept.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(132, 30);
            this.buttonAccept.TabIndex = 1009;
            this.buttonAccept.Text = "&Übernehmen";
            this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new System.EventHandler(this.buttonAccept_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(248, 189);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(132, 30);
            this.buttonCancel.TabIndex = 1010;
            this.buttonCancel.Text = "&Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxExRecipientEMail
            // 
            this.textBoxExRecipientEMail.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientEMail.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientEMail.Location = new System.Drawing.Point(7, 161);
            this.textBoxExRecipientEMail.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientEMail.Name = "textBoxExRecipientEMail";
            this.textBoxExRecipientEMail.Size = new System.Drawing.Size(372, 20);
            this.textBoxExRecipientEMail.TabIndex = 1008;
            this.textBoxExRecipientEMail.TextFormatted = "";
            // 
            // textBoxExRecipientFax
            // 
            this.textBoxExRecipientFax.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientFax.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientFax.Location = new System.Drawing.Point(7, 21);
            this.textBoxExRecipientFax.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientFax.MaxLength = 32;
            this.textBoxExRecipientFax.Name = "textBoxExRecipientFax";
            this.textBoxExRecipientFax.Size = new System.Drawing.Size(150, 20);
            this.textBoxExRecipientFax.TabIndex = 1001;
            this.textBoxExRecipientFax.TextFormatted = "";
            // 
            // textBoxExRecipientDepartment
            // 
            this.textBoxExRecipientDepartment.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientDepartment.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientDepartment.Location = new System.Drawing.Point(7, 133);
            this.textBoxExRecipientDepartment.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientDepartment.Name = "textBoxExRecipientDepartment";
            this.textBoxExRecipientDepartment.Size = new System.Drawing.Size(372, 20);
            this.textBoxExRecipientDepartment.TabIndex = 1007;
            this.textBoxExRecipientDepartment.TextFormatted = "";
            // 
            // textBoxExRecipientCompany
            // 
            this.textBoxExRecipientCompany.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientCompany.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientCompany.Location = new System.Drawing.Point(7, 105);
            this.textBoxExRecipientCompany.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientCompany.Name = "textBoxExRecipientCompany";
            this.textBoxExRecipientCompany.Size = new System.Drawing.Size(372, 20);
            this.textBoxExRecipientCompany.TabIndex = 1006;
            this.textBoxExRecipientCompany.TextFormatted = "";
            // 
            // textBoxExRecipientSalutation
            // 
            this.textBoxExRecipientSalutation.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientSalutation.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientSalutation.Location = new System.Drawing.Point(7, 77);
            this.textBoxExRecipientSalutation.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientSalutation.MaxLength = 64;
            this.textBoxExRecipientSalutation.Name = "textBoxExRecipientSalutation";
            this.textBoxExRecipientSalutation.Size = new System.Drawing.Size(100, 20);
            this.textBoxExRecipientSalutation.TabIndex = 1003;
            this.textBoxExRecipientSalutation.TextFormatted = "";
            // 
            // textBoxExRecipientSurname
            // 
            this.textBoxExRecipientSurname.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientSurname.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientSurname.Location = new System.Drawing.Point(249, 77);
            this.textBoxExRecipientSurname.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientSurname.MaxLength = 64;
            this.textBoxExRecipientSurname.Name = "textBoxExRecipientSurname";
            this.textBoxExRecipientSurname.Size = new System.Drawing.Size(130, 20);
            this.textBoxExRecipientSurname.TabIndex = 1005;
            this.textBoxExRecipientSurname.TextFormatted = "";
            // 
            // textBoxExRecipientFirstname
            // 
            this.textBoxExRecipientFirstname.HintFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxExRecipientFirstname.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxExRecipientFirstname.Location = new System.Drawing.Point(113, 77);
            this.textBoxExRecipientFirstname.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxExRecipientFirstname.MaxLength = 64;
            this.textBoxExRecipientFirstname.Name = "textBoxExRecipientFirstname";
            this.textBoxExRecipientFirstname.Size = new System.Drawing.Size(130, 20);
            this.textBoxExRecipientFirstname.TabIndex = 1004;
            this.textBoxExRecipientFirstname.TextFormatted = "";
            // 
            // FormRecipient
            // 
            this.AcceptButton = this.buttonAccept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(412, 251);
            this.Controls.Add(this.groupBoxRecipients);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRecipient";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "XPhone Fax";
            this.Shown += new System.EventHandler(this.FormRecipient_Shown);
            this.groupBoxRecipients.ResumeLayout(false);
            this.groupBoxRecipients.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBoxRecipients;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientFax;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientDepartment;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientCompany;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientSalutation;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientSurname;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientFirstname;
        private System.Windows.Forms.Button buttonAccept;
        private System.Windows.Forms.Button buttonCancel;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientEMail;
        private CALBEREL.XpGUI.TextBoxEx textBoxExRecipientPhone;
        private System.Windows.Forms.ToolTip toolTip;
    }
}

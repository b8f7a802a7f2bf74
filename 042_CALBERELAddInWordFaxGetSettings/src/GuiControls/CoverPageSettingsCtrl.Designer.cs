#pragma warning disable 1591

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    partial class CoverPageSettingsCtrl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblMessage = new System.Windows.Forms.Label();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblTelephoneNumber = new System.Windows.Forms.Label();
            this.lblDepartment = new System.Windows.Forms.Label();
            this.lblLastname = new System.Windows.Forms.Label();
            this.lblFirstName = new System.Windows.Forms.Label();
            this.lblCompany = new System.Windows.Forms.Label();
            this.textMessage = new CALBEREL.XpGUI.TextBoxEx();
            this.comboZoom = new System.Windows.Forms.ComboBox();
            this.picZoom = new System.Windows.Forms.PictureBox();
            this.textControl = new System.Windows.Forms.TextBox();
            this.labelNoPreview = new System.Windows.Forms.Label();
            this.tableSelectCoverPage = new System.Windows.Forms.TableLayoutPanel();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.cmbCoverPages = new System.Windows.Forms.ComboBox();
            this.buttonShowPreview = new System.Windows.Forms.Button();
            this.openCoverPageDialog = new System.Windows.Forms.OpenFileDialog();
            this.fieldTelephoneNumber = new CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls.FieldNameComboBox();
            this.fieldDepartment = new CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls.FieldNameComboBox();
            this.fieldCompany = new CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls.FieldNameComboBox();
            this.fieldLastname = new CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls.FieldNameComboBox();
            this.fieldFirstname = new CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls.FieldNameComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZoom)).BeginInit();
            this.tableSelectCoverPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.errorProvider.SetError(this.lblMessage, "1");
            this.lblMessage.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(3, 158);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(71, 17);
            this.lblMessage.TabIndex = 7;
            this.lblMessage.Text = "_Nachricht:";
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(0, 41);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
            this.splitContainer.Panel1.Controls.Add(this.textMessage);
            this.splitContainer.Panel1.Controls.Add(this.lblMessage);
            this.splitContainer.Panel1MinSize = 100;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.comboZoom);
            this.splitContainer.Panel2.Controls.Add(this.picZoom);
            this.splitContainer.Panel2.Controls.Add(this.textControl);
            this.splitContainer.Panel2.Controls.Add(this.labelNoPreview);
            this.splitContainer.Panel2.Resize += new System.EventHandler(this.splitContainer_Panel2_Resize);
            this.splitContainer.Size = new System.Drawing.Size(619, 334);
            this.splitContainer.SplitterDistance = 356;
            this.splitContainer.TabIndex = 1;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.fieldTelephoneNumber, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.fieldDepartment, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.fieldCompany, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.fieldLastname, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.lblTelephoneNumber, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.lblDepartment, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.lblLastname, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.fieldFirstname, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.lblFirstName, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblCompany, 0, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(350, 152);
            this.tableLayoutPanel.TabIndex = 109;
            // 
            // lblTelephoneNumber
            // 
            this.lblTelephoneNumber.AutoSize = true;
            this.lblTelephoneNumber.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTelephoneNumber.Location = new System.Drawing.Point(3, 120);
            this.lblTelephoneNumber.Name = "lblTelephoneNumber";
            this.lblTelephoneNumber.Size = new System.Drawing.Size(110, 17);
            this.lblTelephoneNumber.TabIndex = 10;
            this.lblTelephoneNumber.Text = "[Telefonnummer:]";
            this.lblTelephoneNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDepartment
            // 
            this.lblDepartment.AutoSize = true;
            this.lblDepartment.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDepartment.Location = new System.Drawing.Point(3, 90);
            this.lblDepartment.Name = "lblDepartment";
            this.lblDepartment.Size = new System.Drawing.Size(74, 17);
            this.lblDepartment.TabIndex = 8;
            this.lblDepartment.Text = "[Abteilung:]";
            this.lblDepartment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLastname
            // 
            this.lblLastname.AutoSize = true;
            this.lblLastname.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastname.Location = new System.Drawing.Point(3, 30);
            this.lblLastname.Name = "lblLastname";
            this.lblLastname.Size = new System.Drawing.Size(81, 17);
            this.lblLastname.TabIndex = 4;
            this.lblLastname.Text = "[Nachname:]";
            this.lblLastname.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFirstName
            // 
            this.lblFirstName.AutoSize = true;
            this.lblFirstName.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFirstName.Location = new System.Drawing.Point(3, 0);
            this.lblFirstName.Name = "lblFirstName";
            this.lblFirstName.Size = new System.Drawing.Size(72, 17);
            this.lblFirstName.TabIndex = 3;
            this.lblFirstName.Text = "[Vorname:]";
            this.lblFirstName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.Location = new System.Drawing.Point(3, 60);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(51, 17);
            this.lblCompany.TabIndex = 5;
            this.lblCompany.Text = "[Firma:]";
            this.lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textMessage
            // 
            this.textMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textMessage.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textMessage.HintFont = new System.Drawing.Font("Segoe UI", 9.75F);
            this.textMessage.HintForeColor = System.Drawing.Color.Silver;
            this.textMessage.Location = new System.Drawing.Point(6, 179);
            this.textMessage.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textMessage.Multiline = true;
            this.textMessage.Name = "textMessage";
            this.textMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textMessage.Size = new System.Drawing.Size(344, 151);
            this.textMessage.TabIndex = 108;
            this.textMessage.TextFormatted = "";
            this.textMessage.TextChanged += new System.EventHandler(this.textMessage_TextChanged);
            // 
            // comboZoom
            // 
            this.comboZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.comboZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboZoom.FormattingEnabled = true;
            this.comboZoom.Items.AddRange(new object[] {
            "100 %"});
            this.comboZoom.Location = new System.Drawing.Point(94, 305);
            this.comboZoom.Name = "comboZoom";
            this.comboZoom.Size = new System.Drawing.Size(62, 25);
            this.comboZoom.TabIndex = 109;
            this.comboZoom.SelectedValueChanged += new System.EventHandler(this.comboZoom_SelectedValueChanged);
            // 
            // picZoom
            // 
            this.picZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.picZoom.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.view;
            this.picZoom.Location = new System.Drawing.Point(66, 305);
            this.picZoom.Name = "picZoom";
            this.picZoom.Size = new System.Drawing.Size(27, 25);
            this.picZoom.TabIndex = 1;
            this.picZoom.TabStop = false;
            // 
            // textControl
            // 
            this.textControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textControl.Location = new System.Drawing.Point(0, 0);
            this.textControl.Name = "textControl";
            this.textControl.Size = new System.Drawing.Size(1, 25);
            this.textControl.TabIndex = 110;
            // 
            // labelNoPreview
            // 
            this.labelNoPreview.BackColor = System.Drawing.Color.Transparent;
            this.labelNoPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNoPreview.Location = new System.Drawing.Point(0, 0);
            this.labelNoPreview.Name = "labelNoPreview";
            this.labelNoPreview.Size = new System.Drawing.Size(259, 334);
            this.labelNoPreview.TabIndex = 4;
            this.labelNoPreview.Text = "labelNoPreview";
            this.labelNoPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableSelectCoverPage
            // 
            this.tableSelectCoverPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableSelectCoverPage.ColumnCount = 3;
            this.tableSelectCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableSelectCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableSelectCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableSelectCoverPage.Controls.Add(this.buttonEdit, 0, 0);
            this.tableSelectCoverPage.Controls.Add(this.cmbCoverPages, 0, 0);
            this.tableSelectCoverPage.Controls.Add(this.buttonShowPreview, 1, 0);
            this.tableSelectCoverPage.Location = new System.Drawing.Point(0, 0);
            this.tableSelectCoverPage.Name = "tableSelectCoverPage";
            this.tableSelectCoverPage.RowCount = 1;
            this.tableSelectCoverPage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableSelectCoverPage.Size = new System.Drawing.Size(619, 35);
            this.tableSelectCoverPage.TabIndex = 2;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.pencil;
            this.buttonEdit.Location = new System.Drawing.Point(558, 3);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(26, 26);
            this.buttonEdit.TabIndex = 101;
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Visible = false;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // cmbCoverPages
            // 
            this.cmbCoverPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbCoverPages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCoverPages.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbCoverPages.FormattingEnabled = true;
            this.cmbCoverPages.Location = new System.Drawing.Point(3, 4);
            this.cmbCoverPages.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbCoverPages.Name = "cmbCoverPages";
            this.cmbCoverPages.Size = new System.Drawing.Size(549, 25);
            this.cmbCoverPages.TabIndex = 100;
            this.cmbCoverPages.SelectedIndexChanged += new System.EventHandler(this.cmbCoverPages_SelectedIndexChanged);
            // 
            // buttonShowPreview
            // 
            this.buttonShowPreview.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.document_view;
            this.buttonShowPreview.Location = new System.Drawing.Point(590, 3);
            this.buttonShowPreview.Name = "buttonShowPreview";
            this.buttonShowPreview.Size = new System.Drawing.Size(26, 26);
            this.buttonShowPreview.TabIndex = 102;
            this.buttonShowPreview.UseVisualStyleBackColor = true;
            this.buttonShowPreview.Visible = false;
            this.buttonShowPreview.Click += new System.EventHandler(this.buttonShowPreview_Click);
            // 
            // fieldTelephoneNumber
            // 
            this.fieldTelephoneNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldTelephoneNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldTelephoneNumber.FormattingEnabled = true;
            this.fieldTelephoneNumber.Location = new System.Drawing.Point(119, 123);
            this.fieldTelephoneNumber.Name = "fieldTelephoneNumber";
            this.fieldTelephoneNumber.Size = new System.Drawing.Size(228, 25);
            this.fieldTelephoneNumber.TabIndex = 14;
            // 
            // fieldDepartment
            // 
            this.fieldDepartment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldDepartment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldDepartment.FormattingEnabled = true;
            this.fieldDepartment.Location = new System.Drawing.Point(119, 93);
            this.fieldDepartment.Name = "fieldDepartment";
            this.fieldDepartment.Size = new System.Drawing.Size(228, 25);
            this.fieldDepartment.TabIndex = 13;
            // 
            // fieldCompany
            // 
            this.fieldCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldCompany.FormattingEnabled = true;
            this.fieldCompany.Location = new System.Drawing.Point(119, 63);
            this.fieldCompany.Name = "fieldCompany";
            this.fieldCompany.Size = new System.Drawing.Size(228, 25);
            this.fieldCompany.TabIndex = 12;
            // 
            // fieldLastname
            // 
            this.fieldLastname.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldLastname.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldLastname.FormattingEnabled = true;
            this.fieldLastname.Location = new System.Drawing.Point(119, 33);
            this.fieldLastname.Name = "fieldLastname";
            this.fieldLastname.Size = new System.Drawing.Size(228, 25);
            this.fieldLastname.TabIndex = 11;
            // 
            // fieldFirstname
            // 
            this.fieldFirstname.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldFirstname.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldFirstname.FormattingEnabled = true;
            this.fieldFirstname.Location = new System.Drawing.Point(119, 3);
            this.fieldFirstname.Name = "fieldFirstname";
            this.fieldFirstname.Size = new System.Drawing.Size(228, 25);
            this.fieldFirstname.TabIndex = 0;
            // 
            // CoverPageSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableSelectCoverPage);
            this.Controls.Add(this.splitContainer);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "CoverPageSettingsCtrl";
            this.Size = new System.Drawing.Size(626, 381);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZoom)).EndInit();
            this.tableSelectCoverPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip;

        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.SplitContainer splitContainer;
        private XpGUI.TextBoxEx textMessage;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.TableLayoutPanel tableSelectCoverPage;
        private System.Windows.Forms.ComboBox cmbCoverPages;
        private System.Windows.Forms.Button buttonShowPreview;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.TextBox textControl;
        private System.Windows.Forms.PictureBox picZoom;
        private System.Windows.Forms.ComboBox comboZoom;
        private System.Windows.Forms.Label labelNoPreview;
        private System.Windows.Forms.OpenFileDialog openCoverPageDialog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private FieldNameComboBox fieldFirstname;
        private FieldNameComboBox fieldTelephoneNumber;
        private FieldNameComboBox fieldDepartment;
        private FieldNameComboBox fieldCompany;
        private FieldNameComboBox fieldLastname;
        private System.Windows.Forms.Label lblTelephoneNumber;
        private System.Windows.Forms.Label lblDepartment;
        private System.Windows.Forms.Label lblLastname;
        private System.Windows.Forms.Label lblFirstName;
        private System.Windows.Forms.Label lblCompany;
    }
}

#pragma warning restore 1591

/*
 * Shows the sender's data as read-only text: a headline label sits above a three-column table,
 * with captions in the middle column and values in the right column. The constructor builds the
 * controls and then replaces the designer's placeholder captions with localized resource strings.
 * InitData then fills each value label from the SenderData dictionary of the init data, using a
 * fixed key per field. Until InitData runs, every value label shows the designer placeholder "x".
 */
using CALBEREL.Component.contracts.Fax;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    public class SenderDataCtrl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel table;
        private System.Windows.Forms.Label lblNameDescr;
        private System.Windows.Forms.Label lbllFirstnameDescr;
        private System.Windows.Forms.Label lblCompanyDescr;
        private System.Windows.Forms.Label lblDepartmentDescr;
        private System.Windows.Forms.Label lblFaxDescr;
        private System.Windows.Forms.Label lblPositionDescr;
        private System.Windows.Forms.Label lblMailDescr;
        private System.Windows.Forms.Label lblTelDescr;
        private System.Windows.Forms.Label lblTitleDescr;
        private System.Windows.Forms.Label lblPosition;
        private System.Windows.Forms.Label lblTel;
        private System.Windows.Forms.Label lblDepartment;
        private System.Windows.Forms.Label lblFirstname;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.Label lblFax;
        private System.Windows.Forms.Label lblMail;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblHeadline;

        public SenderDataCtrl()
        {
            // This must run first, because every label field is null until InitializeComponent
            // creates it.
            InitializeComponent();
            lblCompanyDescr.Text = AddInWordFaxGetSettings.ids_Sender_Company;
            lblDepartmentDescr.Text = AddInWordFaxGetSettings.ids_Sender_Department;
            lblFaxDescr.Text = AddInWordFaxGetSettings.ids_Sender_Fax;
            lbllFirstnameDescr.Text = AddInWordFaxGetSettings.ids_Sender_Firstname;
            lblMailDescr.Text = AddInWordFaxGetSettings.ids_Sender_Mail;
            lblNameDescr.Text = AddInWordFaxGetSettings.ids_Sender_Name;
            lblPositionDescr.Text = AddInWordFaxGetSettings.ids_Sender_Position;
            lblTelDescr.Text = AddInWordFaxGetSettings.ids_Sender_Telephone;
            lblTitleDescr.Text = AddInWordFaxGetSettings.ids_Sender_Title;
            lblHeadline.Text = AddInWordFaxGetSettings.ids_Sender_Headline;
        }

        /// <summary>
        /// Returns the entry stored under a_id, or an empty string when the key is absent, so a
        /// missing field shows as a blank label instead of throwing.
        /// </summary>
        private string GetDataFromDict(string a_id, WordGetSettingsInitData a_initData)
        {
            if (a_initData.SenderData.ContainsKey(a_id))
            {
                return a_initData.SenderData[a_id];
            }
            return string.Empty;
        }

        /// <summary>
        /// Each key string must match the key used by whoever fills SenderData; a mismatched key
        /// leaves that field blank. Calling this again overwrites all nine value labels.
        /// </summary>
        public void InitData(WordGetSettingsInitData a_initData)
        {
            lblCompany.Text = GetDataFromDict("Company", a_initData);
            lblDepartment.Text = GetDataFromDict("Department", a_initData);
            lblFax.Text = GetDataFromDict("Fax", a_initData);
            lblFirstname.Text = GetDataFromDict("Firstname", a_initData);
            lblMail.Text = GetDataFromDict("Mail", a_initData);
            lblName.Text = GetDataFromDict("Name", a_initData);
            lblPosition.Text = GetDataFromDict("Position", a_initData);
            lblTel.Text = GetDataFromDict("Telephone", a_initData);
            lblTitle.Text = GetDataFromDict("Title", a_initData);
        }

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-managed components are released only when disposing is true; base.Dispose
            // then handles the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 0 is a fixed 25-pixel indent, and columns 1 and 2 split the remaining width about
        /// 19 to 81 percent. Rows 0 to 8 hold name, first name, company, department, title, fax,
        /// telephone, position and mail, in that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.lblNameDescr = new System.Windows.Forms.Label();
            this.lbllFirstnameDescr = new System.Windows.Forms.Label();
            this.lblCompanyDescr = new System.Windows.Forms.Label();
            this.lblDepartmentDescr = new System.Windows.Forms.Label();
            this.lblFaxDescr = new System.Windows.Forms.Label();
            this.lblPositionDescr = new System.Windows.Forms.Label();
            this.lblMailDescr = new System.Windows.Forms.Label();
            this.lblTelDescr = new System.Windows.Forms.Label();
            this.lblTitleDescr = new System.Windows.Forms.Label();
            this.lblPosition = new System.Windows.Forms.Label();
            this.lblTel = new System.Windows.Forms.Label();
            this.lblDepartment = new System.Windows.Forms.Label();
            this.lblFirstname = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblCompany = new System.Windows.Forms.Label();
            this.lblFax = new System.Windows.Forms.Label();
            this.lblMail = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblHeadline = new System.Windows.Forms.Label();
            this.table.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.BackColor = System.Drawing.Color.White;
            this.table.ColumnCount = 3;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 19.42675F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 80.57325F));
            this.table.Controls.Add(this.lblNameDescr, 1, 0);
            this.table.Controls.Add(this.lbllFirstnameDescr, 1, 1);
            this.table.Controls.Add(this.lblCompanyDescr, 1, 2);
            this.table.Controls.Add(this.lblDepartmentDescr, 1, 3);
            this.table.Controls.Add(this.lblFaxDescr, 1, 5);
            this.table.Controls.Add(this.lblPositionDescr, 1, 7);
            this.table.Controls.Add(this.lblMailDescr, 1, 8);
            this.table.Controls.Add(this.lblTelDescr, 1, 6);
            this.table.Controls.Add(this.lblTitleDescr, 1, 4);
            this.table.Controls.Add(this.lblPosition, 2, 7);
            this.table.Controls.Add(this.lblTel, 2, 6);
            this.table.Controls.Add(this.lblDepartment, 2, 3);
            this.table.Controls.Add(this.lblFirstname, 2, 1);
            this.table.Controls.Add(this.lblName, 2, 0);
            this.table.Controls.Add(this.lblCompany, 2, 2);
            this.table.Controls.Add(this.lblFax, 2, 5);
            this.table.Controls.Add(this.lblMail, 2, 8);
            this.table.Controls.Add(this.lblTitle, 2, 4);
            this.table.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.table.Location = new System.Drawing.Point(3, 22);
            this.table.Name = "table";
            this.table.RowCount = 9;
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.Size = new System.Drawing.Size(653, 318);
            this.table.TabIndex = 0;
            // 
            // lblNameDescr
            // 
            this.lblNameDescr.AutoSize = true;
            this.lblNameDescr.Location = new System.Drawing.Point(28, 2);
            this.lblNameDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblNameDescr.Name = "lblNameDescr";
            this.lblNameDescr.Size = new System.Drawing.Size(48, 17);
            this.lblNameDescr.TabIndex = 0;
            this.lblNameDescr.Text = "_Name";
            // 
            // lbllFirstnameDescr
            // 
            this.lbllFirstnameDescr.AutoSize = true;
            this.lbllFirstnameDescr.Location = new System.Drawing.Point(28, 21);
            this.lbllFirstnameDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lbllFirstnameDescr.Name = "lbllFirstnameDescr";
            this.lbllFirstnameDescr.Size = new System.Drawing.Size(66, 17);
            this.lbllFirstnameDescr.TabIndex = 1;
            this.lbllFirstnameDescr.Text = "_Vorname";
            // 
            // lblCompanyDescr
            // 
            this.lblCompanyDescr.AutoSize = true;
            this.lblCompanyDescr.Location = new System.Drawing.Point(28, 40);
            this.lblCompanyDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblCompanyDescr.Name = "lblCompanyDescr";
            this.lblCompanyDescr.Size = new System.Drawing.Size(45, 17);
            this.lblCompanyDescr.TabIndex = 2;
            this.lblCompanyDescr.Text = "_Firma";
            // 
            // lblDepartmentDescr
            // 
            this.lblDepartmentDescr.AutoSize = true;
            this.lblDepartmentDescr.Location = new System.Drawing.Point(28, 59);
            this.lblDepartmentDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblDepartmentDescr.Name = "lblDepartmentDescr";
            this.lblDepartmentDescr.Size = new System.Drawing.Size(68, 17);
            this.lblDepartmentDescr.TabIndex = 3;
            this.lblDepartmentDescr.Text = "_Abteilung";
            // 
            // lblFaxDescr
            // 
            this.lblFaxDescr.AutoSize = true;
            this.lblFaxDescr.Location = new System.Drawing.Point(28, 97);
            this.lblFaxDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblFaxDescr.Name = "lblFaxDescr";
            this.lblFaxDescr.Size = new System.Drawing.Size(32, 17);
            this.lblFaxDescr.TabIndex = 5;
            this.lblFaxDescr.Text = "_Fax";
            // 
            // lblPositionDescr
            // 
            this.lblPositionDescr.AutoSize = true;
            this.lblPositionDescr.Location = new System.Drawing.Point(28, 135);
            this.lblPositionDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblPositionDescr.Name = "lblPositionDescr";
            this.lblPositionDescr.Size = new System.Drawing.Size(34, 17);
            this.lblPositionDescr.TabIndex = 7;
            this.lblPositionDescr.Text = "_Pos";
            // 
            // lblMailDescr
            // 
            this.lblMailDescr.AutoSize = true;
            this.lblMailDescr.Location = new System.Drawing.Point(28, 154);
            this.lblMailDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblMailDescr.Name = "lblMailDescr";
            this.lblMailDescr.Size = new System.Drawing.Size(38, 17);
            this.lblMailDescr.TabIndex = 8;
            this.lblMailDescr.Text = "_Mail";
            // 
            // lblTelDescr
            // 
            this.lblTelDescr.AutoSize = true;
            this.lblTelDescr.Location = new System.Drawing.Point(28, 116);
            this.lblTelDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblTelDescr.Name = "lblTelDescr";
            this.lblTelDescr.Size = new System.Drawing.Size(30, 17);
            this.lblTelDescr.TabIndex = 6;
            this.lblTelDescr.Text = "_Tel";
            // 
            // lblTitleDescr
            // 
            this.lblTitleDescr.AutoSize = true;
            this.lblTitleDescr.Location = new System.Drawing.Point(28, 78);
            this.lblTitleDescr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblTitleDescr.Name = "lblTitleDescr";
            this.lblTitleDescr.Size = new System.Drawing.Size(37, 17);
            this.lblTitleDescr.TabIndex = 4;
            this.lblTitleDescr.Text = "_Titel";
            // 
            // lblPosition
            // 
            this.lblPosition.AutoSize = true;
            this.lblPosition.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblPosition.Location = new System.Drawing.Point(149, 135);
            this.lblPosition.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(14, 17);
            this.lblPosition.TabIndex = 16;
            this.lblPosition.Text = "x";
            // 
            // lblTel
            // 
            this.lblTel.AutoSize = true;
            this.lblTel.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblTel.Location = new System.Drawing.Point(149, 116);
            this.lblTel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblTel.Name = "lblTel";
            this.lblTel.Size = new System.Drawing.Size(14, 17);
            this.lblTel.TabIndex = 15;
            this.lblTel.Text = "x";
            // 
            // lblDepartment
            // 
            this.lblDepartment.AutoSize = true;
            this.lblDepartment.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblDepartment.Location = new System.Drawing.Point(149, 59);
            this.lblDepartment.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblDepartment.Name = "lblDepartment";
            this.lblDepartment.Size = new System.Drawing.Size(14, 17);
            this.lblDepartment.TabIndex = 12;
            this.lblDepartment.Text = "x";
            // 
            // lblFirstname
            // 
            this.lblFirstname.AutoSize = true;
            this.lblFirstname.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblFirstname.Location = new System.Drawing.Point(149, 21);
            this.lblFirstname.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblFirstname.Name = "lblFirstname";
            this.lblFirstname.Size = new System.Drawing.Size(14, 17);
            this.lblFirstname.TabIndex = 10;
            this.lblFirstname.Text = "x";
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblName.Location = new System.Drawing.Point(149, 2);
            this.lblName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(14, 17);
            this.lblName.TabIndex = 9;
            this.lblName.Text = "x";
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblCompany.Location = new System.Drawing.Point(149, 40);
            this.lblCompany.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(14, 17);
            this.lblCompany.TabIndex = 11;
            this.lblCompany.Text = "x";
            // 
            // lblFax
            // 
            this.lblFax.AutoSize = true;
            this.lblFax.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblFax.Location = new System.Drawing.Point(149, 97);
            this.lblFax.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblFax.Name = "lblFax";
            this.lblFax.Size = new System.Drawing.Size(14, 17);
            this.lblFax.TabIndex = 14;
            this.lblFax.Text = "x";
            // 
            // lblMail
            // 
            this.lblMail.AutoSize = true;
            this.lblMail.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblMail.Location = new System.Drawing.Point(149, 154);
            this.lblMail.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblMail.Name = "lblMail";
            this.lblMail.Size = new System.Drawing.Size(14, 17);
            this.lblMail.TabIndex = 17;
            this.lblMail.Text = "x";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblTitle.Location = new System.Drawing.Point(149, 78);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(14, 17);
            this.lblTitle.TabIndex = 13;
            this.lblTitle.Text = "x";
            // 
            // lblHeadline
            // 
            this.lblHeadline.AutoSize = true;
            this.lblHeadline.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeadline.Location = new System.Drawing.Point(3, 2);
            this.lblHeadline.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblHeadline.Name = "lblHeadline";
            this.lblHeadline.Size = new System.Drawing.Size(131, 17);
            this.lblHeadline.TabIndex = 1;
            this.lblHeadline.Text = "_Ihre Absenderdaten:";
            // 
            // SenderDataCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblHeadline);
            this.Controls.Add(this.table);
            this.Name = "SenderDataCtrl";
            this.Size = new System.Drawing.Size(659, 343);
            this.table.ResumeLayout(false);
            this.table.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

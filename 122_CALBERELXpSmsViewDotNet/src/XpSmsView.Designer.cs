namespace CALBEREL.XpSmsViewDotNet
{
    using CALBEREL.Component.contracts.GetUMSettings;
    using CALBEREL.EBCPatterns;
    using CALBEREL.XpGUI;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Windows.Forms;

    partial class XpSmsView
    {
        private IContainer components;
        private TabControl TabControl;
        private TabPage TabPageBody;
        private TabPage TabPageTransTime;
        private TableLayoutPanel TableLayoutPanelTransTime;
        private PictureBox PictureBoxTransTime;
        private TabPage TabPageSender;
        private TableLayoutPanel TableLayoutPanelSender;
        private PictureBox PictureBoxSender;
        private Label LabelSenderFirstname;
        private Label LabelSenderFirstnameValue;
        private Label LabelSenderEMail;
        private Label LabelSenderPhone;
        private Label LabelSenderMobile;
        private Label LabelSenderCompany;
        private Label LabelSenderSurname;
        private Label LabelSenderEMailValue;
        private Label LabelSenderPhoneValue;
        private Label LabelSenderCompanyValue;
        private Label LabelSenderSurnameValue;
        private TabPage TabPageNote;
        private TableLayoutPanel TableLayoutPanelNote;
        private Label LabelSenderNote;
        private PictureBox PictureBoxNote;
        private TextBoxEx TextBoxExSenderNote;
        private TextBox TextBoxSenderMobile;
        private ToolTip ToolTip;
        private TableLayoutPanel TableLayoutPanelBody;
        private TextBoxEx TextBoxExSenderBody;
        private Label LabelSenderBodyInfo;
        private RadioButton RadioButtonTransTimeAsSoonAsPossible;
        private RadioButton RadioButtonTransTimeManual;
        private RadioButton RadioButtonTransTime;
        private Panel PanelTransTime;
        private MaskedTextBox MaskedTextBoxTransTime;
        private DateTimePicker DateTimePickerTransTime;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            if (disposing)
            {
                try
                {
                    this.DateTimePickerTransTime.Validating -= new CancelEventHandler(this.DateTimePickerTransTime_Validating);
                    this.getClientSettings.Out_GetClientLanguage -= new Action<CultureInfo>(this.getClientSettings_Out_GetClientLanguage);
                    this.getClientSettings.Out_Log_Debug -= new Action<string>(this.getClientSettings_Out_Log_Debug);
                    this.getClientSettings.Out_Log_Error -= new Action<string>(this.getClientSettings_Out_Log_Error);
                    this.getUMSettings.Out_UMSettings -= new Action<UMSettings, bool>(this.getUMSettings_Out_LoadFromServer);
                    this.getUMSettings.Out_Log_Debug -= new Action<string>(this.getUMSettings_Out_Log_Debug);
                    this.getUMSettings.Out_Log_Error -= new Action<string>(this.getUMSettings_Out_Log_Error);
                    this.syncContext.Out_Msg -= new Action<CultureInfo>(this.syncContext_Out_Msg);
                    this.syncContextUMSettings.Out_Msg -= new Action<CALBERELTuple<UMSettings, bool>>(this.syncContextUMSettings_Out_Msg);
                }
                catch
                {
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.TabControl = new TabControl();
            this.TabPageBody = new TabPage();
            this.TableLayoutPanelBody = new TableLayoutPanel();
            this.TextBoxExSenderBody = new TextBoxEx();
            this.LabelSenderBodyInfo = new Label();
            this.TabPageTransTime = new TabPage();
            this.TableLayoutPanelTransTime = new TableLayoutPanel();
            this.RadioButtonTransTimeAsSoonAsPossible = new RadioButton();
            this.RadioButtonTransTimeManual = new RadioButton();
            this.RadioButtonTransTime = new RadioButton();
            this.PictureBoxTransTime = new PictureBox();
            this.PanelTransTime = new Panel();
            this.MaskedTextBoxTransTime = new MaskedTextBox();
            this.DateTimePickerTransTime = new DateTimePicker();
            this.TabPageSender = new TabPage();
            this.TableLayoutPanelSender = new TableLayoutPanel();
            this.PictureBoxSender = new PictureBox();
            this.LabelSenderFirstname = new Label();
            this.LabelSenderFirstnameValue = new Label();
            this.LabelSenderEMail = new Label();
            this.LabelSenderPhone = new Label();
            this.LabelSenderMobile = new Label();
            this.LabelSenderCompany = new Label();
            this.LabelSenderSurname = new Label();
            this.LabelSenderEMailValue = new Label();
            this.LabelSenderPhoneValue = new Label();
            this.LabelSenderCompanyValue = new Label();
            this.LabelSenderSurnameValue = new Label();
            this.TextBoxSenderMobile = new TextBox();
            this.TabPageNote = new TabPage();
            this.TableLayoutPanelNote = new TableLayoutPanel();
            this.TextBoxExSenderNote = new TextBoxEx();
            this.LabelSenderNote = new Label();
            this.PictureBoxNote = new PictureBox();
            this.ToolTip = new ToolTip(this.components);
            TabControl.SuspendLayout();
            TabPageBody.SuspendLayout();
            TableLayoutPanelBody.SuspendLayout();
            TabPageTransTime.SuspendLayout();
            TableLayoutPanelTransTime.SuspendLayout();
            ((ISupportInitialize)PictureBoxTransTime).BeginInit();
            PanelTransTime.SuspendLayout();
            TabPageSender.SuspendLayout();
            TableLayoutPanelSender.SuspendLayout();
            ((ISupportInitialize)PictureBoxSender).BeginInit();
            TabPageNote.SuspendLayout();
            TableLayoutPanelNote.SuspendLayout();
            ((ISupportInitialize)PictureBoxNote).BeginInit();
            SuspendLayout();
            // TabControl
            this.TabControl.Controls.Add(this.TabPageBody);
            this.TabControl.Controls.Add(this.TabPageTransTime);
            this.TabControl.Controls.Add(this.TabPageSender);
            this.TabControl.Controls.Add(this.TabPageNote);
            this.TabControl.Dock = DockStyle.Fill;
            this.TabControl.Location = new Point(0, 0);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new Size(500, 300);
            this.TabControl.TabIndex = 1000;
            // TabPageBody
            this.TabPageBody.BackColor = Color.White;
            this.TabPageBody.Controls.Add(this.TableLayoutPanelBody);
            this.TabPageBody.Location = new Point(4, 22);
            this.TabPageBody.Name = "TabPageBody";
            this.TabPageBody.Padding = new Padding(3);
            this.TabPageBody.Size = new Size(492, 274);
            this.TabPageBody.TabIndex = 1;
            this.TabPageBody.Text = "Nachricht";
            // TableLayoutPanelBody
            this.TableLayoutPanelBody.ColumnCount = 1;
            this.TableLayoutPanelBody.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelBody.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.TableLayoutPanelBody.Controls.Add(this.TextBoxExSenderBody, 0, 0);
            this.TableLayoutPanelBody.Controls.Add(this.LabelSenderBodyInfo, 0, 1);
            this.TableLayoutPanelBody.Dock = DockStyle.Fill;
            this.TableLayoutPanelBody.Location = new Point(3, 3);
            this.TableLayoutPanelBody.Name = "TableLayoutPanelBody";
            this.TableLayoutPanelBody.RowCount = 2;
            this.TableLayoutPanelBody.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelBody.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelBody.Size = new Size(486, 268);
            this.TableLayoutPanelBody.TabIndex = 2000;
            // TextBoxExSenderBody
            this.TextBoxExSenderBody.Dock = DockStyle.Fill;
            this.TextBoxExSenderBody.HintFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxExSenderBody.HintForeColor = SystemColors.GrayText;
            this.TextBoxExSenderBody.Location = new Point(3, 3);
            this.TextBoxExSenderBody.Multiline = true;
            this.TextBoxExSenderBody.Name = "TextBoxExSenderBody";
            this.TextBoxExSenderBody.ReadOnly = true;
            this.TextBoxExSenderBody.Size = new Size(480, 249);
            this.TextBoxExSenderBody.TabIndex = 2001;
            this.TextBoxExSenderBody.TextFormatted = "";
            this.TextBoxExSenderBody.TextChanged += new EventHandler(TextBoxExSenderBody_TextChanged);
            this.TextBoxExSenderBody.KeyUp += TextBoxExSender_KeyUp;
            // LabelSenderBodyInfo
            this.LabelSenderBodyInfo.AutoSize = true;
            this.LabelSenderBodyInfo.Dock = DockStyle.Fill;
            this.LabelSenderBodyInfo.ForeColor = SystemColors.GrayText;
            this.LabelSenderBodyInfo.Location = new Point(3, 255);
            this.LabelSenderBodyInfo.Name = "LabelSenderBodyInfo";
            this.LabelSenderBodyInfo.Padding = new Padding(1, 0, 0, 0);
            this.LabelSenderBodyInfo.Size = new Size(480, 13);
            this.LabelSenderBodyInfo.TabIndex = 4003;
            this.LabelSenderBodyInfo.TextAlign = ContentAlignment.MiddleLeft;
            // TabPageTransTime
            this.TabPageTransTime.BackColor = Color.White;
            this.TabPageTransTime.Controls.Add(this.TableLayoutPanelTransTime);
            this.TabPageTransTime.Location = new Point(4, 22);
            this.TabPageTransTime.Name = "TabPageTransTime";
            this.TabPageTransTime.Padding = new Padding(3);
            this.TabPageTransTime.Size = new Size(492, 274);
            this.TabPageTransTime.TabIndex = 3;
            this.TabPageTransTime.Text = "Sendezeitpunkt";
            // TableLayoutPanelTransTime
            this.TableLayoutPanelTransTime.ColumnCount = 3;
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTimeAsSoonAsPossible, 1, 0);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTimeManual, 1, 1);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTime, 1, 2);
            this.TableLayoutPanelTransTime.Controls.Add(this.PictureBoxTransTime, 0, 0);
            this.TableLayoutPanelTransTime.Controls.Add(this.PanelTransTime, 1, 3);
            this.TableLayoutPanelTransTime.Dock = DockStyle.Fill;
            this.TableLayoutPanelTransTime.Location = new Point(3, 3);
            this.TableLayoutPanelTransTime.Name = "TableLayoutPanelTransTime";
            this.TableLayoutPanelTransTime.RowCount = 5;
            this.TableLayoutPanelTransTime.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelTransTime.Size = new Size(486, 268);
            this.TableLayoutPanelTransTime.TabIndex = 3000;
            // RadioButtonTransTimeAsSoonAsPossible
            this.RadioButtonTransTimeAsSoonAsPossible.AutoSize = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Checked = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Location = new Point(57, 3);
            this.RadioButtonTransTimeAsSoonAsPossible.Name = "RadioButtonTransTimeAsSoonAsPossible";
            this.RadioButtonTransTimeAsSoonAsPossible.Padding = new Padding(3);
            this.RadioButtonTransTimeAsSoonAsPossible.Size = new Size(125, 23);
            this.RadioButtonTransTimeAsSoonAsPossible.TabIndex = 3001;
            this.RadioButtonTransTimeAsSoonAsPossible.TabStop = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Text = "So bald wie möglich";
            this.RadioButtonTransTimeAsSoonAsPossible.UseVisualStyleBackColor = true;
            this.RadioButtonTransTimeAsSoonAsPossible.CheckedChanged += new EventHandler(RadioButtonTransTime_CheckedChanged);
            // RadioButtonTransTimeManual
            this.RadioButtonTransTimeManual.AutoSize = true;
            this.RadioButtonTransTimeManual.Location = new Point(57, 32);
            this.RadioButtonTransTimeManual.Name = "RadioButtonTransTimeManual";
            this.RadioButtonTransTimeManual.Padding = new Padding(3);
            this.RadioButtonTransTimeManual.Size = new Size(262, 23);
            this.RadioButtonTransTimeManual.TabIndex = 3002;
            this.RadioButtonTransTimeManual.Text = "Im Ausgang belassen und später manuell senden";
            this.RadioButtonTransTimeManual.UseVisualStyleBackColor = true;
            this.RadioButtonTransTimeManual.CheckedChanged += new EventHandler(RadioButtonTransTime_CheckedChanged);
            // RadioButtonTransTime
            this.RadioButtonTransTime.AutoSize = true;
            this.RadioButtonTransTime.Location = new Point(57, 61);
            this.RadioButtonTransTime.Name = "RadioButtonTransTime";
            this.RadioButtonTransTime.Padding = new Padding(3);
            this.RadioButtonTransTime.Size = new Size(106, 23);
            this.RadioButtonTransTime.TabIndex = 3003;
            this.RadioButtonTransTime.Text = "Datum / Uhrzeit";
            this.RadioButtonTransTime.UseVisualStyleBackColor = true;
            this.RadioButtonTransTime.CheckedChanged += new EventHandler(RadioButtonTransTime_CheckedChanged);
            // PictureBoxTransTime
            this.PictureBoxTransTime.Image = global::CALBEREL.XpSmsViewDotNet.Properties.Resources.TransTime;
            this.PictureBoxTransTime.Location = new Point(3, 3);
            this.PictureBoxTransTime.Name = "PictureBoxTransTime";
            this.TableLayoutPanelTransTime.SetRowSpan(this.PictureBoxTransTime, 5);
            this.PictureBoxTransTime.Size = new Size(48, 48);
            this.PictureBoxTransTime.SizeMode = PictureBoxSizeMode.AutoSize;
            this.PictureBoxTransTime.TabIndex = 1;
            this.PictureBoxTransTime.TabStop = false;
            // PanelTransTime
            this.PanelTransTime.AutoSize = true;
            this.PanelTransTime.Controls.Add(this.MaskedTextBoxTransTime);
            this.PanelTransTime.Controls.Add(this.DateTimePickerTransTime);
            this.PanelTransTime.Dock = DockStyle.Fill;
            this.PanelTransTime.Location = new Point(77, 90);
            this.PanelTransTime.Margin = new Padding(23, 3, 3, 3);
            this.PanelTransTime.Name = "PanelTransTime";
            this.PanelTransTime.Size = new Size(247, 29);
            this.PanelTransTime.TabIndex = 3011;
            // MaskedTextBoxTransTime
            this.MaskedTextBoxTransTime.Enabled = false;
            this.MaskedTextBoxTransTime.Location = new Point(203, 3);
            this.MaskedTextBoxTransTime.Margin = new Padding(3, 3, 3, 6);
            this.MaskedTextBoxTransTime.Mask = "90:00";
            this.MaskedTextBoxTransTime.Name = "MaskedTextBoxTransTime";
            this.MaskedTextBoxTransTime.Size = new Size(41, 20);
            this.MaskedTextBoxTransTime.TabIndex = 3005;
            this.MaskedTextBoxTransTime.TextAlign = HorizontalAlignment.Center;
            this.MaskedTextBoxTransTime.ValidatingType = typeof(DateTime);
            // DateTimePickerTransTime
            this.DateTimePickerTransTime.Enabled = false;
            this.DateTimePickerTransTime.Location = new Point(3, 3);
            this.DateTimePickerTransTime.Margin = new Padding(3, 3, 3, 6);
            this.DateTimePickerTransTime.MinDate = new DateTime(2011, 11, 3, 0, 0, 0, 0);
            this.DateTimePickerTransTime.Name = "DateTimePickerTransTime";
            this.DateTimePickerTransTime.Size = new Size(194, 20);
            this.DateTimePickerTransTime.TabIndex = 3004;
            // TabPageSender
            this.TabPageSender.BackColor = Color.White;
            this.TabPageSender.Controls.Add(this.TableLayoutPanelSender);
            this.TabPageSender.Location = new Point(4, 22);
            this.TabPageSender.Name = "TabPageSender";
            this.TabPageSender.Padding = new Padding(3);
            this.TabPageSender.Size = new Size(492, 274);
            this.TabPageSender.TabIndex = 0;
            this.TabPageSender.Text = "Absender";
            // TableLayoutPanelSender
            this.TableLayoutPanelSender.ColumnCount = 3;
            this.TableLayoutPanelSender.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanelSender.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanelSender.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelSender.Controls.Add(this.PictureBoxSender, 0, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFirstname, 1, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFirstnameValue, 2, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderEMail, 1, 5);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderPhone, 1, 4);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderMobile, 1, 3);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderCompany, 1, 2);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderSurname, 1, 1);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderEMailValue, 2, 5);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderPhoneValue, 2, 4);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderCompanyValue, 2, 2);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderSurnameValue, 2, 1);
            this.TableLayoutPanelSender.Controls.Add(this.TextBoxSenderMobile, 2, 3);
            this.TableLayoutPanelSender.Dock = DockStyle.Fill;
            this.TableLayoutPanelSender.Location = new Point(3, 3);
            this.TableLayoutPanelSender.Name = "TableLayoutPanelSender";
            this.TableLayoutPanelSender.Padding = new Padding(0, 1, 0, 0);
            this.TableLayoutPanelSender.RowCount = 7;
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelSender.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.TableLayoutPanelSender.Size = new Size(486, 268);
            this.TableLayoutPanelSender.TabIndex = 4000;
            // PictureBoxSender
            this.PictureBoxSender.Image = global::CALBEREL.XpSmsViewDotNet.Properties.Resources.ContactInfo;
            this.PictureBoxSender.Location = new Point(3, 3);
            this.PictureBoxSender.Margin = new Padding(3, 2, 3, 3);
            this.PictureBoxSender.Name = "PictureBoxSender";
            this.TableLayoutPanelSender.SetRowSpan(this.PictureBoxSender, 7);
            this.PictureBoxSender.Size = new Size(48, 48);
            this.PictureBoxSender.SizeMode = PictureBoxSizeMode.AutoSize;
            this.PictureBoxSender.TabIndex = 2008;
            this.PictureBoxSender.TabStop = false;
            // LabelSenderFirstname
            this.LabelSenderFirstname.AutoSize = true;
            this.LabelSenderFirstname.Location = new Point(57, 3);
            this.LabelSenderFirstname.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderFirstname.Name = "LabelSenderFirstname";
            this.LabelSenderFirstname.Size = new Size(49, 13);
            this.LabelSenderFirstname.TabIndex = 4001;
            this.LabelSenderFirstname.Text = "Vorname";
            // LabelSenderFirstnameValue
            this.LabelSenderFirstnameValue.AutoEllipsis = true;
            this.LabelSenderFirstnameValue.AutoSize = true;
            this.LabelSenderFirstnameValue.Location = new Point(122, 3);
            this.LabelSenderFirstnameValue.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderFirstnameValue.Name = "LabelSenderFirstnameValue";
            this.LabelSenderFirstnameValue.Size = new Size(0, 13);
            this.LabelSenderFirstnameValue.TabIndex = 4002;
            // LabelSenderEMail
            this.LabelSenderEMail.AutoSize = true;
            this.LabelSenderEMail.Location = new Point(57, 101);
            this.LabelSenderEMail.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderEMail.Name = "LabelSenderEMail";
            this.LabelSenderEMail.Size = new Size(36, 13);
            this.LabelSenderEMail.TabIndex = 4011;
            this.LabelSenderEMail.Text = "E-Mail";
            // LabelSenderPhone
            this.LabelSenderPhone.AutoSize = true;
            this.LabelSenderPhone.Location = new Point(57, 83);
            this.LabelSenderPhone.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderPhone.Name = "LabelSenderPhone";
            this.LabelSenderPhone.Size = new Size(43, 13);
            this.LabelSenderPhone.TabIndex = 4009;
            this.LabelSenderPhone.Text = "Telefon";
            // LabelSenderMobile
            this.LabelSenderMobile.AutoSize = true;
            this.LabelSenderMobile.Location = new Point(57, 57);
            this.LabelSenderMobile.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderMobile.Name = "LabelSenderMobile";
            this.LabelSenderMobile.Size = new Size(32, 13);
            this.LabelSenderMobile.TabIndex = 4007;
            this.LabelSenderMobile.Text = "Mobil";
            // LabelSenderCompany
            this.LabelSenderCompany.AutoSize = true;
            this.LabelSenderCompany.Location = new Point(57, 39);
            this.LabelSenderCompany.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderCompany.Name = "LabelSenderCompany";
            this.LabelSenderCompany.Size = new Size(32, 13);
            this.LabelSenderCompany.TabIndex = 4005;
            this.LabelSenderCompany.Text = "Firma";
            // LabelSenderSurname
            this.LabelSenderSurname.AutoSize = true;
            this.LabelSenderSurname.Location = new Point(57, 21);
            this.LabelSenderSurname.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderSurname.Name = "LabelSenderSurname";
            this.LabelSenderSurname.Size = new Size(59, 13);
            this.LabelSenderSurname.TabIndex = 4003;
            this.LabelSenderSurname.Text = "Nachname";
            // LabelSenderEMailValue
            this.LabelSenderEMailValue.AutoEllipsis = true;
            this.LabelSenderEMailValue.AutoSize = true;
            this.LabelSenderEMailValue.Location = new Point(122, 101);
            this.LabelSenderEMailValue.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderEMailValue.Name = "LabelSenderEMailValue";
            this.LabelSenderEMailValue.Size = new Size(0, 13);
            this.LabelSenderEMailValue.TabIndex = 4012;
            // LabelSenderPhoneValue
            this.LabelSenderPhoneValue.AutoEllipsis = true;
            this.LabelSenderPhoneValue.AutoSize = true;
            this.LabelSenderPhoneValue.Location = new Point(122, 83);
            this.LabelSenderPhoneValue.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderPhoneValue.Name = "LabelSenderPhoneValue";
            this.LabelSenderPhoneValue.Size = new Size(0, 13);
            this.LabelSenderPhoneValue.TabIndex = 4010;
            // LabelSenderCompanyValue
            this.LabelSenderCompanyValue.AutoEllipsis = true;
            this.LabelSenderCompanyValue.AutoSize = true;
            this.LabelSenderCompanyValue.Location = new Point(122, 39);
            this.LabelSenderCompanyValue.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderCompanyValue.Name = "LabelSenderCompanyValue";
            this.LabelSenderCompanyValue.Size = new Size(0, 13);
            this.LabelSenderCompanyValue.TabIndex = 4006;
            // LabelSenderSurnameValue
            this.LabelSenderSurnameValue.AutoEllipsis = true;
            this.LabelSenderSurnameValue.AutoSize = true;
            this.LabelSenderSurnameValue.Location = new Point(122, 21);
            this.LabelSenderSurnameValue.Margin = new Padding(3, 2, 3, 3);
            this.LabelSenderSurnameValue.Name = "LabelSenderSurnameValue";
            this.LabelSenderSurnameValue.Size = new Size(0, 13);
            this.LabelSenderSurnameValue.TabIndex = 4004;
            // TextBoxSenderMobile
            this.TextBoxSenderMobile.Location = new Point(122, 58);
            this.TextBoxSenderMobile.MaxLength = 30;
            this.TextBoxSenderMobile.Name = "TextBoxSenderMobile";
            this.TextBoxSenderMobile.Size = new Size(170, 20);
            this.TextBoxSenderMobile.TabIndex = 4008;
            this.TextBoxSenderMobile.Validating += new CancelEventHandler(TextBoxSenderMobile_Validating);
            // TabPageNote
            this.TabPageNote.BackColor = Color.White;
            this.TabPageNote.Controls.Add(this.TableLayoutPanelNote);
            this.TabPageNote.Location = new Point(4, 22);
            this.TabPageNote.Name = "TabPageNote";
            this.TabPageNote.Padding = new Padding(3);
            this.TabPageNote.Size = new Size(492, 274);
            this.TabPageNote.TabIndex = 2;
            this.TabPageNote.Text = "Notiz";
            // TableLayoutPanelNote
            this.TableLayoutPanelNote.ColumnCount = 2;
            this.TableLayoutPanelNote.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanelNote.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelNote.Controls.Add(this.TextBoxExSenderNote, 0, 1);
            this.TableLayoutPanelNote.Controls.Add(this.LabelSenderNote, 1, 0);
            this.TableLayoutPanelNote.Controls.Add(this.PictureBoxNote, 0, 0);
            this.TableLayoutPanelNote.Dock = DockStyle.Fill;
            this.TableLayoutPanelNote.Location = new Point(3, 3);
            this.TableLayoutPanelNote.Name = "TableLayoutPanelNote";
            this.TableLayoutPanelNote.RowCount = 2;
            this.TableLayoutPanelNote.RowStyles.Add(new RowStyle());
            this.TableLayoutPanelNote.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanelNote.Size = new Size(486, 268);
            this.TableLayoutPanelNote.TabIndex = 5000;
            // TextBoxExSenderNote
            this.TextBoxExSenderNote.Dock = DockStyle.Fill;
            this.TextBoxExSenderNote.HintFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxExSenderNote.HintForeColor = SystemColors.GrayText;
            this.TextBoxExSenderNote.Location = new Point(61, 35);
            this.TextBoxExSenderNote.Margin = new Padding(7, 3, 3, 3);
            this.TextBoxExSenderNote.Multiline = true;
            this.TextBoxExSenderNote.Name = "TextBoxExSenderNote";
            this.TextBoxExSenderNote.Size = new Size(422, 230);
            this.TextBoxExSenderNote.TabIndex = 5002;
            this.TextBoxExSenderNote.TextFormatted = "";
            this.TextBoxExSenderNote.KeyUp += TextBoxExSender_KeyUp;
            // LabelSenderNote
            this.LabelSenderNote.AutoSize = true;
            this.LabelSenderNote.Dock = DockStyle.Fill;
            this.LabelSenderNote.Location = new Point(57, 3);
            this.LabelSenderNote.Margin = new Padding(3);
            this.LabelSenderNote.Name = "LabelSenderNote";
            this.LabelSenderNote.Size = new Size(426, 26);
            this.LabelSenderNote.TabIndex = 5001;
            this.LabelSenderNote.Text = "Sie können hier eine persönliche Notiz für die Sms hinterlegen. Die Notiz wird nicht gesendet, erscheint aber nach dem Versenden in Ihrem Sms-Journal.";
            // PictureBoxNote
            this.PictureBoxNote.Image = global::CALBEREL.XpSmsViewDotNet.Properties.Resources.Note;
            this.PictureBoxNote.Location = new Point(3, 3);
            this.PictureBoxNote.Name = "PictureBoxNote";
            this.TableLayoutPanelNote.SetRowSpan(this.PictureBoxNote, 2);
            this.PictureBoxNote.Size = new Size(48, 48);
            this.PictureBoxNote.SizeMode = PictureBoxSizeMode.AutoSize;
            this.PictureBoxNote.TabIndex = 4002;
            this.PictureBoxNote.TabStop = false;
            // XpSmsView
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.TabControl);
            this.MinimumSize = new Size(500, 300);
            this.Name = "XpSmsView";
            this.Size = new Size(500, 300);
            TabControl.ResumeLayout(false);
            TabPageBody.ResumeLayout(false);
            TableLayoutPanelBody.ResumeLayout(false);
            TableLayoutPanelBody.PerformLayout();
            TabPageTransTime.ResumeLayout(false);
            TableLayoutPanelTransTime.ResumeLayout(false);
            TableLayoutPanelTransTime.PerformLayout();
            ((ISupportInitialize)PictureBoxTransTime).EndInit();
            PanelTransTime.ResumeLayout(false);
            PanelTransTime.PerformLayout();
            TabPageSender.ResumeLayout(false);
            TableLayoutPanelSender.ResumeLayout(false);
            TableLayoutPanelSender.PerformLayout();
            ((ISupportInitialize)PictureBoxSender).EndInit();
            TabPageNote.ResumeLayout(false);
            TableLayoutPanelNote.ResumeLayout(false);
            TableLayoutPanelNote.PerformLayout();
            ((ISupportInitialize)PictureBoxNote).EndInit();
            ResumeLayout(false);
        }
    }
}

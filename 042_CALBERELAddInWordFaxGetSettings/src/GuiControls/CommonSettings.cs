/*
 * A settings panel that binds a WordFaxSettings object to a fax-number field selector, a subject
 * box and embedded priority and send-time controls. SetDataToControl and GetDataFromControl copy
 * values in each direction, delegating priority and send time to the child controls. IsValid
 * requires a selected fax field and a valid send-time control. Selection changes in either of
 * these re-raise ValidationChanged so a host can re-check IsValid.
 */
using CALBEREL.Component.contracts.Fax;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls {
    public class ComboBoxItem {
        /// <summary>
        /// The constants spell the property names below, for code that refers to these properties
        /// by string.
        /// </summary>
        public const string Name_DisplayName = "DisplayName";
        public const string Name_Value = "Value";

        public string DisplayName { get; set; }
        public object Value { get; set; }

        public ComboBoxItem(string a_displayName, object a_value) {
            DisplayName = a_displayName;
            Value = a_value;
        }
    }


    public class CommonSettings : UserControl, ISetGetWordFaxSettings, IValidation {
        private PriorityCtrl priorityCtrl;
        private Label lblFieldFaxNumber;
        private Label lblSubject;
        private XpGUI.TextBoxEx textSubject;
        private FieldNameComboBox fieldNameFax;
        private ToolTip toolTip;
        private SendTimeCtrl sendTimeCtrl;
        private ErrorProvider errorProvider;
        private TableLayoutPanel tableLayoutPanel;
        private System.ComponentModel.IContainer components;


        public CommonSettings() {
            InitializeComponent();
            // InitControls writes localized texts and tooltips into controls, so it must run after
            // InitializeComponent has created them.
            InitControls();
        }

        private void InitControls() {

            lblFieldFaxNumber.Text = AddInWordFaxGetSettings.ids_TabCommon_FieldFaxNumber;
            lblSubject.Text = AddInWordFaxGetSettings.ids_TabCommon_FieldSubject;

            // Betreff
            textSubject.Hint = AddInWordFaxGetSettings.ids_TabCommon_FieldSubject_Hint;
            toolTip.SetToolTip(textSubject, AddInWordFaxGetSettings.ids_TabCommon_FieldSubject_ToolTip);
            toolTip.SetToolTip(lblSubject, AddInWordFaxGetSettings.ids_TabCommon_FieldSubject_ToolTip);

            // Faxnummer
            toolTip.SetToolTip(fieldNameFax, AddInWordFaxGetSettings.ids_TabCommon_FieldFaxNumber_ToolTip);
            toolTip.SetToolTip(lblFieldFaxNumber, AddInWordFaxGetSettings.ids_TabCommon_FieldFaxNumber_ToolTip);
        }

        public void SetFieldNames(string[] a_fieldNames) {
            fieldNameFax.SetFieldNames(a_fieldNames);
        }

        public void SetDataToControl(WordFaxSettings a_faxSettings) {
            sendTimeCtrl.SetDataToControl(a_faxSettings);
            priorityCtrl.SetDataToControl(a_faxSettings);

            textSubject.TextFormatted = a_faxSettings.Subject;
            // The second argument is a comma-separated list of fax-related names, passed to the
            // combo box along with the stored field name.
            this.fieldNameFax.SetSelectedFieldName(a_faxSettings.FieldFaxNumber, "fax,facs,telecopie,télécopie,telefax,téléfax");
        }

        public void GetDataFromControl(WordFaxSettings a_faxSettings) {
            sendTimeCtrl.GetDataFromControl(a_faxSettings);
            priorityCtrl.GetDataFromControl(a_faxSettings);

            a_faxSettings.Subject = this.textSubject.TextFormatted;
            a_faxSettings.FieldFaxNumber = this.fieldNameFax.GetSelectedFieldName();
        }

        private void fieldNameFax_SelectedIndexChanged(object sender, EventArgs e) {
            RaiseValidationChanged();
        }

        /// <summary>
        /// Both checks always run, and their messages are joined with a space; if only the
        /// send-time check fails, the message therefore starts with a space.
        /// </summary>
        public bool IsValid(out string a_errorMessage) {
            bool returnValue = true;
            a_errorMessage = string.Empty;

            // Faxnummer
            if (string.IsNullOrEmpty(fieldNameFax.GetSelectedFieldName())) {
                returnValue = false;
                a_errorMessage = AddInWordFaxGetSettings.ids_ValidationError_NoFaxNumber;

                // ggf. Platz für ErrorProvider-Icon schaffen
                if (string.IsNullOrEmpty(errorProvider.GetError(fieldNameFax))) {
                    // The box shrinks by icon padding plus icon width, e.g. 5 plus the icon width
                    // given the padding set in InitializeComponent, so the icon fits beside it.
                    fieldNameFax.Width -= errorProvider.GetIconPadding(fieldNameFax) + errorProvider.Icon.Width;
                }


            } else {
                // ggf. ErrorProvider-Icon Platz wieder freigeben
                if (!string.IsNullOrEmpty(errorProvider.GetError(fieldNameFax))) {
                    // Gives back exactly the width taken when the error was first shown, but only
                    // if an error is still set.
                    fieldNameFax.Width += errorProvider.GetIconPadding(fieldNameFax) + errorProvider.Icon.Width;
                }
            }

            // An empty message clears the error icon, which matches the width restored above.
            errorProvider.SetError(fieldNameFax, a_errorMessage);


            // Versendezeit
            string invalidMessage = string.Empty;
            if (!sendTimeCtrl.IsValid(out invalidMessage)) {
                returnValue = false;
                a_errorMessage += (" " + invalidMessage);
            }

            return returnValue;
        }

        #region IValidation

        public event EventHandler ValidationChanged;

        /// <summary>
        /// Fired when the fax field selection changes or the send-time control reports a change.
        /// </summary>
        void RaiseValidationChanged() {
            if (ValidationChanged != null) {
                ValidationChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        private void sendTimeCtrl_ValidationChanged(object sender, EventArgs e) {
            RaiseValidationChanged();
        }

        protected override void Dispose(bool disposing) {
            // components owns the tooltip and error provider created in InitializeComponent.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            lblFieldFaxNumber = new Label();
            lblSubject = new Label();
            textSubject = new XpGUI.TextBoxEx();
            toolTip = new ToolTip(components);
            errorProvider = new ErrorProvider(components);
            fieldNameFax = new FieldNameComboBox();
            tableLayoutPanel = new TableLayoutPanel();
            sendTimeCtrl = new SendTimeCtrl();
            priorityCtrl = new PriorityCtrl();
            ((System.ComponentModel.ISupportInitialize)errorProvider).BeginInit();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // lblFieldFaxNumber
            // 
            lblFieldFaxNumber.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblFieldFaxNumber.Location = new Point(3, 4);
            lblFieldFaxNumber.Name = "lblFieldFaxNumber";
            lblFieldFaxNumber.Size = new Size(148, 35);
            lblFieldFaxNumber.TabIndex = 3;
            lblFieldFaxNumber.Text = "lblFieldFaxNumber";
            // 
            // lblSubject
            // 
            lblSubject.AutoSize = true;
            lblSubject.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSubject.Location = new Point(3, 39);
            lblSubject.Name = "lblSubject";
            lblSubject.Size = new Size(64, 17);
            lblSubject.TabIndex = 4;
            lblSubject.Text = "lblSubject";
            // 
            // textSubject
            // 
            textSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textSubject.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textSubject.Hint = "_Hint";
            textSubject.HintFont = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textSubject.HintForeColor = Color.LightGray;
            textSubject.Location = new Point(157, 35);
            textSubject.Margin = new Padding(3, 4, 3, 4);
            textSubject.Name = "textSubject";
            textSubject.Size = new Size(622, 25);
            textSubject.TabIndex = 1;
            textSubject.TextFormatted = "";
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // fieldNameFax
            // 
            fieldNameFax.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            fieldNameFax.DropDownStyle = ComboBoxStyle.DropDownList;
            fieldNameFax.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            fieldNameFax.FormattingEnabled = true;
            errorProvider.SetIconPadding(fieldNameFax, 5);
            fieldNameFax.Location = new Point(157, 0);
            fieldNameFax.Margin = new Padding(3, 4, 3, 4);
            fieldNameFax.Name = "fieldNameFax";
            fieldNameFax.Size = new Size(622, 25);
            fieldNameFax.TabIndex = 0;
            fieldNameFax.SelectedIndexChanged += fieldNameFax_SelectedIndexChanged;
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65F));
            tableLayoutPanel.Controls.Add(sendTimeCtrl, 1, 0);
            tableLayoutPanel.Controls.Add(priorityCtrl, 0, 0);
            tableLayoutPanel.Location = new Point(6, 67);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Size = new Size(773, 217);
            tableLayoutPanel.TabIndex = 5;
            // 
            // sendTimeCtrl
            // 
            sendTimeCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sendTimeCtrl.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            sendTimeCtrl.Location = new Point(273, 4);
            sendTimeCtrl.Margin = new Padding(3, 4, 3, 4);
            sendTimeCtrl.Name = "sendTimeCtrl";
            sendTimeCtrl.Size = new Size(497, 209);
            sendTimeCtrl.TabIndex = 3;
            sendTimeCtrl.ValidationChanged += sendTimeCtrl_ValidationChanged;
            // 
            // priorityCtrl
            // 
            priorityCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            priorityCtrl.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            priorityCtrl.Location = new Point(3, 4);
            priorityCtrl.Margin = new Padding(3, 4, 3, 4);
            priorityCtrl.Name = "priorityCtrl";
            priorityCtrl.Size = new Size(264, 209);
            priorityCtrl.TabIndex = 2;
            // 
            // CommonSettings
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel);
            Controls.Add(fieldNameFax);
            Controls.Add(textSubject);
            Controls.Add(lblSubject);
            Controls.Add(lblFieldFaxNumber);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Margin = new Padding(3, 4, 3, 4);
            Name = "CommonSettings";
            Size = new Size(784, 287);
            ((System.ComponentModel.ISupportInitialize)errorProvider).EndInit();
            tableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

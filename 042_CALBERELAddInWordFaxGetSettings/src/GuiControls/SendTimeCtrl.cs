/*
 * Shows and edits when the fax is sent. Four radio buttons stand for the eSendTimeOption values,
 * and a date picker holds the send time, which can be edited only for the specific-time option.
 * Every radio or date change raises ValidationChanged so the owner can rerun IsValid. IsValid
 * marks the picker while a specific time is not later than now.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    /// <summary>
    /// Lets the user choose when the fax is sent; a specific send time must lie in the future.
    /// </summary>
    public class SendTimeCtrl :
        UserControl, ISetGetWordFaxSettings, IValidation
    {
        private IContainer components;
        private GroupBox groupSendTime;
        private RadioButton radioAsSoonAsPossible;
        private RadioButton radioSaveMoney;
        private RadioButton radioSpecificDate;
        private RadioButton radioSendManual;
        private DateTimePicker dateTimeSend;
        private ErrorProvider errorProvider;
        private ToolTip toolTip;

        #region Konstruktor
        public SendTimeCtrl()
        {
            // InitControls sets texts on the controls created here, so it must follow.
            InitializeComponent();
            this.InitControls();
        }

        private void InitControls()
        {
            groupSendTime.Text = AddInWordFaxGetSettings.ids_SendTimeCtrl_Title;
            toolTip.SetToolTip(this, AddInWordFaxGetSettings.ids_SendTimeCtrl_ToolTip);

            radioAsSoonAsPossible.Text = AddInWordFaxGetSettings.ids_SendTimeCtrl_AsSoonAsPossible;
            radioSaveMoney.Text        = AddInWordFaxGetSettings.ids_SendTimeCtrl_SaveMoney;
            radioSpecificDate.Text     = AddInWordFaxGetSettings.ids_SendTimeCtrl_SpecificDate;
            radioSendManual.Text       = AddInWordFaxGetSettings.ids_SendTimeCtrl_SendManual;
        }
        #endregion

        #region ISetGetWordFaxSettings Members

        public void SetDataToControl(WordFaxSettings a_faxSettings)
        {
            // AsSoonAsPossible and any value not matched below check the first radio button.
            switch (a_faxSettings.SendTimeOptions)
            {
                case eSendTimeOption.SaveMoney:
                    radioSaveMoney.Checked = true;
                    break;
                case eSendTimeOption.AtSpecificTime:
                    radioSpecificDate.Checked = true;
                    break;
                case eSendTimeOption.SendManual:
                    radioSendManual.Checked = true;
                    break;
                default:
                    radioAsSoonAsPossible.Checked = true;
                    break;
            }

            // The stored time is shown even when another option is chosen.
            dateTimeSend.Value = a_faxSettings.SendTime;
            // Checking a button that is already checked raises no CheckedChanged, so the enabled
            // state is set here directly.
            dateTimeSend.Enabled = radioSpecificDate.Checked;
        }

        public void GetDataFromControl(WordFaxSettings a_faxSettings)
        {
            // The buttons are tested in this order; with none checked, the result is
            // AsSoonAsPossible.
            if (radioSaveMoney.Checked)
                a_faxSettings.SendTimeOptions = eSendTimeOption.SaveMoney;
            else if (radioSpecificDate.Checked)
                a_faxSettings.SendTimeOptions = eSendTimeOption.AtSpecificTime;
            else if (radioSendManual.Checked)
                a_faxSettings.SendTimeOptions = eSendTimeOption.SendManual;
            else
                a_faxSettings.SendTimeOptions = eSendTimeOption.AsSoonAsPossible;

            // The picker's time is written back for every option, not only for a specific time.
            a_faxSettings.SendTime = dateTimeSend.Value;
        }

        #endregion

        #region IValidation

        /// <summary>
        /// Only a specific send time is checked: it must not lie in the past.
        /// </summary>
        public bool IsValid(out string a_errorMessage)
        {
            a_errorMessage = string.Empty;
            // Compares against the local clock at the moment of the check, so a time that was
            // valid when entered fails once it has passed. For example, 10:00 picked at 9:58 is
            // rejected from 10:00 on.
            if (radioSpecificDate.Checked && dateTimeSend.Value <= DateTime.Now)
                a_errorMessage = AddInWordFaxGetSettings.ids_ValidationError_InvalidDateTime;

            // An empty message clears the error icon, so a passing check also removes an earlier
            // error.
            errorProvider.SetError(dateTimeSend, a_errorMessage);
            return string.IsNullOrEmpty(a_errorMessage);
        }

        public event EventHandler ValidationChanged;

        void RaiseValidationChanged()
        {
            if (ValidationChanged != null)
                ValidationChanged(this, EventArgs.Empty);
        }

        private void radio_CheckedChanged(object sender, EventArgs e)
        {
            // In a radio group, both the button turned off and the button turned on raise
            // CheckedChanged, so one switch raises ValidationChanged twice.
            dateTimeSend.Enabled = radioSpecificDate.Checked;
            RaiseValidationChanged();
        }

        private void dateTimeSend_ValueChanged(object sender, EventArgs e)
        {
            RaiseValidationChanged();
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The custom format shows day, month, year, hour and minute, so seconds cannot be entered.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupSendTime = new System.Windows.Forms.GroupBox();
            this.radioAsSoonAsPossible = new System.Windows.Forms.RadioButton();
            this.radioSaveMoney = new System.Windows.Forms.RadioButton();
            this.radioSpecificDate = new System.Windows.Forms.RadioButton();
            this.radioSendManual = new System.Windows.Forms.RadioButton();
            this.dateTimeSend = new System.Windows.Forms.DateTimePicker();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.groupSendTime.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupSendTime
            // 
            this.groupSendTime.Controls.Add(this.radioAsSoonAsPossible);
            this.groupSendTime.Controls.Add(this.radioSaveMoney);
            this.groupSendTime.Controls.Add(this.radioSpecificDate);
            this.groupSendTime.Controls.Add(this.dateTimeSend);
            this.groupSendTime.Controls.Add(this.radioSendManual);
            this.groupSendTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupSendTime.Name = "groupSendTime";
            this.groupSendTime.TabStop = false;
            this.groupSendTime.Text = "_Wann senden";
            // 
            // radio buttons
            // 
            this.radioAsSoonAsPossible.AutoSize = true;
            this.radioAsSoonAsPossible.Location = new System.Drawing.Point(12, 30);
            this.radioAsSoonAsPossible.Name = "radioAsSoonAsPossible";
            this.radioAsSoonAsPossible.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.radioSaveMoney.AutoSize = true;
            this.radioSaveMoney.Location = new System.Drawing.Point(12, 60);
            this.radioSaveMoney.Name = "radioSaveMoney";
            this.radioSaveMoney.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.radioSpecificDate.AutoSize = true;
            this.radioSpecificDate.Location = new System.Drawing.Point(12, 90);
            this.radioSpecificDate.Name = "radioSpecificDate";
            this.radioSpecificDate.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            this.radioSendManual.AutoSize = true;
            this.radioSendManual.Location = new System.Drawing.Point(12, 150);
            this.radioSendManual.Name = "radioSendManual";
            this.radioSendManual.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // dateTimeSend
            // 
            this.dateTimeSend.CustomFormat = "dd.MM.yyyy HH:mm";
            this.dateTimeSend.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimeSend.Location = new System.Drawing.Point(32, 118);
            this.dateTimeSend.Name = "dateTimeSend";
            this.dateTimeSend.Size = new System.Drawing.Size(200, 25);
            this.errorProvider.SetIconPadding(this.dateTimeSend, 5);
            this.dateTimeSend.ValueChanged += new System.EventHandler(this.dateTimeSend_ValueChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SendTimeCtrl
            // 
            this.Controls.Add(this.groupSendTime);
            this.Name = "SendTimeCtrl";
            this.Size = new System.Drawing.Size(497, 209);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.groupSendTime.ResumeLayout(false);
            this.groupSendTime.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

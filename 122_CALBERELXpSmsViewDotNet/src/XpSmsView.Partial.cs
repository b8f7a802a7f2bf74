/*
 * A WinForms user control for composing one SMS. It has a body text box with a live count of
 * remaining characters and message parts, a choice of send time, the sender's details and an
 * optional private note. The constructor fills in localized texts and placeholder sender data.
 * Once the window handle exists, the control subscribes to the client-settings and UM-settings
 * components and asks each of them to load. Their results pass through SyncContext objects to
 * handlers that relocalize the texts or apply the sender data and SMS limits. The host reads the
 * outcome through SmsBody, SmsNote, SmsPhone, SmsTransmissionDateTime and Changed.
 */
namespace CALBEREL.XpSmsViewDotNet
{
    using CALBEREL.Atlas.Connection.UcSingleSignOn;
    using CALBEREL.Component.contracts.GetClientSettings;
    using CALBEREL.Component.contracts.GetUMSettings;
    using CALBEREL.EBCPatterns;
    using CALBEREL.GetClientSettings.Atlas;
    using CALBEREL.GetUMSettings.Atlas;
    using static CALBEREL.GetUMSettings.Atlas.ClientConnection;
    using CALBEREL.XpUmsShared.Log;
    using Unity;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    public partial class XpSmsView
    {
        public XpSmsView()
        {
            // This call has to come first, because every later step writes to controls that it
            // creates.
            this.InitializeComponent();

            this.changeProgressBarSyncRoot = new object();
            this.displayRadioButtonTransTimeManual = true;
            this.enableEdit = true;
            this.enableEditSmsNote = false;
            this.getClientSettings = new GetClientSettings();
            this.getUMSettings = new UMSettingsAtlas();
            this.initUcSingleSignOnService = true;
            this.isEditSMSSenderNumber = false;
            this.logging = new Logging();
            this.maxNumberOfCharacters = 0;
            this.mobileNumber = string.Empty;
            this.onHandleCreated = false;
            this.senderCustom1 = string.Empty;
            this.senderCustom2 = string.Empty;
            this.senderCustom3 = string.Empty;
            this.senderCustom4 = string.Empty;
            this.senderDepartment = string.Empty;
            this.syncContext = new SyncContext<CultureInfo>();
            this.syncContextUMSettings = new SyncContext<CALBERELTuple<UMSettings, bool>>();
            // Changed starts as false. The input handlers below set it to true, and so does any
            // programmatic change that flips a transmission-time radio button.
            this.Changed = false;

            // Resource lookups and the default send time are skipped when the control is hosted in
            // the designer.
            if (!this.DesignMode)
            {
                // Until settings arrive, the texts use the current Resource culture and the note
                // tab is left out, because EnableEditSmsNote starts as false. The sender fields
                // show the missing-detail placeholder in gray.
                this.InitTexts();
                this.DisplayOptionsSms();
                this.InitSenderDetails();

                // The rounded time is read once, so MinDate, Value and the time text all share the
                // same instant. Reading it again could cross into the next quarter hour and give a
                // different result.
                var transDateTime = this.TransDateTime;
                this.DateTimePickerTransTime.MinDate = transDateTime;
                this.DateTimePickerTransTime.Value = transDateTime;
                this.MaskedTextBoxTransTime.Text = transDateTime.ToString("HH:mm");

                // This is the text box's border thickness, its outer height minus its client
                // height. For example, 20 minus 16 gives 4 pixels of top padding on the Mobil
                // label, which lines its text up with the box's text.
                var height = 0;
                if (this.TextBoxSenderMobile.Height > this.TextBoxSenderMobile.ClientRectangle.Height)
                {
                    height = this.TextBoxSenderMobile.Height - this.TextBoxSenderMobile.ClientRectangle.Height;
                }
                this.LabelSenderMobile.Padding = new Padding(0, height, 0, 0);

                // Detaches every BodyChanged subscriber once the control is disposed.
                this.Disposed += this.XpSmsView_Disposed;
            }
        }

        #region Events

        /// <summary>
        /// Raised after each change of the body text, including changes made through SmsBody, and
        /// only after the info label has been updated.
        /// </summary>
        public event EventHandler BodyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The control never resets this to false after construction. Resetting it between saves is
        /// up to the host.
        /// </summary>
        [Browsable(false)]
        public bool Changed { get; set; }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Controls whether to display the transmission time radio button \"Leave in the outbox and send manually later\".")]
        [DesignOnly(false)]
        public bool DisplayRadioButtonTransTimeManual
        {
            get
            {
                return this.displayRadioButtonTransTimeManual;
            }
            set
            {
                this.displayRadioButtonTransTimeManual = value;
                // Hiding the option does not uncheck it. If the manual option was checked when it
                // was hidden, SmsTransmissionDateTime then reports DateTime.MinValue instead of
                // null.
                this.RadioButtonTransTimeManual.Visible = value;
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Allow editing. If not allowed editing functions will be disabled.")]
        [DesignOnly(false)]
        public bool EnableEdit
        {
            get
            {
                return this.enableEdit;
            }
            set
            {
                this.enableEdit = value;
                // The date picker and time box are not touched here.
                // RadioButtonTransTime_CheckedChanged enables them only when EnableEdit is true
                // and the date/time option is checked, so they are updated again on the next radio
                // change.
                bool enabled = value;
                this.TextBoxExSenderBody.Enabled = enabled;
                this.TextBoxExSenderNote.Enabled = enabled;
                this.RadioButtonTransTimeManual.Enabled = enabled;
                this.RadioButtonTransTimeAsSoonAsPossible.Enabled = enabled;
                this.RadioButtonTransTime.Enabled = enabled;
                this.LabelSenderBodyInfo.Visible = enabled;
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Display note field.")]
        [DesignOnly(false)]
        public bool EnableEditSmsNote
        {
            get
            {
                return this.enableEditSmsNote;
            }
            set
            {
                this.enableEditSmsNote = value;
                // Rebuilding the tab list makes the note tab appear or disappear at once.
                this.DisplayOptionsSms();
            }
        }

        [Browsable(false)]
        [DesignOnly(false)]
        public bool IsEmpty
        {
            get
            {
                // A body made only of whitespace counts as empty.
                return this.TextBoxExSenderBody.TextFormatted.Trim().Equals(string.Empty);
            }
        }

        [Browsable(false)]
        public string SmsBody
        {
            get
            {
                return this.TextBoxExSenderBody.TextFormatted;
            }
            set
            {
                if (value == null)
                {
                    this.TextBoxExSenderBody.TextFormatted = null;
                }
                else
                {
                    // The literal two-character sequences backslash-n and backslash-r become real
                    // line feed and carriage return characters. For example, the stored text
                    // Hi\nDu becomes two lines. The getter returns the real line breaks, not the
                    // escaped form.
                    this.TextBoxExSenderBody.TextFormatted = value.Replace("\\n", "\n").Replace("\\r", "\r");
                }
            }
        }

        [Browsable(false)]
        public string SmsNote
        {
            get
            {
                return this.TextBoxExSenderNote.TextFormatted;
            }
            set
            {
                if (value == null)
                {
                    this.TextBoxExSenderNote.TextFormatted = null;
                }
                else
                {
                    // The same unescaping as SmsBody applies here, so an escaped note becomes
                    // multi-line text.
                    this.TextBoxExSenderNote.TextFormatted = value.Replace("\\n", "\n").Replace("\\r", "\r");
                }
            }
        }

        [Browsable(false)]
        public string SmsPhone
        {
            get
            {
                // When the number may be edited, this returns the typed text, which validation has
                // already trimmed.
                if (this.isEditSMSSenderNumber)
                {
                    return this.TextBoxSenderMobile.Text;
                }
                else
                {
                    // Otherwise it returns the Tag, which holds the number from the settings.
                    // Before settings arrive, the Tag is an empty string rather than the
                    // placeholder text shown in the box.
                    return (string)this.TextBoxSenderMobile.Tag;
                }
            }
        }

        [Browsable(false)]
        public DateTime? SmsTransmissionDateTime
        {
            get
            {
                // DateTime.MinValue means send as soon as possible, null means keep the SMS in the
                // outbox, and any other value is the scheduled date and time.
                if (this.RadioButtonTransTimeAsSoonAsPossible.Checked)
                {
                    return DateTime.MinValue;
                }
                else if (this.RadioButtonTransTime.Checked)
                {
                    // The day comes from the picker and the hour and minute from the masked text,
                    // split at the colon. Seconds are always 0.
                    var smsTransmissionDateTime =
                        new DateTime(
                            this.DateTimePickerTransTime.Value.Year,
                            this.DateTimePickerTransTime.Value.Month,
                            this.DateTimePickerTransTime.Value.Day,
                            Convert.ToInt32(this.MaskedTextBoxTransTime.Text.Split(":".ToCharArray())[0]),
                            Convert.ToInt32(this.MaskedTextBoxTransTime.Text.Split(":".ToCharArray())[1]),
                            0);
                    // A time less than 5 minutes ahead counts as send now. At 10:00, a choice of
                    // 10:03 gives MinValue and 10:05 is returned as it is.
                    if (smsTransmissionDateTime.Subtract(DateTime.Now).TotalMinutes >= 5)
                    {
                        return smsTransmissionDateTime;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                else if (this.displayRadioButtonTransTimeManual)
                {
                    return null;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                // Null selects the manual option when it is displayed and falls back to as soon as
                // possible when it is hidden.
                if (!value.HasValue)
                {
                    if (this.displayRadioButtonTransTimeManual)
                    {
                        this.RadioButtonTransTimeManual.Checked = true;
                    }
                    else
                    {
                        this.RadioButtonTransTimeAsSoonAsPossible.Checked = true;
                    }
                }
                else if (value.Value.Equals(DateTime.MinValue))
                {
                    this.RadioButtonTransTimeAsSoonAsPossible.Checked = true;
                }
                else if (value.Value.Subtract(DateTime.Now).TotalMinutes >= 5)
                {
                    this.RadioButtonTransTime.Checked = true;
                    // MinDate was set in the constructor to the rounded suggestion. For a control
                    // built at 10:00, MinDate is 10:15, so assigning 10:07 at 10:01 needs MinDate
                    // lowered to that day's midnight first. Otherwise setting Value below MinDate
                    // throws ArgumentOutOfRangeException.
                    if (value.Value < this.DateTimePickerTransTime.MinDate)
                    {
                        this.DateTimePickerTransTime.MinDate = value.Value.Date;
                    }
                    this.DateTimePickerTransTime.Value = value.Value;
                    this.MaskedTextBoxTransTime.Text = value.Value.ToString("HH:mm");
                }
                else
                {
                    this.RadioButtonTransTimeAsSoonAsPossible.Checked = true;
                }
            }
        }

        /// <summary>
        /// Suggests the next quarter hour that is at least 5 minutes away.
        /// </summary>
        private DateTime TransDateTime
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime dateTime = DateTime.Now;
                // Rounds up to the next multiple of 15 minutes: 10:07 becomes 15, and 10:50
                // becomes 60.
                var minutes = (int)((Math.Floor(dateTime.Minute / 15.0) + 1) * 15);
                // A result of 60 rolls over into minute 0 of the next hour. AddHours also carries
                // the date forward, so 23:50 becomes 00:00 the next day.
                if (minutes.Equals(60))
                {
                    minutes = 0;
                    dateTime = dateTime.AddHours(1);
                }
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minutes, 0);
                // A result too close to now moves one more quarter hour ahead. At 10:12 the
                // rounded 10:15 is only 3 minutes away, so 10:30 is returned.
                if (dateTime.Subtract(now).TotalMinutes < 5)
                {
                    dateTime = dateTime.AddMinutes(15);
                }
                return dateTime;
            }
        }

        #endregion

        private void DisplayOptionsSms()
        {
            // Clearing and re-adding keeps a fixed order of body, transmission time, sender and
            // then the optional note. The page objects stay in their fields, so they can be added
            // again.
            this.TabControl.TabPages.Clear();

            this.TabControl.TabPages.Add(this.TabPageBody);
            this.TabControl.TabPages.Add(this.TabPageTransTime);
            this.TabControl.TabPages.Add(this.TabPageSender);
            if (this.EnableEditSmsNote)
            {
                this.TabControl.TabPages.Add(this.TabPageNote);
            }
        }

        /// <summary>
        /// Callback for the single sign-on service, registered under the name FlushLog. It logs the
        /// parameter and returns a result built from it. If an exception occurs, it logs the
        /// message and returns null.
        /// </summary>
        private ATUcSingleSignOnMethodResult FlushLog(ATUcSingleSignOnMethodParam a_atUcSingleSignOnMethodParam)
        {
            try
            {
                this.logging.LogDebug("UcSsoLogin: FlushLog: " + a_atUcSingleSignOnMethodParam);
                return ATUcSingleSignOnMethodResult.Create(a_atUcSingleSignOnMethodParam);
            }
            catch (Exception e)
            {
                this.logging.LogError(e.Message);
            }

            return null;
        }

        private void InitSenderDetails()
        {
            // Resets every Tag and custom sender field to an empty string through one chained
            // assignment. The Tags hold the real values, separately from the texts shown.
            this.LabelSenderCompanyValue.Tag = this.LabelSenderEMailValue.Tag = this.LabelSenderFirstnameValue.Tag = this.LabelSenderPhoneValue.Tag = this.LabelSenderSurnameValue.Tag = this.TextBoxSenderMobile.Tag = this.senderCustom1 = this.senderCustom2 = this.senderCustom3 = this.senderCustom4 = this.senderDepartment = string.Empty;
            // The shown texts get the missing-detail placeholder, which gets a gray color on the
            // next line.
            this.LabelSenderCompanyValue.Text = this.LabelSenderEMailValue.Text = this.LabelSenderFirstnameValue.Text = this.LabelSenderPhoneValue.Text = this.LabelSenderSurnameValue.Text = this.TextBoxSenderMobile.Text = Resource.SenderDetailMissing;
            this.LabelSenderCompanyValue.ForeColor = this.LabelSenderEMailValue.ForeColor = this.LabelSenderFirstnameValue.ForeColor = this.LabelSenderPhoneValue.ForeColor = this.LabelSenderSurnameValue.ForeColor = this.TextBoxSenderMobile.ForeColor = SystemColors.GrayText;
            // The mobile box stays disabled until settings say the sender number may be edited.
            this.TextBoxSenderMobile.Enabled = false;
            this.ToolTip.SetToolTip(this.LabelSenderMobile, string.Empty);
            this.ToolTip.SetToolTip(this.TextBoxSenderMobile, string.Empty);
        }

        private void InitSenderDetails(UMSettings umSettings)
        {
            // A null settings object leaves the placeholder state untouched.
            if (umSettings != null)
            {
                if (umSettings.PersonalSettings != null)
                {
                    // Tag and Text both get the trimmed value. Text may later be replaced by the
                    // placeholder, while Tag keeps the real, possibly empty, value.
                    this.LabelSenderCompanyValue.Tag = this.LabelSenderCompanyValue.Text = umSettings.PersonalSettings.Company.Trim();
                    this.LabelSenderEMailValue.Tag = this.LabelSenderEMailValue.Text = umSettings.PersonalSettings.EMail.Trim();
                    this.LabelSenderFirstnameValue.Tag = this.LabelSenderFirstnameValue.Text = umSettings.PersonalSettings.FirstName.Trim();
                    this.LabelSenderPhoneValue.Tag = this.LabelSenderPhoneValue.Text = umSettings.PersonalSettings.PhoneNumber.Trim();
                    this.LabelSenderSurnameValue.Tag = this.LabelSenderSurnameValue.Text = umSettings.PersonalSettings.LastName.Trim();
                    this.senderCustom1 = umSettings.PersonalSettings.UserDefined1.Trim();
                    this.senderCustom2 = umSettings.PersonalSettings.UserDefined2.Trim();
                    this.senderCustom3 = umSettings.PersonalSettings.UserDefined3.Trim();
                    this.senderCustom4 = umSettings.PersonalSettings.UserDefined4.Trim();
                    this.senderDepartment = umSettings.PersonalSettings.Department.Trim();
                }

                // Without SmsSettings, the previous editability and number are kept: false and an
                // empty string after construction.
                if (umSettings.SmsSettings != null)
                {
                    this.isEditSMSSenderNumber = umSettings.SmsSettings.IsEditSMSSenderNumber;
                    this.mobileNumber = umSettings.SmsSettings.SMSSenderNumber;
                }

                // SmsPhone reads this Tag whenever the number may not be edited.
                this.TextBoxSenderMobile.Tag = this.TextBoxSenderMobile.Text = this.mobileNumber;
                // Colors are chosen before placeholders are filled in, so an empty value is shown
                // gray and a real value in the normal text color.
                this.LabelSenderCompanyValue.ForeColor = this.LabelSenderCompanyValue.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.LabelSenderEMailValue.ForeColor = this.LabelSenderEMailValue.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.LabelSenderFirstnameValue.ForeColor = this.LabelSenderFirstnameValue.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.LabelSenderPhoneValue.ForeColor = this.LabelSenderPhoneValue.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.LabelSenderSurnameValue.ForeColor = this.LabelSenderSurnameValue.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.TextBoxSenderMobile.ForeColor = this.TextBoxSenderMobile.Text.Equals(string.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                this.TextBoxSenderMobile.Enabled = this.isEditSMSSenderNumber;
                if (this.isEditSMSSenderNumber)
                {
                    this.ToolTip.SetToolTip(this.LabelSenderMobile, Resource.TextBoxSenderMobile_ToolTipText);
                    this.ToolTip.SetToolTip(this.TextBoxSenderMobile, Resource.TextBoxSenderMobile_ToolTipText);
                }
                else
                {
                    this.ToolTip.SetToolTip(this.LabelSenderMobile, string.Empty);
                    this.ToolTip.SetToolTip(this.TextBoxSenderMobile, string.Empty);
                }

                if (this.LabelSenderCompanyValue.Text.Equals(string.Empty))
                {
                    this.LabelSenderCompanyValue.Text = Resource.SenderDetailMissing;
                }
                if (this.LabelSenderEMailValue.Text.Equals(string.Empty))
                {
                    this.LabelSenderEMailValue.Text = Resource.SenderDetailMissing;
                }
                if (this.LabelSenderFirstnameValue.Text.Equals(string.Empty))
                {
                    this.LabelSenderFirstnameValue.Text = Resource.SenderDetailMissing;
                }
                if (this.LabelSenderPhoneValue.Text.Equals(string.Empty))
                {
                    this.LabelSenderPhoneValue.Text = Resource.SenderDetailMissing;
                }
                if (this.LabelSenderSurnameValue.Text.Equals(string.Empty))
                {
                    this.LabelSenderSurnameValue.Text = Resource.SenderDetailMissing;
                }
                // An editable mobile box is left empty instead of showing the placeholder, because
                // SmsPhone returns its text directly in that mode.
                if (this.TextBoxSenderMobile.Text.Equals(string.Empty) && !this.isEditSMSSenderNumber)
                {
                    this.TextBoxSenderMobile.Text = Resource.SenderDetailMissing;
                }
            }
        }

        private void InitSmsSettings(UMSettings umSettings)
        {
            // Without SmsSettings, the body stays read-only, as the designer set it, and its limit
            // stays 0.
            if (umSettings != null && umSettings.SmsSettings != null)
            {
                this.maxNumberOfCharacters = umSettings.SmsSettings.MaxNumberOfCharacters;
                // The label shows the full limit and 0 parts until the next change to the body
                // text, even if the body already holds text.
                this.LabelSenderBodyInfo.Text = string.Format(Resource.LabelSenderBodyInfo_Text, this.maxNumberOfCharacters, 0);
                this.TextBoxExSenderBody.MaxLength = this.maxNumberOfCharacters;
                this.TextBoxExSenderBody.ReadOnly = false;
            }
        }

        private void InitTexts()
        {
            // Resets the info label to 0 remaining and 0 parts, so after a language change the
            // counts stay at 0 until the next change to the body text.
            this.LabelSenderBodyInfo.Text = string.Format(Resource.LabelSenderBodyInfo_Text, 0, 0);
            this.LabelSenderCompany.Text = Resource.LabelSenderCompany_Text;
            this.LabelSenderEMail.Text = Resource.LabelSenderEMail_Text;
            this.LabelSenderFirstname.Text = Resource.LabelSenderFirstname_Text;
            this.LabelSenderMobile.Text = Resource.LabelSenderMobile_Text;
            this.LabelSenderNote.Text = Resource.LabelSenderNote_Text;
            this.LabelSenderPhone.Text = Resource.LabelSenderPhone_Text;
            this.LabelSenderSurname.Text = Resource.LabelSenderSurname_Text;
            this.RadioButtonTransTime.Text = Resource.RadioButtonTransTime_Text;
            this.RadioButtonTransTimeAsSoonAsPossible.Text = Resource.RadioButtonTransTimeAsSoonAsPossible_Text;
            this.RadioButtonTransTimeManual.Text = Resource.RadioButtonTransTimeManual_Text;
            this.TabPageNote.Text = Resource.TabPageNote_Note;
            this.TabPageSender.Text = Resource.TabPageSender_Text;
            this.TabPageBody.Text = Resource.TabPageBody_Text;
            this.TabPageTransTime.Text = Resource.TabPageTransTime_Text;

            this.TextBoxExSenderBody.Hint = Resource.TextBoxExSenderBody_Hint;

            this.TextBoxExSenderNote.Hint = Resource.TextBoxExSenderNote_Hint;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // A handle can be created more than once. The flag makes the subscriptions and loads
            // happen only once, and Dispose removes the same handlers.
            if (!this.DesignMode)
            {
                if (!this.onHandleCreated)
                {
                    this.onHandleCreated = true;

                    this.getClientSettings.Out_GetClientLanguage += new Action<CultureInfo>(this.getClientSettings_Out_GetClientLanguage);
                    this.getClientSettings.Out_Log_Debug += new Action<string>(this.getClientSettings_Out_Log_Debug);
                    this.getClientSettings.Out_Log_Error += new Action<string>(this.getClientSettings_Out_Log_Error);
                    this.getUMSettings.Out_UMSettings += new Action<UMSettings, bool>(this.getUMSettings_Out_LoadFromServer);
                    this.getUMSettings.Out_Log_Debug += new Action<string>(this.getUMSettings_Out_Log_Debug);
                    this.getUMSettings.Out_Log_Error += new Action<string>(this.getUMSettings_Out_Log_Error);
                    this.syncContext.Out_Msg += new Action<CultureInfo>(this.syncContext_Out_Msg);
                    this.syncContextUMSettings.Out_Msg += new Action<CALBERELTuple<UMSettings, bool>>(this.syncContextUMSettings_Out_Msg);

                    // The loads start only after every handler is attached, so results raised
                    // during these calls are not missed.
                    this.getClientSettings.In_GetClientLanguage();
                    this.getUMSettings.In_LoadFromServer();
                }
            }
        }

        /// <summary>
        /// Only the date is compared, so an earlier time today passes this check. Rejecting it is
        /// left to the time-box check.
        /// </summary>
        private void DateTimePickerTransTime_Validating(object sender, CancelEventArgs e)
        {
            this.Changed = true;

            if (this.DateTimePickerTransTime.Value.Date < DateTime.Now.Date)
            {
                // Cancelling keeps the focus in the picker until the date is today or later.
                e.Cancel = true;
                MessageBox.Show(this, Resource.InvalidSmsTransmissionDateTime, Resource.XpSms, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void getClientSettings_Out_GetClientLanguage(CultureInfo obj)
        {
            // The language goes through syncContext. It is applied in syncContext_Out_Msg.
            this.syncContext.In_Msg(obj);
        }

        private void getClientSettings_Out_Log_Debug(string obj)
        {
            this.logging.LogDebug(obj);
        }

        private void getClientSettings_Out_Log_Error(string obj)
        {
            this.logging.LogError(obj);
        }

        private void getUMSettings_Out_LoadFromServer(UMSettings arg1, bool arg2)
        {
            try
            {
                // Registration happens only when the flag is true, and at most once per control,
                // guarded by initUcSingleSignOnService.
                if (arg2)
                {
                    if (this.initUcSingleSignOnService)
                    {
                        this.initUcSingleSignOnService = false;

                        IATUcSingleSignOnService iatUcSingleSignOnService = null;
                        // The service is resolved from the shared Unity container. Any exception
                        // during resolving or registering is logged and does not stop the
                        // forwarding below.
                        if ((iatUcSingleSignOnService = ClientConnector.Unity.Resolve<IATUcSingleSignOnService>()) != null)
                        {
                            iatUcSingleSignOnService.RegisterAndReplaceClientMethod("FlushLog", this.FlushLog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }

            // Results are forwarded whether the flag is true or false. The receiving handler
            // ignores those with a false flag.
            this.syncContextUMSettings.In_Msg(new CALBERELTuple<UMSettings, bool>(arg1, arg2));
        }

        private void getUMSettings_Out_Log_Debug(string obj)
        {
            this.logging.LogDebug(obj);
        }

        private void getUMSettings_Out_Log_Error(string obj)
        {
            this.logging.LogError(obj);
        }

        private void MaskedTextBoxTransTime_Validating(object sender, CancelEventArgs e)
        {
            this.Changed = true;

            // An unfilled mask yields just the literal colon after trimming, and it is refilled
            // with the suggested quarter-hour time.
            if (this.MaskedTextBoxTransTime.Text.Trim().Equals(":"))
            {
                this.MaskedTextBoxTransTime.Text = this.TransDateTime.ToString("HH:mm");
            }
            else
            {
                DateTime resultAsDateTime = DateTime.MinValue;
                // The picker's date and the typed time are joined and parsed with the current
                // culture. An unparsable or past time is rejected, but times less than 5 minutes
                // ahead pass. At 14:00, typing 14:02 is accepted, yet SmsTransmissionDateTime then
                // reports send now.
                if (!DateTime.TryParse(this.DateTimePickerTransTime.Value.Date.ToShortDateString() + " " + this.MaskedTextBoxTransTime.Text, out resultAsDateTime) || resultAsDateTime < DateTime.Now)
                {
                    e.Cancel = true;
                    MessageBox.Show(this, Resource.InvalidSmsTransmissionDateTime, Resource.XpSms, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // Normalizes the typed value. For example, a lone hour digit 9 with minutes 05
                    // becomes 09:05.
                    this.MaskedTextBoxTransTime.Text = resultAsDateTime.ToString("HH:mm");
                }
            }
        }

        private void RadioButtonTransTime_CheckedChanged(object sender, EventArgs e)
        {
            this.Changed = true;
            // This also runs for the radio button being unchecked. Both calls give the same
            // result, which is on only while editing is allowed and the date/time option is
            // checked.
            this.DateTimePickerTransTime.Enabled = this.EnableEdit & this.RadioButtonTransTime.Checked;
            this.MaskedTextBoxTransTime.Enabled = this.EnableEdit & this.RadioButtonTransTime.Checked;
        }

        private void syncContext_Out_Msg(CultureInfo obj)
        {
            // Resource.Culture is static, so the language applies to every lookup through
            // Resource, not only to this instance.
            Resource.Culture = obj;

            this.InitTexts();
        }

        private void syncContextUMSettings_Out_Msg(CALBERELTuple<UMSettings, bool> obj)
        {
            // Results with a false flag leave the placeholders and the read-only body in place.
            if (obj.Component2)
            {
                this.InitSenderDetails(obj.Component1);
                this.InitSmsSettings(obj.Component1);
            }
        }

        private void TextBoxExSender_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key release counts as a change, including navigation keys.
            this.Changed = true;
        }

        private void TextBoxExSenderBody_TextChanged(object sender, EventArgs e)
        {
            var smsBodyLength = this.SmsBody.Length;
            var smsCount = 0;
            if (smsBodyLength > 0)
            {
                // Parts: 1 up to 160 characters and 2 up to 305 characters, then one more part for
                // each further 152 characters from 306 on. For example, 306 gives 0 / 152 + 3 = 3,
                // 457 still gives 3, and 458 gives 4.
                if (smsBodyLength <= 160)
                {
                    smsCount = 1;
                }
                else if (smsBodyLength <= 305)
                {
                    smsCount = 2;
                }
                else
                {
                    smsCount = ((smsBodyLength - 306) / 152) + 3;
                }
            }
            // The remaining count is the limit minus the length. Before settings arrive, the limit
            // is 0, so a body set through SmsBody shows a negative remaining count.
            this.LabelSenderBodyInfo.Text = string.Format(Resource.LabelSenderBodyInfo_Text, this.maxNumberOfCharacters - smsBodyLength, smsCount);

            if (this.BodyChanged != null)
            {
                this.BodyChanged(this, new EventArgs());
            }
        }

        private void TextBoxSenderMobile_Validating(object sender, CancelEventArgs e)
        {
            this.Changed = true;

            // Trimming in place means SmsPhone returns the trimmed text.
            this.TextBoxSenderMobile.Text = this.TextBoxSenderMobile.Text.Trim();

            if (this.TextBoxSenderMobile.Text.Equals(string.Empty))
            {
                // Clearing the box restores the number from the settings instead of leaving it
                // blank.
                this.TextBoxSenderMobile.Text = this.mobileNumber;
            }
            else
            {
                // Only digits, spaces and the characters / ( ) \ * # . + - are allowed, and at
                // least one digit must remain once every non-digit is removed. So +12 (3) 456-78
                // passes, while +- and 12a are rejected.
                var validMobilePhoneRegex = new Regex("^[0-9 \\/\\(\\)\\\\\\*#\\.\\+\\-]+$", RegexOptions.Compiled);
                var mobilePhoneRegex = new Regex("[^0-9]", RegexOptions.Compiled);
                if (!validMobilePhoneRegex.IsMatch(this.TextBoxSenderMobile.Text) || mobilePhoneRegex.Replace(this.TextBoxSenderMobile.Text, string.Empty).Equals(string.Empty))
                {
                    e.Cancel = true;
                    MessageBox.Show(this, Resource.InvalidSmsPhone, Resource.XpSms, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void XpSmsView_Disposed(object sender, EventArgs e)
        {
            try
            {
                // Removes each subscriber one by one, so the disposed control holds no references
                // to their handlers. Any error is ignored.
                if (this.BodyChanged != null)
                {
                    Delegate[] invocationList;

                    if ((invocationList = this.BodyChanged.GetInvocationList()) != null)
                    {
                        foreach (EventHandler eventHandler in invocationList)
                        {
                            this.BodyChanged -= eventHandler;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}

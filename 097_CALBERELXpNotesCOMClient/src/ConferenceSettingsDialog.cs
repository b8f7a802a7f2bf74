/*
 * Modal WinForms dialog that lets the user pick one of four conference languages and shows the
 * moderator PIN. The constructor stores the conference and resolves the starting language. It then
 * fills the combo box and sets captions and enabled states, which read that stored state. On
 * confirm, the combo text is mapped back to a culture that is written into the conference object,
 * its lower-cased name is exposed as SelectedLanguage, and the dialog closes with DialogResult.OK;
 * Cancel or Close returns DialogResult.Cancel. Each step catches its own exceptions, logs them to
 * the conference log and shows them in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.XpNotesCOMClient
{
	public class ConferenceSettingsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnConfOk;
		private System.Windows.Forms.Button btnConfCancel;
		private System.Windows.Forms.ComboBox cbConfLanguage;
		private System.Windows.Forms.Label lblConfSelectLanguage;
        private System.Windows.Forms.Label lblConfModeratorPin;
        private System.Windows.Forms.Label lblConfModeratorPin_Value;
		/// <summary>
		/// Read for the moderator PIN when captions are set, and written with the chosen culture on
		/// confirm.
		/// </summary>
		private CALBEREL.Atlas.Telephony.Conference.ATTSetupConference conferenceObject;
        /// <summary>
        /// When true the dialog only displays: the OK button is hidden and Cancel is relabelled
        /// Close.
        /// </summary>
        private bool _readOnlyMode;
		private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Set only by UpdateSettings after a confirm, e.g. "de"; it stays null when the dialog is
        /// cancelled.
        /// </summary>
        public string SelectedLanguage { get; private set;}

        /// <summary>
        /// Two-letter code used to preselect the combo box, resolved once in the constructor.
        /// </summary>
        private string _currentLanguage = string.Empty;

        public ConferenceSettingsDialog(CALBEREL.Atlas.Telephony.Conference.ATTSetupConference a_conference, string a_currentlanguage, string a_defaultlanguage, bool a_showOnly)
		{
			InitializeComponent();

            this.Icon = System.Drawing.Icon.FromHandle(ResX.img_conferenceoptions.GetHicon());

			conferenceObject = a_conference;
            
            // A null or empty current language falls back to the default, e.g. ("", "fr") gives
            // "fr".
            _currentLanguage = string.IsNullOrEmpty( a_currentlanguage ) ? a_defaultlanguage : a_currentlanguage;

            _readOnlyMode = a_showOnly;

			// Items must exist before SetCaptions selects one by its text, because the combo box
			// is a DropDownList.
			FillLanguageDropDown();
			
			SetCaptions();

			this.BringToFront();
		}
		private void SetCaptions()
		{
            try
            {
			    this.Text = ResX.ConferenceMeetingOptions;
                this.btnConfOk.Text = ResX.Confirm;
                this.btnConfCancel.Text = ResX.Cancel;

                btnConfOk.Visible = true;
                              
                this.lblConfSelectLanguage.Text = ResX.ConferenceSettingsSelectLanguage;

                SetLanguageDropDownText( _currentLanguage );

                // The language can be changed only when a moderator PIN exists and the dialog is
                // not read-only; without a PIN, the combo box and the OK button stay disabled.
                if( conferenceObject != null &&  !string.IsNullOrEmpty( conferenceObject.ModeratorPassword) ) 
                {
                    this.lblConfModeratorPin.Text = ResX.ConferenceSettingsModeratorPin;
                    this.lblConfModeratorPin_Value.Text = conferenceObject.ModeratorPassword;
                    
                    if( _readOnlyMode )
                    {
                        cbConfLanguage.Enabled = false;                                        
                        btnConfOk.Visible = false;
                        btnConfCancel.Text = ResX.Close ;
                    }
                    else
                    {
                        cbConfLanguage.Enabled = true;
                        btnConfOk.Enabled = true;
                    }

                }
                else
                {                    
                    lblConfModeratorPin.Text = "";
                    lblConfModeratorPin_Value.Text = "";
                    cbConfLanguage.Enabled = false;
                    
                    if( _readOnlyMode )
                    {
                        btnConfOk.Visible = false;
                        btnConfCancel.Text = ResX.Close;
                    }
                    else
                    {
                        btnConfOk.Enabled = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Conference, ex, "SetCaptions");
                MessageBox.Show(ex.ToString());
            }
		}
        /// <summary>
        /// Maps a two-letter code, ignoring case, to its display text. For example, "IT" becomes
        /// "it" and selects the Italian entry, while any unknown code such as "es" selects English.
        /// </summary>
        private void SetLanguageDropDownText(string a_language)
        {
            switch (a_language.ToLower())
            {
                case "en":
                   cbConfLanguage.Text = ResX.ConferenceSettingsLangEN;
                    break;
                case "fr":
                   cbConfLanguage.Text = ResX.ConferenceSettingsLangFR;
                    break;
                case "de":
                    cbConfLanguage.Text = ResX.ConferenceSettingsLangDE;
                    break;
                case "it":
                    cbConfLanguage.Text = ResX.ConferenceSettingsLangIT;
                    break;
                default:
                    cbConfLanguage.Text = ResX.ConferenceSettingsLangEN;
                    break;
            }
        }
		private void FillLanguageDropDown()
		{
            try
            {
                cbConfLanguage.Items.Clear();
                cbConfLanguage.Items.Add(ResX.ConferenceSettingsLangEN);
                cbConfLanguage.Items.Add(ResX.ConferenceSettingsLangFR);
                cbConfLanguage.Items.Add(ResX.ConferenceSettingsLangDE);
                cbConfLanguage.Items.Add(ResX.ConferenceSettingsLangIT);
            }
            catch (System.Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Conference, ex, "FillLanguageDropDown");
                MessageBox.Show(ex.ToString());
            }
		}

        
        private void btnConfOk_Click(object sender, System.EventArgs e)
        {
           UpdateSettings();
        }
		
        /// <summary>
        /// updates the selected language to the attconference object 
        /// </summary>
        private void UpdateSettings()
		{
            try
            {
                this.SetCulture();

                // Reads back the culture that was just set, e.g. CultureInfo("fr") gives "fr".
                SelectedLanguage = this.conferenceObject.Culture.ToString().ToLower();

                this.DialogResult = DialogResult.OK;
			    this.Close();
            }
            catch (System.Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Conference, ex, "UpdateSettings");
                MessageBox.Show(ex.ToString());
            }
		}
        /// <summary>
        /// Checks the combo text against each language resource; if none matches, the conference
        /// culture is left unchanged. Exceptions are handled here, so UpdateSettings still goes on
        /// to read the culture.
        /// </summary>
        private void SetCulture()
		{
            try
            {
                if (cbConfLanguage.Text.Equals(ResX.ConferenceSettingsLangEN))
                {
                    this.conferenceObject.Culture = new System.Globalization.CultureInfo("en");
                }
                if (cbConfLanguage.Text.Equals(ResX.ConferenceSettingsLangFR))
                {
                    this.conferenceObject.Culture = new System.Globalization.CultureInfo("fr");
                }
                if (cbConfLanguage.Text.Equals(ResX.ConferenceSettingsLangDE))
                {
                    this.conferenceObject.Culture = new System.Globalization.CultureInfo("de");
                }
                if (cbConfLanguage.Text.Equals(ResX.ConferenceSettingsLangIT))
                {
                    this.conferenceObject.Culture = new System.Globalization.CultureInfo("it");
                }
            }
            catch (System.Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Conference, ex, "SetCulture");
                MessageBox.Show(ex.ToString());
            }
		}

		private void btnConfCancel_Click(object sender, System.EventArgs e)
		{
			// Also reached through Escape, since this button is the form's CancelButton.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void ConferenceSettingsDialog_Load(object sender, System.EventArgs e)
		{
			//position dialog next to cursor
			Point ptCursor = new Point(Cursor.Position.X, Cursor.Position.Y);
			// Opens with its top-left corner at the cursor's x position and 10 pixels below the
			// cursor.
			this.Top = ptCursor.Y + 10;
			this.Left = ptCursor.X ;
		}
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Designer layout: the German captions set here are replaced by resource strings in
		/// SetCaptions, and Enter maps to the OK button.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnConfOk = new System.Windows.Forms.Button();
			this.btnConfCancel = new System.Windows.Forms.Button();
			this.cbConfLanguage = new System.Windows.Forms.ComboBox();
			this.lblConfSelectLanguage = new System.Windows.Forms.Label();
            this.lblConfModeratorPin = new System.Windows.Forms.Label();
            this.lblConfModeratorPin_Value = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnConfOk
			// 
			this.btnConfOk.Location = new System.Drawing.Point(27, 93);
			this.btnConfOk.Name = "btnConfOk";
			this.btnConfOk.Size = new System.Drawing.Size(87, 23);
			this.btnConfOk.TabIndex = 0;
			this.btnConfOk.Text = "Speichern";
			this.btnConfOk.UseVisualStyleBackColor = true;
            this.btnConfOk.Click += new System.EventHandler(this.btnConfOk_Click);
			// 
			// btnConfCancel
			// 
			this.btnConfCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnConfCancel.Location = new System.Drawing.Point(164, 93);
			this.btnConfCancel.Name = "btnConfCancel";
			this.btnConfCancel.Size = new System.Drawing.Size(87, 23);
			this.btnConfCancel.TabIndex = 1;
			this.btnConfCancel.Text = "Abbrechen";
			this.btnConfCancel.UseVisualStyleBackColor = true;
            this.btnConfCancel.Click += new System.EventHandler(this.btnConfCancel_Click);
			// 
			// cbConfLanguage
			// 
			this.cbConfLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbConfLanguage.FormattingEnabled = true;
			this.cbConfLanguage.Location = new System.Drawing.Point(160, 14);
			this.cbConfLanguage.Name = "cbConfLanguage";
			this.cbConfLanguage.Size = new System.Drawing.Size(112, 21);
			this.cbConfLanguage.TabIndex = 2;
			// 
			// lblConfSelectLanguage
			// 
			this.lblConfSelectLanguage.Location = new System.Drawing.Point(12, 17);
			this.lblConfSelectLanguage.Name = "lblConfSelectLanguage";
			this.lblConfSelectLanguage.Size = new System.Drawing.Size(132, 19);
			this.lblConfSelectLanguage.TabIndex = 3;
			this.lblConfSelectLanguage.Text = "Sprache auswählen:";
            // 
            // lblConfModeratorPin
            // 
            this.lblConfModeratorPin.Location = new System.Drawing.Point(12, 50);
            this.lblConfModeratorPin.Name = "lblConfModeratorPin";
            this.lblConfModeratorPin.Size = new System.Drawing.Size(112, 19);
            this.lblConfModeratorPin.TabIndex = 4;
            this.lblConfModeratorPin.Text = "Moderator PIN:";
            // 
            // lblConfModeratorPin_Value
            // 
            this.lblConfModeratorPin_Value.Location = new System.Drawing.Point(157, 50);
            this.lblConfModeratorPin_Value.Name = "lblConfModeratorPin_Value";
            this.lblConfModeratorPin_Value.Size = new System.Drawing.Size(112, 19);
            this.lblConfModeratorPin_Value.TabIndex = 5;
            this.lblConfModeratorPin_Value.Text = "Moderator PIN:";
			// 
			// ConferenceSettingsDialog
			// 
			this.AcceptButton = this.btnConfOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnConfCancel;
			this.ClientSize = new System.Drawing.Size(284, 125);
			this.Controls.Add(this.lblConfModeratorPin_Value);
			this.Controls.Add(this.lblConfModeratorPin);
			this.Controls.Add(this.lblConfSelectLanguage);
			this.Controls.Add(this.cbConfLanguage);
			this.Controls.Add(this.btnConfCancel);
			this.Controls.Add(this.btnConfOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConferenceSettingsDialog";
			this.Text = "Conference Options";
			this.Load += new System.EventHandler(this.ConferenceSettingsDialog_Load);
			this.ResumeLayout(false);
		}
	}
}

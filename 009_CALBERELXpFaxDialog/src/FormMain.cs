/*
 * A Windows Forms dialog that collects fax recipients, a subject and document pages, then sends
 * one fax per recipient. Recipients come from a search dialog or from typed text, which a regex
 * splits into a name and a number. Each add, edit or removal recomputes whether Send is enabled
 * and, once the form has been shown, refreshes the cover page; the cover page reads the cached
 * recipient and the subject through the CoverPageUpdating callback. After the window handle
 * exists, the client language is requested through the Asyncronize helper and handed to the
 * SyncContext helper, which relabels the controls. Sending runs on the UI thread and pumps
 * messages between steps so the abort button can set a flag; result callbacks fill counters that
 * the closing message box summarises.
 */
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.EBCPatterns;
using CALBEREL.XpFaxDialog.Recipient;
using CALBEREL.XpFaxShared;
using CALBEREL.XpGUI;
using CALBEREL.XpUmsShared;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CALBEREL.XpFaxDialog
{
	// FormMain
	public class FormMain : System.Windows.Forms.Form
	{
		// Delegate         
		private delegate void SendFaxHandler(bool silentApp, bool silentFax);
		/// <summary>
		/// Default is the editing layout and Send is the collapsed layout used while faxes go out;
		/// ChangeFormMode animates between them and records the current mode in formMode.
		/// </summary>
		private enum FormModes { Default, Send, }
		

		// Alle Membervariablen

		private CALBEREL.EBCPatterns.Asyncronize asyncGetClientLanguage;		
		/// <summary>
		/// Search component for picking recipients; each result it reports on Out_ActionDlg becomes
		/// a new recipient entry.
		/// </summary>
		private CALBEREL.Component.contracts.ControlCTI.IControlCTI controlCTI;				
		/// <summary>
		/// Saved when entering Send mode so that returning to Default can grow the window back and
		/// restore the minimum size.
		/// </summary>
		private Size formClientSize;
		private Size formMinimumSize;
		private FormModes formMode;
		/// <summary>
		/// Set in FormMain_Shown; before that, added recipients are only cached and the cover page
		/// is not refreshed.
		/// </summary>
		private bool formShown;
		/// <summary>
		/// Window state saved before Send mode forces Normal, and reapplied on the way back to
		/// Default.
		/// </summary>
		private FormWindowState formWindowState;
		private CALBEREL.Component.contracts.GetClientSettings.IGetClientSettings getClientSettings;				
		private CALBEREL.XpUmsShared.Log.Logging logging;
		/// <summary>
		/// Lets OnHandleCreated wire the language events and start the lookup only once, even if
		/// the handle is created again.
		/// </summary>
		private bool onHandleCreated;
		/// <summary>
		/// Set by the abort button and polled between the steps of the send loop; it also selects
		/// the "aborted" variants of the result messages.
		/// </summary>
		private bool sendAbort;
		/// <summary>
		/// Error texts from the send callback and from exceptions, cleared at the start of each
		/// send; once a second result error arrives, every entry carries a "- " prefix so the
		/// messages read as a list.
		/// </summary>
		private List<string> sendErrorMsgs;
		private int sendSuccessfully;
		private CALBEREL.EBCPatterns.SyncContext<System.Globalization.CultureInfo> syncContext;

		/// <summary>
		/// Recipient whose data fills the cover page: normally the first list entry, during sending
		/// the entry being sent, restored afterwards.
		/// </summary>
		private RecipientInfo recipientInfo;
		private Regex regexCallNumber;

		// Button + Panels + Label + TextBox
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Label labelSubject;
		private CALBEREL.XpFaxViewDotNet.XpFaxView xpFaxView;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button buttonRecipients;
		private CALBEREL.XpGUI.Recipients recipients;
		private System.Windows.Forms.TextBox textBoxSenderSubject;
		private Panel panelSend;
		private System.Windows.Forms.Button buttonSend;
		private System.Windows.Forms.Button buttonSendAbort;

		public FormMain()
		{
			
			// Required for Windows Form Designer support
			InitializeComponent();

			// set default values
			this.asyncGetClientLanguage = new Asyncronize();
			this.controlCTI = new CALBEREL.ControlCTI.XPhone.ControlCTIXPhone();
			this.formClientSize = Size.Empty;
			this.formMinimumSize = Size.Empty;
			this.formMode = FormModes.Default;
			this.formShown = false;
			this.formWindowState = FormWindowState.Normal;
			this.getClientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();
            this.logging = new CALBEREL.XpUmsShared.Log.Logging();
            this.onHandleCreated = false;
			this.recipientInfo = null;
			// Group 1 is an optional opening bracket, group 2 the number, and group 3 an optional
			// closing bracket. The number starts with a digit, "(", "[" or "+" and must end in a
			// digit or "#". For "Office [030 1234]" the match is "[030 1234]" and group 2 is "030
			// 1234".
			this.regexCallNumber = new Regex(@"([<\(\[]{0,1})([0-9\(\[\+]{1}[0-9 \/\(\)\[\]\\\*#\.\-]*[0-9#]{1})([>\)\]]{0,1})", RegexOptions.Compiled);
			this.sendAbort = false;
			this.sendErrorMsgs = new List<string>();
			this.sendSuccessfully = 0;
			this.syncContext = new SyncContext<System.Globalization.CultureInfo>();

            // read values from App.config
            bool autoDisplayOptionsFax = true;
            bool disableControlDuringAppendingFilesUsingBiPrnDrv = true;
            // bool.TryParse sets the flag to false when it fails, so a missing key keeps the
            // default true but an unparsable value turns the feature off.
            if (System.Configuration.ConfigurationManager.AppSettings["AutoDisplayOptionsFaxWhenUserSelectsCoverPage"] != null) bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["AutoDisplayOptionsFaxWhenUserSelectsCoverPage"], out autoDisplayOptionsFax);
            if (System.Configuration.ConfigurationManager.AppSettings["DisableControlDuringAppendingFilesUsingBiPrnDrv"] != null) bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["DisableControlDuringAppendingFilesUsingBiPrnDrv"], out disableControlDuringAppendingFilesUsingBiPrnDrv);

            xpFaxView.AutoDisplayOptionsFaxWhenUserSelectsCoverPage = autoDisplayOptionsFax;
            xpFaxView.DisableControlDuringAppendingFilesUsingBiPrnDrv = disableControlDuringAppendingFilesUsingBiPrnDrv;

            // Sprachkorrektur
			this.InitTexts();

			// register events
			this.controlCTI.Out_ActionDlg += new Action<CALBEREL.Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult, CALBEREL.Component.contracts.ControlCTI.ToSearch4>(controlCTI_Out_ActionDlg);
			this.controlCTI.Out_Log_Debug += new Action<string>(controlCTI_Out_Log_Debug);
			this.controlCTI.Out_Log_Error += new Action<string>(controlCTI_Out_Log_Error);
			this.recipients.RecipientAdded += new EventHandler<RecipientInfo>(recipients_RecipientAdded);

		}


        // Public

        public Recipients FaxRecipients
		{
			get { return this.recipients; }
		}

		public string FaxSubject
		{
			get { return this.textBoxSenderSubject.Text; }
			set { this.textBoxSenderSubject.Text = value; }
		}

		public bool RecipientsValid
		{
			get
			{
				// True when at least one entry has Data with a non-empty string form; together
				// with a non-empty view, this gates the Send button in every handler that changes
				// recipients or pages.
				return this.recipients.RecipientInfos.Count(r => r.Data != null && !r.Data.ToString().Equals(String.Empty)) > 0;
			}
		}

		internal CALBEREL.XpFaxViewDotNet.XpFaxView XpFaxView
		{
			get { return this.xpFaxView; }
		}


        // Private

        private void CacheRecipient()
		{
			// Keeps the cached recipient in step with the first list entry without touching the
			// cover page; used while the form is not shown yet.
			RecipientInfo[] recipientInfos = this.recipients.RecipientInfos;

			// keine Empfänger vorhanden?
			if (this.recipientInfo != null && recipientInfos.Length.Equals(0))
			{
				this.recipientInfo = null;

				return;
			}

			// Ersten Empfänger übernehmen
			RecipientInfo recipientInfo = recipientInfos[0];

			// Empfängerwechsel?
			if (this.recipientInfo == null || !this.recipientInfo.Equals(recipientInfo))
				this.recipientInfo = recipientInfo;
		}

		/// <summary>
		/// With force, the cover page is refreshed unconditionally; this is needed because edits
		/// and subject typing change content that an equality check on the cached entry would not
		/// reveal. Changed marks the view as modified, and a successful send clears it.
		/// </summary>
		private void CacheRecipientAndUpdateCoverPage(bool force)
		{
			// force update?
			if (force)
			{
				this.xpFaxView.UpdateCoverPage();
				this.xpFaxView.Changed = true;

				return;
			}

			// RecipientInfo vorher und nachher
			RecipientInfo[] recipientInfos = this.recipients.RecipientInfos;

			// keine Empfänger vorhanden?
			if (this.recipientInfo != null && recipientInfos.Length.Equals(0))
			{
				this.recipientInfo = null;
				this.xpFaxView.UpdateCoverPage();
				this.xpFaxView.Changed = true;

				return;
			}

			// Ersten Empfänger übernehmen
			RecipientInfo recipientInfo = recipientInfos[0];

			// Empfängerwechsel?
			if (this.recipientInfo == null || !this.recipientInfo.Equals(recipientInfo))
			{
				// Only a change of the first entry triggers a refresh. With [A] cached and B
				// added, the first entry is still A, so nothing is redrawn.
				this.recipientInfo = recipientInfo;
				this.xpFaxView.UpdateCoverPage();
				this.xpFaxView.Changed = true;
			}
		}

		// FormMode

		private void ChangeFormMode(FormModes formMode)
		{
			// Switching to a mode the form is already in does not resize anything; the mode is
			// only recorded.
			if (formMode == FormModes.Send)
			{
				// Modewechsel von Default nach Send?
				if (this.formMode == FormModes.Default)
				{
					// Captured before WindowState is forced to Normal, so the original state can
					// be restored afterwards.
					this.formWindowState = this.WindowState;
					this.MaximizeBox = false;
					this.MinimizeBox = false;

					// bei Normal bleiben (Minimized und Maximized beim Herunterfahren sichtbar)
					if (this.WindowState != FormWindowState.Normal) this.WindowState = FormWindowState.Normal;

					this.formClientSize = new Size(this.ClientSize.Width, this.ClientSize.Height);
					this.formMinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height);

					// this.WindowState wurde eventuell geändert
					if (this.WindowState != FormWindowState.Minimized)
					{
						// bitte Hände weg vom ClientSize
						this.MinimumSize = Size.Empty;

						// höhe und Breite behalten + progressBar.Height + võn oben links aus platzieren
						int top = this.ClientSize.Height;
						int left = this.ClientSize.Width;
						// The amount to shrink is everything below the progress bar row. With the
						// designer sizes (client height 571, bar top 59, height 23, margins 3 and
						// 4, panel top 7) this is 571-59-23-3-7-4 = 475, leaving a client height
						// of 96.
						int height = this.ClientSize.Height - this.progressBar.Top - this.progressBar.Height - this.progressBar.Margin.Bottom - this.tableLayoutPanel.Top - this.tableLayoutPanel.Margin.Bottom - this.tableLayoutPanel.Padding.Bottom;

						// sanfter Übergang 0°-90° 
						for (int i = 0; i <= 90; i++)
						{
							// The client size is stepped from 0° to 90° in 91 steps. The sine
							// eases out and reaches the full height at 90°, where the sine is 1.
							// DoEvents repaints between steps.
							this.ClientSize = new Size(left, top - (int)(Math.Sin(Math.PI * i / 180 ) * height));
							System.Windows.Forms.Application.DoEvents();
						}
					}
				}
			
			}
			else if (formMode == FormModes.Default)
			{
				// Modewechsel von Send nach Default?
				if (this.formMode == FormModes.Send)
				{
					this.MaximizeBox = true;
					this.MinimizeBox = true;

					// bei Normal bleiben (Minimized und Maximized beim Herunterfahren sichtbar)
					if (this.WindowState != FormWindowState.Normal) this.WindowState = FormWindowState.Normal;

					// höhe und Breite behalten + ProgressBar.Height
					int top = this.ClientSize.Height;
					int left = this.ClientSize.Width;
					// Height still missing to reach the client size saved on entry; the loop below
					// grows by sine steps up to exactly that amount.
					int height = this.formClientSize.Height - top;

					// sanfter Übergang 90°-0° 
					for (int i = 0; i <= 90; i++)
					{
						this.ClientSize = new Size(left, top + (int)(Math.Sin(Math.PI * i / 180) * height));
						System.Windows.Forms.Application.DoEvents();
					}

					// Restored only after the height is back, because a minimum larger than the
					// shrunken size would resize the window in one jump.
					this.MinimumSize = this.formMinimumSize;
					this.WindowState = this.formWindowState;
					System.Windows.Forms.Application.DoEvents();
				}
			}

			// Modewechsel übernehmen
			this.formMode = formMode;
		}

		// InitTexts
		private void InitTexts()
		{
			// Runs from the constructor and again when the client language arrives, after
			// syncContext_Out_Msg has switched Resource.Culture.
			this.Text									= Resource.XpFax;
			this.buttonRecipients.Text					= Resource.buttonRecipients_Text;
			this.buttonSend.Text						= Resource.buttonSend_Text;
			this.buttonSendAbort.Text					= Resource.buttonSendAbort_Text;
			this.labelSubject.Text						= Resource.labelSubject_Text;

			this.toolTip.SetToolTip(this.buttonRecipients,	Resource.buttonRecipients_ToolTipText);
		}

		// OnHandleCreated     
		protected override void OnHandleCreated(EventArgs e)
		{
			// Basis
			base.OnHandleCreated(e);
		
			// nicht im DesignMode und OnHandleCreated nur einmal ausführen
			if (!this.DesignMode && !this.onHandleCreated)
			{
				// Set before the try, so a failure while wiring is logged once and not retried on
				// a later handle creation.
				this.onHandleCreated = true;
				try
				{
					this.getClientSettings.Out_GetClientLanguage += new Action<System.Globalization.CultureInfo>(getClientSettings_Out_GetClientLanguage);
					this.getClientSettings.Out_Log_Debug += new Action<string>(getClientSettings_Out_Log_Debug);
					this.getClientSettings.Out_Log_Error += new Action<string>(getClientSettings_Out_Log_Error);
					this.syncContext.Out_Msg += new Action<System.Globalization.CultureInfo>(syncContext_Out_Msg);

					// nicht im DesignMode ausführen
					if (!this.DesignMode)
					{
						// Asyncronize
						this.asyncGetClientLanguage.Out_Exception += new Action<Exception>(asyncGetClientLanguage_Out_Exception);
						this.asyncGetClientLanguage.Out_Process += new Action(asyncGetClientLanguage_Out_Process);
						// Starts the lookup. Out_Process calls In_GetClientLanguage, whose result
						// travels through getClientSettings_Out_GetClientLanguage into
						// syncContext. Failures are reported on Out_Exception and logged.
						this.asyncGetClientLanguage.In_Execute();
					}
				}
				catch (Exception ex)
				{
					this.logging.LogError(ex.Message);
				}
			}
		}

        // Public

        public void SendFax(bool silentApp, bool silentFax)
        {
            // In Send darf die Forms noch InvokeRequired sein vergl. bei RevisionDotNet funktioniert
            if (this.InvokeRequired)
            {
                // Invoke blocks until SendFaxInternal finishes on the UI thread, which is required
                // because it touches controls.
                this.Invoke(new FormMain.SendFaxHandler(this.SendFaxInternal), silentApp, silentFax);

                return;
            }

            this.SendFaxInternal(silentApp, silentFax);
        }

        	
		/// <summary>
		/// silentApp skips the layout animation and closes the form without any result dialog.
		/// silentFax sends the complete document with In_SendSilent; otherwise the fax goes out
		/// interactively and the cover page GUID is passed separately. The Send button uses (false,
		/// true).
		/// </summary>
		private void SendFaxInternal(bool silentApp, bool silentFax)
		{
			// Ausgangszustand merken für catch
			RecipientInfo previous = this.recipientInfo;
			
			// initialisieren
			this.sendAbort = false;
			// Per-run counters that sendFax_Out_SendFaxResult fills and the result messages below
			// read.
			this.sendErrorMsgs.Clear();
			this.sendSuccessfully = 0;

			try
			{
				// GUI
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				this.buttonRecipients.Enabled = false;
				this.buttonSend.Visible = false;
				this.buttonSendAbort.Visible = true;
				this.labelSubject.Enabled = false;
				// Kept at 0 until the number of faxes is known.
				this.progressBar.Maximum = 0;
				this.progressBar.Value = 0;
				this.progressBar.Visible = true;
				this.recipients.Enabled = false;
				this.textBoxSenderSubject.Enabled = false;
				this.xpFaxView.Visible = false;
				if (!silentApp) ChangeFormMode(FormModes.Send);

				// Fax
				ISendFax sendFax = new CALBEREL.XpSendDotNet.XpSendDotNet();
				// Subscribed before any fax is sent, so every result lands in sendSuccessfully or
				// sendErrorMsgs.
				sendFax.Out_SendFaxResult += new Action<SendResult>(sendFax_Out_SendFaxResult);

				if (sendFax != null)
				{
					RecipientInfo[] recipientInfos = this.recipients.RecipientInfos;

					// ggf. Einzelanschreiben (Falls kein Empfänger angegeben wird aber - abgesehen von der CoverPage - ein Anschreiben vorhanden ist)
					if (recipientInfos.Length.Equals(0) && silentApp && !silentFax)
						recipientInfos = recipientInfos.Union(new RecipientInfo[] { new RecipientInfo() }).ToArray();

					// One step per fax, including the single entry without data added for a lone
					// letter when no recipient is given in silentApp mode.
					this.progressBar.Maximum = recipientInfos.Length;

					// jeden Empfänger einzeln verschicken
					foreach (RecipientInfo recipientInfo in recipientInfos)
					{
						// FaxItem
						FaxItem faxItem = new FaxItem();

						// doEvents
						System.Windows.Forms.Application.DoEvents();
						// DoEvents lets a click on the abort button run. The flag is checked at
						// four points; break leaves the remaining recipients unsent.
						if (this.sendAbort) break;

						// Empfänger
						if (recipientInfo.Data != null)
						{
							// An entry without data (the lone letter case) skips this block, so
							// that fax item carries no recipient.
							Recipient.Recipient recipient = recipientInfo.Data as Recipient.Recipient;

							XsDnRecipient xsRecipient = new XsDnRecipient();
							xsRecipient.Company = recipient.Company;
							xsRecipient.Department = recipient.Department;
							xsRecipient.FirstName = recipient.Firstname;
							xsRecipient.LastName = recipient.Surname;
							// Spaces are stripped, so "030 1234" is sent as "0301234".
							xsRecipient.Number = recipient.Fax.Replace(" ", ""); 

							faxItem.AddRecipient(xsRecipient);
						}

						// Body (Anschreiben)
						System.Windows.Forms.Application.DoEvents();
						if (this.sendAbort) break;
						faxItem.Body = this.xpFaxView.FaxBody;
						faxItem.BodyFormat = XsDnBodyFormats.Plain; // ohne Daten -> kein Anschreiben
						faxItem.Importance = this.xpFaxView.FaxTransmissionPriority;

						// Sendezeit
						if (this.xpFaxView.FaxTransmissionDateTime.HasValue)
						{
							// Niedriekostenanbieter ohne Sendezeit
							if (this.xpFaxView.FaxTransmissionDateTime.Value.Equals(DateTime.MaxValue))
							{
								// The view's date value doubles as a mode: MaxValue means LowCost,
								// MinValue means Directly, any other date means DateTime with
								// SendTime, and null means Retain. The designer's initial value of
								// zero ticks equals MinValue, so the default is Directly.
								faxItem.SendOptions = "LowCost";
							}
							// sofort
							else if (this.xpFaxView.FaxTransmissionDateTime.Value.Equals(DateTime.MinValue))
							{
								faxItem.SendOptions = "Directly";
							}
							// Sendezeit
							else
							{
								faxItem.SendOptions = "DateTime";
								faxItem.SendTime = this.xpFaxView.FaxTransmissionDateTime.Value;
							}
						}
						// keine Sendezeit
						else
						{
							faxItem.SendOptions = "Retain";
						}

						// Subject
                        faxItem.Subject = this.textBoxSenderSubject.Text.Trim();

						// Empfänger
						System.Windows.Forms.Application.DoEvents();
						if (this.sendAbort) break;
						// FaxViewAttachment ergänzen
						this.recipientInfo = recipientInfo;

						// recipientInfo now points at this entry, so any CoverPageUpdating
						// callback during the save reads its fields. Complete puts the cover page
						// into the rendered document; otherwise the cover page is omitted here and
						// its GUID travels on the fax item.
						if (silentFax)
						{
							// FaxRecipients hängt nicht ran
							this.xpFaxView.SaveFileModeNonInteractive = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileModes.Complete;
						}
						else
						{
							// FaxRecpients hängt ran
							this.xpFaxView.SaveFileModeNonInteractive = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileModes.WithoutCoverPage;
							faxItem.CoverPageGuid = this.xpFaxView.FaxCoverPageGuid;
						}

						// SaveFileType = DocumentStream im selben Prozess -> siehe Translation.OpenTextSdk
						using (MemoryStream memoryStream = new MemoryStream())
						{
							// Renders the pages into the memory stream as a fax TIFF.
							this.xpFaxView.SaveStream(memoryStream, CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.TiffForFax);

							// SentItem wegen Streamabhängigkeit
							using (MemoryStream memoryStreamSentItem = new MemoryStream(memoryStream.ToArray()))
							{
								// memoryStream vorbereten
								memoryStream.Position = 0;
								// The second stream is a separate copy taken with ToArray, which
								// copies the whole buffer and starts at position 0; the original
								// was rewound above after writing so the attachment reads from its
								// start.
								faxItem.AddAttachmentStream(memoryStream);
								faxItem.AddAttachmentStreamSentItem(memoryStreamSentItem);

								// doEvents
								System.Windows.Forms.Application.DoEvents();
								// Breaking here still disposes both streams through the using
								// blocks.
								if (this.sendAbort) break;

								// Fax senden
								if (silentFax)
								{
									sendFax.In_SendSilent(faxItem, true);
								}
								else
								{
									sendFax.In_SendInteractive(faxItem, true);
								}

								// Advanced once per fax after the send call returns.
								this.progressBar.Value++;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged and recorded as an error message. The finally block still
				// restores the GUI, and the result messages below are built from whatever was
				// counted up to that point.
				this.logging.LogError(e.Message);
				this.sendErrorMsgs.Add(e.Message);
			}
			finally
			{
				// GUI
				if (!silentApp) ChangeFormMode(FormModes.Default);
				// Restores the editing controls whether the loop finished, broke on abort or
				// threw; the Send button's visibility change also resizes panelSend through its
				// VisibleChanged handler.
				this.buttonRecipients.Enabled = true;
				this.buttonSend.Visible = true;
				this.buttonSendAbort.Visible = false;
				this.labelSubject.Enabled = true;
				this.progressBar.Visible = false;
				this.recipients.Enabled = true;
				this.textBoxSenderSubject.Enabled = true;
				this.xpFaxView.Visible = true;
				this.Cursor = Cursors.Default;
				// Puts back the recipient cached before the loop, so the cover page again refers
				// to the list's first entry.
				this.recipientInfo = previous;
			}

            // A silent run closes without any result dialog.
            if (silentApp) this.Close();
			else if (this.sendErrorMsgs.Count.Equals(0))
			{
				// Versand abgebrochen?
				if (this.sendAbort)
				{	
					// With no success the message is Aborted. With more than one recipient and
					// fewer successes than recipients it is the partial message; for example, 2
					// successes out of 3 give arguments 2 and 3. Otherwise it is Aborted_Success.
					MessageBox.Show(this, (this.sendSuccessfully.Equals(0) ? Resource.SendFaxResult_Aborted : !this.recipients.RecipientInfos.Length.Equals(1) && !this.recipients.RecipientInfos.Length.Equals(this.sendSuccessfully) ? string.Format(Resource.SendFaxResult_Aborted_Success_Partial, this.sendSuccessfully, this.recipients.RecipientInfos.Length) : Resource.SendFaxResult_Aborted_Success), Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				// Fax(e) erfolgreich gesendet
				else
				{
                    this.xpFaxView.Changed = false;

                    bool confirmExitAfterSuccessfulTransmission = false;
                    // A missing key leaves false, so the form closes at once; true asks Yes/No
                    // first and closes only on Yes.
                    if (System.Configuration.ConfigurationManager.AppSettings["ConfirmExitAfterSuccessfulTransmission"] != null) bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["ConfirmExitAfterSuccessfulTransmission"], out confirmExitAfterSuccessfulTransmission);


                    if (!confirmExitAfterSuccessfulTransmission || MessageBox.Show(this, Resource.SendFaxResult_Success, Resource.XpFax, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
					{
						this.Close();
					}
				}
			}
			// Fehler aufgetreten
			else
			{
				string sendErrorMsg = string.Empty;

				// Einzelversand?
				if (this.recipients.RecipientInfos.Length.Equals(1))
				{
					// For a single recipient the message shows the trimmed subject and the first
					// error text.
					sendErrorMsg = string.Format(this.sendAbort ? Resource.SendFaxResult_Aborted_Error : Resource.SendFaxResult_Error, this.textBoxSenderSubject.Text.Trim(), this.sendErrorMsgs[0]);
				}
				// Sammelversand oder Einzelanschreibenversand?
				else
				{
					// Alle Versende fehlgeschlagen
					if (this.recipients.RecipientInfos.Length.Equals(this.sendErrorMsgs.Count))
					{
						// When the error count equals the list length, every fax failed. The
						// messages are joined with newlines, for example "- busy\n- no answer".
						sendErrorMsg = string.Format(this.sendAbort ? Resource.SendFaxResult_Aborted_Errors_All : Resource.SendFaxResult_Errors_All, this.textBoxSenderSubject.Text.Trim(), string.Join("\n", this.sendErrorMsgs.ToArray()));
					}
					// nicht alle Versende fehlgeschlagen
					else
					{
						// Four formats are chosen by abort state and by one error versus several.
						// Each receives the error count, the recipient count and the joined
						// messages; 1 error out of 3 recipients uses Error_Some with 1 and 3.
						sendErrorMsg = string.Format(this.sendAbort ? this.sendErrorMsgs.Count.Equals(1) ? Resource.SendFaxResult_Aborted_Error_Some : Resource.SendFaxResult_Aborted_Errors_Some : this.sendErrorMsgs.Count.Equals(1) ? Resource.SendFaxResult_Error_Some : Resource.SendFaxResult_Errors_Some, this.sendErrorMsgs.Count, this.recipients.RecipientInfos.Length, string.Join("\n", this.sendErrorMsgs.ToArray()));
					}
				}

				MessageBox.Show(this, sendErrorMsg, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Marks an entry valid only when its fax number is non-empty; entries whose Data is not a
		/// Recipient keep their current Valid value.
		/// </summary>
		private void ValidateRecipient(RecipientInfo recipientInfo)
		{
			// Validieren
			Recipient.Recipient recipient = null;
			if ((recipient = recipientInfo.Data as Recipient.Recipient) != null)
			{
				recipientInfo.Valid = !recipient.Fax.Equals(String.Empty);
			}
		}

		// FormMain_Shown
		private void FormMain_Shown(object sender, EventArgs e)
		{
			// nur einmal ausführen
			this.formShown = true;
			
			// zentrieren
			Screen screen = Screen.FromControl(this);
			// Negative offsets are clamped to 0, so a form taller than the work area starts at its
			// top; a 600-pixel form in a 500-pixel work area gives -50, which becomes 0.
			int top = (screen.WorkingArea.Height - this.Height) / 2;
			int left = (screen.WorkingArea.Width - this.Width) / 2;
			if (top < 0) top = 0;
			if (left < 0) left = 0;
			// Offsets are relative to the work area, so a taskbar or a second monitor is taken
			// into account.
			this.Top = screen.WorkingArea.Top + top;
			this.Left = screen.WorkingArea.Left + left;

			// Focus (siehe auch TextBox.OnGotFocus())
			buttonSendAbort_VisibleChanged(null, null);

			// Called after the panel width has been recomputed by the direct VisibleChanged call
			// above.
			this.recipients.Focus();
		}

		// Asyncronize
		private void asyncGetClientLanguage_Out_Exception(Exception obj)
		{
			this.logging.LogError(string.Format("Exception in Asyncronize GetClientLanguage: {0}", obj));
		}

		private void asyncGetClientLanguage_Out_Process()
		{
			this.getClientSettings.In_GetClientLanguage();
		}

		// Events

		private void buttonRecipients_Click(object sender, EventArgs e)
		{
			// The wait cursor is reset in finally even if the dialog call throws; picked results
			// arrive later through controlCTI_Out_ActionDlg.
			try
			{
				// GUI
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

				// The button handle is passed as the owner window for the search dialog.
				this.controlCTI.In_ActionDlg(Resource.ActionDlgTitleFaxTo, CALBEREL.Component.contracts.ControlCTI.ToSearch4.FAX, this.buttonRecipients.Handle);
			}
			finally
			{
				// GUI
				this.Cursor = Cursors.Default;
			}
		}
		
		private void buttonSend_Click(object sender, EventArgs e)
		{
			this.SendFax(false, true);
		}

		private void buttonSendAbort_Click(object sender, EventArgs e)
		{
			// Only sets the flag; the send loop notices it at its next DoEvents check.
			this.sendAbort = true;
		}

		private void buttonSendAbort_VisibleChanged(object sender, EventArgs e)
		{
			// Sizes the panel to whichever button is visible; with the designer width of 72 and
			// default margins of 3, the Send button gives a width of 78.
			if (this.buttonSend.Visible) this.panelSend.Width = this.buttonSend.Width + this.buttonSend.Margin.Left + this.buttonSend.Margin.Right;
			else if (this.buttonSendAbort.Visible) this.panelSend.Width = this.buttonSendAbort.Width + this.buttonSendAbort.Margin.Left + this.buttonSendAbort.Margin.Right;
			else this.panelSend.Width = 0;
		}

		// ControlCTI
		private void controlCTI_Out_ActionDlg(CALBEREL.Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult arg1, CALBEREL.Component.contracts.ControlCTI.ToSearch4 arg2)
		{
			// Invoke
			if (this.recipients.InvokeRequired)
			{
				// Results may be reported off the UI thread, so the entry is added through Invoke
				// on the recipients control.
				this.recipients.Invoke(new MethodInvoker(() =>
				{
					this.recipients.AddEntry(new RecipientInfo(new Recipient.Recipient(arg1)));
				}));

				return;
			}

			this.recipients.AddEntry(new RecipientInfo(new Recipient.Recipient(arg1)));
		}

		// Logging
		private void controlCTI_Out_Log_Debug(string obj)
		{
			this.logging.LogDebug(obj);
		}

		private void controlCTI_Out_Log_Error(string obj)
		{
			this.logging.LogError(obj);
		}

		private void getClientSettings_Out_GetClientLanguage(System.Globalization.CultureInfo obj)
		{
			// The culture is not applied here; it is handed to syncContext and comes back as
			// Out_Msg, which runs syncContext_Out_Msg.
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

		/// <summary>
		/// Re-evaluates the Send button, caches or refreshes the cover page depending on whether
		/// the form has been shown, and then validates the new entry.
		/// </summary>
		private void recipients_RecipientAdded(object sender, RecipientInfo e)
		{
			// Versand freigeben falls mindestens ein Empfänger vorhanden ist
			this.buttonSend.Enabled = this.RecipientsValid && !this.xpFaxView.IsEmpty;

			// DeckblattUpdate ausgeben falls vorhanden
			if (this.formShown)
				this.CacheRecipientAndUpdateCoverPage(false);
			else
				this.CacheRecipient();

			// validieren
			this.ValidateRecipient(e);
		}

		/// <summary>
		/// Typed text without a Recipient object is split by regexCallNumber: "Office [030 1234]"
		/// becomes the name "Office" and the fax number "030 1234". Text without a number becomes a
		/// Recipient with an empty fax.
		/// </summary>
		private void recipients_RecipientAdding(object sender, RecipientInfo e)
		{
			// RecipientInfo Data auswerten falls ein Recipient-Objekt hinzugefügt wird wie z.B. aus OpenSearch
			Recipient.Recipient recipient = e.Data as Recipient.Recipient;
			
			// Recipient-Objekt fehlt
			if (recipient == null)
			{
				// RecipientInfo enthält Rufnummerliste?
				Match match = this.regexCallNumber.Match(e.DisplayText);

				// Fax enthalten?
				if (match.Success)
				{
					// Namen und Rufnummern separat speichern
					string recipientName = e.DisplayText.Replace(match.Value, String.Empty).Replace("  ", " ").Trim();
					// Group 2 excludes the surrounding brackets.
					string recipientFax = match.Groups[2].Value;
					e.Data = new Recipient.Recipient(recipientName, recipientFax);
					// When the text held only a number, the name is empty and the display text
					// stays as typed.
					if (!recipientName.Equals(String.Empty)) e.DisplayText = recipientName;
				}
				// ansonsten
				else
				{
					// Recipient-Objekt speichern
					e.Data = new Recipient.Recipient(e.DisplayText, String.Empty);
				}
			}
			// RecipientInfo enthält Recipient-Objekt wie z.B. aus Session (OnLoad)
			else
			{
				// RecipientInfo in der GUI aktualisieren da Daten fehlen: FIRMA PERSON (TELEFON) Rufnummer	 
				e.DisplayText = recipient.DisplayText;
			}
		}

		/// <summary>
		/// Edits apply only when the dialog returns OK. All eight fields are compared first, so any
		/// difference forces a cover page refresh; without a difference, a refresh happens only if
		/// the first entry changed.
		/// </summary>
		private void recipients_RecipientEdit(object sender, RecipientInfo e)
		{
			// Recipient-Objekt fehlt
			Recipient.Recipient recipient = null;
			if ((recipient = e.Data as Recipient.Recipient) != null)
			{
				using (FormRecipient formRecipient = new FormRecipient())
				{
					// Änderungen an FormRecpipient übergeben
					formRecipient.Company = recipient.Company;
					formRecipient.Department = recipient.Department;
					formRecipient.EMail = recipient.EMail;
					formRecipient.Fax = recipient.Fax;
					formRecipient.Firstname = recipient.Firstname;
					formRecipient.Phone = recipient.Phone;
					formRecipient.Salutation = recipient.Salutation;
					formRecipient.Surname = recipient.Surname;

					// FormRecipient anzeigen
					formRecipient.ShowDialog(this);

					// Änderungen an RecipientInfo übergeben falls OK angeklicht wurde
					if (formRecipient.DialogResult == DialogResult.OK)
					{
						// Bedingung: Derzeitige Faxnummer muss vom Anschreiben ersetzt werden falls eine Faxnummer in  den Optionen verwendet wird
						bool recipientChanged = !recipient.Company.Equals(formRecipient.Company) || !recipient.Department.Equals(formRecipient.Department) || !recipient.EMail.Equals(formRecipient.EMail) || !recipient.Fax.Equals(formRecipient.Fax) || !recipient.Firstname.Equals(formRecipient.Firstname) || !recipient.Phone.Equals(formRecipient.Phone) || !recipient.Salutation.Equals(formRecipient.Salutation) || !recipient.Surname.Equals(formRecipient.Surname);

						// Änderungen übernehmen
						recipient.Company = formRecipient.Company;
						recipient.Department = formRecipient.Department;
						recipient.EMail = formRecipient.EMail;
						recipient.Fax = formRecipient.Fax;
						recipient.Firstname = formRecipient.Firstname;
						recipient.Phone = formRecipient.Phone;
						recipient.Salutation = formRecipient.Salutation;
						recipient.Surname = formRecipient.Surname;
						e.DisplayText = recipient.DisplayText;

						this.CacheRecipientAndUpdateCoverPage(recipientChanged);

						// validieren
						this.ValidateRecipient(e);

						// Versand freigeben falls mindestens ein Empfänger vorhanden ist
						this.buttonSend.Enabled = this.RecipientsValid && !this.xpFaxView.IsEmpty;
					}
				}
			}
		}

		/// <summary>
		/// Removal may change the first entry or empty the list, which the non-forced refresh
		/// detects.
		/// </summary>
		private void recipients_RecipientsRemoved(object sender, EventArgs e)
		{
			// Versand freigeben falls mindestens ein Empfänger vorhanden ist
			this.buttonSend.Enabled = this.RecipientsValid && !this.xpFaxView.IsEmpty;

			// DeckblattUpdate ausgeben falls vorhanden
			this.CacheRecipientAndUpdateCoverPage(false);
		}

		/// <summary>
		/// ToolTipText stays null, meaning no tooltip, when the fax number equals the display text,
		/// such as an entry shown as its bare number.
		/// </summary>
		private void recipients_RecipientToolTipShowing(object sender, RecipientInfo e)
		{
			// Tooltip initialisieren (null->kein Tooltip)
			e.ToolTipText = null;

			string faxNumber = null;
			
			// RecipientInfo.Data anlegen falls nicht vorhanden
			if (e.Data == null)
			{
				faxNumber = String.Empty;
			}
			// RecipientInfo.Data auswerten 
			else
			{
				// The string form of Data is used as the fax number here.
				faxNumber = e.Data.ToString().Trim();
			}
		
			// Tooltip nur anzeigen falls Faxnummer nicht gleich dem RecipientDisplayText
			if (!faxNumber.Equals(e.DisplayText))
			{
				/*
				 * Variante 1: "Die Faxnummer lautet {0}." bzw. "Die Faxnummer fehlt." (für Deutsch)
				 * Variante 2: "The fax number is {0}." bzw. "The fax number is missing." (für Englisch)
				 */
				e.ToolTipText = faxNumber.Equals(String.Empty) ? Resource.FaxNumberMissing : String.Format(Resource.FaxNumber, faxNumber); 
			}
		}

		/// <summary>
		/// Runs once for each result the sender reports during a send run.
		/// </summary>
		void sendFax_Out_SendFaxResult(SendResult sendResult)
		{
			// Versand erfolgreich
			if (sendResult.Success) 
			{
				this.sendSuccessfully++;
			}
			// Fehler
			else
			{
				// erste Fehlermeldung (sammeln)
				if (this.sendErrorMsgs.Count.Equals(0))
				{
					// The first error is stored bare; when a second one arrives, the first gets a
					// "- " prefix, so "busy" then "no answer" becomes ["- busy", "- no answer"].
					this.sendErrorMsgs.Add(sendResult.ErrorMsg);
				}
				// Sammelfehlermeldung
				else
				{
					// first element
					if (!this.sendErrorMsgs[0].StartsWith("- "))
						this.sendErrorMsgs[0] = "- " + this.sendErrorMsgs[0];

					// add element
					this.sendErrorMsgs.Add("- " + sendResult.ErrorMsg);
				}
			}
		}
		
		/// <summary>
		/// Both resource classes get the culture before InitTexts rereads the labels.
		/// </summary>
		private void syncContext_Out_Msg(System.Globalization.CultureInfo obj)
		{
			Resource.Culture = obj; // I18N
			CALBEREL.XpFaxShared.Resources.Util.Culture = obj;
			
			// Sprache setzen und Resourcen aktualisieren
			this.InitTexts();
		}
		
		/// <summary>
		/// Every key release forces a refresh so the cover page follows the subject as it is typed.
		/// </summary>
		private void textBoxSenderSubject_KeyUp(object sender, KeyEventArgs e)
		{
			// DeckblattUpdate manuell ausführen
			this.CacheRecipientAndUpdateCoverPage(true);
		}

		/// <summary>
		/// Fills the cover page fields from the cached recipient. When there is none, or its Data
		/// is not a Recipient, the recipient fields keep the values passed in; the body is always
		/// cleared and the subject is taken trimmed.
		/// </summary>
		private void xpFaxView_CoverPageUpdating(ref string recipientCompany, ref string recipientFax, ref string recipientFirstname, ref string recipientSalutation, ref string recipientSurname, ref string senderBody, ref string senderSubject)
		{
			// Recipient anzeigen
			Recipient.Recipient recipient = null;
			if (this.recipientInfo != null)
			{
				if ((recipient = this.recipientInfo.Data as Recipient.Recipient) != null)
				{
					recipientCompany = recipient.Company;
					recipientFax = recipient.Fax;
					recipientFirstname = recipient.Firstname;
					recipientSalutation = recipient.Salutation;
					recipientSurname = recipient.Surname;
				}
			}

			// Sender
			senderBody = null;
			senderSubject = this.textBoxSenderSubject.Text.Trim();
		}

		// Deckblatt hinzugefügt, Versand freigeben
		private void xpFaxView_PagesInserted(bool coverPagesInserted)
		{
			// Versand freigeben falls noch kein Versand läuft und mindestens ein Empfänger vorhanden ist
			if (!this.progressBar.Visible)
				this.buttonSend.Enabled = this.RecipientsValid && !this.xpFaxView.IsEmpty;
		}

		// alle Seiten gelöscht, Versand sperren
		private void xpFaxView_PagesRemoved(bool coverPagesExist)
		{
			// Versand sperren falls kein Versand läuft Und alle Seiten gelöscht wurden
			if (!this.progressBar.Visible && this.xpFaxView.IsEmpty)
				this.buttonSend.Enabled = false;
		}

		// Designer
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components holds the tooltip; the child controls are disposed by the base form
				// through its Controls collection.
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.xpFaxView = new CALBEREL.XpFaxViewDotNet.XpFaxView();
			this.recipients = new CALBEREL.XpGUI.Recipients();
			this.textBoxSenderSubject = new System.Windows.Forms.TextBox();
			this.labelSubject = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.buttonRecipients = new System.Windows.Forms.Button();
			this.panelSend = new System.Windows.Forms.Panel();
			this.buttonSend = new System.Windows.Forms.Button();
			this.buttonSendAbort = new System.Windows.Forms.Button();
			this.tableLayoutPanel.SuspendLayout();
			this.panelSend.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.xpFaxView, 0, 4);
			this.tableLayoutPanel.Controls.Add(this.recipients, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.textBoxSenderSubject, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.labelSubject, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.progressBar, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.buttonRecipients, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.panelSend, 2, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(6, 7);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 5;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(480, 557);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// xpFaxView
			// 
			this.xpFaxView.AlwaysUseBiPrnDrvToAppendFiles = true;
			this.xpFaxView.AutoFocus = true;
			this.xpFaxView.AvailableSaveFileTypes = ((CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes)((CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.Pdf | CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.Tiff)));
			this.xpFaxView.Changed = false;
			this.tableLayoutPanel.SetColumnSpan(this.xpFaxView, 3);
			this.xpFaxView.DisplayRadioButtonTransTimeManual = false;
			this.xpFaxView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xpFaxView.EnableAnnotations = true;
			this.xpFaxView.EnableBiPrnDrvMonitoring = true;
			this.xpFaxView.FaxTransmissionDateTime = new System.Nullable<System.DateTime>(new System.DateTime(((long)(0))));
			this.xpFaxView.FaxTransmissionPriority = CALBEREL.Component.contracts.XpSendDotNet.XsDnImportance.Normal;
			this.xpFaxView.Location = new System.Drawing.Point(0, 85);
			this.xpFaxView.Margin = new System.Windows.Forms.Padding(0);
			this.xpFaxView.Name = "xpFaxView";
			this.xpFaxView.Size = new System.Drawing.Size(480, 472);
			this.xpFaxView.TabIndex = 1008;
			this.xpFaxView.CoverPageUpdating += new CALBEREL.XpFaxViewDotNet.XpFaxView.CoverPageUpdatingHandler(this.xpFaxView_CoverPageUpdating);
			this.xpFaxView.PagesInserted += new CALBEREL.XpFaxViewDotNet.XpFaxView.PagesInsertedHandler(this.xpFaxView_PagesInserted);
			this.xpFaxView.PagesRemoved += new CALBEREL.XpFaxViewDotNet.XpFaxView.PagesRemovedHandler(this.xpFaxView_PagesRemoved);
			// 
			// recipients
			// 
			this.recipients.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.recipients.BackColor = System.Drawing.SystemColors.Window;
			this.recipients.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.recipients.Location = new System.Drawing.Point(61, 5);
			this.recipients.Margin = new System.Windows.Forms.Padding(0, 5, 3, 3);
			this.recipients.Name = "recipients";
			this.recipients.Padding = new System.Windows.Forms.Padding(3);
			this.recipients.Size = new System.Drawing.Size(273, 20);
			this.recipients.TabIndex = 1001;
			this.recipients.RecipientAdding += new System.EventHandler<CALBEREL.XpGUI.RecipientInfo>(this.recipients_RecipientAdding);
			this.recipients.RecipientEdit += new System.EventHandler<CALBEREL.XpGUI.RecipientInfo>(this.recipients_RecipientEdit);
			this.recipients.RecipientsRemoved += new System.EventHandler(this.recipients_RecipientsRemoved);
			this.recipients.RecipientToolTipShowing += new System.EventHandler<CALBEREL.XpGUI.RecipientInfo>(this.recipients_RecipientToolTipShowing);
			// 
			// textBoxSenderSubject
			// 
			this.textBoxSenderSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.textBoxSenderSubject, 2);
			this.textBoxSenderSubject.Location = new System.Drawing.Point(61, 33);
			this.textBoxSenderSubject.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.textBoxSenderSubject.Name = "textBoxSenderSubject";
			this.textBoxSenderSubject.Size = new System.Drawing.Size(416, 20);
			this.textBoxSenderSubject.TabIndex = 1006;
			this.textBoxSenderSubject.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSenderSubject_KeyUp);
			// 
			// labelSubject
			// 
			this.labelSubject.AutoSize = true;
			this.labelSubject.Location = new System.Drawing.Point(3, 37);
			this.labelSubject.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
			this.labelSubject.Name = "labelSubject";
			this.labelSubject.Size = new System.Drawing.Size(38, 13);
			this.labelSubject.TabIndex = 1005;
			this.labelSubject.Text = "Betreff";
			// 
			// progressBar
			// 
			this.tableLayoutPanel.SetColumnSpan(this.progressBar, 3);
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBar.Location = new System.Drawing.Point(3, 59);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(474, 23);
			this.progressBar.TabIndex = 1007;
			this.progressBar.Visible = false;
            // buttonRecipients
            this.buttonRecipients.AutoSize = true;
            this.buttonRecipients.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonRecipients.Image = global::CALBEREL.XpFaxDialog.Properties.Resources.AddressBook;
			this.buttonRecipients.Location = new System.Drawing.Point(3, 4);
			this.buttonRecipients.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.buttonRecipients.Name = "buttonRecipients";
			this.buttonRecipients.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.buttonRecipients.Size = new System.Drawing.Size(55, 23);
			this.buttonRecipients.TabIndex = 1000;
			this.buttonRecipients.Text = "An...";
			this.buttonRecipients.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.buttonRecipients.UseVisualStyleBackColor = true;
			this.buttonRecipients.Click += new System.EventHandler(this.buttonRecipients_Click);
			// 
			// panelSend
			// 
			this.panelSend.Controls.Add(this.buttonSend);
			this.panelSend.Controls.Add(this.buttonSendAbort);
			this.panelSend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelSend.Location = new System.Drawing.Point(337, 0);
			this.panelSend.Margin = new System.Windows.Forms.Padding(0);
			this.panelSend.Name = "panelSend";
			this.panelSend.Size = new System.Drawing.Size(143, 30);
			this.panelSend.TabIndex = 1002;
			// 
			// buttonSend
			// 
			this.buttonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSend.AutoSize = true;
			this.buttonSend.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonSend.Enabled = false;
			this.buttonSend.Location = new System.Drawing.Point(68, 4);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.buttonSend.Size = new System.Drawing.Size(72, 23);
			this.buttonSend.TabIndex = 1004;
			this.buttonSend.Text = "Fax senden";
			this.buttonSend.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.buttonSend.UseVisualStyleBackColor = true;
			this.buttonSend.VisibleChanged += new System.EventHandler(this.buttonSendAbort_VisibleChanged);
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// buttonSendAbort
			// 
			this.buttonSendAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSendAbort.AutoSize = true;
			this.buttonSendAbort.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonSendAbort.Cursor = System.Windows.Forms.Cursors.Default;
			this.buttonSendAbort.Location = new System.Drawing.Point(27, 4);
			this.buttonSendAbort.Name = "buttonSendAbort";
			this.buttonSendAbort.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.buttonSendAbort.Size = new System.Drawing.Size(113, 23);
			this.buttonSendAbort.TabIndex = 1003;
			this.buttonSendAbort.Text = "Faxversand stoppen";
			this.buttonSendAbort.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.buttonSendAbort.UseVisualStyleBackColor = true;
			this.buttonSendAbort.Visible = false;
			this.buttonSendAbort.VisibleChanged += new System.EventHandler(this.buttonSendAbort_VisibleChanged);
			this.buttonSendAbort.Click += new System.EventHandler(this.buttonSendAbort_Click);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(492, 571);
			this.Controls.Add(this.tableLayoutPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MinimumSize = new System.Drawing.Size(500, 600);
			this.Name = "FormMain";
			this.Padding = new System.Windows.Forms.Padding(6, 7, 6, 7);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "XPhone Fax";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Shown += new System.EventHandler(this.FormMain_Shown);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelSend.ResumeLayout(false);
			this.panelSend.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}

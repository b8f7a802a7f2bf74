/*
 * Hosts the SMS compose window, which has a recipient field, an address-book button that opens a
 * CTI search dialog, an SMS editor and a send/abort panel. Recipients come from the search dialog
 * or from typed text, which is split into a name and a number, and every change to the list or the
 * body re-evaluates whether the send button is enabled. SendSms walks the recipient list, builds
 * one SmsItem per entry from the editor's body, timing and sender phone, and hands each item to
 * XpSendDotNet. The result handler counts successes and collects error texts, and those counts
 * choose the final message box. The client language is fetched through asyncGetClientLanguage and
 * getClientSettings, then passed through syncContext to reset the resource culture and the control
 * texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.ControlCTI.XPhone;
using CALBEREL.EBCPatterns;
using CALBEREL.XpGUI;
using CALBEREL.XpSmsDialog.Recipient;
using CALBEREL.XpUmsShared.Log;

namespace CALBEREL.XpSmsDialog
{
   public class FormMain : Form
   {
      /// <summary>
      /// Runs the client-language lookup; its Out_Process handler calls
      /// getClientSettings.In_GetClientLanguage.
      /// </summary>
      private Asyncronize asyncGetClientLanguage;
      private IControlCTI controlCTI;
      /// <summary>
      /// Client size, minimum size and window state are captured when entering send mode, so
      /// ChangeFormMode can restore them when returning to the default mode.
      /// </summary>
      private Size formClientSize;
      private Size formMinimumSize;
      /// <summary>
      /// Current layout mode; ChangeFormMode animates only on a Default-to-Send or Send-to-Default
      /// change.
      /// </summary>
      private FormModes formMode;
      private FormWindowState formWindowState;
      private IGetClientSettings getClientSettings;
      private Logging logging;
      /// <summary>
      /// Guards OnHandleCreated so the event subscriptions and the language lookup happen once,
      /// even if the handle is created again.
      /// </summary>
      private bool onHandleCreated;
      /// <summary>
      /// Set by the abort button; the send loop checks it after each Application.DoEvents call and
      /// stops before the next step.
      /// </summary>
      private bool sendAbort;
      /// <summary>
      /// Error texts from send results and exceptions; once two or more are held, every entry
      /// carries a "- " prefix.
      /// </summary>
      private List<string> sendErrorMsgs;
      /// <summary>
      /// Number of successful send results in the current run, reset at the start of each
      /// SendSmsInternal.
      /// </summary>
      private int sendSuccessfully;
      private SyncContext<CultureInfo> syncContext;
      /// <summary>
      /// SendSmsInternal copies this at the start and writes the copy back in its finally block.
      /// </summary>
      private RecipientInfo recipientInfo;
      private Regex regexCallNumber;
      private IContainer components;
      private ToolTip toolTip;
      private TableLayoutPanel tableLayoutPanel;
      private Button buttonRecipients;
      private ProgressBar progressBar;
      private Button buttonSend;
      private Button buttonSendAbort;
      private Recipients recipients;
      private XpSmsViewDotNet.XpSmsView xpSmsView;
      private Panel panelSend;

      /// <summary>
      /// InitializeComponent must run before InitTexts, because InitTexts writes to the buttons and
      /// tool tip that InitializeComponent creates.
      /// </summary>
      public FormMain()
      {
         InitializeComponent();
         asyncGetClientLanguage = new Asyncronize();
         controlCTI = new ControlCTIXPhone();
         formClientSize = Size.Empty;
         formMinimumSize = Size.Empty;
         formMode = FormModes.Default;
         formWindowState = FormWindowState.Normal;
         getClientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();

         logging = new Logging();
         onHandleCreated = false;
         recipientInfo = null;
         // Group 1 is an optional opening <, ( or [; group 2 is the number, starting with a digit,
         // (, [ or +, ending with a digit or #, and at least three characters long; group 3 is an
         // optional closing bracket.
         regexCallNumber = new Regex(@"([<\(\[]{0,1})([0-9\(\[\+]{1}[0-9 \/\(\)\[\]\\\*#\.\-]+[0-9#]{1})([>\)\]]{0,1})",
                                     RegexOptions.Compiled);
         sendAbort = false;
         sendErrorMsgs = new List<string>();
         sendSuccessfully = 0;
         syncContext = new SyncContext<CultureInfo>();
         InitTexts();
         controlCTI.Out_ActionDlg += controlCTI_Out_ActionDlg;
         controlCTI.Out_Log_Debug += controlCTI_Out_Log_Debug;
         controlCTI.Out_Log_Error += controlCTI_Out_Log_Error;
      }

      public Recipients SmsRecipients
      {
         get { return recipients; }
      }

      /// <summary>
      /// True when at least one entry has Data whose string form is non-empty; an empty list gives
      /// false. Combined with the editor's IsEmpty to enable the send button.
      /// </summary>
      public bool RecipientsValid
      {
         get { return recipients.RecipientInfos.Count(r => r.Data != null && !r.Data.ToString().Equals(string.Empty)) > 0; }
      }

      internal XpSmsViewDotNet.XpSmsView XpSmsView
      {
         get { return xpSmsView; }
      }

      /// <summary>
      /// Shrinks the window to the top rows when entering send mode and grows it back afterwards.
      /// Maximize and minimize are disabled during the send so the size cannot change under the
      /// animation.
      /// </summary>
      private void ChangeFormMode(FormModes formMode)
      {
         if (formMode == FormModes.Send &&
             this.formMode == FormModes.Default)
         {
            //Startsizeinformationen ermitteln
            formWindowState = WindowState;
            MaximizeBox = false;
            MinimizeBox = false;
            if (WindowState != FormWindowState.Normal)
            {
               WindowState = FormWindowState.Normal;
            }
            formClientSize = new Size(ClientSize.Width, ClientSize.Height);
            formMinimumSize = new Size(MinimumSize.Width, MinimumSize.Height);
            //Zielsizeinformation berechnen
            if (WindowState != FormWindowState.Minimized)
            {
               // The minimum size is cleared, otherwise it would block shrinking below the
               // editor's height.
               MinimumSize = Size.Empty;
               // The reduction leaves a client height that covers only the panel's top offset, the
               // progress bar and their bottom margin and padding, which hides the editor row.
               int startFormHeight = ClientSize.Height;
               int startFormWidth = ClientSize.Width;
               //Ziel ist eigentlich ohne Texteditor und Progressbar
               int targetFormHeight = startFormHeight -
                                      progressBar.Top -
                                      progressBar.Height - 
                                      progressBar.Margin.Bottom - 
                                      tableLayoutPanel.Top - 
                                      tableLayoutPanel.Margin.Bottom -
                                      tableLayoutPanel.Padding.Bottom;
               //Formhöhe reduzieren
               for (int i = 0; i <= 90; i++)
               {
                  // i runs from 0 to 90 degrees, so the sine rises from 0 to 1 and the motion
                  // eases out. With a 300-pixel reduction, i = 30 gives sin 0.5, which is 150
                  // pixels below the start. DoEvents repaints each step.
                  ClientSize = new Size(startFormWidth,
                                        startFormHeight - (int) (Math.Sin(Math.PI*i/180)*targetFormHeight));
                  Application.DoEvents();
               }
            }
         }
         else if (formMode == FormModes.Default &&
                  this.formMode == FormModes.Send)
         {
            //Zielsizeinformation berechnen
            MaximizeBox = true;
            MinimizeBox = true;
            if (WindowState != FormWindowState.Normal)
            {
               WindowState = FormWindowState.Normal;
            }
            int startFormHeight = ClientSize.Height;
            int startFormWidth = ClientSize.Width;
            // Difference between the saved height and the current one, added back along the same
            // sine curve.
            int targetFormHeight = formClientSize.Height - startFormHeight;
            //Formhöhe erhöhen
            for (int i = 0; i <= 90; i++)
            {
               ClientSize = new Size(startFormWidth, startFormHeight + (int) (Math.Sin(Math.PI*i/180)*targetFormHeight));
               Application.DoEvents();
            }
            // Minimum size and window state are restored only after the animation; a larger
            // minimum set earlier would resize the window in one jump.
            MinimumSize = formMinimumSize;
            WindowState = formWindowState;
            Application.DoEvents();
         }
         this.formMode = formMode;
      }

      /// <summary>
      /// Loads the localized title, button captions and tool tip from Resource; runs again whenever
      /// the language changes.
      /// </summary>
      private void InitTexts()
      {
         Text = Resource.XpSms;
         buttonRecipients.Text = Resource.buttonRecipients_Text;
         buttonSend.Text = Resource.buttonSend_Text;
         buttonSendAbort.Text = Resource.buttonSendAbort_Text;
         toolTip.SetToolTip(buttonRecipients, Resource.buttonRecipients_ToolTipText);
      }

      /// <summary>
      /// Starts the language lookup once the window handle exists. Out_Process calls
      /// getClientSettings, whose Out_GetClientLanguage hands the culture to syncContext, and
      /// syncContext's Out_Msg then applies it.
      /// </summary>
      protected override void OnHandleCreated(EventArgs e)
      {
         base.OnHandleCreated(e);
         if (!DesignMode &&
             !onHandleCreated)
         {
            onHandleCreated = true;
            getClientSettings.Out_GetClientLanguage += getClientSettings_Out_GetClientLanguage;
            getClientSettings.Out_Log_Debug += getClientSettings_Out_Log_Debug;
            getClientSettings.Out_Log_Error += getClientSettings_Out_Log_Error;
            syncContext.Out_Msg += syncContext_Out_Msg;
            try
            {
               //Anstoß zum Auslesen er Clienteinstellungen
               asyncGetClientLanguage.Out_Exception += asyncGetClientLanguage_Out_Exception;
               asyncGetClientLanguage.Out_Process += asyncGetClientLanguage_Out_Process;
               // Both handlers are attached before In_Execute so no event is missed; an exception
               // thrown directly by the call is only logged.
               asyncGetClientLanguage.In_Execute();
            }
            catch (Exception ex)
            {
               logging.LogError(ex.Message);
            }
         }
      }

      /// <summary>
      /// Public entry for sending. Off the UI thread it runs SendSmsInternal through Invoke,
      /// because the method touches controls. silentApp skips the resize animation and closes the
      /// form afterwards; silentSms chooses In_SendSilent over In_SendInteractive.
      /// </summary>
      public void SendSms(bool silentApp,
                          bool silentSms)
      {
         if (InvokeRequired)
         {
            Invoke(new SendSmsHandler(SendSmsInternal), new object[] {silentApp, silentSms});
         }
         else
         {
            SendSmsInternal(silentApp, silentSms);
         }
      }

      /// <summary>
      /// Disables input, sends one SmsItem per entry, restores the controls, then reports. The
      /// success and error counts filled by sendSms_Out_SendSmsResult choose the message; with
      /// silentApp the form closes without any message.
      /// </summary>
      public void SendSmsInternal(bool silentApp,
                                  bool silentSms)
      {
         RecipientInfo recipientInfo2 = recipientInfo;
         sendAbort = false;
         sendErrorMsgs.Clear();
         sendSuccessfully = 0;
         try
         {
            Cursor = Cursors.WaitCursor;
            buttonRecipients.Enabled = false;
            buttonSend.Visible = false;
            buttonSendAbort.Visible = true;
            // One progress step per recipient entry; Maximum is set once the final list is known.
            progressBar.Maximum = 0;
            progressBar.Value = 0;
            progressBar.Visible = true;
            recipients.Enabled = false;
            xpSmsView.Visible = false;
            if (!silentApp)
            {
               ChangeFormMode(FormModes.Send);
            }
            ISendSms sendSms = new CALBEREL.XpSendDotNet.XpSendDotNet();
            sendSms.Out_SendSmsResult += sendSms_Out_SendSmsResult;
            if (sendSms != null)
            {
               RecipientInfo[] recipientInfos = recipients.RecipientInfos;
               // With no recipients in silent-app interactive mode, one empty entry is added so
               // the loop still runs once and passes an SmsItem with no recipient to
               // In_SendInteractive.
               if (recipientInfos.Length.Equals(0) && silentApp && !silentSms)
               {
                  recipientInfos = recipientInfos.Union(new[] {new RecipientInfo()}).ToArray();
               }
               progressBar.Maximum = recipientInfos.Length;
               foreach (RecipientInfo ri in recipientInfos)
               {
                  var si = new SmsItem();
                  // DoEvents lets a click on the abort button run during the loop; sendAbort is
                  // checked after each of the three DoEvents calls.
                  Application.DoEvents();
                  if (sendAbort)
                  {
                     break;
                  }
                  if (ri.Data != null)
                  {
                     // Only entries with Data get a recipient, and spaces are removed from the
                     // phone, so "0123 456" is sent as "0123456".
                     var recipient = ri.Data as Recipient.Recipient;
                     si.AddRecipient(new XsDnRecipient
                                        {
                                           FirstName = recipient.Firstname,
                                           LastName = recipient.Surname,
                                           Number = recipient.Phone.Replace(" ", "")
                                        });
                  }
                  Application.DoEvents();
                  if (sendAbort)
                  {
                     break;
                  }
                  si.Body = xpSmsView.SmsBody;
                  si.Importance = XsDnImportance.High;
                  // No value selects "Retain". DateTime.MinValue selects "Directly", which is the
                  // designer default because new DateTime(0L) equals MinValue. Any other value
                  // selects "DateTime" with that time.
                  if (xpSmsView.SmsTransmissionDateTime.HasValue)
                  {
                     if (xpSmsView.SmsTransmissionDateTime.Value.Equals(DateTime.MinValue))
                     {
                        si.SendOptions = "Directly";
                     }
                     else
                     {
                        si.SendOptions = "DateTime";
                        si.SendTime = xpSmsView.SmsTransmissionDateTime.Value;
                     }
                  }
                  else
                  {
                     si.SendOptions = "Retain";
                  }
                  // The sender phone is set only when the editor holds one; otherwise the item's
                  // own Sender value stays.
                  if (xpSmsView.SmsPhone.Equals(string.Empty) == false)
                  {
                     si.Sender.Phone = xpSmsView.SmsPhone;
                  }
                  Application.DoEvents();
                  if (sendAbort)
                  {
                     break;
                  }
                  if (silentSms)
                  {
                     sendSms.In_SendSilent(si, true);
                  }
                  else
                  {
                     sendSms.In_SendInteractive(si, true);
                  }
                  // Counts an entry only after it has been handed off, so an abort leaves the bar
                  // short of Maximum.
                  progressBar.Value++;
               }
            }
         }
         catch (Exception ex)
         {
            // An exception ends the loop, and its message counts as one error in the result
            // dialog.
            logging.LogError(ex.Message);
            sendErrorMsgs.Add(ex.Message);
         }
         finally
         {
            // Runs even after an exception, so the controls, cursor and window size always return
            // to the default state.
            if (!silentApp)
            {
               ChangeFormMode(FormModes.Default);
            }
            buttonRecipients.Enabled = true;
            buttonSend.Visible = true;
            buttonSendAbort.Visible = false;
            progressBar.Visible = false;
            recipients.Enabled = true;
            xpSmsView.Visible = true;
            Cursor = Cursors.Default;
            recipientInfo = recipientInfo2;
         }
         if (silentApp)
         {
            Close();
         }
         else
         {
            if (sendErrorMsgs.Count.Equals(0))
            {
               if (sendAbort)
               {
                  // Aborted with no errors: no successes gives Aborted; one recipient, or all
                  // sent, gives Aborted_Success; otherwise the partial text, e.g. 2 of 5 sent.
                  MessageBox.Show(this,
                                  !sendSuccessfully.Equals(0)
                                     ? (!recipients.RecipientInfos.Length.Equals(1) &&
                                        !recipients.RecipientInfos.Length.Equals(sendSuccessfully)
                                           ? string.Format(Resource.SendSmsResult_Aborted_Success_Partial,
                                                           sendSuccessfully,
                                                           recipients.
                                                              RecipientInfos.Length)
                                           : Resource.SendSmsResult_Aborted_Success)
                                     : Resource.SendSmsResult_Aborted, Resource.XpSms, MessageBoxButtons.OK,
                                  MessageBoxIcon.Information);
               }
               else
               {
                  // A fully successful run clears the editor's Changed flag.
                  // ConfirmExitAfterSuccessfulTransmission decides closing: missing or unparsable
                  // leaves showConfirmDialog false and the form closes at once, while true asks
                  // Yes/No first.
                  xpSmsView.Changed = false;
                  var showConfirmDialog = false;
                  if (ConfigurationManager.AppSettings["ConfirmExitAfterSuccessfulTransmission"] != null)
                  {
                     Boolean.TryParse(ConfigurationManager.AppSettings["ConfirmExitAfterSuccessfulTransmission"],
                                      out showConfirmDialog);
                  }
                  if (!showConfirmDialog ||
                      MessageBox.Show(this, Resource.SendSmsResult_Success, Resource.XpSms, MessageBoxButtons.YesNo,
                                      MessageBoxIcon.Information) == DialogResult.Yes)
                  {
                     Close();
                  }
               }
            }
            else
            {
               // One recipient shows the first error. If every entry failed, the "All" text is
               // used. Otherwise the "Some" text gets the counts, e.g. 1 failure of 3 uses
               // Error_Some with 1 and 3, then the joined messages. Each variant has an aborted
               // form.
               string msg = string.Empty;
               if (recipients.RecipientInfos.Length.Equals(1))
               {
                  msg = string.Format(sendAbort ? Resource.SendSmsResult_Aborted_Error : Resource.SendSmsResult_Error,
                                      sendErrorMsgs[
                                         0]);
               }
               else
               {
                  if (recipients.RecipientInfos.Length.Equals(sendErrorMsgs.Count))
                  {
                     msg = string.Format(
                        sendAbort ? Resource.SendSmsResult_Aborted_Errors_All : Resource.SendSmsResult_Errors_All,
                        string.Join("\n", sendErrorMsgs.ToArray()));
                  }
                  else
                  {
                     msg = string.Format(
                        (sendAbort
                            ? (sendErrorMsgs.Count.Equals(1)
                                  ? Resource.SendSmsResult_Aborted_Error_Some
                                  : Resource.SendSmsResult_Aborted_Errors_Some)
                            : (sendErrorMsgs.Count.Equals(1)
                                  ? Resource.SendSmsResult_Error_Some
                                  : Resource.SendSmsResult_Errors_Some)),
                        sendErrorMsgs.Count,
                        recipients.
                           RecipientInfos.Length,
                        string.Join("\n", sendErrorMsgs.ToArray()));
                  }
               }
               MessageBox.Show(this, msg, Resource.XpSms, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
         }
      }

      /// <summary>
      /// Marks a Recipient entry valid only when its phone is non-empty; entries whose Data is not
      /// a Recipient keep their Valid value.
      /// </summary>
      private void ValidateRecipient(RecipientInfo recipientInfo)
      {
         Recipient.Recipient recipient = null;
         if ((recipient = recipientInfo.Data as Recipient.Recipient) != null)
         {
            recipientInfo.Valid = !recipient.Phone.Equals(string.Empty);
         }
      }

      /// <summary>
      /// Centers the form in the working area of its current screen, clamping offsets to zero so a
      /// form larger than the area keeps its top-left corner visible.
      /// </summary>
      private void FormMain_Shown(object sender,
                                  EventArgs e)
      {
         var screen = Screen.FromControl(this);
         int top = (screen.WorkingArea.Height - Height)/2;
         int left = (screen.WorkingArea.Width - Width)/2;
         if (top < 0)
         {
            top = 0;
         }
         if (left < 0)
         {
            left = 0;
         }
         this.Top = screen.WorkingArea.Top + top;
         this.Left = screen.WorkingArea.Left + left;
         // Called directly to size panelSend for the send button that is visible at start.
         buttonSendAbort_VisibleChanged(null, null);
         recipients.Focus();
      }

      private void asyncGetClientLanguage_Out_Exception(Exception obj)
      {
         logging.LogError(string.Format("Exception in Asyncronize GetClientLanguage: {0}", obj));
      }

      private void asyncGetClientLanguage_Out_Process()
      {
         getClientSettings.In_GetClientLanguage();
      }

      /// <summary>
      /// Opens the CTI search dialog for SMS targets, owned by the button's handle; selected
      /// entries come back through controlCTI_Out_ActionDlg.
      /// </summary>
      private void buttonRecipients_Click(object sender,
                                          EventArgs e)
      {
         try
         {
            Cursor = Cursors.WaitCursor;
            controlCTI.In_ActionDlg(Resource.ActionDlgTitleSmsTo, ToSearch4.SMS, buttonRecipients.Handle);
         }
         finally
         {
            Cursor = Cursors.Default;
         }
      }

      private void buttonSend_Click(object sender,
                                    EventArgs e)
      {
         // From the button the window stays open with the resize animation, and each item goes
         // through In_SendSilent.
         SendSms(false, true);
      }

      private void buttonSendAbort_Click(object sender,
                                         EventArgs e)
      {
         // Only sets the flag; the running loop sees it at its next DoEvents check.
         sendAbort = true;
      }

      /// <summary>
      /// Shared by both buttons: the panel is as wide as whichever button is visible plus its
      /// margins, or zero when neither is visible.
      /// </summary>
      private void buttonSendAbort_VisibleChanged(object sender,
                                                  EventArgs e)
      {
         if (buttonSend.Visible)
         {
            panelSend.Width = buttonSend.Width + buttonSend.Margin.Left + buttonSend.Margin.Right;
         }
         else
         {
            if (buttonSendAbort.Visible)
            {
               panelSend.Width = buttonSendAbort.Width + buttonSendAbort.Margin.Left +
                                 buttonSendAbort.Margin.Right;
            }
            else
            {
               panelSend.Width = 0;
            }
         }
      }

      /// <summary>
      /// Each search result becomes a Recipient entry; Invoke is used when the event arrives off
      /// the UI thread.
      /// </summary>
      private void controlCTI_Out_ActionDlg(ActionDlgSearchResult arg1,
                                            ToSearch4 arg2)
      {
         if (recipients.InvokeRequired)
         {
            recipients.Invoke(new MethodInvoker(() => recipients.AddEntry(new RecipientInfo(new Recipient.Recipient(arg1)))));
         }
         else
         {
            recipients.AddEntry(new RecipientInfo(new Recipient.Recipient(arg1)));
         }
      }

      private void controlCTI_Out_Log_Debug(string obj)
      {
         logging.LogDebug(obj);
      }

      private void controlCTI_Out_Log_Error(string obj)
      {
         logging.LogError(obj);
      }

      private void getClientSettings_Out_GetClientLanguage(CultureInfo obj)
      {
         syncContext.In_Msg(obj);
      }

      private void getClientSettings_Out_Log_Debug(string obj)
      {
         logging.LogDebug(obj);
      }

      private void getClientSettings_Out_Log_Error(string obj)
      {
         logging.LogError(obj);
      }

      /// <summary>
      /// Re-evaluates the send button and validates the new entry before marking the message as
      /// changed.
      /// </summary>
      private void recipients_RecipientAdded(object sender,
                                             RecipientInfo e)
      {
         buttonSend.Enabled = RecipientsValid && !xpSmsView.IsEmpty;
         ValidateRecipient(e);
         xpSmsView.Changed = true;
      }

      /// <summary>
      /// Typed text without Data is split by regexCallNumber. "Office (0123 456)" matches "(0123
      /// 456)" with group 2 "0123 456", leaving name "Office". If only a number was typed, the
      /// display text stays. With no match, the phone is empty and ValidateRecipient marks the
      /// entry invalid.
      /// </summary>
      private void recipients_RecipientAdding(object sender,
                                              RecipientInfo e)
      {
         var recipient = e.Data as Recipient.Recipient;
         if (recipient == null)
         {
            Match match = regexCallNumber.Match(e.DisplayText);
            if (match.Success)
            {
               string displayText = e.DisplayText.Replace(match.Value, string.Empty).Replace("  ", " ").Trim();
               string callNumber = match.Groups[2].Value;
               e.Data = new Recipient.Recipient(displayText, callNumber);
               if (!displayText.Equals(string.Empty))
               {
                  e.DisplayText = displayText;
               }
            }
            else
            {
               e.Data = new Recipient.Recipient(e.DisplayText, string.Empty);
            }
         }
         else
         {
            e.DisplayText = recipient.DisplayText;
         }
      }

      /// <summary>
      /// Edits a Recipient in FormRecipient; on OK, Changed is set to whether any of the four
      /// fields differ, then the fields, display text, validity and send button are updated.
      /// </summary>
      private void recipients_RecipientEdit(object sender,
                                            RecipientInfo e)
      {
         Recipient.Recipient recipient = null;
         if ((recipient = e.Data as Recipient.Recipient) != null)
         {
            using (var formRecipient = new FormRecipient())
            {
               formRecipient.Firstname = recipient.Firstname;
               formRecipient.Phone = recipient.Phone;
               formRecipient.Salutation = recipient.Salutation;
               formRecipient.Surname = recipient.Surname;
               formRecipient.ShowDialog(this);
               if (formRecipient.DialogResult == DialogResult.OK)
               {
                  xpSmsView.Changed = !recipient.Firstname.Equals(formRecipient.Firstname) ||
                                      !recipient.Phone.Equals(formRecipient.Phone) ||
                                      !recipient.Salutation.Equals(formRecipient.Salutation) ||
                                      !recipient.Surname.Equals(formRecipient.Surname);
                  recipient.Firstname = formRecipient.Firstname;
                  recipient.Phone = formRecipient.Phone;
                  recipient.Salutation = formRecipient.Salutation;
                  recipient.Surname = formRecipient.Surname;
                  e.DisplayText = recipient.DisplayText;
                  ValidateRecipient(e);
                  buttonSend.Enabled = RecipientsValid && !xpSmsView.IsEmpty;
               }
            }
         }
      }

      /// <summary>
      /// Removing entries can leave no valid recipient, so the send button is re-evaluated.
      /// </summary>
      private void recipients_RecipientsRemoved(object sender,
                                                EventArgs e)
      {
         buttonSend.Enabled = RecipientsValid && !xpSmsView.IsEmpty;
         xpSmsView.Changed = true;
      }

      /// <summary>
      /// The tool tip shows the phone only when it differs from the display text, or a
      /// missing-number text when it is empty; otherwise no tool tip is set.
      /// </summary>
      private void recipients_RecipientToolTipShowing(object sender,
                                                      RecipientInfo e)
      {
         e.ToolTipText = null;
         string phone = null;
         if (e.Data == null)
         {
            phone = string.Empty;
         }
         else
         {
            phone = e.Data.ToString().Trim();
         }
         if (!phone.Equals(e.DisplayText))
         {
            if (phone.Equals(string.Empty))
            {
               e.ToolTipText = Resource.PhoneNumberMissing;
            }
            else
            {
               e.ToolTipText = string.Format(Resource.PhoneNumber, phone);
            }
         }
      }

      /// <summary>
      /// The first error is stored plain; when a second arrives, the first gets a "- " prefix and
      /// each new error is added with one, so one error reads as a sentence and several read as a
      /// list.
      /// </summary>
      private void sendSms_Out_SendSmsResult(SendResult sendResult)
      {
         if (sendResult.Success)
         {
            sendSuccessfully++;
         }
         else
         {
            if (sendErrorMsgs.Count.Equals(0))
            {
               sendErrorMsgs.Add(sendResult.ErrorMsg);
            }
            else
            {
               if (!sendErrorMsgs[0].StartsWith("- "))
               {
                  sendErrorMsgs[0] = "- " + sendErrorMsgs[0];
               }
               sendErrorMsgs.Add("- " + sendResult.ErrorMsg);
            }
         }
      }

      /// <summary>
      /// Applies the fetched culture to Resource and reloads the texts.
      /// </summary>
      private void syncContext_Out_Msg(CultureInfo obj)
      {
         Resource.Culture = obj;
         InitTexts();
      }

      /// <summary>
      /// Skipped while the progress bar is shown, so a send in progress does not re-enable the
      /// hidden send button.
      /// </summary>
      private void xpSmsView_BodyChanged(object sender,
                                         EventArgs e)
      {
         if (!progressBar.Visible)
         {
            buttonSend.Enabled = RecipientsValid && !xpSmsView.IsEmpty;
         }
      }

      /// <summary>
      /// Disposes the designer container, which holds the tool tip.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the layout: row 0 holds the address-book button, the recipient field and the send
      /// panel, row 1 holds the progress bar and row 2 the editor; both rows span all three
      /// columns. The German captions here are replaced by InitTexts.
      /// </summary>
      private void InitializeComponent()
      {
         components = new Container();
         var resources = new ComponentResourceManager(typeof(FormMain));
         toolTip = new ToolTip(components);
         tableLayoutPanel = new TableLayoutPanel();
         xpSmsView = new XpSmsViewDotNet.XpSmsView();
         progressBar = new ProgressBar();
         buttonRecipients = new Button();
         panelSend = new Panel();
         buttonSend = new Button();
         buttonSendAbort = new Button();
         recipients = new Recipients();
         tableLayoutPanel.SuspendLayout();
         panelSend.SuspendLayout();
         SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         tableLayoutPanel.ColumnCount = 3;
         tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         tableLayoutPanel.Controls.Add(xpSmsView, 0, 2);
         tableLayoutPanel.Controls.Add(progressBar, 0, 1);
         tableLayoutPanel.Controls.Add(buttonRecipients, 0, 0);
         tableLayoutPanel.Controls.Add(panelSend, 2, 0);
         tableLayoutPanel.Controls.Add(recipients, 1, 0);
         tableLayoutPanel.Dock = DockStyle.Fill;
         tableLayoutPanel.Location = new Point(0, 0);
         tableLayoutPanel.Name = "tableLayoutPanel";
         tableLayoutPanel.RowCount = 3;
         tableLayoutPanel.RowStyles.Add(new RowStyle());
         tableLayoutPanel.RowStyles.Add(new RowStyle());
         tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
         tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
         tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
         tableLayoutPanel.Size = new Size(602, 380);
         tableLayoutPanel.TabIndex = 0;
         // 
         // xpSmsView
         // 
         xpSmsView.AutoSize = true;
         xpSmsView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         xpSmsView.Changed = false;
         tableLayoutPanel.SetColumnSpan(xpSmsView, 3);
         xpSmsView.DisplayRadioButtonTransTimeManual = false;
         xpSmsView.Dock = DockStyle.Fill;
         xpSmsView.Location = new Point(3, 79);
         xpSmsView.MinimumSize = new Size(500, 300);
         xpSmsView.Name = "xpSmsView";
         xpSmsView.Size = new Size(596, 300);
         xpSmsView.SmsBody = "";
         xpSmsView.SmsNote = "";
         xpSmsView.SmsTransmissionDateTime = new DateTime(0L);
         xpSmsView.TabIndex = 1006;
         xpSmsView.BodyChanged += xpSmsView_BodyChanged;
         // 
         // progressBar
         // 
         tableLayoutPanel.SetColumnSpan(progressBar, 3);
         progressBar.Dock = DockStyle.Fill;
         progressBar.Location = new Point(3, 44);
         progressBar.Name = "progressBar";
         progressBar.Size = new Size(596, 29);
         progressBar.TabIndex = 1005;
         progressBar.Visible = false;
         // 
         // buttonRecipients
         // 
         buttonRecipients.Anchor = AnchorStyles.Left;
         buttonRecipients.AutoSize = true;
         buttonRecipients.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         buttonRecipients.Image = Properties.Resources.AddressBook;
         buttonRecipients.Location = new Point(3, 7);
         buttonRecipients.Name = "buttonRecipients";
         buttonRecipients.Size = new Size(63, 27);
         buttonRecipients.TabIndex = 1000;
         buttonRecipients.Text = "An...";
         buttonRecipients.TextImageRelation = TextImageRelation.ImageBeforeText;
         buttonRecipients.UseVisualStyleBackColor = true;
         buttonRecipients.Click += buttonRecipients_Click;
         // 
         // panelSend
         // 
         panelSend.Controls.Add(buttonSend);
         panelSend.Controls.Add(buttonSendAbort);
         panelSend.Dock = DockStyle.Fill;
         panelSend.Location = new Point(411, 0);
         panelSend.Margin = new Padding(0);
         panelSend.Name = "panelSend";
         panelSend.Size = new Size(191, 41);
         panelSend.TabIndex = 1002;
         // 
         // buttonSend
         // 
         buttonSend.Anchor = AnchorStyles.Right;
         buttonSend.AutoSize = true;
         buttonSend.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         buttonSend.Enabled = false;
         buttonSend.Location = new Point(89, 5);
         buttonSend.Name = "buttonSend";
         buttonSend.Size = new Size(98, 27);
         buttonSend.TabIndex = 1004;
         buttonSend.Text = "SMS senden";
         buttonSend.TextImageRelation = TextImageRelation.ImageBeforeText;
         buttonSend.UseVisualStyleBackColor = true;
         buttonSend.VisibleChanged += buttonSendAbort_VisibleChanged;
         buttonSend.Click += buttonSend_Click;
         // 
         // buttonSendAbort
         // 
         buttonSendAbort.Anchor = AnchorStyles.Right;
         buttonSendAbort.AutoSize = true;
         buttonSendAbort.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         buttonSendAbort.Cursor = Cursors.Default;
         buttonSendAbort.Location = new Point(28, 5);
         buttonSendAbort.Name = "buttonSendAbort";
         buttonSendAbort.Size = new Size(160, 27);
         buttonSendAbort.TabIndex = 1003;
         buttonSendAbort.Text = "SMS-Versand stoppen";
         buttonSendAbort.TextImageRelation = TextImageRelation.ImageBeforeText;
         buttonSendAbort.UseVisualStyleBackColor = true;
         buttonSendAbort.Visible = false;
         buttonSendAbort.VisibleChanged += buttonSendAbort_VisibleChanged;
         buttonSendAbort.Click += buttonSendAbort_Click;
         // 
         // recipients
         // 
         recipients.Anchor = AnchorStyles.Left | AnchorStyles.Right;
         recipients.BackColor = SystemColors.Window;
         recipients.BorderStyle = BorderStyle.FixedSingle;
         recipients.Location = new Point(72, 10);
         recipients.Margin = new Padding(3, 2, 3, 2);
         recipients.Name = "recipients";
         recipients.Size = new Size(336, 20);
         recipients.TabIndex = 1001;
         recipients.RecipientAdded += recipients_RecipientAdded;
         recipients.RecipientAdding += recipients_RecipientAdding;
         recipients.RecipientEdit += recipients_RecipientEdit;
         recipients.RecipientsRemoved += recipients_RecipientsRemoved;
         recipients.RecipientToolTipShowing += recipients_RecipientToolTipShowing;
         // 
         // FormMain
         // 
         AutoScaleDimensions = new SizeF(120F, 120F);
         AutoScaleMode = AutoScaleMode.Dpi;
         ClientSize = new Size(602, 380);
         Controls.Add(tableLayoutPanel);
         Icon = (Icon) resources.GetObject("$this.Icon");
         MinimumSize = new Size(620, 427);
         Name = "FormMain";
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterScreen;
         Text = "XPhone SMS";
         WindowState = FormWindowState.Minimized;
         Shown += FormMain_Shown;
         tableLayoutPanel.ResumeLayout(false);
         tableLayoutPanel.PerformLayout();
         panelSend.ResumeLayout(false);
         panelSend.PerformLayout();
         ResumeLayout(false);
      }

      /// <summary>
      /// Default shows the full window; Send shows it shrunk during a send.
      /// </summary>
      private enum FormModes
      {
         Default,
         Send
      }

      /// <summary>
      /// Signature used by SendSms to invoke SendSmsInternal on the UI thread.
      /// </summary>
      private delegate void SendSmsHandler(bool silentApp,
                                           bool silentSms);
   }
}

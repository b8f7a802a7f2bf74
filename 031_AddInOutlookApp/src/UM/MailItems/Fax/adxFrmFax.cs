/*
 * Hosts a fax preview control in an Outlook pane that can sit in an inspector or an explorer
 * window, and exposes that control's settings, file loading and saving to the rest of the add-in.
 * Before every show, adxOlFrmFax_ADXBeforeFormShow decides whether the pane applies at all and
 * then sets it up for its window kind. In the explorer it resets the control and shows a draft's
 * stored cover page. In the inspector it finds the mail wrapper, hooks the window's resize
 * messages, starts the cover page updater and shows attachments. The control pulls cover page
 * fields back through CoverPageUpdating, and Clean_Up must be called to undo the hook, the updater
 * and the event links.
 */
namespace AddInOutlookApp.UM.MailItems.Fax
{
    using AddinOutlookApp;
    using CALBEREL.AddIn.Common;
    using CALBEREL.AddIn.Outlook.Common;
    using CALBEREL.XpFaxViewDotNet;
    using AddInOutlookApp.Common.Extensions;
    using AddInOutlookApp.UM.Extensions;
    using AddinExpress.OL;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public partial class adxFrmFax : ADXOlForm
    {
        #region Constants
        /// <summary>
        /// Minimum pane height in pixels; it is applied on show and on splitter moves so the pane
        /// cannot be dragged out of sight.
        /// </summary>
        private const int Min_Height_Fax = 60;
        private const string LogPrefix = "adxFrmFax - ";
        #endregion //Constants

        #region Member
        /// <summary>
        /// Pane width as a whole-number percentage of the inspector width, computed on resize and
        /// used to rebuild the width when the inspector is resized or the pane reappears.
        /// </summary>
        private int m_frmFaxPercentWidth;
        /// <summary>
        /// Cover page GUID last read from a draft, kept so On_Restore_CoverPageGuid can reapply it
        /// when the pane becomes visible again.
        /// </summary>
        private string m_faxCoverPageGuid;
        /// <summary>
        /// Window procedure hook on the inspector window that reports WM_SIZE; at most one is held,
        /// and it is replaced on each inspector show and released in Clean_Up.
        /// </summary>
        private WinProcHook m_inspectorHook;
        #endregion Member
        /// <summary>
        /// Holds the recipient and sender fields for the cover page; every string starts empty so
        /// readers get text rather than null.
        /// </summary>
        private class ShownFaxCoverPageData
        {
            public string Company { get; set; }
            public string Fax { get; set; }
            public string FirstName { get; set; }
            public string Salutation { get; set; }
            public string Surname { get; set; }
            public string Body { get; set; }
            public string Subject { get; set; }

            public ShownFaxCoverPageData()
            {
                Company = string.Empty;
                Fax = string.Empty;
                FirstName = string.Empty;
                Salutation = string.Empty;
                Surname = string.Empty;
                Body = string.Empty;
                Subject = string.Empty;
            }

            /// <summary>
            /// Two instances are equal when all seven fields match by ordinal string comparison;
            /// any object that is not this type compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var inst = obj as ShownFaxCoverPageData;
                if (inst == null)
                    return false;

                return this.Company == inst.Company &&
                       this.Fax == inst.Fax &&
                       this.FirstName == inst.FirstName &&
                       this.Salutation == inst.Salutation &&
                       this.Surname == inst.Surname &&
                       this.Body == inst.Body &&
                       this.Subject == inst.Subject;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Buffer that is refilled on each CoverPageUpdating event before its fields are copied
        /// into the control's ref parameters.
        /// </summary>
        private readonly ShownFaxCoverPageData m_lastShownFaxCoverPageData;
        /// <summary>
        /// Lock object guarding the refill of m_lastShownFaxCoverPageData.
        /// </summary>
        private readonly object m_sync_FaxCoverPageData;
        /// <summary>
        /// Cover page updater started with the inspector window handle; it calls back into
        /// Fax_UpdateCoverPage and routes its errors to the logger.
        /// </summary>
        private readonly UpdateCoverPage.UpdateCoverPage m_updateCoverPage;
        /// <summary>
        /// Set after the first inspector show of a non-new, non-forwarded item, so the attachment
        /// is loaded into the preview only once per form.
        /// </summary>
        private bool m_alreadyShownInInspector;

        /// <summary>
        /// The order matters: InitializeComponent creates _faxPreview, which Init_FaxCtrl
        /// configures, and the lock and data buffer exist before the CoverPageUpdating handler that
        /// uses them is attached.
        /// </summary>
        public adxFrmFax()
        {
            InitializeComponent();
            Init_FaxCtrl();

            m_sync_FaxCoverPageData = new object();
            m_lastShownFaxCoverPageData = new ShownFaxCoverPageData();
            _faxPreview.CoverPageUpdating += _faxPreview_CoverPageUpdating;
            m_updateCoverPage = new UpdateCoverPage.UpdateCoverPage();
            m_updateCoverPage.Out_Log_Error += OnUpdateCoverPageLogError;
            m_updateCoverPage.Out_Update += Fax_UpdateCoverPage;

            // Splitter and folder-switch handlers guard the minimum height and reduce redraws when
            // the explorer changes folder.
            ADXSplitterMove += adxFrmFax_ADXSplitterMove;
            ADXFolderSwitch += adxFrmFax_ADXFolderSwitch;
            // A size the user gives the pane is kept (width share in the inspector, height in the explorer); a pane
            // that shows again gets its size and its draft's cover page back.
            SizeChanged += On_Store_FrmFaxWidth_Percent;
            SizeChanged += On_Save_Height;
            VisibleChanged += On_Restore_Size;
            VisibleChanged += On_Restore_CoverPageGuid;

            // Clean_Up decrements it.
            AdxFrmInstanceCounter.Fax_Counter++;
        }

        /// <summary>
        /// Chooses between appending to the preview's current content and replacing it; Yes becomes
        /// the append flag passed to OpenFile.
        /// </summary>
        public enum AppendFile
        {
            Yes,
            No
        }

        private void adxFrmFax_ADXEnter(object sender, ADXEnterEventArgs e)
        {

        }

        private void adxFrmFax_ADXLeave(object sender, ADXLeaveEventArgs e)
        {

        }


        private void adxOlFrmFax_ADXFormShow()
        {
        }

        /// <summary>
        /// Runs before each show and sets up the pane. Hide rules come first: an explorer show
        /// caused by Outlook's options dialog, an explorer item with an invalid attachment type,
        /// and UM switched off each hide the pane and stop. After that the explorer and inspector
        /// cases split. Every exception is logged and swallowed, so a failure part way leaves the
        /// pane as far as it got.
        /// </summary>
        private void adxOlFrmFax_ADXBeforeFormShow()
        {
            try {
                // Both references are cleared first so a show in the other window kind never keeps
                // a reference from an earlier show.
                OlInspector = null;
                OlExplorer = null;

                OlInspector = base.InspectorObj as Microsoft.Office.Interop.Outlook.Inspector;
                OlExplorer = base.ExplorerObj as Microsoft.Office.Interop.Outlook.Explorer;

                // No inspector object means the pane lives in an explorer; every later branch and
                // the size handlers depend on this value.
                InstanceType = OlInspector == null ? adxFrmInstanceTypes.Explorer : adxFrmInstanceTypes.Inspector;

                if (this.Is_AdxFrmFax_Shown_In_Explorer())
                {
                    // The predicate picks out fax mails for the shared check that tells whether
                    // this show was triggered by the options dialog.
                    if (this.Is_ADXForm_ADXBeforeFormShow_Called_Because_Of_OptionsDlg(
                                      (Microsoft.Office.Interop.Outlook.MailItem olMailItem) => olMailItem.Is_Fax()))
                    {
                        AddinModule
                            .CurrentInstance
                            .DI
                            .GetLogger()
                            .INFO("adxFrmFax -  Hide FaxForm because AdxBeforeFormShow was called because of OL OptionsDlg");

                        Visible = false;
                        return;
                    }
                }

                if (this.Is_AdxFrmFax_Shown_In_Explorer() && Hidden_Because_Of_Invalid_AttachmentType)
                {
                    AddinModule
                         .CurrentInstance
                         .DI
                         .GetLogger()
                         .INFO("adxFrmFax -  Hide FaxForm in Explorer because of invalid AttachmentType");

                    Visible = false;
                    return;
                }

                if (AddinModule.CurrentInstance.UmModule != null)
                {
                    if (AddinModule.CurrentInstance.UmModule.UseOutlookUM == false)
                    {
                        AddinModule.CurrentInstance
                                   .DI
                                   .GetLogger()
                                   .INFO(string.Format("{0} Hide FaxForm. UseOutlookUM is: '{1}'",
                       LogPrefix,
                       AddinModule.CurrentInstance.UmModule.UseOutlookUM));

                        Visible = false;
                        return;
                    }
                    else if (this.Is_AdxFrmFax_Shown_In_Explorer())
                    {
                        // Returns early when the first selected mail is the one already shown, so
                        // repeated show events for the same item do not reset the preview.
                        if (Ignore_ADXBeforeFormShow_In_Explorer())
                            return;

                        // The explorer pane is a read-only view: no default cover page, no opening
                        // files, and no cover page or fax options.
                        Fax_DisplayDefaultCoverPageOnStartup = false;
                        Fax_EnableOpenFiles = false;
                        Fax_EnableOptionCoverPage = false;
                        Fax_EnableOptionsFax = false;

                        AddinModule
                            .CurrentInstance
                            .DI
                            .GetLogger()
                            .INFO("adxFrmFax -  adxFrmFax is Explorer instance.");

                        // The control is cleared before the cover page choice below, so the
                        // previous item's content does not carry over.
                        Fax_Reset();

                        // A mail in Drafts gets the cover page GUID stored on it; any other folder
                        // gets the empty GUID through Remove_CoverPage.
                        if (Is_Drafts_Folder())
                        {
                            Show_CoverPage_4_Draft();
                        }
                        else
                        {
                            Remove_CoverPage();
                        }
                    }
                    else
                    {
                        MailItemWrapperFax wrp = null;

                        // wrp is set only by the callback, so it stays null when no wrapper exists
                        // for this inspector; the later null checks rely on that.
                        if (AddinModule.CurrentInstance.UmModule.Try_GetMailItemWrapper(base.InspectorObj as Microsoft.Office.Interop.Outlook.Inspector, 
                                                                                        (MailItemWrapperFax x) => wrp = x))
                        {
                            if (wrp.IsNew || wrp.IsForward || wrp.IsReply || wrp.IsDrafts)
                            {
                                // With the exact string "Server" as the fax format, outgoing and
                                // draft faxes hide the pane, but setup continues below anyway.
                                if (AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxFormat == "Server")
                                {
                                    this.Visible = false;
                                }
                            }

                            if (wrp.IsReceived)
                            {
                                // A received fax with invalid attachments hides the pane; the
                                // callback ignores the per-attachment message.
                                if (wrp.Item.Has_Invalid_Attachments((string x) => { }))
                                    this.Visible = false;
                            }
                        }

                        Extensions4ADXOlForm
                            .Set_Min_Height_If_Required(this, Min_Height_Fax);

                        // Any earlier hook is unsubscribed and released before a new one is made,
                        // so each form holds a single hook and gets one Set_Width call per
                        // WM_SIZE.
                        OlInspector.Get_WindowHandle((IntPtr handle) => {
                            if (m_inspectorHook != null)
                            {
                                m_inspectorHook.Out_Msg -= _inspectorHook_Out_Msg;
                                m_inspectorHook.ReleaseHandle();
                                m_inspectorHook = null;
                            }
                            // Try_Create hands the hook over through the callback before it
                            // returns true, so m_inspectorHook is already set when the
                            // subscription below runs; on failure it is logged and left null.
                            if (WinProcHook.Try_Create(handle, new List<WinProcHook.Messages>() { WinProcHook.Messages.WM_SIZE }, "WM_SIZE", (WinProcHook hook) => {
                                    m_inspectorHook = hook;
                                },
                                (Exception ex) => {
                                    AddinModule.CurrentInstance
                                               .DI
                                               .GetLogger()
                                               .ERROR(string.Format("{0}Failed to create Hook to catch Resize message, Exception: {1}", LogPrefix, ex));
                                }))
                            {
                                m_inspectorHook.Out_Msg += _inspectorHook_Out_Msg;
                            }
                        });

                        if (wrp == null)
                        {
                            AddinModule.CurrentInstance
                                       .DI
                                       .GetLogger()
                                       .INFO("adxFrmFax -  MailItemWrapperFax NOT found");
                        }

                        if (wrp != null)
                        {
                            AddinModule.CurrentInstance
                                       .DI
                                       .GetLogger()
                                       .INFO("adxFrmFax -  MailItemWrapperFax found => Start show FaxViewControl in Inspector.");

                            // New, forwarded and replied faxes open with the default cover page;
                            // other items do not.
                            if (wrp.IsNew || wrp.IsForward || wrp.IsReply)
                            {
                                _faxPreview.DisplayDefaultCoverPageOnStartup = true;

                                // The updater starts only when the UpdateFaxCoverPage registry
                                // value is not "0"; a failed read counts as not deactivated, is
                                // logged as info, and the updater still starts.
                                if (!Update_CoverPage_Deactivated((string errMsg) => {
                                        AddinModule.CurrentInstance
                                                   .DI
                                                   .GetLogger()
                                                   .INFO("adxFrmFax - Update_CoverPage_Deactivated - Read RegistryKey 'UpdateFaxCoverPage' failed: " + errMsg);
                                    }))
                                {
                                    OlInspector.Get_WindowHandle((IntPtr x) => m_updateCoverPage.In_Execute(x));
                                }
                            }
                            else
                            {
                                _faxPreview.DisplayDefaultCoverPageOnStartup = false;
                            }

                            // InstanceType is always Inspector in this branch, so the check
                            // reduces to whether more than one fax mail is selected; if so, setup
                            // waits one second.
                            if (InstanceType == adxFrmInstanceTypes.Inspector && Are_Multiple_FaxMails_Selected())
                            {
                                System.Threading.Thread.Sleep(1000);
                            }

                            // Show the attachment in the Inspector window, if there is any
                            // but only once!
                            if (wrp.IsForward == false && wrp.IsNew == false)
                            {
                                if (m_alreadyShownInInspector == false)
                                {
                                    wrp.Show_Attachment_in_Inspector(this);
                                }
                                // The flag is set even when Show_Attachment_in_Inspector was
                                // skipped, so later shows of this form never load the attachment
                                // again.
                                m_alreadyShownInInspector = true;
                            }

                            if (wrp.IsReceived)
                            {
                                // Received faxes turn off both the cover page option and the fax
                                // options.
                                this.Fax_EnableOptionCoverPage = false; // Received dont use coverpages 
                                this.Fax_EnableOptionsFax = false;
                            }

                            // Delivery reports lose the fax options and the fax printer options.
                            if (wrp.Item.Is_DeliveryReport())
                            {
                                this.Fax_EnableOptionsFax = false;
                                this.Fax_EnableOptionsFaxPrinter = false;
                            }

                            // Drafts set up the wrapper's fax control settings first, then restore
                            // the cover page GUID stored on the mail item.
                            if (wrp.IsDrafts)
                            {
                                wrp.Init_Settings_Fax_Control();
                                Show_CoverPage_4_Draft(wrp.Item);
                            }

                            if (wrp.IsForward || wrp.IsReply)
                            {
                                AddinModule
                                    .CurrentInstance
                                    .DI
                                    .GetLogger()
                                    .INFO(
                                        string.Format(
                                            "{0} MailItemWrapperFax IsForward: '{1}' IsReply: '{2}' => invoke Wrapper.Process_ReplyAndForward", 
                                            LogPrefix,
                                            wrp.IsForward,
                                            wrp.IsReply));

                                // The wrapper picks one of these two callbacks, turning the
                                // printer-driver path for appended files off or on.
                                wrp.Process_ReplyAndForward(() => Use_BlackIce_PrinterDriver_2_Append_Files = false,
                                                            () => Use_BlackIce_PrinterDriver_2_Append_Files = true);
                            }

                            // Links preview edits to the mail item; the subscription happens only
                            // when a wrapper was found.
                            _faxPreview.HasChanged += _faxPreview_HasChanged;

                            // IsOpening is cleared only after all setup steps above have run.
                            wrp.IsOpening = false;

                            AddinModule
                                .CurrentInstance
                                .DI
                                .GetLogger()
                                .INFO("adxFrmFax -  MailItemWrapperFax IsOpening set to False");
                        }
                    }
                }
            }
            catch (Exception e) {
                // Logged and not rethrown, so a failing show never reaches the form host as an
                // exception.
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("{0} ADXBeforeFormShow Exception: {1}", LogPrefix, e));
            }
        }

        /// <summary>
        /// Writing the subject back onto itself leaves the text unchanged but is still a write to
        /// the Outlook item, which ties preview edits to the item's modified state; a closed
        /// wrapper is skipped.
        /// </summary>
        private void _faxPreview_HasChanged(object sender, EventArgs e)
        {
            MailItemWrapperFax wrp = null;

            if (AddinModule.CurrentInstance.UmModule.Try_GetMailItemWrapper(base.InspectorObj as Microsoft.Office.Interop.Outlook.Inspector, 
                                                                            (MailItemWrapperFax x) => wrp = x))
            {
                if (wrp.IsClosed == false)
                {
                    wrp.Item.Subject = wrp.Item.Subject;
                }
            }
        }

        /// <summary>
        /// Returns true (ignore) by default and on every early exit: no selection, empty selection,
        /// a first item that is not a mail, or a mail without an EntryID. It returns false only
        /// when the first selected mail's EntryID differs from Explorer_EntryId.
        /// </summary>
        private bool Ignore_ADXBeforeFormShow_In_Explorer()
        {
            Microsoft.Office.Interop.Outlook.MailItem olMailItem = null;
            Microsoft.Office.Interop.Outlook.Selection olSelection = null;
            bool ignore = true;

            try {
                olSelection = OlExplorer.Selection;

                if (olSelection == null)
                    return ignore;

                if (olSelection.Count == 0)
                    return ignore;

                // Outlook collections are 1-based, so index 1 is the first selected item.
                olMailItem = olSelection[1] as Microsoft.Office.Interop.Outlook.MailItem;

                if (olMailItem == null)
                    return ignore;

                if (string.IsNullOrEmpty(olMailItem.EntryID))
                    return ignore;

                // Example: Explorer_EntryId "A" with selection "B" gives false and the explorer
                // setup runs; a selection of "A" leaves true and setup is skipped.
                if (olMailItem.EntryID != this.Explorer_EntryId)
                    ignore = false;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("{0} Ignore_ADXBeforeFormShow_In_Explorer Exception: {1}", LogPrefix, e));
            }
            finally {
                // Runs on every exit path, early returns included, so neither COM reference is
                // left held.
                ReleaseComObjectSafe.Execute(new object[] { olMailItem, olSelection });
            }

            return ignore;
        }

        internal adxFrmInstanceTypes InstanceType { get; private set; }
        internal Microsoft.Office.Interop.Outlook.Inspector OlInspector { get; private set; }
        internal Microsoft.Office.Interop.Outlook.Explorer OlExplorer { get; private set; }
        private void OnUpdateCoverPageLogError(string a_msg)
        {
            AddinModule.CurrentInstance
                       .DI
                       .GetLogger()
                       .ERROR(a_msg);
        }
        internal string Explorer_AttachmentFileName { get; set; }
        internal string Explorer_EntryId { get; set; }
        public bool Hidden_Because_Of_Invalid_AttachmentType { get; set; }


        /// <summary>
        /// Explorer panes only: stores the current pixel height under ExplorerHeightFax in the
        /// current user's registry hive; a failed write is logged and otherwise ignored.
        /// </summary>
        private void Save_Height()
        {
            if (InstanceType != adxFrmInstanceTypes.Explorer)
                return;

            RegistryAccess.Try_SetValue(Microsoft.Win32.Registry.CurrentUser,
                                        "Software\\CALBEREL\\XPhone50\\Outlook",
                                        "ExplorerHeightFax",
                                        Height,
                                        (string errMg) => { 
                                            AddinModule.CurrentInstance
                                                       .DI
                                                       .GetLogger()
                                                       .ERROR(LogPrefix + "Save Explorer Width Err: " + errMg);
                                    });
        }


        /// <summary>
        /// Explorer panes only: reads ExplorerHeightFax back and applies it. A failed read leaves
        /// the height as it is, and an exception from setting Height is logged.
        /// </summary>
        private void Set_Height()
        {
            if (InstanceType != adxFrmInstanceTypes.Explorer)
                return;

            int height = 0;

            if (!RegistryAccess.Try_GetValue(Microsoft.Win32.Registry.CurrentUser,
                                             "Software\\CALBEREL\\XPhone50\\Outlook",
                                             "ExplorerHeightFax",
                                             (int x) => height = x,
                                             (string errMsg) => {
                                                AddinModule.CurrentInstance
                                                           .DI
                                                           .GetLogger()
                                                           .ERROR(LogPrefix + "Set Explorer Height Err: " + errMsg);
                                             })) 
            {
                return;
            }

            try {
                this.Height = height;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("{0}Set_Height Exception: {1}", LogPrefix, e));
            }
        }

        /// <summary>
        /// Fills the control's cover page fields from the current mail. In the explorer, or when
        /// UpdateFaxCoverPage is "0", it returns without touching the ref parameters, so the
        /// control keeps the values it passed in.
        /// </summary>
        private void _faxPreview_CoverPageUpdating(ref string recipientCompany,
                                                   ref string recipientFax,
                                                   ref string recipientFirstname,
                                                   ref string recipientSalutation,
                                                   ref string recipientSurname,
                                                   ref string senderBody,
                                                   ref string senderSubject)
        {
            if (this.Is_AdxFrmFax_Shown_In_Explorer())
                return;

            if (Update_CoverPage_Deactivated((string errMsg) => {
                                AddinModule.CurrentInstance
                                           .DI
                                           .GetLogger()
                                           .INFO("adxFrmFax - Update_CoverPage_Deactivated - Read RegistryKey 'UpdateFaxCoverPage' failed: " + errMsg);
                }))
            {
                return;
            }

            // The lock covers only the refill; the copy into the ref parameters below reads the
            // buffer outside it.
            lock (m_sync_FaxCoverPageData) 
                Get_FaxCoverPage_Data(m_lastShownFaxCoverPageData);

            recipientCompany = m_lastShownFaxCoverPageData.Company;
            recipientFax = m_lastShownFaxCoverPageData.Fax;
            recipientFirstname = m_lastShownFaxCoverPageData.FirstName;
            recipientSalutation = m_lastShownFaxCoverPageData.Salutation;
            recipientSurname = m_lastShownFaxCoverPageData.Surname;
            senderBody = m_lastShownFaxCoverPageData.Body;
            senderSubject = m_lastShownFaxCoverPageData.Subject;
        }

        /// <summary>
        /// Copies recipient and sender data from the inspector's mail wrapper into a_data. With no
        /// inspector, a_data is left untouched. With no wrapper, all seven fields are set to empty
        /// strings.
        /// </summary>
        private void Get_FaxCoverPage_Data(ShownFaxCoverPageData a_data)
        {
            if (base.InspectorObj == null)
                return;

            string recipientCompany = string.Empty;
            string recipientFax = string.Empty;
            string recipientFirstname = string.Empty;
            string recipientSalutation = string.Empty;
            string recipientSurname = string.Empty;
            string senderBody = string.Empty;
            string senderSubject = string.Empty;
            MailItemWrapperFax wrp = null;

            if (AddinModule.CurrentInstance.UmModule.Try_GetMailItemWrapper(base.InspectorObj as Microsoft.Office.Interop.Outlook.Inspector, 
                                                                            (MailItemWrapperFax x) => wrp = x))
            {
                wrp.Get_RecipientData(
                    ref recipientCompany, 
                    ref recipientFax, 
                    ref recipientFirstname, 
                    ref recipientSalutation, 
                    ref recipientSurname, 
                    ref senderBody, 
                    ref senderSubject);
            }

            a_data.Body = senderBody;
            a_data.Company = recipientCompany;
            a_data.Fax = recipientFax;
            a_data.FirstName = recipientFirstname;
            a_data.Salutation = recipientSalutation;
            a_data.Subject = senderSubject;
            a_data.Surname = recipientSurname;
        }

        /// <summary>
        /// Records the pane width as a percentage of the inspector width, only for a visible
        /// inspector pane. Both divisions truncate: an inspector of 1250 gives onePercent 12, and a
        /// pane of 400 gives 400 / 12 = 33.
        /// </summary>
        private void Set_FrmFaxWidth_Percent()
        {
            if (InstanceType == adxFrmInstanceTypes.Explorer ||
                !Visible ||
                OlInspector == null)
            {
                return;
            }

            int inspWidth = OlInspector
                           .Width;

            // Widths under 100 would make onePercent zero and the division below throw, so they
            // leave the stored percentage unchanged.
            if (inspWidth < 100)
                return;

            var onePercent = inspWidth / 100;
            m_frmFaxPercentWidth = Width / onePercent;
        }

        private void Init_FaxCtrl()
        {
            // Hier setzen, da hier mit "_faxPreview" eine direkte Referenz besteht

            _faxPreview.EnableOptionFaxTransmissionPriority = false;
            // Opening a file appends to or replaces the content while keeping the cover page.
            _faxPreview.OpenFileMode = XpFaxView.OpenFileModes.AppendOrReplaceKeepCoverPage;
            // Non-interactive saves include the cover page by default; Try_SaveFile_4_SentItem
            // switches this off only while it saves.
            _faxPreview.SaveFileModeNonInteractive = XpFaxView.SaveFileModes.Complete;
        }


        /// <summary>
        /// Rebuilds the pane width from the stored percentage for a visible pane with an inspector.
        /// The expression is evaluated left to right with integer division, so 1250 / 100 * 33 = 12
        /// * 33 = 396. Exceptions from the width setter are logged.
        /// </summary>
        private void Set_Width()
        {
            if (!Visible || OlInspector == null)
            {
                return;
            }

            try {
                Width = OlInspector
                             .Width / 100 * m_frmFaxPercentWidth;
            }
            catch (Exception e){
                AddinModule.CurrentInstance
                                        .DI
                                        .GetLogger()
                                        .ERROR(string.Format("{0}Set_Width Exception: {1}", LogPrefix, e));
            }
        }


        /// <summary>
        /// True only when the UpdateFaxCoverPage registry value was read and equals "0". A failed
        /// read or an empty value gives false, so cover page updating stays active; "1" or any
        /// other text also gives false. Read errors go to out_ErrMsg.
        /// </summary>
        internal static bool Update_CoverPage_Deactivated(Action<string> out_ErrMsg)
        {
            string val = string.Empty;

            if (false == RegistryAccess.Try_GetValue(Microsoft.Win32.Registry.CurrentUser,
                                                     "Software\\CALBEREL\\XPhone50\\Outlook",
                                                     "UpdateFaxCoverPage",
                                                     (string x) => val = x,
                                                     out_ErrMsg))
            {
                return false;
            }

            if (string.IsNullOrEmpty(val))
                return false;

            return val.Equals("0");
        }

        /// <summary>
        /// Compares the explorer's current folder with the session's default Drafts folder by
        /// EntryID; any exception is logged and gives false.
        /// </summary>
        private bool Is_Drafts_Folder()
        {
            Microsoft.Office.Interop.Outlook.NameSpace olNs = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder olMAPIDrafts = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder olMAPIFolder = null;
            bool isDrafts = false;

            try {
                olNs = AddinModule.CurrentInstance
                                 .OutlookApp
                                 .Session;

                olMAPIDrafts = olNs.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts);
                olMAPIFolder = OlExplorer.CurrentFolder;

                isDrafts = olMAPIFolder.EntryID == olMAPIDrafts.EntryID;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance
                                    .DI
                                    .GetLogger()
                                    .ERROR(string.Format("{0} Is_Drafts_Folder Exception: {1}", LogPrefix, e));
            }
            finally {
                // The session, the Drafts folder and the current folder are all released,
                // including after an exception.
                ReleaseComObjectSafe.Execute(new object[] { olNs, olMAPIDrafts, olMAPIFolder });
            }

            return isDrafts;
        }

        /// <summary>
        /// Sets the control's cover page id to the text of Guid.Empty; the explorer path uses this
        /// for items outside Drafts.
        /// </summary>
        private void Remove_CoverPage()
        {
            System.Guid guid = System.Guid.Empty;
            Fax_CoverPageGuid = guid.ToString();
        }

        /// <summary>
        /// Takes the first item of the explorer selection and, if it is a mail, shows its stored
        /// cover page; an empty selection or a non-mail item does nothing.
        /// </summary>
        private void Show_CoverPage_4_Draft()
        {
            Microsoft.Office.Interop.Outlook.Selection olSelection = null;
            Microsoft.Office.Interop.Outlook.MailItem olMailItem = null;

            try {
                olSelection = OlExplorer.Selection;

                if (olSelection.Count == 0)
                    return;

                olMailItem = olSelection[1] as Microsoft.Office.Interop.Outlook.MailItem;

                if (olMailItem == null)
                    return;

                Show_CoverPage_4_Draft(olMailItem);
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance
                                    .DI
                                    .GetLogger()
                                    .ERROR(string.Format("{0} Show_CoverPage_4_Draft Exception: {1}", LogPrefix, e));
            }
            finally {
                ReleaseComObjectSafe.Execute(new object[] { olSelection, olMailItem });
            }
        }

        /// <summary>
        /// Reads the custom user property XpCoverPageGuid from the mail. A missing property, a null
        /// value or empty text changes nothing; otherwise the GUID goes to the control and to
        /// m_faxCoverPageGuid for later restores.
        /// </summary>
        private void Show_CoverPage_4_Draft(Microsoft.Office.Interop.Outlook.MailItem a_olMailItem)
        {
            Microsoft.Office.Interop.Outlook.UserProperties olUserProps = null;
            Microsoft.Office.Interop.Outlook.UserProperty olUserProp = null;

            try {
                olUserProps = a_olMailItem.UserProperties;
                olUserProp = olUserProps.Find("XpCoverPageGuid", true);

                if (olUserProp == null || olUserProp.Value == null)
                    return;

                string coverPageGuid = olUserProp.Value.ToString();

                if (string.IsNullOrEmpty(coverPageGuid))
                    return;

                Fax_CoverPageGuid = coverPageGuid;
                m_faxCoverPageGuid = coverPageGuid;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance
                                    .DI
                                    .GetLogger()
                                    .ERROR(string.Format("{0} Show_CoverPage_4_Draft Exception: {1}", LogPrefix, e));
            }
            finally {
                ReleaseComObjectSafe.Execute(new object[] { olUserProps, olUserProp });
            }
        }

        /// <summary>
        /// Hook callback: each WM_SIZE on the inspector window reapplies the percentage width.
        /// </summary>
        private void _inspectorHook_Out_Msg(WinProcHook.Messages a_msg)
        {
            if (a_msg == WinProcHook.Messages.WM_SIZE)
                Set_Width();
        }

        /// <summary>
        /// Counts fax mails in the explorer selection. The callback returns false as soon as a
        /// second fax is counted, since the answer only needs to know whether more than one exists.
        /// </summary>
        private bool Are_Multiple_FaxMails_Selected()
        {
            int countSelectedFax = 0;

            this.Iterate_Explorer_Selection((Microsoft.Office.Interop.Outlook.MailItem olMailItem) => {
                if (olMailItem.Is_Fax())
                    ++countSelectedFax;

                return countSelectedFax <= 1;
            });

            return countSelectedFax > 1;
        }

        /// <summary>
        /// Opens the file in append mode with the printer-driver path turned on.
        /// </summary>
        public bool Try_Assing_File_2_Fax_PreviewControl(string a_path2File)
        {
            return Try_Assing_File_2_Fax_PreviewControl(
                            a_path2File, 
                            true);
        }

        /// <summary>
        /// Sets the printer-driver path before opening so the setting applies to this load; the
        /// file is always appended. Any exception is logged and gives false.
        /// </summary>
        public bool Try_Assing_File_2_Fax_PreviewControl(string a_path2File, bool a_useBIPrinterDriver)
        {
            try {
                Use_BlackIce_PrinterDriver_2_Append_Files = a_useBIPrinterDriver;
                _faxPreview.OpenFile(a_path2File, true);
                return true;
            }
            catch(Exception e)
            {
                AddinModule.CurrentInstance
                            .DI
                            .GetLogger()
                                            .ERROR(string.Format("{0} Try_Assing_File_2_Fax_PreviewControl Exception: {1}", LogPrefix, e));
            }

            return false;
        }

        /// <summary>
        /// Like the overload above, but AppendFile.Yes appends and No replaces the current content;
        /// the call is logged first.
        /// </summary>
        public bool Try_Assing_File_2_Fax_PreviewControl(string a_path2File, bool a_useBIPrinterDriver, AppendFile a_appendFile)
        {
            try {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .INFO(string.Format("{0} Try_Assing_File_2_Fax_PreviewControl - AppendFile: '{1}' - File: '{2}'", LogPrefix, a_appendFile, a_path2File));

                Use_BlackIce_PrinterDriver_2_Append_Files = a_useBIPrinterDriver;
                _faxPreview.OpenFile(a_path2File, a_appendFile == AppendFile.Yes);
                return true;
            }
            catch (Exception e) {
                AddinModule.CurrentInstance
                            .DI
                            .GetLogger()
                                            .ERROR(string.Format("{0} Try_Assing_File_2_Fax_PreviewControl Exception: {1}", LogPrefix, e));
            }

            return false;
        }

        /// <summary>
        /// The setter switches driver monitoring and always-use-driver together; the getter reports
        /// only the always-use-driver flag.
        /// </summary>
        public bool Use_BlackIce_PrinterDriver_2_Append_Files
        {
            get { return _faxPreview.AlwaysUseBiPrnDrvToAppendFiles; }
            set
            {
                _faxPreview.EnableBiPrnDrvMonitoring = value;
                _faxPreview.AlwaysUseBiPrnDrvToAppendFiles = value;
            }
        }

        /// <summary>
        /// Maps the extension of the last opened file, ignoring case, to a save type: ".PDF" gives
        /// Pdf, ".tif" or ".tiff" gives TiffForFax, and a blank name, any other extension or an
        /// exception gives null.
        /// </summary>
        public XpFaxView.SaveFileTypes? GetLastOpenedFileType()
        {
            try {
                var faxFileName = _faxPreview.LastOpenedFileName;
                if (string.IsNullOrWhiteSpace(faxFileName))
                    return null;

                switch (System.IO.Path.GetExtension(faxFileName).ToLower())
                {
                    case ".pdf":
                        return XpFaxView.SaveFileTypes.Pdf;
                    case ".tif":
                    case ".tiff":
                        return XpFaxView.SaveFileTypes.TiffForFax;
                    default:
                        return null;
                }
            }
            catch (Exception e) {
                AddinModule.CurrentInstance
                               .DI
                               .GetLogger()
                               .ERROR("{0} GetLastOpenedFileType: {1}",
                new List<object> { LogPrefix, e });
            }
            return null;
        }

        public bool Try_SaveFile(Action<string> out_path)
        {
            return Try_SaveFile(XpFaxView.SaveFileTypes.TiffForFax, out_path);
        }

        /// <summary>
        /// Saves the preview to a fresh temp path and reports it through out_path. When the preview
        /// is empty, out_path gets an empty string and the result is false. Saved files are
        /// registered for deletion when the application quits. Exceptions from SaveFile reach the
        /// caller.
        /// </summary>
        public bool Try_SaveFile(XpFaxView.SaveFileTypes a_saveFileType, Action<string> out_path)
        {
            var faxFileName = Get_FilePath(a_saveFileType);

            if (_faxPreview.IsEmpty)
            {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .INFO("adxFrmFax -  Try_SaveFile - faxPreview is empty");

                out_path.Invoke(string.Empty);
                return false;
            }
            _faxPreview.SaveFile(faxFileName, a_saveFileType);
            AddinModule.CurrentInstance
                       .DI
                       .GetLogger()
                       .INFO(string.Format("{0} Try_SaveFile - faxPreview saved file to '{1}', SaveFileType '{2}'", LogPrefix, faxFileName, a_saveFileType));

            AddinModule.CurrentInstance
                       .UmModule
                       .TempFiles
                       .Remember_2_Delete_On_AppQuit(faxFileName);

            out_path.Invoke(faxFileName);
            return true;
        }
        /// <summary>
        /// Saves without the cover page, then puts back the previous save mode in the finally
        /// block, whether the save returned or threw.
        /// </summary>
        public bool Try_SaveFile_4_SentItem(XpFaxView.SaveFileTypes a_saveFileType, Action<string> out_path)
        {
            var oldMode = _faxPreview.SaveFileModeNonInteractive;
            _faxPreview.SaveFileModeNonInteractive = XpFaxView.SaveFileModes.WithoutCoverPage;

            try {
                return Try_SaveFile(a_saveFileType, out_path);
            }
            finally {
                _faxPreview.SaveFileModeNonInteractive = oldMode;
            }
        }

        /// <summary>
        /// Joins the work temp directory, "Fax", a new GUID and the extension with no separator
        /// added, so the directory text must end in one. Pdf gets ".pdf" and every other type gets
        /// ".tiff".
        /// </summary>
        private static string Get_FilePath(XpFaxView.SaveFileTypes a_saveFileType)
        {
            return string.Format("{0}Fax{1}.{2}",
                                                Paths.WorkTempDirectory(),
                                                Guid.NewGuid(),
                                                a_saveFileType == XpFaxView.SaveFileTypes.Pdf ? "pdf" : "tiff");
        }

        public string Fax_LastOpenedFileName =>
            _faxPreview.LastOpenedFileName;

        /// <summary>
        /// Loads a file into the explorer pane, replacing the content, with the printer-driver path
        /// turned off. Changed is then cleared so the load does not count as an edit, and the
        /// previous driver setting is restored even if OpenFile throws.
        /// </summary>
        public void Show_Fax_in_Explorer_Context(string a_path2File)
        {
            Extensions4ADXOlForm
                .Set_Min_Height_If_Required(this, Min_Height_Fax);

            var orgState = Use_BlackIce_PrinterDriver_2_Append_Files;
            Use_BlackIce_PrinterDriver_2_Append_Files = false;

            try {
                _faxPreview.OpenFile(a_path2File, false);
                Fax_Changed = false;
            }
            finally {
                Use_BlackIce_PrinterDriver_2_Append_Files = orgState;
            }
        }
        /// <summary>
        /// Written by the draft paths and by Remove_CoverPage, and reapplied from
        /// m_faxCoverPageGuid when the pane becomes visible again.
        /// </summary>
        public string Fax_CoverPageGuid
        {
            get { return _faxPreview.FaxCoverPageGuid; }
            set { _faxPreview.FaxCoverPageGuid = value; }
        }

        public bool Fax_DisplayDefaultCoverPageOnStartup
        {
            get { return _faxPreview.DisplayDefaultCoverPageOnStartup; }
            set { _faxPreview.DisplayDefaultCoverPageOnStartup = value; }
        }

        public DateTime? Fax_TransmissionDateTime
        {
            get { return _faxPreview.FaxTransmissionDateTime; }
            set { _faxPreview.FaxTransmissionDateTime = value; }
        }

        public bool Fax_EnableOptionFaxBody
        {
            get { return _faxPreview.EnableOptionFaxBody; }
            set { _faxPreview.EnableOptionFaxBody = value; }
        }

        public bool Fax_EnableOptionsFax
        {
            get { return _faxPreview.EnableOptionsFax; }
            set { _faxPreview.EnableOptionsFax = value; }
        }
        public bool Fax_EnableOptionsFaxPrinter
        {
            get { return _faxPreview.EnableOptionsFaxPrinter; }
            set { _faxPreview.EnableOptionsFaxPrinter = value; }
        }

        public bool Fax_EnableEdit
        {
            get { return _faxPreview.EnableEdit; }
            set { _faxPreview.EnableEdit = value; }
        }

        public bool Fax_EnableOpenFiles
        {
            get { return _faxPreview.EnableOpenFiles; }
            set { _faxPreview.EnableOpenFiles = value; }
        }

        public bool Fax_EnableEditCoverPages
        {
            get { return _faxPreview.EnableEditCoverPages; }
            set { _faxPreview.EnableEditCoverPages = value; }
        }

        public bool Fax_EnableOptionCoverPage
        {
            get { return _faxPreview.EnableOptionCoverPage; }
            set { _faxPreview.EnableOptionCoverPage = value; }
        }

        public bool Fax_Changed
        {
            get { return _faxPreview.Changed; }
            set { _faxPreview.Changed = value; }
        }

        public bool Fax_IsEmpty
        {
            get { return _faxPreview.IsEmpty; }
        }

        public void Fax_Reset()
        {
            _faxPreview.Reset();
        }

        public int Fax_NumberOfPages
        {
            get { return _faxPreview.NumberOfPages; }
        }

        public int Fax_NumberOfCoverPages
        {
            get { return _faxPreview.NumberOfCoverPages; }
        }

        /// <summary>
        /// Target of the updater's Out_Update event; it asks the control to update the cover page
        /// immediately.
        /// </summary>
        public void Fax_UpdateCoverPage()
        {
            _faxPreview.UpdateCoverPage(true);
        }

        public void Fax_UpdateCoverPage(bool a_immediatelly)
        {
            _faxPreview.UpdateCoverPage(a_immediatelly);
        }

        public XpFaxView.SaveFileModes Fax_SaveFileModeNonInteractive
        {
            get { return _faxPreview.SaveFileModeNonInteractive; }
            set { _faxPreview.SaveFileModeNonInteractive = value; }
        }

        /// <summary>
        /// Must run before the form goes away. It unsubscribes and releases the resize hook,
        /// detaches and closes the cover page updater, lowers the instance counter and detaches the
        /// preview handlers; the hook is nulled so a second call skips it.
        /// </summary>
        public void Clean_Up()
        {
            if (m_inspectorHook != null)
            {
                m_inspectorHook.Out_Msg -= _inspectorHook_Out_Msg;
                m_inspectorHook.ReleaseHandle();
                m_inspectorHook = null;
            }

            if (m_updateCoverPage != null)
            {
                m_updateCoverPage.Out_Log_Error -= OnUpdateCoverPageLogError;
                m_updateCoverPage.Out_Update -= Fax_UpdateCoverPage;
                m_updateCoverPage.Close();
            }

            AdxFrmInstanceCounter.Fax_Counter--;
            _faxPreview.HasChanged -= _faxPreview_HasChanged;
            _faxPreview.CoverPageUpdating -= _faxPreview_CoverPageUpdating;
        }

        /// <summary>
        /// Passes the splitter move to the shared guard with the minimum height, so the pane cannot
        /// be made smaller than Min_Height_Fax.
        /// </summary>
        private void adxFrmFax_ADXSplitterMove(object sender, ADXOlForm.ADXSplitterMoveEventArgs moveEventArgs)
        {
            Extensions4ADXOlForm.Guarantee_That_Form_Is_Visible(this,
                                                               moveEventArgs,
                                                               Min_Height_Fax);
        }

        private void adxFrmFax_ADXFolderSwitch(object sender, ADXOlForm.ADXFolderSwitchEventArgs e)
        {
            Extensions4ADXOlForm.Prevent_Flickering_OnFolderSwitch(this); 
        }

        private void On_Store_FrmFaxWidth_Percent(object sender, EventArgs e)
        {
            Set_FrmFaxWidth_Percent();
        }

        /// <summary>
        /// Each half acts in one window kind only: the width needs a visible pane with an
        /// inspector, and the height needs an explorer pane.
        /// </summary>
        private void On_Restore_Size(object sender, EventArgs e)
        {
            Set_Width();
            Set_Height();
        }

        private void On_Save_Height(object sender, EventArgs e)
        {
            Save_Height();
        }

        /// <summary>
        /// Only a non-empty remembered GUID is reapplied, so panes that never showed a draft keep
        /// their current cover page.
        /// </summary>
        private void On_Restore_CoverPageGuid(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_faxCoverPageGuid))
                Fax_CoverPageGuid = m_faxCoverPageGuid;
        }

        /// <summary>
        /// Creates the WM_SIZE hook for a window handle and subscribes Set_Width through
        /// _inspectorHook_Out_Msg; a failure is logged and leaves m_inspectorHook unchanged.
        /// </summary>
        private void Create_InspectorHook(IntPtr handle)
        {
            if (WinProcHook.Try_Create(handle, new List<WinProcHook.Messages>() { WinProcHook.Messages.WM_SIZE }, "WM_SIZE", (WinProcHook hook) => {
                m_inspectorHook = hook;
            },
            (Exception ex) => {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("{0}Failed to create Hook to catch Resize message, Exception: {1}", LogPrefix, ex));
            }))
            {
                m_inspectorHook.Out_Msg += _inspectorHook_Out_Msg;
            }
        }

        /// <summary>
        /// Starts the cover page updater for the given window handle.
        /// </summary>
        private void Execute_UpdateCoverPage(IntPtr a_handle)
        {
            m_updateCoverPage.In_Execute(a_handle);
        }

        /// <summary>
        /// Turns the printer-driver path for appended files off through the property, which also
        /// switches off driver monitoring.
        /// </summary>
        private void Disable_BlackIce_PrinterDriver_2_Append_Files()
        { 
            Use_BlackIce_PrinterDriver_2_Append_Files = false; 
        }

        private void Enable_BlackIce_PrinterDriver_2_Append_Files()
        { 
            Use_BlackIce_PrinterDriver_2_Append_Files = true; 
        }
    }
}

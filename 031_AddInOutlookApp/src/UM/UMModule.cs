/*
 * Wires the unified messaging part of the add-in and routes work to it. InitUmModule builds the
 * delayed processors, the wrapper list and the recipient-resolving chain, then subscribes to the
 * add-in's OnSendMessage; the event handlers here depend on it having run.
 * adxOutlookEvents_NewInspector creates and starts a wrapper for each fax or voice inspector, and
 * the ribbon handlers build new fax or SMS items. AddinModule_OnSendMessage carries out the work
 * that background timers post to the UI thread, including the final release of a closed wrapper.
 * DisposeUmModule detaches, closes the processors, releases the remaining wrappers and deletes the
 * temp files.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using AddinExpress.OL;
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.MailItems;
using AddInOutlookApp.UM.MailItems.Fax;
using AddInOutlookApp.UM.MailItems.Voice;
using AddInOutlookApp.UM.ProcessDelayed;
using AddInOutlookApp.UM.ProcessDelayed.AdxFormRendering;
using AddInOutlookApp.UM.SearchAndResolveContacts;
using AddInOutlookApp.UM.UMItemBuilder;
using CALBEREL.AddIn.Common;
using CALBEREL.EBCPatterns;
using CALBEREL.GetUMSettings.Atlas;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Unified messaging part of the add-in (fax, SMS, voicemail): the new fax/SMS ribbon buttons, one MailItemWrapper
    /// per opened UM inspector, recipient resolving and the delayed work that the timers hand to the UI thread.
    /// </summary>
    internal class UMModule
    {
        public const string LogPrefix = "AddInOutlookApp.UM.UMModule - ";
        public const int WM_UM_GET_SMS_TOBTN_WINHANDLE = 3043;
        public const int WM_UM_GET_FAX_TOBTN_WINHANDLE = 3044;

        /// <summary>
        /// Set while the module is disposed; the timers stop on it.
        /// </summary>
        public static bool IsDisposeInProgress { get; private set; }

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<bool> OutModuleDisposed;

        /// <summary>
        /// Null until InitUmModule runs; Try_GetMailItemWrapper checks for that.
        /// </summary>
        private MailItemWrappers m_wrappers;
        private ProcessDelayed.ProcessDelayed m_processDelayed;
        private DelayedRendering m_delayedRendering;
        private ChangeMessageClassAndPrIconIndex m_changeMessageClass;
        private AssingWaveFile2VoiceCtrl m_assignWaveFile;
        private GetUMAddInContacts m_getUmAddInContacts;

        /// <summary>
        /// Files registered here are deleted by DisposeUmModule.
        /// </summary>
        internal TempFiles TempFiles { get; } = new TempFiles();
        internal ProcessDeletedMailItems ProcessDeletedMailItems { get; } = new ProcessDeletedMailItems();
        internal global::AddInOutlookApp.UM.WatchDogs.WatchDogs WatchDogs { get; private set; }
        internal DelayedRenderingMarshal2STA MarshalRendering2Sta { get; private set; }
        internal ShowContextMenu2SelectContactSource ShowContextMenu2SelectContactSource { get; private set; }
        internal GetFaxSettingsFromOlForm GetFaxSettingsFromOlForm { get; private set; }

        /// <summary>
        /// The UM forms are used only while fax, SMS or voice is allowed and no V4 UM add-in is installed.
        /// </summary>
        public bool UseOutlookUM => AccessCheck.AllowUmUsage();

        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }
        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }

        /// <summary>
        /// Must run before any inspector, ribbon or posted message is handled, since those use the
        /// fields set here.
        /// </summary>
        public void InitUmModule()
        {
            // Cleared here because DisposeUmModule sets it.
            IsDisposeInProgress = false;

            m_processDelayed = new ProcessDelayed.ProcessDelayed();
            m_processDelayed.Out_Log_Error += Fire_Out_Log_Error;
            var closeMailItem = new CloseMailItem();
            closeMailItem.Out_Log_Error += Fire_Out_Log_Error;
            // The delayed processor reports close and permanent-delete requests through events.
            // Each request goes to the single handler object created here, which the closure keeps
            // alive.
            m_processDelayed.Out_Process_2_Close += x => closeMailItem.In_Execute(x);
            var deletePermanently = new DeleteMailItemPermanently();
            deletePermanently.Out_Log_Debug += Fire_Out_Log_Debug;
            deletePermanently.Out_Log_Error += Fire_Out_Log_Error;
            m_processDelayed.Out_Process_2_DeletePermanently += x => deletePermanently.In_Execute(x);

            // The wrapper list queues its delayed releases on this same processor.
            m_wrappers = new MailItemWrappers(m_processDelayed);
            m_wrappers.Out_Log_Debug += Fire_Out_Log_Debug;
            m_wrappers.Out_Log_Error += Fire_Out_Log_Error;

            WatchDogs = new global::AddInOutlookApp.UM.WatchDogs.WatchDogs();
            WatchDogs.Out_Log_Debug += Fire_Out_Log_Debug;
            WatchDogs.Out_Log_Error += Fire_Out_Log_Error;

            MarshalRendering2Sta = new DelayedRenderingMarshal2STA();
            MarshalRendering2Sta.Out_Log_Debug += Fire_Out_Log_Debug;
            MarshalRendering2Sta.Out_Log_Error += Fire_Out_Log_Error;
            m_delayedRendering = new DelayedRendering();
            m_delayedRendering.Out_Log_Debug += Fire_Out_Log_Debug;
            m_delayedRendering.Out_Log_Error += Fire_Out_Log_Error;
            m_assignWaveFile = new AssingWaveFile2VoiceCtrl();
            m_assignWaveFile.Out_Log_Debug += Fire_Out_Log_Debug;
            m_assignWaveFile.Out_Log_Error += Fire_Out_Log_Error;
            // The explorer voice form is looked up each time an output arrives, not once here. It
            // is the instance present at that moment, or null when there is none.
            m_delayedRendering.Out_Process += x => m_assignWaveFile.In_Execute(new CALBERELTuple<ExplorerPreviewUmType, Outlook.MailItem, adxFrmVoice>(x.Component1, x.Component2, Get_Form_Explorer_Voice()));

            m_changeMessageClass = new ChangeMessageClassAndPrIconIndex();
            m_changeMessageClass.Out_Log_Debug += Fire_Out_Log_Debug;
            m_changeMessageClass.Out_Log_Error += Fire_Out_Log_Error;

            // Recipient resolving: Outlook's select names dialog or the To/CheckNames of a wrapper -> UM contacts
            // -> mismatches asked -> assigned to the wrapper of the active inspector.
            m_getUmAddInContacts = new GetUMAddInContacts();
            m_getUmAddInContacts.Out_Log_Debug += Fire_Out_Log_Debug;
            m_getUmAddInContacts.Out_Log_Error += Fire_Out_Log_Error;
            var processMismatch = new ProcessContactsWithMismatch();
            processMismatch.Out_Log_Debug += Fire_Out_Log_Debug;
            processMismatch.Out_Log_Error += Fire_Out_Log_Error;
            var assignContacts = new AssignUMAddInContact2MailItem();
            assignContacts.Out_Log_Debug += Fire_Out_Log_Debug;
            assignContacts.Out_Log_Error += Fire_Out_Log_Error;
            // The user's UM settings are read from the add-in anew on each resolve.
            m_getUmAddInContacts.Out_ResolvedContacts += (x, y) => processMismatch.In_Execute(x, y, AddinModule.CurrentInstance.UserUMSettings);
            // The contacts go to the wrapper of whichever inspector is active when the result
            // arrives. If that inspector has no wrapper in the list, nothing is assigned.
            processMismatch.Out_Contacts += (x, y) => Try_GetMailItemWrapper<MailItemWrapperBase>(AddinModule.CurrentInstance.OutlookApp.ActiveInspector(), w => assignContacts.In_Execute(w, x, y));

            var selectNamesDlg = new ShowOLGetSelectNamesDlg();
            selectNamesDlg.Out_Log_Debug += Fire_Out_Log_Debug;
            selectNamesDlg.Out_Log_Error += Fire_Out_Log_Error;
            // Recipients picked in the dialog go straight into contact resolving.
            selectNamesDlg.Out_SelectedRecipients += (x, y) => m_getUmAddInContacts.In_Execute(x, y);
            ShowContextMenu2SelectContactSource = new ShowContextMenu2SelectContactSource();
            ShowContextMenu2SelectContactSource.Out_Log_Debug += Fire_Out_Log_Debug;
            ShowContextMenu2SelectContactSource.Out_Log_Error += Fire_Out_Log_Error;
            // Only the chosen source, the second argument, is passed on to the select-names
            // dialog.
            ShowContextMenu2SelectContactSource.Out_SelectedContactSource += (x, y) => selectNamesDlg.In_Execute(y);

            GetFaxSettingsFromOlForm = new GetFaxSettingsFromOlForm();

            // From here on, messages posted by the timers reach AddinModule_OnSendMessage.
            AddinModule.CurrentInstance.OnSendMessage += AddinModule_OnSendMessage;
            AddinModule.CurrentInstance.AttachEventsToUmControls();
        }

        /// <summary>
        /// An exception in any step skips the remaining steps and is logged, and OutModuleDisposed
        /// is then not raised.
        /// </summary>
        public void DisposeUmModule()
        {
            // Set first, so the timers see it while the steps below run.
            IsDisposeInProgress = true;
            try
            {
                AddinModule.CurrentInstance.DetachEventsToUmControls();
                // OnSendMessage is detached before the processors are closed, so messages posted
                // during shutdown no longer reach AddinModule_OnSendMessage.
                AddinModule.CurrentInstance.OnSendMessage -= AddinModule_OnSendMessage;
                WatchDogs.Close();
                // Both closes are awaited synchronously, so this call blocks until they finish.
                // Only then are the remaining wrappers released and the temp files deleted.
                MarshalRendering2Sta.CloseAsync().Wait();
                m_processDelayed.CloseAsync().Wait();
                m_wrappers.Release_All();
                TempFiles.Delete_All();
                OutModuleDisposed?.Invoke(true);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}DisposeUmModule Exception: {ex}");
            }
        }

        /// <summary>
        /// A new inspector that shows a fax, SMS or voice item gets its wrapper.
        /// </summary>
        internal void adxOutlookEvents_NewInspector(object a_sender, object a_inspector, string a_folderName)
        {
            try
            {
                var olInspector = a_inspector as Outlook.Inspector;
                // This one test covers an argument that is not an Inspector, a null inspector and
                // a current item that is not a MailItem.
                if (!(olInspector?.CurrentItem is Outlook.MailItem olMailItem))
                    return;

                MailItemWrapperBase wrapper;
                // Fax is tested first, so an item that passes both tests gets a fax wrapper.
                if (olMailItem.Is_Fax())
                    wrapper = new MailItemWrapperFax(olInspector, olMailItem, m_wrappers);
                else if (olMailItem.Is_Voice())
                    wrapper = new MailItemWrapperVoice(olInspector, olMailItem, m_wrappers);
                else
                    return;

                wrapper.Out_Log_Debug += Fire_Out_Log_Debug;
                wrapper.Out_Log_Error += Fire_Out_Log_Error;
                // A new check-names handler is built for each event, and its recipients go into
                // the same contact resolving as the select-names dialog.
                wrapper.Out_BeforeCheckNames += (x, y) =>
                {
                    var beforeCheckNames = new MailItemBeforeCheckNames();
                    beforeCheckNames.Out_Log_Debug += Fire_Out_Log_Debug;
                    beforeCheckNames.Out_Log_Error += Fire_Out_Log_Error;
                    beforeCheckNames.Out_Recipients2Process += (r, t) => m_getUmAddInContacts.In_Execute(r, t);
                    beforeCheckNames.In_Execute(x, y);
                };
                // The wrapper is added before the Init call below, so a lookup by inspector
                // already finds it while it initializes.
                m_wrappers.Add(wrapper);

                // The tests run in order and the first hit wins. A class ending in "Forward" or
                // "Reply" picks those even if it also contains "In". Otherwise, "In" found at or
                // after the offset equal to the prefix length marks a received item. Otherwise an
                // empty EntryID, which an unsaved item has, means new, and any remaining item is
                // treated as a draft.
                string messageClass = olMailItem.MessageClass;
                if (messageClass.EndsWith("Forward", StringComparison.OrdinalIgnoreCase))
                    wrapper.Init_Forward();
                else if (messageClass.EndsWith("Reply", StringComparison.OrdinalIgnoreCase))
                    wrapper.Init_Response();
                else if (messageClass.IndexOf("In", "IPM.Note.CALBEREL.".Length, StringComparison.Ordinal) > 0)
                    wrapper.Init_Received();
                else if (string.IsNullOrEmpty(olMailItem.EntryID))
                    wrapper.Init_New();
                else
                    wrapper.Init_From_Drafts();
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}adxOutlookEvents_NewInspector Exception: {ex}");
            }
        }

        /// <summary>
        /// The plain buttons pass true for an item filled from the selected contacts, and the Blank
        /// buttons pass false.
        /// </summary>
        internal void neuesFAX_OnClick(object a_sender, IRibbonControl a_control, bool a_pressed) { New_Fax(true); }
        internal void neuesFAXBlank_OnClick(object a_sender, IRibbonControl a_control, bool a_pressed) { New_Fax(false); }
        internal void neueSMS_OnClick(object a_sender, IRibbonControl a_control, bool a_pressed) { New_Sms(true); }
        internal void neueSMSBlank_OnClick(object a_sender, IRibbonControl a_control, bool a_pressed) { New_Sms(false); }

        /// <summary>
        /// A fax to the selected contacts (or a blank one) is opened through the send component for the user to compose.
        /// </summary>
        private void New_Fax(bool a_preDefined)
        {
            var builder = new FaxItemBuilder();
            builder.Out_Log_Debug += Fire_Out_Log_Debug;
            builder.Out_Log_Error += Fire_Out_Log_Error;
            // The built item goes to a new send component instance that opens it interactively.
            builder.Build(a_preDefined, x => new CALBEREL.XpSendDotNet.XpSendDotNet().In_SendInteractive(x, true));
        }

        private void New_Sms(bool a_preDefined)
        {
            var builder = new SmsItemBuilder();
            builder.Out_Log_Debug += Fire_Out_Log_Debug;
            builder.Out_Log_Error += Fire_Out_Log_Error;
            builder.Build(a_preDefined, x => new CALBEREL.XpSendDotNet.XpSendDotNet().In_SendInteractive(x, true));
        }

        public bool Try_GetMailItemWrapper<T>(Outlook.Inspector a_inspector, Action<T> out_wrapper) where T : MailItemWrapperBase
        {
            // Returns false without calling the callback when InitUmModule has not run.
            return m_wrappers != null && m_wrappers.Try_Get(a_inspector, out_wrapper);
        }

        public adxFrmFax Get_Form_Explorer_Fax()
        {
            // The explorer instance of the form is the one with no inspector. The first such
            // instance is returned, or null.
            return AddinModule.CurrentInstance.adxOlFrmColItem_fax.FormInstances.OfType<adxFrmFax>().FirstOrDefault(x => x.InspectorObj == null);
        }

        public adxFrmVoice Get_Form_Explorer_Voice()
        {
            return AddinModule.CurrentInstance.adxOlFrmColItem_voice.FormInstances.OfType<adxFrmVoice>().FirstOrDefault(x => x.InspectorObj == null);
        }

        public adxFrmFax Get_Form_Inspector_Fax(string a_entryId)
        {
            // Matches on the EntryID of the inspector's current MailItem; instances without an
            // inspector, or showing a non-mail item, are skipped.
            return AddinModule.CurrentInstance.adxOlFrmColItem_fax.FormInstances.OfType<adxFrmFax>()
                .FirstOrDefault(x => (x.InspectorObj as Outlook.Inspector)?.CurrentItem is Outlook.MailItem olMailItem && olMailItem.EntryID == a_entryId);
        }

        /// <summary>
        /// Work that the timer threads hand to the UI thread.
        /// </summary>
        private void AddinModule_OnSendMessage(object a_sender, ADXSendMessageEventArgs a_e)
        {
            try
            {
                // Messages other than these three are ignored.
                switch (a_e.Message)
                {
                    case Consts.WindowMessages.WM_DELAYED_RENDERING:
                        // The lParam is passed on unchanged, and the handler reads it itself.
                        m_delayedRendering.In_Execute(a_e.LParam);
                        break;
                    case Consts.WindowMessages.WM_CHANGE_MSGCLASS:
                        m_changeMessageClass.In_Execute(a_e.LParam);
                        break;
                    case Consts.WindowMessages.WM_RELEASE_COM_OBJECTS:
                        // The lParam points to an unmanaged block holding the release request. The
                        // id is copied out before the block is freed here, so this handler owns
                        // that memory.
                        var dto = (ReleaseMailItemWrapperDto)Marshal.PtrToStructure(a_e.LParam, typeof(ReleaseMailItemWrapperDto));
                        Marshal.FreeHGlobal(a_e.LParam);
                        m_wrappers.Release(dto.Id);
                        break;
                }
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}AddinModule_OnSendMessage Exception: {ex}");
            }
        }
    }
}

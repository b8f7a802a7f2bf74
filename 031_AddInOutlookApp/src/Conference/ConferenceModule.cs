/*
 * Connects the add-in's conference feature to Outlook. InitConferenceModule builds the meeting
 * service, conference manager, calendar watchdog, recipient builder and header copier, and
 * forwards their log events through its own; DisposeConferenceModule tears them down again. Ribbon
 * handlers check the server connection, resolve the current appointment or selection and hand the
 * work to the conference manager, which owns creation, lookup, update and deletion. Inspector
 * events keep the ribbon buttons in step with whether the open item is a conference and whether
 * the signed-in user owns it, and delete a new conference that is closed without saving. Many
 * methods resolve Outlook COM objects through fallbacks and release the ones they do not return.
 */
using AddInOutlookApp;
using AddInOutlookApp.Common;
using AddInOutlookApp.Common.Extensions;
using AddInOutlookApp.Conference;
using AddinOutlookApp.Conference.ConferenceItemBuilder;
using AddInOutlookApp.Conference.WebApi;
using System.Runtime.InteropServices;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.EBCPatterns;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
using Exception = System.Exception;
using Action = System.Action;

namespace AddinOutlookApp.Conference
{
    /// <summary>
    /// Holds one instance of each conference component and bridges Outlook and ribbon callbacks to
    /// them. Its fields stay null until InitConferenceModule has run.
    /// </summary>
    internal class ConferenceModule
    {
        /// <summary>
        /// Prepended to most logger messages written by this class so an entry can be traced to its
        /// method, as in "&lt;prefix&gt;.InitConferenceModule &lt;exception&gt;".
        /// </summary>
        public const string LogPrefix   = "AddinOutlookApp.Conference.ConferenceModule";

        /// <summary>
        /// Central owner of conference state. It is built around the meeting service and passed to
        /// the calendar watchdog, so ribbon handlers, inspector events and the watchdog all act on
        /// the same conferences.
        /// </summary>
        ConferenceManager                               m_conferenceManager;

        /// <summary>
        /// Receives the manager in its constructor; this class only creates it and disposes it.
        /// </summary>
        OutlookCalendarWatchDog                         m_outlookCalendarWatchDog;
        /// <summary>
        /// Used only while scanning the explorer selection, where each received meeting item is
        /// handed to it.
        /// </summary>
        TransportMessageHeadersToUserProperties         m_smtpheaderToUserProps;
        /// <summary>
        /// Server-facing service. Initialize is awaited before the other components are built,
        /// while Authenticate runs separately in ConnectToServer.
        /// </summary>
        MeetingService                                  m_meetingService;

        /// <summary>
        /// Builds the recipient list used to pre-fill a new conference in GetPredefinedRecipients.
        /// </summary>
        ConferenceItemBuilder.ConferenceItemBuilder     m_conferenceItemBuilder;


        const int WM_USER = 0x400;
        /// <summary>
        /// Message id compared in CurrentInstance_OnSendMessage; a message with this id routed
        /// through the add-in triggers focusing the To field.
        /// </summary>
        public static int WM_CONFERENCE_SET_FOCUS
        {
            get { return 3028; }
        }

        /// <summary>
        /// Window class and control id that identify the To field inside an inspector window; both
        /// are passed unchanged to the handle lookup in SetFocusToToField.
        /// </summary>
        const string ToFieldClassName = "RichEdit20WPT";
        const int ToFieldControlID  = 0x100A;
        #region Win32 helper functions

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)] 
        static extern int SetFocus(IntPtr hWnd);

        #endregion

        /// <summary>
        /// Construction order matters: the meeting service is initialized before the manager
        /// receives it, and the manager exists before the watchdog that wraps it. Each component's
        /// debug and error events are re-raised through this module's events with null-conditional
        /// invokes, so nothing fails when no one listens. Any exception is logged and swallowed,
        /// which can leave later fields null. The OnSendMessage subscription is the last step, so
        /// it exists only when every earlier step succeeded.
        /// </summary>
        internal async System.Threading.Tasks.Task InitConferenceModule()
        {
            try
            {
                AddinModule.CurrentInstance.AttachEventsToConferenceControls();

                DeletedConferenceCollection.Out_Log_Error += (string x) => Out_Log_Error?.Invoke(x);

                m_meetingService = new MeetingService();
                await m_meetingService.Initialize();        

                m_smtpheaderToUserProps  = new TransportMessageHeadersToUserProperties();
                m_smtpheaderToUserProps.OutLogDebug += (string x) => Out_Log_Debug?.Invoke(x);
                m_smtpheaderToUserProps.OutLogError += (string x) => Out_Log_Error?.Invoke(x);

                m_conferenceManager = new ConferenceManager(m_meetingService);
                m_conferenceManager.OutLogDebug += (string x) => Out_Log_Debug?.Invoke(x);
                m_conferenceManager.OutLogError += (string x) => Out_Log_Error?.Invoke(x);

                m_outlookCalendarWatchDog = new OutlookCalendarWatchDog(m_conferenceManager);
                m_outlookCalendarWatchDog.OutLogDebug += (string x) => Out_Log_Debug?.Invoke(x);
                m_outlookCalendarWatchDog.OutLogError += (string x) => Out_Log_Error?.Invoke(x);

                m_conferenceItemBuilder = new ConferenceItemBuilder.ConferenceItemBuilder();
                m_conferenceItemBuilder.Out_Log_Debug += (string x) => Out_Log_Debug?.Invoke(x);
                m_conferenceItemBuilder.Out_Log_Error += (string x) => Out_Log_Error?.Invoke(x);

                AddinModule.CurrentInstance.OnSendMessage += CurrentInstance_OnSendMessage;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.InitConferenceModule {e}");
            }
        }

        /// <summary>
        /// Authenticates only when InitConferenceModule got as far as creating the meeting service;
        /// otherwise it completes without doing anything.
        /// </summary>
        internal async System.Threading.Tasks.Task ConnectToServer()
        {
            if (m_meetingService != null)
            {
                await m_meetingService.Authenticate();
            }
        }

        /// <summary>
        /// Delegates to the meeting service, so InitConferenceModule must have created it first.
        /// </summary>
        internal bool IsAuthenticated()
        {
            return m_meetingService.IsAuthenticated();
        }

        /// <summary>
        /// Receives every message the add-in routes through OnSendMessage; all ids other than
        /// WM_CONFERENCE_SET_FOCUS are ignored.
        /// </summary>
        void CurrentInstance_OnSendMessage(object sender, AddinExpress.MSO.ADXSendMessageEventArgs e)
        {
            if (e.Message == ConferenceModule.WM_CONFERENCE_SET_FOCUS)
            {
                SetFocusToToField();
            }
        }

        /// <summary>
        /// The active inspector's window handle is handed to GetControlHwnd together with the To
        /// field's class name and control id, and each handle it reports back gets Win32 focus.
        /// Lookup errors are shown to the user in a message box, while exceptions thrown here are
        /// only logged.
        /// </summary>
        void SetFocusToToField()
        {
            try
            {
                var getControlHwnd = new AddInOutlookApp.UM.MailItems.Fax.UpdateCoverPage.GetControlHwnd();
                getControlHwnd.Out_Log_Error += (string x) => MsgBox.ShowError(x);
                getControlHwnd.Out_Hwnd_2_WndClassName += (CALBERELTuple<IntPtr, string> hwnd_2_WndClsName) => SetFocus(hwnd_2_WndClsName.Component1);

                Extensions4Inspector.Get_WindowHandle(AddinModule.CurrentInstance.OutlookApp.ActiveInspector(), (IntPtr x) => getControlHwnd.In_Execute(x, ToFieldClassName, ToFieldControlID, ""));
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.SetFocusToToField {e}");
            }
        }

        #region Ribbon Conferences Calendar

        /// <summary>
        /// Starts a conference pre-filled with recipients. This guard reads the Atlas client
        /// connection state, not the meeting service authentication used by the other buttons, and
        /// shows the same no-connection error.
        /// </summary>
        internal void CalendarExplorerNewConferenceBtn_Click(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                if (CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.State != CALBEREL.Atlas.Connection.ATConnectionState.Connected)
                {
                    MessageBox.Show($"{ResX.Err_User_NoServerConnection} {AddInOutlookApp.ResX.Err_Technical_NoServerConnection1}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // May be null when the builder fails; the manager then receives the same null that
                // the blank button passes.
                var preselectedRecipients = GetPredefinedRecipients();
                m_conferenceManager.CreateNewAsync(preselectedRecipients);
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CalendarExplorerNewConferenceBtn_Click {e}");
            }
        }

        /// <summary>
        /// Opens an empty conference, gated on the meeting service being authenticated.
        /// </summary>
        internal async void CalendarExplorerNewConferenceBlankBtn_Click(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                if (!m_conferenceManager.MeetingService.IsAuthenticated())
                {
                    MessageBox.Show($"{ResX.Err_User_NoServerConnection} {AddInOutlookApp.ResX.Err_Technical_NoServerConnection1}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                m_conferenceManager.CreateNewAsync(null);
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CalendarExplorerNewConferenceBlankBtn_Click {e}");
            }
        }

        /// <summary>
        /// Maps each recipient e-mail from the builder to false. Returns null when Build reports
        /// failure or when anything throws. For example, a second recipient with the same e-mail
        /// makes Dictionary.Add throw, and the catch turns that into a logged null.
        /// </summary>
        private Dictionary<string, bool> GetPredefinedRecipients()
        {
            try
            {
                var preselectedRecipients = new Dictionary<string, bool>();

                var xsDnRecipients = new List<XsDnRecipient>();
                // The builder reports its list through the callback. If Build returns true without
                // calling it, the initial empty list stays and the result is an empty dictionary.
                if (!m_conferenceItemBuilder.Build(true, (List<XsDnRecipient> x) => xsDnRecipients = x))
                {
                    return null;
                }

                foreach (var item in xsDnRecipients)
                {
                    preselectedRecipients.Add(item.EMail, false);
                }

                return preselectedRecipients;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetPredefinedRecipients {e}");
            }

            return null;
        }

        #endregion

        #region Ribbon Conferences Appointment

        /// <summary>
        /// The appointment is resolved before the authentication check and goes through
        /// GetOlAppointment's fallbacks, so it may come from another open inspector or the explorer
        /// selection, or be null.
        /// </summary>
        internal void AppointmentNewConferenceBtn_Click(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                AppointmentItem appointmentItem = GetOlAppointment(AddinModule.CurrentInstance.OutlookApp.ActiveInspector());

                if (!m_conferenceManager.MeetingService.IsAuthenticated())
                {
                    MessageBox.Show($"{ResX.Err_User_NoServerConnection} {AddInOutlookApp.ResX.Err_Technical_NoServerConnection1}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                m_conferenceManager.CreateFromAppointmentAsync(appointmentItem);
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.AppointmentNewConferenceBtn_Click {e}");
            }
        }

        /// <summary>
        /// Lets the ribbon callback start the async options flow without awaiting it.
        /// </summary>
        internal void AppointmentShowConferenceOptions_Click(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            ShowConferenceOptions(sender);
        }

        /// <summary>
        /// Shows the meeting options dialog only when the appointment is a conference known to the
        /// manager and the server names the signed-in user as its owner. The owner check ignores
        /// case, and an empty owner GUID never matches. Each failed condition simply returns, so a
        /// non-owner sees nothing.
        /// </summary>
        private async void ShowConferenceOptions(object sender)
        {
            AppointmentItem appointmentItem = GetOlAppointment(AddinModule.CurrentInstance.OutlookApp.ActiveInspector());
            if (appointmentItem == null)
            {
                return;
            }

            if (m_conferenceManager.TryGetByAppointment(appointmentItem, out Conference conference))
            {
                try
                {
                    var appointmentItemConferenceMeetingData = ConferenceMeetingDataHelper.ExtractFromAppointmentItem(appointmentItem);

                    // ConfigureAwait(true) resumes on the context that was current before the
                    // await, where appointmentItem was obtained.
                    var conferenceMeetingData = await m_conferenceManager.GetMeetingAsync(appointmentItemConferenceMeetingData).ConfigureAwait(true);

                    if (!string.IsNullOrEmpty(conferenceMeetingData.OwnerGuid) && String.Equals(conferenceMeetingData.OwnerGuid, m_conferenceManager.MeetingService.AuthenticatedUserGuid(), StringComparison.OrdinalIgnoreCase))
                    {
                        // CheckBeginInvokeOnUI runs the action directly when already on the UI
                        // thread and otherwise queues it to the UI dispatcher. The dialog is modal
                        // and disposed after it closes, and its failures are logged under their
                        // own message.
                        DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                        {
                            try
                            {
                                MeetingOptionsDialog meetingOptionsDialog = new MeetingOptionsDialog(conferenceMeetingData, appointmentItem);
                                meetingOptionsDialog.ShowDialog();
                                meetingOptionsDialog.SafeDispose();
                            }
                            catch (Exception e)
                            {
                                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.ShowConferenceOptions - Dialog error: {e}");
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.ShowConferenceOptions {e}");
                }
            }
        }

        /// <summary>
        /// Pass-through that lets callers outside this class reach the manager's update; the
        /// language flag is forwarded unchanged.
        /// </summary>
        internal async System.Threading.Tasks.Task<bool> UpdateConferenceAppointment(AppointmentItem appointmentItem, ConferenceMeetingData a_conferenceMeetingData, bool a_languageChanged)
        {
            return await m_conferenceManager.UpdateExistingConferenceAppointment(appointmentItem, a_conferenceMeetingData, a_languageChanged);
        }

        /// <summary>
        /// Outlook collections are 1-based, so selection[1] is the first selected item. Only the
        /// Selection wrapper is released; the returned appointment stays alive for the caller. A
        /// first item that is not an appointment yields null.
        /// </summary>
        private AppointmentItem GetAppointmentFromExplorerSelection()
        {
            Selection selection = null;

            try
            {
                selection = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer().Selection;
                if (selection.Count == 0)
                {
                    return null;
                }

                AppointmentItem appointmentItem = selection[1] as AppointmentItem;
                if (appointmentItem == null)
                {
                    return null;
                }

                return appointmentItem;
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { selection });
            }
        }

        #endregion

        internal void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
        }

        /// <summary>
        /// The first time a conference id is seen in a new inspector, it registers the conference
        /// with the manager and sets the ribbon buttons: New Conference hidden, Options shown only
        /// for the owner. A conference the manager already knows is left untouched here. Only
        /// non-conference items are released, because a conference item may have been handed to the
        /// manager. Errors are logged at INFO level.
        /// </summary>
        internal void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            try
            {
                AppointmentItem appointmentItem = GetOlAppointment(inspector);
                if (ConferenceHelper.IsConference(appointmentItem))
                {
                    // Keeps the same conference from being registered twice when its item is
                    // opened again.
                    if (!m_conferenceManager.ConferenceExists(ConferenceHelper.GetConferenceId(appointmentItem)))
                    {
                        m_conferenceManager.CreateFromExistingConference(appointmentItem);

                        AddinModule.CurrentInstance.HideNewConferenceButtonInOpenAppointment();
                        if (ConferenceHelper.IsOwner(appointmentItem, m_conferenceManager.MeetingService.AuthenticatedUserGuid()))
                        {
                            AddinModule.CurrentInstance.ShowConferenceOptionsButtonInOpenAppointment();
                        }
                        else
                        {
                            AddinModule.CurrentInstance.HideConferenceOptionsButtonInOpenAppointment();
                        }
                    }
                }
                else
                {
                    ReleaseComObjectSafe.Execute(new object[] { appointmentItem });
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.adxOutlookEvents_NewInspector {e}");
            }
        }

        /// <summary>
        /// An empty EntryID means the appointment was never saved, so a new conference closed
        /// unsaved is deleted on the server by its id. Afterwards, when the active explorer shows
        /// the default calendar and has a selection, the item is removed from that selection.
        /// </summary>
        internal async void adxOutlookEvents_InspectorClose(object sender, object inspector, string folderName)
        {
            try
            {

                AppointmentItem appointmentItem = TryGetAppointmentFromInspector(inspector);
                // Non-conference items are released in the else branch; conference items stay
                // unreleased because the code below still uses them.
                if (ConferenceHelper.IsConference(appointmentItem))
                {
                    if (string.IsNullOrEmpty(appointmentItem.EntryID))
                    {//-> inspector closed without saving -->  conference deletion
                        AddinModule.CurrentInstance.DI.GetLogger().INFO($"AddinOutlookApp.Conference.ConferenceModule.adxOutlookEvents_InspectorClose - new conference was closed unsaved --> delete conference");
                        await m_conferenceManager.DeleteConference(ConferenceHelper.GetConferenceId(appointmentItem)).ConfigureAwait(false);
                    }

                    // -> is  conference closed --> check selection of conference item 
                    Explorer explorer = null;
                    Selection selection = null;
                    MAPIFolder currentFolder = null;
                    // Fetched before the try so the finally can release it together with the
                    // explorer objects.
                    MAPIFolder managedCalendarFolder = AddinModule.CurrentInstance.OutlookApp.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                    try
                    {
                        if (managedCalendarFolder != null)
                        {
                            explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                            if (explorer != null)
                            {
                                selection = explorer.Selection;
                                currentFolder = explorer.CurrentFolder;

                                // Only the default calendar qualifies, compared by EntryID with
                                // ordinal comparison; an empty selection skips
                                // RemoveFromSelection.
                                if (selection.Count > 0 && String.Equals(currentFolder.EntryID, managedCalendarFolder.EntryID, StringComparison.Ordinal))
                                {
                                    explorer.RemoveFromSelection(appointmentItem);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // All four COM wrappers are released whether or not the calendar check
                        // ran; appointmentItem itself is not released on this path.
                        ReleaseComObjectSafe.Execute(new object[] { currentFolder, selection, explorer, managedCalendarFolder });
                    }
                }
                else
                {
                    ReleaseComObjectSafe.Execute(new object[] { appointmentItem });
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.adxOutlookEvents_InspectorClose {e}");
            }
        }

        /// <summary>
        /// Sets the ribbon for the inspector that gained focus. For a conference, New Conference is
        /// hidden and Options is shown only for the owner; any other item hides Options and shows
        /// New Conference. Nothing here keeps the appointment, so it is released after the buttons
        /// are set.
        /// </summary>
        internal void adxOutlookEvents_InspectorActivate(object sender, object inspector, string folderName)
        {
            try
            {
                AppointmentItem appointmentItem = GetOlAppointment(inspector);

                if (ConferenceHelper.IsConference(appointmentItem))
                {
                    AddinModule.CurrentInstance.HideNewConferenceButtonInOpenAppointment();

                    if (ConferenceHelper.IsOwner(appointmentItem, m_conferenceManager.MeetingService.AuthenticatedUserGuid()))
                    {
                        AddinModule.CurrentInstance.ShowConferenceOptionsButtonInOpenAppointment();
                    }
                    else
                    {
                        AddinModule.CurrentInstance.HideConferenceOptionsButtonInOpenAppointment();
                    }
                }
                else
                {
                    AddinModule.CurrentInstance.HideConferenceOptionsButtonInOpenAppointment();
                    AddinModule.CurrentInstance.ShowNewConferenceButtonInOpenAppointment();
                }

                ReleaseComObjectSafe.Execute(new object[] { appointmentItem });
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.adxOutlookEvents_InspectorActivate {e}");
            }
        }


        /// <summary>
        /// Combines the ids of selected conferences with those open in inspectors. Selected ids are
        /// added as they come, duplicates included, while inspector ids are added only if not yet
        /// present. For selected [X, X] and inspectors [X, Y] the result is [X, X, Y].
        /// </summary>
        private List<string> GetConferenceIdsFromAllSelectedOrOpenedConferences(List<AppointmentItem> selectedConferenceOlAppointments)
        {
            List<string> conferenceIds = new List<string>();

            selectedConferenceOlAppointments.ForEach(olAppointment =>
            {
                conferenceIds.Add(ConferenceHelper.GetConferenceId(olAppointment));
            });

            GetConferenceIdsFromConferencesOpenedInInspectors().ForEach(conferenceId =>
            {
                if (!conferenceIds.Contains(conferenceId))
                {
                    conferenceIds.Add(conferenceId);
                }
            });

            return conferenceIds;
        }

        /// <summary>
        /// Walks every open inspector, starting at index 1, and collects the conference id of each
        /// one showing a conference appointment. A failing inspector is logged at INFO and skipped.
        /// Each inspector and its item are released after its turn, so the returned ids hold no COM
        /// references.
        /// </summary>
        private List<string> GetConferenceIdsFromConferencesOpenedInInspectors()
        {
            Inspectors openedInspectors = null;
            List<string> conferenceIds = new List<string>();
            try
            {
                openedInspectors = AddinModule.CurrentInstance.OutlookApp.Inspectors;

                for (int i = 1; i <= openedInspectors.Count; i++)
                {
                    Inspector inspector = null;
                    object currentItem = null;
                    try
                    {
                        inspector = openedInspectors[i];
                        currentItem = inspector.CurrentItem;

                        AppointmentItem appointmentItem = currentItem as AppointmentItem;
                        if (appointmentItem != null && ConferenceHelper.IsConference(appointmentItem))
                        {
                            conferenceIds.Add(ConferenceHelper.GetConferenceId(appointmentItem));
                        }
                    }
                    catch (Exception e)
                    {
                        AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.GetConferenceIdsFromConferencesOpenedInInspectors {e}");
                    }
                    finally
                    {
                        ReleaseComObjectSafe.Execute(new object[] { inspector, currentItem });
                    }
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { openedInspectors });
            }

            return conferenceIds;
        }

        /// <summary>
        /// True as soon as the sequence has one element; the items themselves are not inspected.
        /// </summary>
        private bool IsAnyConferenceSelected(IEnumerable<AppointmentItem> olAppointments)
        {
            return olAppointments.Any();
        }

        /// <summary>
        /// True when no conference is selected, or when no selected conference has the given
        /// EntryID. For selected EntryIDs {A, B}, entryId C gives true and entryId A gives false.
        /// </summary>
        private bool ConferenceIsNotSelectedInExplorer(string entryId)
        {
            List<AppointmentItem> selectedItems = GetSelectedConferenceAppointments();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return true;
            }

            var result = selectedItems.All(olAppointment => olAppointment.EntryID != entryId);

            ATMarshalHelper.ReleaseComObjectSafe(new object[] { selectedItems });

            return result;
        }

        /// <summary>
        /// Returns the conference appointments in the active explorer's selection. The list is
        /// empty when there is no explorer or when the current folder is Sent Items, Deleted Items
        /// or Outbox; after an error it holds whatever was collected so far. The folder checks
        /// return true when they fail, so an unreadable folder also yields an empty list.
        /// Conference appointments are kept unreleased for the caller, and every other item is
        /// released in the inner finally. Received meeting items get their transport headers copied
        /// to user properties during the scan.
        /// </summary>
        private List<AppointmentItem> GetSelectedConferenceAppointments()
        {
            Explorer activeExplorer = null;
            Selection selection = null;
            List<AppointmentItem> conferenceAppointments = new List<AppointmentItem>();
            try
            {
                activeExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (activeExplorer == null)
                {
                    return conferenceAppointments;
                }

                if (Is_Sent_Folder(activeExplorer) || Is_DeletedItems_Folder(activeExplorer) || IsOutboxFolder(activeExplorer))
                {
                    return conferenceAppointments;
                }

                selection = activeExplorer.Selection;
                for (int i = 1; i <= selection.Count; i++)
                {
                    // Selection indices are 1-based, so the loop runs from 1 to Count inclusive.
                    object item = selection[i];
                    bool itemOk = false;
                    try
                    {
                        AppointmentItem appointmentItem = item as AppointmentItem;
                        MeetingItem receivedMeetingItem = item as MeetingItem;

                        if (appointmentItem != null && ConferenceHelper.IsConference(appointmentItem))
                        {
                            conferenceAppointments.Add(appointmentItem);
                            itemOk = true;
                        }

                        if (receivedMeetingItem != null)
                        {
                            m_smtpheaderToUserProps.TryTransportMessageHeadersToUserProperties(receivedMeetingItem, false);
                        }
                    }
                    finally
                    {
                        if (!itemOk)
                        {
                            ReleaseComObjectSafe.Execute(new object[] { item });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetSelectedConferenceAppointments {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { selection, activeExplorer });
            }

            return conferenceAppointments;
        }

        /// <summary>
        /// Compares the explorer's folder with the session's default Outbox by EntryID. The result
        /// starts as true, so a failure to read either folder counts as Outbox and makes callers
        /// skip the folder.
        /// </summary>
        private bool IsOutboxFolder(Explorer a_olExplorer)
        {
            MAPIFolder currentFolder = null;
            MAPIFolder outboxFolder = null;
            NameSpace mapiNamespace = null;
            bool isOutbox = true;

            try
            {
                currentFolder = a_olExplorer.CurrentFolder;
                mapiNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                outboxFolder = mapiNamespace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);

                isOutbox = currentFolder.EntryID == outboxFolder.EntryID;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.IsOutboxFolder {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { currentFolder, outboxFolder, mapiNamespace });
            }

            return isOutbox;
        }

        /// <summary>
        /// Makes the same EntryID comparison against the default Sent Items folder, again
        /// defaulting to true when the folders cannot be read.
        /// </summary>
        private bool Is_Sent_Folder(Explorer a_olExplorer)
        {
            MAPIFolder currentFolder = null;
            MAPIFolder SentFolder = null;
            NameSpace mapiNamespace = null;
            bool is_DeleteItems_Folder = true;

            try
            {
                currentFolder = a_olExplorer.CurrentFolder;
                mapiNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                SentFolder = mapiNamespace.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);

                is_DeleteItems_Folder = currentFolder.EntryID == SentFolder.EntryID;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Is_Sent_Folder {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { currentFolder, SentFolder, mapiNamespace });
            }

            return is_DeleteItems_Folder;
        }

        /// <summary>
        /// Makes the same EntryID comparison against the default Deleted Items folder; the true
        /// default treats an unreadable folder as Deleted Items.
        /// </summary>
        private bool Is_DeletedItems_Folder(Explorer a_olExplorer)
        {
            MAPIFolder currentFolder = null;
            MAPIFolder DeletedItemsFolder = null;
            NameSpace mapiNamespace = null;
            bool is_DeleteItems_Folder = true;

            try
            {
                currentFolder = a_olExplorer.CurrentFolder;
                mapiNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                DeletedItemsFolder = mapiNamespace.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);

                is_DeleteItems_Folder = currentFolder.EntryID == DeletedItemsFolder.EntryID;
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Is_DeletedItems_Folder {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[] { currentFolder, DeletedItemsFolder, mapiNamespace });
            }

            return is_DeleteItems_Folder;
        }

        /// <summary>
        /// Tries each source in order: the given inspector, the active inspector, each open
        /// inspector from index 1, then the first item of the active explorer selection. The first
        /// appointment found wins, so when the given inspector holds none, the result can belong to
        /// another window. Failures of single inspectors are ignored, a failure elsewhere is logged
        /// at INFO, and null means no source held an appointment.
        /// </summary>
        private AppointmentItem GetOlAppointment(object inspector)
        {
            AppointmentItem olAppointment = TryGetAppointmentFromInspector(inspector);
            if (olAppointment != null)
            {
                return olAppointment;
            }

            try
            {
                Inspector activeInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                olAppointment = TryGetAppointmentFromInspector(activeInspector);
                if (olAppointment != null)
                {
                    return olAppointment;
                }

                Inspectors inspectors = AddinModule.CurrentInstance.OutlookApp.Inspectors;
                if (inspectors != null)
                {
                    for (int i = 1; i <= inspectors.Count; i++)
                    {
                        try
                        {
                            olAppointment = TryGetAppointmentFromInspector(inspectors[i]);
                            if (olAppointment != null)
                            {
                                return olAppointment;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                Explorer explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (explorer?.Selection != null && explorer.Selection.Count > 0)
                {
                    object item = explorer.Selection[1];
                    if (item is AppointmentItem appointmentItem)
                    {
                        return appointmentItem;
                    }
                    ATMarshalHelper.ReleaseComObjectSafe(new object[] { item });
                }
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.GetOlAppointment fallback failed: {e}");
            }

            return null;
        }

        /// <summary>
        /// Returns the inspector's current item when it is an appointment. Anything else, including
        /// an argument that is not an Inspector, yields null, and a current item that is not an
        /// appointment is released first. InvalidComObjectException, raised when the wrapper's COM
        /// object was already released, counts as no appointment and is not logged.
        /// </summary>
        private AppointmentItem TryGetAppointmentFromInspector(object inspector)
        {
            if (inspector == null)
            {
                return null;
            }

            try
            {
                if (!(inspector is Inspector outlookInspector))
                {
                    return null;
                }

                object currentItem = outlookInspector.CurrentItem;

                if (currentItem is AppointmentItem appointmentItem)
                {
                    return appointmentItem;
                }
                ATMarshalHelper.ReleaseComObjectSafe(new object[] { currentItem });
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.TryGetAppointmentFromInspector {e}");
            }

            return null;
        }

        /// <summary>
        /// Re-raise the debug and error messages of the components wired up in
        /// InitConferenceModule.
        /// </summary>
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        /// <summary>
        /// Raised with true at the end of DisposeConferenceModule, only when every teardown step
        /// succeeded.
        /// </summary>
        public event Action<bool> OutModuleDisposed;

        /// <summary>
        /// Tears down in a fixed order: the meeting service first, then the send-message hook, the
        /// watchdog, the ribbon control events and finally the manager. The first exception stops
        /// the sequence and is logged, so later components stay alive and OutModuleDisposed is not
        /// raised.
        /// </summary>
        internal void DisposeConferenceModule()
        {
            try
            {
                m_meetingService.DeInitialize();

                AddinModule.CurrentInstance.OnSendMessage -= CurrentInstance_OnSendMessage;
                m_outlookCalendarWatchDog.Dispose();

                AddinModule.CurrentInstance.DetachEventsToConferenceControls();

                m_conferenceManager.Dispose();

                OutModuleDisposed?.Invoke(true);
            }
            catch (Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.DisposeConferenceModule {e}");
            }
        }

    }
}

/*
 * Implements the provider's application-menu commands and its team-panel label commands. Most
 * Execute methods read optional arguments from the IATCommandData bag, do their work inside a
 * try/catch that logs and swallows errors, and return an already completed task. Companion
 * predicates such as IsVideoTutorialVisible or IsUserAnalyticsTeamleader decide whether an entry
 * is offered. The meeting commands drive the mail client through late-bound COM calls on a
 * background task. The three label commands share one read-modify-write cycle: load the persisted
 * item positions of a group, change the list, and write the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Unity;

using GalaSoft.MvvmLight.Messaging;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider :
        IXPCommandProvider<XPContact>,
        IXPCommandProvider<XPJournalEntry>,
        IXPCommandProvider<XPCMember>,
        IXPCommandProvider<XPConversation>,
        IXPCommandProvider<Tuple<XPContact, string>>,
        IXPCommandProvider<string>,
        IXPCommandProvider<CLSGroup>,
        IXPCommandProvider<XPEmptyContext>,
        IXPCommandProvider<XPJournalToast>,
        IXPCommandProvider<XPFederationContactRequest>,
        IXPCommandProvider<Label>,
        IXPCommandProvider<XPCToast>,
        IXPCommandProvider<IEnumerable<XPContact>>,
        IDisposable
    {
        /// <summary>
        /// Opens the tutorials page in the default browser through Process.Start, with the parsed
        /// product version of the running assembly as the utm_content query value. Any failure is
        /// only logged, and the returned task still reports true.
        /// </summary>
        private static Task ExecuteVideoTutorials(IATCommandData a_data)
        {
            try
            {
                string productVersion = string.Empty;
                string videoUrl = string.Empty;
                string platform;
                FileVersionInfo fileVersionInfos = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // The raw ProductVersion text from the file's version resource goes through
                // ParseProductVersion before it is placed in the query string.
                productVersion = ParseProductVersion(fileVersionInfos.ProductVersion);

                platform = fileVersionInfos.ProductMajorPart.ToString();
                Process.Start(string.Format("https://www.vendor.example/de/hilfe/xphone-connect-10/tutorials?utm_source=user&utm_campaign=onboarding&utm_medium=client&utm_content={0}", productVersion));
            }
            catch (Exception ex)
            {
                App.Logger.ERROR(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Offers the tutorials entry only for German. It returns false when the configuration
        /// component is missing, and false when master data names another language. The comparison
        /// ignores case, so "DE" also passes. When master data is null it returns true, so a
        /// configuration without master data still shows the entry.
        /// </summary>
        private static bool IsVideoTutorialVisible()
        {
            XPComponentConfiguration configuration = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();
            if (configuration == null)
            {
                return false;
            }
            if (configuration.MasterData != null)
            {
                if (string.Compare(configuration.MasterData.Language, "de", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    return false;
                }
            };
            return true;
        }

        /// <summary>
        /// Opens the documentation at App.DocumentationUrl for the topic given by the optional
        /// "HelpId" entry. When the caller supplies no such entry, the fixed fallback topic 176 is
        /// used instead.
        /// </summary>
        private static Task ExecuteHelp(IATCommandData a_data)
        {
            try
            {
                int helpId;
                if (!a_data.GetCommandData<int>("HelpId", out helpId))
                {
                    helpId = 176;
                }
                DocumentationHelper.Open(App.DocumentationUrl, helpId);
            }
            catch (Exception ex)
            {
                App.Logger.ERROR(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Public entry point for closing the client from any thread. On the UI thread it returns
        /// the real shutdown task, so the caller can await it. From another thread it queues the
        /// shutdown on the dispatcher and returns a completed task at once, so that caller does not
        /// wait for the shutdown to finish. When there is no dispatcher, nothing is shut down and a
        /// completed task is returned.
        /// </summary>
        public static Task ExecuteApplicationClose()
        {
            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher != null)
            {
                if (dispatcher.CheckAccess())
                {
                    return ExecuteApplicationClose(null);
                }

                // The lambda cannot await, so the shutdown task started on the UI thread is handed
                // to ATCSServices.Forget instead.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => ATCSServices.Forget(ExecuteApplicationClose(null))));
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Command-bound overload: it ignores its data and awaits
        /// ShutdownClientAndDisableAppbarMode on the master view model.
        /// </summary>
        private static async Task ExecuteApplicationClose(IATCommandData a_data)
        {  
            await MasterViewModel.Instance.ShutdownClientAndDisableAppbarMode();
        }

        /// <summary>
        /// Opens an empty SMS dialog. Errors are written only at trace level and are not shown to
        /// the user; the fax command below follows the same pattern.
        /// </summary>
        private static Task ExecuteNewSms(IATCommandData a_data)
        {
            try
            {
                UmExternalTool.OpenEmptySmsDialog();
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        private static Task ExecuteNewFax(IATCommandData a_data)
        {
            try
            {
                UmExternalTool.OpenEmptyFaxDialog();
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Opens the analytics site only when an analytics URL is configured. The ticket appended
        /// as the query string depends on the login mode. For Atlas logins it is the Base64 of the
        /// UTF-16 bytes of the username, a newline and the password string's hash code, then
        /// URL-escaped. For other modes it is the Base64 of the fixed text "SSPI".
        /// </summary>
        private static Task ExecuteOpenAnalyticsWebsite(IATCommandData a_data)
        {
            try
            {
                if (IsUserAnalyticsTeamleader())
                {
                    string url;
                    if (App.ClientConnector.ClientLoginData.LoginMode == ATClientLoginMode.Atlas)
                    {
                        string username = App.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername;
                        int passwordHash = App.ClientConnector.ClientLoginData.Password.GetHashCode();
                        // Base64 output can contain '+', '/' and '='. EscapeDataString turns these
                        // into %2B, %2F and %3D so the ticket survives as a query value.
                        string base64TicketEncoded = Uri.EscapeDataString(
                            Convert.ToBase64String(
                            System.Text.Encoding.Unicode.GetBytes(username + "\n" + passwordHash.ToString())));
                        // The URL has the form "<UrlAnalytics>?<ticket>", with the ticket as the
                        // whole query string rather than a named parameter.
                        url = string.Format("{0}?{1}", App.Configuration.CommonServer.UrlAnalytics, base64TicketEncoded);
                    }
                    else
                    {
                        string base64TicketEncoded = Convert.ToBase64String(
                            System.Text.Encoding.Unicode.GetBytes(@"SSPI"));
                        url = string.Format("{0}?{1}", App.Configuration.CommonServer.UrlAnalytics, base64TicketEncoded);
                    }
                    if (!string.IsNullOrEmpty(url))
                    {
                        Process.Start(url);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// No role is checked here. The result is true exactly when CommonServer.UrlAnalytics is
        /// non-empty, which is the same condition ExecuteOpenAnalyticsWebsite tests before it
        /// builds a URL.
        /// </summary>
        private static bool IsUserAnalyticsTeamleader()
        {
            bool isVisible = false;
            if (!string.IsNullOrEmpty(App.Configuration.CommonServer.UrlAnalytics))
            {
                isVisible = true;
            }
            return isVisible;
        }

        /// <summary>
        /// Returns true only when the contact's call-center queue lists a user marked IsSelf. A
        /// null at any step of the chain (info, queue, container or user list) makes the whole
        /// expression null, and the result is then false.
        /// </summary>
        private static bool IsShowQueueDetailsVisible(XPContact a_contact, IATCommandData a_atCommandData)
        {
            if (a_contact.CallCenterInfo?.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the application controller to start the team panel. It does so only while the team
        /// list reports itself available, so the command does nothing if it is invoked while the
        /// list is unavailable.
        /// </summary>
        private static Task ExecuteStartTeamPanel(IATCommandData a_data)
        {
            try
            {
                if (IsUserAllowedToStartTeamPanel())
                {
                    App.ApplicationController.Send(null, ApplicationControllerState.StartTeamPanel, true);
                }
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        private static bool IsUserAllowedToStartTeamPanel()
        {
            return App.Contacts.TeamList.IsAvailable();
        }

        /// <summary>
        /// When Outlook is running, a background task gets the Outlook application through its
        /// ProgID. Late-bound reflection calls then walk COMAddins to the add-in item named
        /// AddinOutlookApp.AddInModule, take its Object, and invoke the add-in's meeting method on
        /// it. Otherwise the user gets a notification asking them to start Outlook.
        /// </summary>
        private static Task ExecuteCreateOutlookMeeting(IATCommandData a_data)
        {
            try
            {
                if (!IsOutlookNotRunning())
                {
                    Task.Factory.StartNew(() =>
                    {
                        //Erzeugen einer Instanz von Outlook
                        object outlookApp = Activator.CreateInstance(Type.GetTypeFromProgID(ProgIdOutlook));
                        object addinsObject = outlookApp.GetType().InvokeMember("COMAddins", BindingFlags.GetProperty, null, outlookApp, null);
                        object item = addinsObject.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, addinsObject, new object[] { "AddinOutlookApp.AddInModule" });
                        object Object = item.GetType().InvokeMember("Object", BindingFlags.GetProperty, null, item, null);
                        Object.GetType().InvokeMember(
                          "CreateXphoneMeeting", BindingFlags.InvokeMethod, null, Object, null);
                    });
                }
                else
                {
                    // The resource text is sent with the MessengerToken.NotificationMessage token,
                    // the same channel the Notes command uses for its messages.
                    Messenger.Default.Send(Properties.Resource.Principal_StartOutlookApp, MessengerToken.NotificationMessage);
                }
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only posts the PrepareOffice365Meeting view-controller message from a thread-pool task.
        /// Recipients registered with the messenger do the actual work.
        /// </summary>
        private static Task ExecuteCreateOffice365Meeting(IATCommandData a_data)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    Messenger.Default.Send(ViewControllerMessages.ViewControllerMessage.PrepareOffice365Meeting());
                });
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns false unconditionally, as does CanShowExecuteCreateNotesMeeting below.
        /// </summary>
        private static bool CanShowExecuteCreateOffice365Meeting()
        {
            return false;
        }

        private static bool CanShowExecuteCreateNotesMeeting()
        {
            return false;
        }

        /// <summary>
        /// Ruft einen Lotus Agent auf, der ein Standard Notes Dialog erzeugt.
        /// </summary>
        private static Task ExecuteCreateNotesMeeting(IATCommandData a_data)
        {
            try
            {
                // Runs only while Notes is running; otherwise the user is asked to start it. The
                // background task opens the inbox view by URL and waits 500 ms. It then creates a
                // session from the Notes ProgID and reads MailServer and MailFile from the Notes
                // environment to open the mail database. Finally it fetches the named agent and
                // runs it.
                if (IsNotesRunning())
                {
                    // Shared between the task body and its catch block. It is set just before
                    // throwing when GetAgent returns null, so the catch can pick the "not found"
                    // notification instead of the generic "repeat" one.
                    bool notesAgentNotFound = false;
                    Task.Factory.StartNew(() =>
                    {
                        string notesAgentName = "(XP \\ New XPhone Meeting Mail)";

                        notesAgentNotFound = false;

                        object notesSession = null;
                        object notesDb = null;
                        object notesAgent = null;
                        // This inner try/catch is the one that reports failures. Exceptions inside
                        // the StartNew task never reach the outer catch, which covers only the
                        // scheduling of the task.
                        try
                        {
                            string url = @"Notes:///0000000000000E00/($Inbox)?OpenView";
                            App.Logger.TRACE("Start process: " + url);
                            Process.Start(url);
                            // A fixed half-second pause between launching the inbox view and
                            // creating the COM session. The code waits for no signal that the
                            // client is ready.
                            Thread.Sleep(500);

                            Type notesType = Type.GetTypeFromProgID(ProgIdNotes);

                            App.Logger.TRACE("Create NotesSession");
                            notesSession = Activator.CreateInstance(notesType);
                            if (notesSession == null)
                            {
                                throw new Exception("Cannot create NotesSession object.");
                            }

                            App.Logger.TRACE("Get mail database location");
                            string notesDbServer = Convert.ToString(notesType.InvokeMember("GetEnvironmentString", BindingFlags.InvokeMethod, null, notesSession, new object[] { "MailServer", true }));
                            string notesDbFilename = Convert.ToString(notesType.InvokeMember("GetEnvironmentString", BindingFlags.InvokeMethod, null, notesSession, new object[] { "MailFile", true }));

                            App.Logger.TRACE("Open mail database. Server: '" + notesDbServer + "'. FileName: '" + notesDbFilename + "'.");

                            notesDb = notesSession.GetType().InvokeMember(
                                "GetDatabase", BindingFlags.InvokeMethod, null,
                                notesSession, new object[] { notesDbServer, notesDbFilename, false });

                            // A null database here, or a null agent below, is turned into an
                            // exception. This way every failure path ends in the same catch, with
                            // a log entry and a user notification.
                            if (notesDb == null)
                            {
                                throw new Exception("Cannot open mail database. Server: '" + notesDbServer + "'. FileName: '" + notesDbFilename + "'.");
                            }
                            string notesDbTitle = Convert.ToString(notesDb.GetType().InvokeMember("Title", BindingFlags.GetProperty, null, notesDb, null));
                            App.Logger.TRACE("Mail database opened. Server: '" + notesDbServer + "'. FileName: '" + notesDbFilename + "'. Title: '" + notesDbTitle + "'");

                            App.Logger.TRACE("Get agent '" + notesAgentName + "' from mail database");
                            notesAgent = notesDb.GetType().InvokeMember(
                                "GetAgent", BindingFlags.InvokeMethod, null,
                                notesDb, new object[] { notesAgentName });
                            if (notesAgent == null)
                            {
                                notesAgentNotFound = true;
                                throw new Exception("Cannot get agent '" + notesAgentName + "' from mail database. Server: '" + notesDbServer + "'. FileName: '" + notesDbFilename + "'. Title: '" + notesDbTitle + "'");
                            }

                            // Logging.
                            bool isEnabled = Convert.ToBoolean(notesAgent.GetType().InvokeMember("IsEnabled", BindingFlags.GetProperty, null, notesAgent, null));
                            bool isPublic = Convert.ToBoolean(notesAgent.GetType().InvokeMember("IsPublic", BindingFlags.GetProperty, null, notesAgent, null));
                            bool isActivatable = Convert.ToBoolean(notesAgent.GetType().InvokeMember("IsActivatable", BindingFlags.GetProperty, null, notesAgent, null));
                            string name = Convert.ToString(notesAgent.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, notesAgent, null));
                            int trigger = Convert.ToInt32(notesAgent.GetType().InvokeMember("Trigger", BindingFlags.GetProperty, null, notesAgent, null));
                            int target = Convert.ToInt32(notesAgent.GetType().InvokeMember("Target", BindingFlags.GetProperty, null, notesAgent, null));
                            // The agent properties are read only for logging. A trigger other than
                            // 4 or a target other than 8 produces just a warning, and the agent is
                            // still run.
                            if (trigger != 4)
                            {
                                App.Logger.WARNING("Wrong trigger of notes agent '" + notesAgentName + "'. Trigger should be TRIGGER_MANUAL (4) - 'Auswahl in der Agentenliste'");
                            }
                            if (target != 8)
                            {
                                App.Logger.WARNING("Wrong target of notes agent '" + notesAgentName + "'. Target should be TARGET_RUN_ONCE (8) means 'None' - 'Ziel: Keine'");
                            }
                            App.Logger.TRACE(string.Format("Start agent '{0}' / '{1}', isEnabled={2}, isPublic={3}, isActivatable={4}, trigger={5}, target={6}", notesAgentName, name, isEnabled, isPublic, isActivatable, trigger, target));

                            notesAgent.GetType().InvokeMember("Run", BindingFlags.InvokeMethod, null, notesAgent, new object[] { });
                            App.Logger.TRACE("Agent '" + notesAgentName + "' successfully started");
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message and one level of inner exception are
                            // logged, with no stack trace.
                            App.Logger.WARNING("Could not start notes agent '" + notesAgentName + "'. Exception: " + ex.Message);
                            if (ex.InnerException != null)
                            {
                                App.Logger.WARNING("InnerException: " + ex.InnerException.Message);
                            }
                            if (notesAgentNotFound)
                            {
                                Messenger.Default.Send(Properties.Resource.Principal_CannotStartNotesAgent_NotFound, MessengerToken.NotificationMessage);
                            }
                            else
                            {
                                Messenger.Default.Send(Properties.Resource.Principal_CannotStartNotesAgent_Repeat, MessengerToken.NotificationMessage);
                            }
                        }
                        finally
                        {
                            // Lotus leaves a dead notes.exe running after our XPhone connector has closed if we don't
                            // release the Notes Com objects. So do it here no matter what.
                            try
                            {
                                // The objects are released in reverse order of creation: agent,
                                // then database, then session. Each is checked for null because a
                                // failure may have stopped the task before it was assigned. Errors
                                // from releasing are swallowed so the cleanup cannot throw out of
                                // the task.
                                if (notesAgent != null)
                                {
                                    Marshal.ReleaseComObject(notesAgent);
                                }
                                if (notesDb != null)
                                {
                                    Marshal.ReleaseComObject(notesDb);
                                }
                                if (notesSession != null)
                                {
                                    Marshal.ReleaseComObject(notesSession);
                                }
                            }
                            catch (Exception)
                            {
                                //swallow exception
                            }
                        }
                    });
                }
                else
                {
                    Messenger.Default.Send(Properties.Resource.Principal_StartNotesApp, MessengerToken.NotificationMessage);
                }
            }
            catch (Exception ex)
            {
                App.Logger.TRACE(ex);
            }
            return Task.FromResult(true);
        }

        private static Task ExecuteUserConfiguration(IATCommandData a_data)
        {
            // Opens the configuration view through the application controller without touching the
            // command data, and completes at once.
            App.ApplicationController.Send(null, ApplicationControllerState.OpenConfiguration);
            return Task.FromResult(true);
        }


        /// <summary>
        /// Opens the contact presence dialog through the application controller. It passes the
        /// contact, a presence object created for the contact's URI, and the owner window from
        /// "CommandOwnerWindow", which is null when that entry is absent.
        /// </summary>
        private static Task ExecuteSetContactPresence(XPContact a_contact, IATCommandData a_data)
        {
            a_data.GetCommandData("CommandOwnerWindow", out Window ownerWindow);
            App.ApplicationController.Send(null, ApplicationControllerState.OpenContactPresenceInfo, Tuple.Create(a_contact, App.Presence.Create(a_contact.Uri, true), ownerWindow));
            return null;
        }

        /// <summary>
        /// The label's Tag is expected to be a Tuple of position, label id, group Guid and flag.
        /// For a Tag of any other type both values come out null, and the method changes nothing.
        /// </summary>
        private static Task ExecuteTeamPanelLabelRename(Label a_label, IATCommandData a_data)
        {
            string labelId = (a_label.Tag as Tuple<Point, string, Guid, bool>)?.Item2;
            Guid? clsGroupGuid = (a_label.Tag as Tuple<Point, string, Guid, bool>)?.Item3;

            if (clsGroupGuid != null && clsGroupGuid != Guid.Empty && !string.IsNullOrEmpty(labelId))
            {
                // Positions are loaded and saved under the key pair (Guid.Empty, group Guid). All
                // three label commands use this same pair, so they read and write the same
                // collection.
                List<TeamPanelItemPositionData> persistedItemPositionList = ReadPersistedItemPositionCollection(Guid.Empty, clsGroupGuid.Value);

                // Only the first entry whose ContactId equals the label id is renamed. The rename
                // happens only when a non-empty "LabelName" entry is supplied.
                TeamPanelItemPositionData itemData = persistedItemPositionList.Where(a_x => a_x.ContactId.Equals(labelId)).FirstOrDefault();
                if (a_data.GetCommandData("LabelName", out string newContactDisplayName))
                {
                    if (itemData != null && !string.IsNullOrEmpty(newContactDisplayName))
                    {
                        itemData.DisplayName = newContactDisplayName;
                    }
                };

                // The list is written back in every case, so a missing entry or a missing name
                // still rewrites the file with unchanged content.
                SaveItemPositionCollectionToFile(persistedItemPositionList, Guid.Empty, clsGroupGuid.Value);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Uses the same Tag check as rename. RemoveAll drops every entry with that id, so
        /// duplicates disappear together, and an unknown id just rewrites the list unchanged.
        /// </summary>
        private static Task ExecuteTeamPanelLabelDelete(Label a_label, IATCommandData a_data)
        {
            string labelId = (a_label.Tag as Tuple<Point, string, Guid, bool>)?.Item2;
            Guid? clsGroupGuid = (a_label.Tag as Tuple<Point, string, Guid, bool>)?.Item3;
            if (clsGroupGuid != null && clsGroupGuid != Guid.Empty && !string.IsNullOrEmpty(labelId))
            {
                List<TeamPanelItemPositionData> persistedItemPositionList = ReadPersistedItemPositionCollection(Guid.Empty, clsGroupGuid.Value);

                persistedItemPositionList.RemoveAll(a_x => a_x.ContactId.Equals(labelId));

                SaveItemPositionCollectionToFile(persistedItemPositionList, Guid.Empty, clsGroupGuid.Value);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Adds a label from the "LabelAdd" tuple of text, group and position. Without that entry
        /// it returns false and touches no file.
        /// </summary>
        private static Task ExecuteTeamPanelLabelAdd(Label a_label, IATCommandData a_data)
        {
            a_data.GetCommandData("LabelAdd", out Tuple<string, CLSGroup, Point> labelData);
            if (labelData == null)
            {
                return Task.FromResult(false);
            }
            // labelData.Item2 must be non-null, because its Id selects the group collection that
            // is read here and written back below.
            List<TeamPanelItemPositionData> persistedItemPositionList = ReadPersistedItemPositionCollection(Guid.Empty, labelData.Item2.Id);

            TeamPanelItemPositionData newItem = new TeamPanelItemPositionData();
            if (!string.IsNullOrEmpty(labelData.Item1))
            {
                newItem.DisplayName = labelData.Item1;
                newItem.ClsGroupGuid = labelData.Item2.Id;
                newItem.ItemPosition = labelData.Item3;
                // A fresh Guid string serves as the label's ContactId, so the new label never
                // collides with existing ids. Rename and delete later find it by this id through
                // the Tag's second item.
                newItem.ContactId = Guid.NewGuid().ToString();
                newItem.IsLabel = true;
                newItem.Animate = true;
            }
            persistedItemPositionList.Add(newItem);

            SaveItemPositionCollectionToFile(persistedItemPositionList, Guid.Empty, labelData.Item2.Id);

            return Task.FromResult(true);
        }
    }
}

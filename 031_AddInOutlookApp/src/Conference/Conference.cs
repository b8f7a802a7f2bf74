/*
 * Links one Outlook appointment to a conference meeting on the server, reached through an
 * IConferenceManager. Static factories build an instance in three ways: a brand-new appointment,
 * an existing appointment turned into a conference, or an appointment that already holds a
 * conference. Each of these fills ConferenceMeetingDataObject, reads or writes the x-c4b user
 * properties, and hooks the Outlook Write, Send, BeforeDelete and Close events, so that later
 * saves, sends and deletes reach the server. A separate static update path wraps the caller's
 * appointment briefly and attaches no events. Server calls from the event handlers run on the
 * thread pool, and COM writes are sent back to the UI thread. Dispose detaches the handlers,
 * releases the COM appointment and disposes the semaphore.
 */
using AddinExpress.MSO;
using AddInOutlookApp.Conference;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using CALBEREL.XPhone.Commander.Api;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AddinModule = AddinOutlookApp.AddinModule;

namespace AddinOutlookApp.Conference
{
    internal partial class Conference : IDisposable
    {
        #region Private members

        /// <summary>
        /// Set once in the constructor; supplies MeetingService for creation and the Get, Update
        /// and Release meeting calls used by the factories and event handlers.
        /// </summary>
        private readonly IConferenceManager m_conferenceManager;
        /// <summary>
        /// The COM appointment this instance wraps; the event handlers read it, and Dispose
        /// releases it and sets it to null.
        /// </summary>
        private AppointmentItem m_olAppointmentItem;

        #endregion Private members

        #region Public Properties

        /// <summary>
        /// Server-side meeting data; the creation factories set it before CreateNew or
        /// CreateFromAppointment runs, while CreateFromExistingConference sets it only after its
        /// events are already attached, so it is null until then.
        /// </summary>
        internal ConferenceMeetingData ConferenceMeetingDataObject { get; set; }

      /// <summary>
      /// Set from the data object when a conference is created, or from the x-c4bconferenceguid
      /// user property when attaching to an existing one; the Send handler compares against it and
      /// BeforeDelete releases the conference by it.
      /// </summary>
      public string MeetingGuid { get; private set; }

        public string OwnerGuid { get; private set; }

        /// <summary>
        /// On the creation paths it takes the XphoneSettings language text and falls back to
        /// ConferenceMeetingDataObject.Language when that text is null or empty;
        /// SetConferenceLanguage overwrites it with no fallback.
        /// </summary>
        public string Language { get; set; }

        #endregion Public Properties

        #region Constructor, Destructor and Initializationf

       /// <summary>
       /// Initial and maximum count of 1, so only one Write-handler background task at a time reads
       /// and updates the meeting on the server.
       /// </summary>
       private readonly SemaphoreSlim m_savedSemaphore = new SemaphoreSlim(1, 1);

      /// <summary>
      /// Private, so instances come only from the static factories, which set m_olAppointmentItem
      /// right after construction.
      /// </summary>
      private Conference(IConferenceManager a_conferenceManager)
        {
            m_conferenceManager = a_conferenceManager;
            m_disposed = false;
        }

        #region Dispose pattern

        /// <summary>
        /// Guards Dispose so a second call, or the finalizer after an explicit Dispose, does
        /// nothing.
        /// </summary>
        private bool m_disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

      /// <summary>
      /// a_disposing is not checked, so explicit disposal and the finalizer run the same detach and
      /// release steps.
      /// </summary>
      private void Dispose(bool a_disposing)
        {
            if (m_disposed) return;

            // Detaching comes before the release because each detach casts m_olAppointmentItem;
            // every detach swallows its own exceptions, so one failure does not stop the release
            // below.
            DetachFromEventBeforeDelete();
            DetachFromEventClose();
            DetachToEventSave();
            DetachToEventSend();

            ReleaseComObjectSafe.Execute(m_olAppointmentItem);
            m_olAppointmentItem = null;
            m_savedSemaphore.Dispose();

            m_disposed = true;
        }

        ~Conference()
        {
            Dispose(false);
        }

        #endregion Dispose pattern

        #endregion Constructor, Destructor and Initialization

        /// <summary>
        /// Prefix for the error log lines written by this class.
        /// </summary>
        internal const string LogPrefix = "Conference";

      /// <summary>
      /// Order matters: create the appointment, save it first when on behalf, ask the server for a
      /// planned meeting, build the data object, then CreateNew. A null server reply throws to the
      /// caller before CreateNew runs, whereas CreateNew logs its own failures, so a result can
      /// still be returned for a partly set up conference.
      /// </summary>
      public static async Task<CreateConferenceResult> CreateNewMeetingAsync(IConferenceManager a_conferenceManager, Dictionary<string, bool> a_predefinedRecipients, bool a_isOnBehalf)
        {
            // Create new outlook appointment
            var conference = new Conference(a_conferenceManager);
            // CreateAppointment returns an unsaved appointment from either the current on-behalf
            // calendar or the default calendar.
            conference.m_olAppointmentItem = conference.CreateAppointment();
            // Save conference
            if (a_isOnBehalf)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO("Conference.CreateNewAsync - Creating and saving new Conference On Behalf");
                conference.m_olAppointmentItem.Save(); // Save- before we need the OriginalEntryId
            }

            // Create new meeting on server
            var plannedMeetingReply = await a_conferenceManager.MeetingService.CreatePlannedMeeting().ContinueWithThreadPool();
            // A null reply stops creation here, so ConferenceMeetingDataHelper.CreateNew never
            // receives a null reply.
            if (plannedMeetingReply == null)
                throw new Exception("MeetingService.CreatePlannedMeeting => plannedMeetingReply is null");
            // Create new meeting data object
            conference.ConferenceMeetingDataObject = ConferenceMeetingDataHelper.CreateNew(conference.m_olAppointmentItem, plannedMeetingReply, conference.m_conferenceManager.MeetingService.AuthenticatedUserGuid(), a_predefinedRecipients);
            // Save 
            conference.CreateNew(a_predefinedRecipients);
            // Return as result object, so communicationsService could wait for task completion with very fast starts (two consecutive clicks)

            return new CreateConferenceResult(conference);
        }

        /// <summary>
        /// Create new conference.
        /// </summary>
      private void CreateNew(Dictionary<string, bool> a_predefinedRecipients)
        {
            // Failures are logged and not rethrown, and every step after the failing one is
            // skipped; if ResolveAll throws, for example, no event handlers get attached.
            try
            {
                // Convert the new object to a "real" meeting, because otherwise most of the settings don't work
                ConvertToMeeting();

                // Assign recipients
                if (a_predefinedRecipients != null && a_predefinedRecipients.Count > 0)
                {
                    // Only the keys are added as recipients here; the bool values were already
                    // passed to ConferenceMeetingDataHelper.CreateNew.
                    foreach (var recipient in a_predefinedRecipients)
                    {
                        m_olAppointmentItem.Recipients.Add(recipient.Key);
                    }
                }

                // Runs even when no recipients were added.
                m_olAppointmentItem.Recipients.ResolveAll();

                // Show conference
                m_olAppointmentItem.Display(Type.Missing);

                // Assign fields
                AssignConferenceDataToOutlookAppointment();

                // Save conference data in user properties
                SaveConferenceDataInUserProperties();

                // Save creation values
                MeetingGuid = ConferenceMeetingDataObject.MeetingGuid;
                // Language example: an XphoneSettings language of "de" gives "de"; a null
                // XphoneSettings or Language gives ConferenceMeetingDataObject.Language.
                OwnerGuid = ConferenceMeetingDataObject.OwnerGuid;
                var langObj = ConferenceMeetingDataObject.XphoneSettings?.Language?.ToString();
                Language = string.IsNullOrEmpty(langObj) ? ConferenceMeetingDataObject.Language : langObj;

                // Attach to event close
                AttachToEventSave();
                AttachToEventSend();
                AttachToEventBeforeDelete(); // because of blue background
                AttachToEventClose(); // because of locked meeting

                // Set focus to meeting properties window
                AddinModule.CurrentInstance.SendMessage(ConferenceModule.WM_CONFERENCE_SET_FOCUS);
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CreateNew {ex}");
            }
        }

        /// <summary>
        /// Creates the appointment in the explorer's current folder only when that folder is on
        /// behalf and holds appointments; otherwise it uses the default calendar of the MAPI
        /// namespace.
        /// </summary>
        private AppointmentItem CreateAppointment()
        {
            NameSpace nameSpace = null;
            MAPIFolder calendar = null;
            Items calendarItems = null;
            try
            {
                nameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");

                var explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                // With no active explorer, the default calendar is used directly.
                if (explorer is not null)
                {
                    var curFolder = explorer.CurrentFolder;
                    var type = curFolder.DefaultItemType;
                    // Both conditions are required; an on-behalf folder of another item type still
                    // falls back to the default calendar.
                    if (ConferenceManager.IsOnBehalf(curFolder) && type == OlItemType.olAppointmentItem)
                        calendar = curFolder;
                    else
                        calendar = nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                }
                else
                    calendar = nameSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                calendarItems = calendar.Items;
                // The as cast yields null if Add returns anything other than an AppointmentItem.
                return calendarItems.Add(OlItemType.olAppointmentItem) as AppointmentItem;
            }
            finally
            {
                // The intermediate COM objects are released even when Add throws; the returned
                // appointment is not in this list and stays alive for the caller.
                ReleaseComObjectSafe.Execute(calendarItems, calendar, nameSpace);
            }
        }

        /// <summary>
        /// Get all data from the conference settings  object to assign them to the outlook appointment
        /// </summary>
        private void AssignConferenceDataToOutlookAppointment(bool? a_languageChanged = default)
        {
            // The previous ResX culture is kept and restored after the catch, so it is restored
            // after an exception too.
            var oldCulture = ResX.Culture;
            try
            {
                // Set to meeting relevant culture info for date/time and whole text
                ResX.Culture = new CultureInfo(ConferenceMeetingDataObject.Language);

                // Set start- und end date/time
                SetStartEndTime();

                // A null flag (creation paths) or true rewrites location and body; false updates
                // only the start and end times, so UpdateConferenceAppointment with
                // a_languageChanged false keeps the current body.
                if (!a_languageChanged.HasValue || a_languageChanged.Value)
                {
                    // Set location and body
                    ConferenceContentHelper.SetLocationAndBody(ConferenceMeetingDataObject, m_olAppointmentItem);
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.AssignConferenceDataToOutlookAppointment {ex}");
            }

            ResX.Culture = oldCulture;
        }
        
        /// <summary>
        /// Copies the planned times from the form settings onto the appointment, except for
        /// recurring items.
        /// </summary>
        private void SetStartEndTime()
        {
            // Recurring means, meeting has more appointments, the calendar shows only the first one
            if (m_olAppointmentItem.IsRecurring)
                return;

            // Planned times are Unix milliseconds; for example, 3600000 becomes one hour after the
            // Unix epoch, at offset zero.
            var startTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(ConferenceMeetingDataObject.FormSettings.PlannedStartTime);
            var endTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(ConferenceMeetingDataObject.FormSettings.PlannedEndTime);

            // DateTime of a zero-offset DateTimeOffset holds the UTC clock time, which matches the
            // UTC-based StartUTC and EndUTC properties.
            m_olAppointmentItem.StartUTC = startTimeOffset.DateTime;
            m_olAppointmentItem.EndUTC = endTimeOffset.DateTime;
        }

        /// <summary>
        /// Works like CreateNewMeetingAsync but wraps the caller's appointment. Events are attached
        /// here after CreateFromAppointment, which has no try/catch, so any failure there
        /// propagates to the caller and leaves the events unattached.
        /// </summary>
        public static async Task<CreateConferenceResult> CreateNewMeetingFromAppointmentAsync(IConferenceManager a_conferenceManager, AppointmentItem a_olAppointment, bool a_isOnBehalf)
        {
            var conference = new Conference(a_conferenceManager)
            {
                m_olAppointmentItem = a_olAppointment
            };
            // Save conference
            if (a_isOnBehalf)
            {
                AddinModule.CurrentInstance.DI.GetLogger().INFO("Conference.CreateFromAppointmentAsync Creating and saving new Conference (from AppointmentItem) On Behalf");
                a_olAppointment.Save(); // Save- before we need the OriginalEntryId
            }

            // Create new meeting on server
            var plannedMeetingReply = await a_conferenceManager.MeetingService.CreatePlannedMeeting().ContinueWithThreadPool();
            // A null reply throws before any data object or property is written.
            if (plannedMeetingReply == null)
                throw new Exception("MeetingService.CreatePlannedMeeting => plannedMeetingReply is null");
            // Create new meeting data object
            conference.ConferenceMeetingDataObject = ConferenceMeetingDataHelper.CreateFromExistingAppointment(a_olAppointment, plannedMeetingReply, conference.m_conferenceManager.MeetingService.AuthenticatedUserGuid());
            // Save 
            conference.CreateFromAppointment();

            // Attach to event close
            conference.AttachToEventSave();
            conference.AttachToEventSend();
            conference.AttachToEventBeforeDelete(); // because of blue background
            conference.AttachToEventClose(); // because of locked meeting
            // Return as result object, so communicationsService could wait for task completion with very fast starts (two consecutive clicks)
            return new CreateConferenceResult(conference);
        }

        /// <summary>
        /// Unlike CreateNew, it adds no recipients and does not display the item, which stays as
        /// the caller opened it.
        /// </summary>
        private void CreateFromAppointment()
        {
            // Convert the new object to a "real" meeting, because otherwise most of the settings don't work
            ConvertToMeeting();

            // Assign fields
            AssignConferenceDataToOutlookAppointment();

            // Save conference data in user properties
            SaveConferenceDataInUserProperties();

            // Save creation values
            MeetingGuid = ConferenceMeetingDataObject.MeetingGuid;
            OwnerGuid = ConferenceMeetingDataObject.OwnerGuid;
            var langObj = ConferenceMeetingDataObject.XphoneSettings?.Language?.ToString();
            Language = string.IsNullOrEmpty(langObj) ? ConferenceMeetingDataObject.Language : langObj;

            // Set focus to meeting properties window
            AddinModule.CurrentInstance.SendMessage(ConferenceModule.WM_CONFERENCE_SET_FOCUS);
        }

        /// <summary>
        /// Creates a conference object for an existing conference appointment
        /// </summary>
        public static async Task<Conference> CreateFromExistingConference(IConferenceManager a_conferenceManager, AppointmentItem a_olAppointment)
        {
            // Events are attached and the GUIDs are read from user properties synchronously,
            // before the server lookup is awaited, so the handlers are live while
            // ConferenceMeetingDataObject is still null.
            var conference = new Conference(a_conferenceManager)
            {
                m_olAppointmentItem = a_olAppointment
            };

            conference.CreateFromExistingConference();

            // The data read back from the appointment is the lookup key for fetching the current
            // server copy.
            var localMeetingData = ConferenceMeetingDataHelper.ExtractFromAppointmentItem(a_olAppointment);
            conference.ConferenceMeetingDataObject = await a_conferenceManager.GetMeetingAsync(localMeetingData);
            return conference;
        }

        /// <summary>
        /// Reads back the three values that SaveConferenceDataInUserProperties wrote when the
        /// conference was created.
        /// </summary>
        private void CreateFromExistingConference()
        {
            // Attach to event close
            AttachToEventSave();
            AttachToEventSend();
            AttachToEventBeforeDelete(); // because of blue background
            AttachToEventClose(); // because of locked meeting

            // Save creation values
            MeetingGuid = ConferenceHelper.GetUserPropertyValue(m_olAppointmentItem, "x-c4bconferenceguid");
            Language = ConferenceHelper.GetUserPropertyValue(m_olAppointmentItem, "x-c4bconferencetextlanguage");
            OwnerGuid = ConferenceHelper.GetUserPropertyValue(m_olAppointmentItem, "x-c4bconferenceownerguid");
        }

        /// <summary>
        /// Builds a short-lived instance over the caller's appointment and attaches no events.
        /// Suppressing finalization keeps the finalizer from ever running Dispose, which would
        /// release the caller's appointment COM object.
        /// </summary>
        public static async Task<bool> UpdateConferenceAppointment(IConferenceManager a_conferenceManager, AppointmentItem a_appointmentItem, ConferenceMeetingData a_conferenceMeetingData, bool a_languageChanged)
        {
            var conference = new Conference(a_conferenceManager)
            {
                m_olAppointmentItem = a_appointmentItem
            };
            GC.SuppressFinalize(conference);
            return await conference.UpdateConferenceAppointment(a_conferenceMeetingData, a_languageChanged);
        }

        /// <summary>
        /// Returns false if the server update fails or anything throws; the Outlook item changes
        /// only after the server accepts the update.
        /// </summary>
        private async Task<bool> UpdateConferenceAppointment(ConferenceMeetingData a_conferenceMeetingData, bool a_languageChanged)
        {
            try
            {
                ConferenceMeetingDataObject = a_conferenceMeetingData;
                // The server's activation flag follows whether the meeting has already been sent,
                // as read from the appointment.
                a_conferenceMeetingData.IsActivated = MeetingHasSent(m_olAppointmentItem);
                var meetingUpdated = await m_conferenceManager.UpdateMeetingAsync(a_conferenceMeetingData);
                if (!meetingUpdated)
                    return false;

                AssignConferenceDataToOutlookAppointment(a_languageChanged);
                SaveConferenceDataInUserProperties();
                // Runs after the user properties are saved, and leaves Language null when
                // XphoneSettings or its Language is null.
                SetConferenceLanguage();
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.UpdateConferenceAppointment {ex}");
                return false;
            }

            return true;
        }

        private void SetConferenceLanguage()
        {
          Language = ConferenceMeetingDataObject.XphoneSettings?.Language?.ToString();
        }

        /// <summary>
        /// Calls TrySetOriginalEntryId, then writes the four x-c4b properties. On
        /// UnauthorizedAccessException it retries only the property writes once; an exception from
        /// that retry leaves the catch block and reaches the caller after the finally releases the
        /// properties. Other exceptions are only logged.
        /// </summary>
        private void SaveConferenceDataInUserProperties()
        {
            UserProperties userProperties = null;

            try
            {
                ConferenceHelper.TrySetOriginalEntryId(m_olAppointmentItem);

                userProperties = m_olAppointmentItem.UserProperties;

                var ownerGuid = ConferenceMeetingDataObject.OwnerGuid;
                // This true marker is what the Send handler checks to recognize a conference
                // meeting item.
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bisconference", true);
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferenceguid", ConferenceMeetingDataObject.MeetingGuid.ToString());
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferenceownerguid", ownerGuid);
                // The language value may be null when XphoneSettings or its Language is null.
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferencetextlanguage", ConferenceMeetingDataObject.XphoneSettings?.Language?.ToString());
            }
            catch (UnauthorizedAccessException uae)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.SaveConferenceDataInUserProperties {uae}");
                AddinModule.CurrentInstance.DI.GetLogger().WARNING("Conference.SaveConferenceDataInUserProperties the first time didn't work, try again once before giving up");
                var ownerGuid = ConferenceMeetingDataObject.OwnerGuid;
                userProperties = m_olAppointmentItem.UserProperties;
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bisconference", true);
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferenceguid", ConferenceMeetingDataObject.MeetingGuid.ToString());
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferenceownerguid", ownerGuid);
                ConferenceHelper.AddUserProperty(userProperties, "x-c4bconferencetextlanguage", ConferenceMeetingDataObject.XphoneSettings?.Language?.ToString());
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.SaveConferenceDataInUserProperties {ex}");    
            }
            finally
            {
                // Runs on every path, including the rethrow from the retry.
                ATMarshalHelper.ReleaseComObjectSafe(userProperties);
            }
        }

        #region Outlook events

        /// <summary>
        /// Detaching first means repeated attach calls never register the handler twice; the other
        /// three Attach methods follow the same pattern.
        /// </summary>
        private void AttachToEventSend()
        {
            // Attach to send event
            DetachToEventSend();
            // Out_ItemSend belongs to the add-in module and is raised for every item sent, so the
            // handler filters by item type and by the conference GUID.
            AddinModule.CurrentInstance.Out_ItemSend += _olAppointmentItem_Send;
        }

        private void DetachToEventSend()
        {
            try
            {
                // Removing a handler that is not attached does nothing for a C# event; the empty
                // catch swallows any other failure.
                AddinModule.CurrentInstance.Out_ItemSend -= _olAppointmentItem_Send;
            }
            catch { }
        }

        private void AttachToEventSave()
        {
            DetachToEventSave();
            ((ItemEvents_10_Event)m_olAppointmentItem).Write += _olAppointmentItem_Saved;
        }

        private void DetachToEventSave()
        {
            try
            {
                ((ItemEvents_10_Event)m_olAppointmentItem).Write -= _olAppointmentItem_Saved;
            }
            catch { }
        }

        private void AttachToEventBeforeDelete()
        {
            DetachFromEventBeforeDelete();
            ((ItemEvents_10_Event)m_olAppointmentItem).BeforeDelete += _olAppointmentItem_BeforeDelete;
        }

        private void DetachFromEventBeforeDelete()
        {
            try
            {
                ((ItemEvents_10_Event)m_olAppointmentItem).BeforeDelete -= _olAppointmentItem_BeforeDelete;
            }
            catch { }
        }

        private void AttachToEventClose()
        {
            DetachFromEventClose();
            ((ItemEvents_10_Event)m_olAppointmentItem).Close += _olAppointmentItem_Close;
        }

        private void DetachFromEventClose()
        {
            try
            {
                ((ItemEvents_10_Event)m_olAppointmentItem).Close -= _olAppointmentItem_Close;
            }
            catch { }
        }

        /// <summary>
        /// Runs only when the item has unsaved changes. The server work is handed to the thread
        /// pool, and a_cancel is never set, so Outlook's save goes ahead without waiting.
        /// </summary>
        private void _olAppointmentItem_Saved(ref bool a_cancel)
        {
            try
            {
                if (!m_olAppointmentItem.Saved)
                {
                    Task.Run(async () =>
                    {
                        // Overlapping saves queue here, and each task releases the semaphore in
                        // its finally block.
                        await m_savedSemaphore.WaitAsync();
                        try
                        {
                            // An item with no EntryID has never been stored, so there is nothing
                            // to sync yet.
                            var entryId = m_olAppointmentItem?.EntryID;
                            if (string.IsNullOrEmpty(entryId))
                                return;

                            // The meeting status is read before the awaits, so the branch below
                            // uses the status at save time.
                            var oldMeetingStatus = m_olAppointmentItem?.MeetingStatus;

                            var isCopy = ConferenceHelper.IsConferenceCopied(m_olAppointmentItem);
                            var isSent = MeetingHasSent(m_olAppointmentItem);

                            var localMeetingData = ConferenceMeetingDataHelper.ExtractFromAppointmentItem(m_olAppointmentItem);
                            var meetingData = await m_conferenceManager.GetMeetingAsync(localMeetingData).ContinueWithThreadPool();
                            if (meetingData == null)
                                return;

                            // A canceled meeting is queued for server deletion under its EntryID,
                            // unless it is a copy; copies only log a warning.
                            if (oldMeetingStatus == OlMeetingStatus.olMeetingCanceled)
                            {
                                if (isCopy)
                                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("Conference._olAppointmentItem_Saved - copied meeting was canceled. Meeting will not be removed from database.");
                                else
                                    DeletedConferenceCollection.Add(entryId, meetingData);
                            }
                            else
                            {
                                meetingData.IsActivated = isSent;
                                // A false result throws, which the catch below logs; the semaphore
                                // is still released.
                                var success = await m_conferenceManager.UpdateMeetingAsync(meetingData).ContinueWithThreadPool(true);
                                if (!success)
                                    throw new Exception("Update Meeting failed!");
                                // Writing the COM properties is sent back to the UI thread, and
                                // its failures are logged inside that delegate.
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    try
                                    {
                                        ConferenceHelper.TrySetOriginalEntryId(m_olAppointmentItem);
                                        ConferenceHelper.SetConferenceValidAndActive(m_olAppointmentItem);
                                    }
                                    catch (Exception ex)
                                    {
                                        AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Saved - COM write error: {ex}");
                                    }
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Saved {ex}");
                        }
                        finally
                        {
                            m_savedSemaphore.Release();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Saved {ex}");
            }
        }

        /// <summary>
        /// Reads a boolean MAPI named property through the PropertyAccessor; any failure, such as a
        /// missing property, is treated as not sent.
        /// </summary>
        private bool MeetingHasSent(AppointmentItem a_appointmentItem)
        {
            try
            {
                return (bool)a_appointmentItem.PropertyAccessor.GetProperty(
                  "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B");
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// a_cancel is left unchanged, so the delete goes ahead. The data is captured first with
        /// the stored GUIDs, queued for server deletion unless the item has no EntryID or is a
        /// copy, and then the conference is released from the manager.
        /// </summary>
        private void _olAppointmentItem_BeforeDelete(object a_item, ref bool a_cancel)
        {
            try
            {
                // Store essential information, this will be needed to delete conference.
                var meetingData = ConferenceMeetingDataHelper.GetFromExistingAppointment(m_olAppointmentItem, MeetingGuid, OwnerGuid);
                if (m_olAppointmentItem.EntryID != null)
                {
                    if (ConferenceHelper.IsConferenceCopied(m_olAppointmentItem))
                        AddinModule.CurrentInstance.DI.GetLogger().WARNING("Conference._olAppointmentItem_BeforeDelete - copied meeting was deleted from calendar. Meeting will not be removed from database.");
                    else
                        DeletedConferenceCollection.Add(m_olAppointmentItem.EntryID, meetingData);
                }
                // Reached even when EntryID is null, as long as nothing above threw.
                m_conferenceManager.ReleaseConference(MeetingGuid);
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_BeforeDelete {ex}");
            }
        }

        private void _olAppointmentItem_Close(ref bool a_cancel)
        {
        }
        #endregion Outlook events

        /// <summary>
        /// Handles only MeetingItems whose x-c4bisconference value is "true", compared without
        /// regard to case. It copies the four user properties into named MAPI string properties and
        /// saves the item. If the GUID matches this instance, a background task marks the meeting
        /// activated on the server and then valid and active in Outlook.
        /// </summary>
        private void _olAppointmentItem_Send(object a_sender, ADXOlItemSendEventArgs a_e)
        {
            UserProperties userProperties = null;
            PropertyAccessor meetingProperties = null;

            try
            {
                if (a_e.Item is not MeetingItem meetingItem) return;

                userProperties = meetingItem.UserProperties;

                var isConference = ConferenceHelper.GetUserPropertyValue(userProperties, "x-c4bisconference");
                if (!string.IsNullOrEmpty(isConference) && string.Equals(isConference, "true", StringComparison.OrdinalIgnoreCase))
                {
                    // We must copy the properties because of a bug in outlook.
                    // After sending changes, our properties disappear.
                    meetingProperties = meetingItem.PropertyAccessor;
                    meetingProperties.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-c4bisconference", isConference);
                    meetingProperties.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-c4bconferenceguid", ConferenceHelper.GetUserPropertyValue(userProperties, "x-c4bconferenceguid"));
                    meetingProperties.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-c4bconferenceownerguid", ConferenceHelper.GetUserPropertyValue(userProperties, "x-c4bconferenceownerguid"));
                    meetingProperties.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-c4bconferencetextlanguage", ConferenceHelper.GetUserPropertyValue(userProperties, "x-c4bconferencetextlanguage"));
                    meetingItem.Save();
                    // From now, we active the conference itself. This is only possible if we copy the conference.
                    if (string.Equals(ConferenceHelper.GetUserPropertyValue(userProperties, "x-c4bconferenceguid"), MeetingGuid, StringComparison.OrdinalIgnoreCase))
                    Task.Run(async () =>
                    {
                        try
                        {
                            var localMeetingData = ConferenceMeetingDataHelper.ExtractFromAppointmentItem(m_olAppointmentItem);
                            var meetingData = await m_conferenceManager.GetMeetingAsync(localMeetingData).ConfigureAwait(false);
                            if (meetingData == null) return;
                            meetingData.IsActivated = true;
                            // The update result is not checked here, unlike in the Write handler;
                            // the Outlook flags are set regardless.
                            await m_conferenceManager.UpdateMeetingAsync(meetingData).ConfigureAwait(false);
                            // Must run behind UI Thread
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                try
                                {
                                    ConferenceHelper.SetConferenceValidAndActive(m_olAppointmentItem);
                                }
                                catch (Exception ex)
                                {
                                    AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Send - COM write error: {ex}");
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Send {ex}");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}._olAppointmentItem_Send {ex}");
            }
            finally
            {
                // Both COM objects are released on every path, including the early return for
                // non-meeting items, where they are still null.
                ATMarshalHelper.ReleaseComObjectSafe(meetingProperties, userProperties);
            }
        }

        /// <summary>
        /// Shows the wrapped appointment's inspector.
        /// </summary>
        public void Display()
        {
            m_olAppointmentItem.Display(Type.Missing);
        }

        /// <summary>
        /// Setting olMeeting turns a plain appointment into a meeting request that has recipients.
        /// </summary>
        private void ConvertToMeeting()
        {
            m_olAppointmentItem.MeetingStatus = OlMeetingStatus.olMeeting;
        }

        /// <summary>
        /// Start phone call to the room number via Commander or the tel: protocol
        /// </summary>
        public void EnterConference()
        {
            // Both dial paths receive the room number exactly as read from the user property.
            var roomNr = ConferenceHelper.GetUserPropertyValue(m_olAppointmentItem, "x-c4broomnumber");
            // When Commander is installed the call is started without awaiting, and the tel:
            // fallback is skipped.
            if (CheckInstalledUMFeature.IsInstalledCommander)
            {
                InvokeCommanderAsTelHelper(roomNr); // don't wait for this.
                return;
            }

            InvokeTelHelper(roomNr);
        }

        /// <summary>
        /// async void, so exceptions cannot reach the caller; every failure, including the
        /// 10-second channel timeout, is caught and logged here.
        /// </summary>
        private async void InvokeCommanderAsTelHelper(string a_roomNr)
        {
            try
            {
                using (var commanderApi = new CommanderApiChannel(TimeSpan.FromSeconds(10)))
                {
                    ATUri uri = default;
                    // A room number that parses as an ATUri is passed as a URI; otherwise the raw
                    // string goes to Commander.
                    if (ATUri.TryParse(a_roomNr, out uri))
                        await commanderApi.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, uri).ContinueWithThreadPool();
                    else
                        await commanderApi.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, a_roomNr).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.InvokeCommanderAsTelHelper {ex}");
            }
        }

        private void InvokeTelHelper(string a_roomNr)
        {
            try
            {
                // For example, room number 1234 launches "tel:1234" through the shell's protocol
                // handler; any failure is swallowed silently.
                Process.Start("tel:" + a_roomNr);
            }
            catch (Exception) { }
        }
    }
}

/*
 * Subscribes to the add, change and remove events of the default Outlook calendar's Items
 * collection and keeps those subscriptions until Dispose. Outlook's ItemRemove event passes no
 * item, so the change handler captures the entry ID and conference data of the last changed
 * appointment into a lock-guarded pair of fields. The remove handler then takes that pair, looks
 * the item up again, and records it in DeletedConferenceCollection if it now sits in Deleted
 * Items. It then asks the conference manager to check that collection. UpdateMeeting syncs one
 * appointment with the database on a worker thread and marshals its COM writes back to the UI
 * thread.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using AddInOutlookApp.Conference;
using AddinOutlookApp;
using GalaSoft.MvvmLight.Threading;
using CALBEREL.Atlas;
using System.Threading.Tasks;
using Exception = System.Exception;

namespace AddInOutlookApp.Conference
{
    internal class OutlookCalendarWatchDog
    {
        public const string LogPrefix = "AddinOutlookApp.Conference.OutlookCalendarWatchDog";

        private readonly AddinOutlookApp.Conference.IConferenceManager m_conferenceManager;
        /// <summary>
        /// Kept for the watcher's whole lifetime so the three event subscriptions stay attached. It
        /// is released only in Dispose, after the handlers are removed.
        /// </summary>
        private readonly Items m_olCalendarItems;
        /// <summary>
        /// Guards the two fields below so the remove handler always reads and clears a matching
        /// entry ID and data pair.
        /// </summary>
        private readonly object m_lock = new object { };
        /// <summary>
        /// Entry ID of the most recently changed item. Empty means no removal candidate is pending.
        /// </summary>
        private string m_entryidOfchangedItem = string.Empty;
        /// <summary>
        /// Conference data of that item. It is null when the item is not a conference, so the
        /// remove handler ignores it.
        /// </summary>
        private ConferenceMeetingData m_conferenceDataOfchangedItem;
        private readonly Action<string> m_onManagerLogDebug;
        private readonly Action<string> m_onManagerLogError;


        /// <summary>
        /// Log output for subscribers. Every raise uses ?.Invoke, so nothing happens when no
        /// handler is attached.
        /// </summary>
        public event Action<string> OutLogError;
        public event Action<string> OutLogDebug;

        /// <summary>
        /// Watches the items of the default calendar until Dispose.
        /// </summary>
        public OutlookCalendarWatchDog(AddinOutlookApp.Conference.IConferenceManager a_conferenceManager)
        {
            m_conferenceManager = a_conferenceManager;

            NameSpace ns = null;
            MAPIFolder calendar = null;
            try
            {
                // The namespace and calendar folder are needed only to reach Items. An exception
                // here leaves the constructor after the finally block has run.
                ns = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                calendar = ns.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                m_olCalendarItems = calendar.Items;
                m_olCalendarItems.ItemAdd += _calendarItems_ItemAdd;
                m_olCalendarItems.ItemChange += _calendarItems_ItemChange;
                m_olCalendarItems.ItemRemove += _calendarItems_ItemRemove;
            }
            finally
            {
                // Releases the namespace and folder whether or not the subscriptions succeeded.
                // Only the Items collection is kept.
                ATMarshalHelper.ReleaseComObjectSafe(calendar, ns);
            }
        }

        public void Dispose()
        {
            if (m_olCalendarItems == null) return;

            // Handlers are removed before the Items object is released, so no event reaches a
            // released COM object.
            m_olCalendarItems.ItemAdd -= _calendarItems_ItemAdd;
            m_olCalendarItems.ItemChange -= _calendarItems_ItemChange;
            m_olCalendarItems.ItemRemove -= _calendarItems_ItemRemove;
            ATMarshalHelper.ReleaseComObjectSafe(m_olCalendarItems);
        }

        /// <summary>
        /// Declared async void, so every exception is caught inside rather than left to a caller.
        /// The work runs on a thread-pool thread via Task.Run.
        /// </summary>
        private async void UpdateMeeting(AppointmentItem a_appointmentItem)
        {
            try
            {
                await Task.Run(async () =>
                {
                    string entryId = a_appointmentItem?.EntryID;

                    // Unsaved items have no entry ID yet and are skipped.
                    if (string.IsNullOrEmpty(entryId)) return;

                    var meetingStatus = a_appointmentItem.MeetingStatus;
                    bool wasConferenceMeetingCopied = ConferenceHelper.IsConferenceCopied(a_appointmentItem);

                    ConferenceMeetingData conferenceMeetingData = ConferenceMeetingDataHelper.ExtractFromAppointmentItem(a_appointmentItem);

                    // The stored database record, not the data just extracted, is what gets queued
                    // or updated below.
                    ConferenceMeetingData conferenceMeetingDataFromDatabase = await m_conferenceManager.GetMeetingAsync(conferenceMeetingData).ConfigureAwait(false);

                    // A cancelled meeting is queued for deletion unless it is a copy, which is
                    // only logged so that the original's database entry survives.
                    if (meetingStatus == OlMeetingStatus.olMeetingCanceled)
                    {
                        if (wasConferenceMeetingCopied)
                        {
                            AddinModule.CurrentInstance.DI.GetLogger().WARNING("AddinOutlookApp.Conference.OutlookCalendarWatchDog._olAppointmentItem_Saved - copied meeting was canceled. Meeting will not be removed from database.");
                            return;
                        }

                        DeletedConferenceCollection.Add(entryId, conferenceMeetingDataFromDatabase);
                        return;
                    }

                    // Only meetings that are not cancelled reach the database update and the
                    // property writes.
                    await m_conferenceManager.UpdateMeetingAsync(conferenceMeetingDataFromDatabase).ConfigureAwait(false);

                    // The COM writes are posted to the UI thread. They run after the outer try has
                    // finished, so they carry their own catch.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        try
                        {
                            ConferenceHelper.TrySetOriginalEntryId(a_appointmentItem);
                            ConferenceHelper.SetConferenceValidAndActive(a_appointmentItem);
                        }
                        catch (Exception ex)
                        {
                            OutLogError?.Invoke($"{LogPrefix}.UpdateMeeting - COM write error: {ex}");
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix}.UpdateMeeting {ex}");
            }
        }

        private void _calendarItems_ItemAdd(object a_item)
        {
            try
            {
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix}._calendarItems_ItemAdd {ex}");
            }
        }

        /// <summary>
        /// Every change event overwrites the stored pair. A non-conference or unsaved item stores
        /// an empty ID and null data, clearing any earlier candidate.
        /// </summary>
        private void _calendarItems_ItemChange(object a_item)
        {
            UserProperties userProperties = null;
            string entryidOfchangedItem = string.Empty;
            ConferenceMeetingData conferenceDataOfchangedItem = null;

            try
            {
                if (a_item is AppointmentItem appointmentItem && !string.IsNullOrEmpty(appointmentItem.EntryID))
                {
                    userProperties = appointmentItem.UserProperties;
                    entryidOfchangedItem = appointmentItem.EntryID;

                    // All three conference properties must be present before conference data is
                    // built from the appointment.
                    if (ConferenceHelper.IsUserPropertyDefined(userProperties, "x-c4bisconference") &&
                        ConferenceHelper.IsUserPropertyDefined(userProperties, "x-c4bconferenceguid") &&
                        ConferenceHelper.IsUserPropertyDefined(userProperties, "x-c4bconferenceownerguid"))
                    {
                        string ownerGuid = ConferenceHelper.GetOwnerGuid(appointmentItem);
                        string conferenceId = ConferenceHelper.GetConferenceId(appointmentItem);

                        conferenceDataOfchangedItem = ConferenceMeetingDataHelper.GetFromExistingAppointment(appointmentItem, conferenceId, ownerGuid);
                    }

                    if (appointmentItem.ResponseStatus == OlResponseStatus.olResponseDeclined)
                    {
                        if (ConferenceHelper.IsUserPropertyDefined(userProperties, "x-c4bisconference") &&
                            ConferenceHelper.IsUserPropertyDefined(userProperties, "x-c4bconferenceguid"))
                        {
                            ConferenceHelper.IsConferenceCopied(appointmentItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix}._calendarItems_ItemChange {ex}");
            }
            finally
            {
                // Only the UserProperties object obtained here is released.
                ATMarshalHelper.ReleaseComObjectSafe(userProperties);
            }

            // Written after the try so the pair is stored even when an exception occurred. For
            // example, an exception after the entry ID was read but before the data was built
            // stores that ID with null data, which the remove handler then skips.
            lock (m_lock)
            {
                m_entryidOfchangedItem = entryidOfchangedItem;
                m_conferenceDataOfchangedItem = conferenceDataOfchangedItem;
            }

        }

        private void _calendarItems_ItemRemove()
        {
            string entryidOfchangedItem;
            ConferenceMeetingData conferenceDataOfchangedItem;

            // Taking and clearing the pair in one locked step means a candidate is consumed by at
            // most one remove event.
            lock (m_lock)
            {
                entryidOfchangedItem = m_entryidOfchangedItem;
                conferenceDataOfchangedItem = m_conferenceDataOfchangedItem;
                m_entryidOfchangedItem = string.Empty;
                m_conferenceDataOfchangedItem = null;
            }

            NameSpace ns = null;
            AppointmentItem appointmentItem = null;
            MAPIFolder deletedItemsFolder = null;
            object parentFolder = null;

            try
            {
                if (!string.IsNullOrEmpty(entryidOfchangedItem) &&
                    conferenceDataOfchangedItem != null)
                {
                    ns = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");

                    if (ns != null)
                    {
                        // A moved item still resolves by its entry ID. If the lookup throws, the
                        // catch below logs it and CheckDeletedConferenceCollection is skipped for
                        // this event.
                        appointmentItem = (AppointmentItem)ns.GetItemFromID(entryidOfchangedItem);

                        if (appointmentItem != null)
                        {
                            parentFolder = appointmentItem.Parent;
                            MAPIFolder parentMAPIFolder = parentFolder as MAPIFolder;
                            if (parentMAPIFolder != null)
                            {
                                deletedItemsFolder = ns.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);

                                // Entry IDs are compared ordinally. An item moved to any folder
                                // other than Deleted Items is not recorded.
                                if (deletedItemsFolder != null &&
                                    string.Equals(deletedItemsFolder.EntryID, parentMAPIFolder.EntryID, StringComparison.Ordinal))
                                {
                                    DeletedConferenceCollection.Add(entryidOfchangedItem, conferenceDataOfchangedItem);
                                }
                            }
                        }
                    }
                }

                // Runs on every remove event that reaches this point, even when nothing was added
                // above.
                m_conferenceManager.CheckDeletedConferenceCollection();
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix}._calendarItems_ItemRemove {ex}");
            }
            finally
            {
                // Releases every COM object obtained in this handler, whichever branch was taken.
                ATMarshalHelper.ReleaseComObjectSafe(deletedItemsFolder, parentFolder, appointmentItem, ns);
            }
        }


        /// <summary>
        /// Forwards to OutLogDebug and does nothing without subscribers.
        /// </summary>
        private void WriteDebug(string msg)
        {
            OutLogDebug?.Invoke(msg);
        }

        private void WriteError(string msg)
        {
            OutLogError?.Invoke(msg);
        }


    }
}

/*
 * Tracks the conference objects open in the Outlook add-in, keyed by meeting GUID, and drives
 * their creation, lookup, release and server-side deletion. The create paths first check whether
 * the calendar folder sits in a store other than the session's default store. If so, they resolve
 * the calendar owner's SMTP address and add it as a recipient, trying Redemption session calls
 * first and then parsing the folder's hex StoreID. Every read and write of the conference map
 * takes one lock object, and Dispose disposes and clears every tracked conference. Most public
 * methods catch and log exceptions rather than letting them escape.
 */
using AddInOutlookApp.Conference;
using AddInOutlookApp.Conference.WebApi;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading.Tasks;
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;

namespace AddinOutlookApp.Conference
{
    /// <summary>
    /// All methods should log what went wrong as no exception handling is possibly done from outside.
    /// </summary>
    internal class ConferenceManager : IConferenceManager, IDisposable
    {
        /// <summary>
        /// Put in front of method names in error log lines so the entries can be traced to this
        /// class.
        /// </summary>
        public const string LogPrefix = "AddinOutlookApp.Conference.ConferenceManager";

        /// <summary>
        /// Set once by the constructor; DeleteConference uses it directly, and the meeting get and
        /// update calls go through the MeetingService property.
        /// </summary>
        private readonly MeetingService m_meetingService;
        /// <summary>
        /// Keys are MeetingGuid strings compared with the default case-sensitive ordinal comparer.
        /// Entries are added by the three create methods and removed, with Dispose, by the release
        /// methods or by this object's Dispose.
        /// </summary>
        private readonly Dictionary<string, Conference> m_conferenceIdToConference;

        /// <summary>
        /// Every access to m_conferenceIdToConference, including lookups, happens inside a lock on
        /// this object.
        /// </summary>
        private readonly object m_sync = new object();

        /// <summary>
        /// Set after the first cleanup so that later Dispose calls skip disposing the conferences
        /// again.
        /// </summary>
        private bool m_disposed = false;

        public event Action<string> OutLogError;
        /// <summary>
        /// Raised only from CheckDeletedConferenceCollection; the null-conditional invoke means no
        /// subscriber is required.
        /// </summary>
        public event Action<string> OutLogDebug;

        public ConferenceManager(MeetingService a_meetingService)
        {
            m_meetingService = a_meetingService;
            m_conferenceIdToConference = new Dictionary<string, Conference>();
            m_disposed = false;
        }

        /// <summary>
        /// Runs the shared cleanup when Dispose was never called. The cleanup does the same work
        /// whether it gets true or false.
        /// </summary>
        ~ConferenceManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Cleanup comes first; the finalizer is then suppressed so it won't repeat the work.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern implementation. Cleans up the state.
        /// </summary>
        /// <param name="a_disposing"></param>
        private void Dispose(bool a_disposing)
        {
            // Repeated Dispose calls pass this check only once, so each conference is disposed at
            // most once from here.
            if (!m_disposed)
            {
                lock (m_sync)
                {
                    // Each conference is disposed before the map is emptied, so no disposed
                    // conference is still reachable through the map.
                    foreach(var conference in m_conferenceIdToConference.Values)
                    {
                        conference.Dispose();
                    }
                    m_conferenceIdToConference.Clear();
                }
            }
            m_disposed = true;
        }
       
        /// <summary>
        /// Declared async void, so callers cannot await it or observe errors. Any failure,
        /// including a duplicate recipient key or a duplicate MeetingGuid, ends in the catch below
        /// as an error log, and no conference is shown.
        /// </summary>
        public async void CreateNewAsync(Dictionary<string, bool> a_predefinedRecipients)
        {
            try
            {
                var outlookApp = AddinModule.CurrentInstance.OutlookApp;
                // ActiveExplorer returns null when no explorer window is open. The
                // null-conditional then passes a null folder to IsOnBehalf, which returns false.
                var explorer = (Microsoft.Office.Interop.Outlook._Explorer)outlookApp.ActiveExplorer();
                var fldCalenderMapi = explorer?.CurrentFolder;

                // A calendar outside the default store gets its owner added as a recipient before
                // the meeting is created.
                bool onBehalf = IsOnBehalf(fldCalenderMapi);
				if (onBehalf)
                {
					// First attempt, through a separate Redemption session; it returns an empty
					// string on any failure.
					string calendarOwnerSmtpAddress = GetCalendarOwnerSmtpAddress(fldCalenderMapi);
					if (!string.IsNullOrEmpty(calendarOwnerSmtpAddress))
					{
						//If GetCalendarOwnerSmtpAddress fails, we use the next steps
						if (a_predefinedRecipients == null)
						{
							// A new dictionary is created only for the local parameter, so the
							// caller's reference stays null.
							a_predefinedRecipients = new Dictionary<string, bool>();
						}
						// Dictionary.Add throws if the address is already a key; the catch below
						// logs this and no conference is created.
						a_predefinedRecipients.Add(calendarOwnerSmtpAddress, true);
					}
					else
					{
						// Fallback that parses the folder's StoreID bytes, used only when the
						// Redemption path gave nothing.
						calendarOwnerSmtpAddress = GetPrincipalSmtpAddress(fldCalenderMapi);
						if (!string.IsNullOrEmpty(calendarOwnerSmtpAddress))
						{
							if (a_predefinedRecipients == null)
							{
								a_predefinedRecipients = new Dictionary<string, bool>();
							}
							a_predefinedRecipients.Add(calendarOwnerSmtpAddress, true);
						}
					}
				}

                // A null result means no conference was made; in that case nothing is registered
                // and the buttons are left alone.
                CreateConferenceResult createConferenceResult = await Conference.CreateNewMeetingAsync(this, a_predefinedRecipients, onBehalf).ContinueWithThreadPool();
                if (createConferenceResult != null)
                {
                    var conference = createConferenceResult.Conference;
                    lock (m_sync)
                    {
                        // The conference is registered before the ribbon buttons change and before
                        // Display, so lookups made from those steps can find it.
                        m_conferenceIdToConference.Add(conference.MeetingGuid, conference);
                    }

                    AddinModule.CurrentInstance.HideNewConferenceButtonInOpenAppointment();
                    AddinModule.CurrentInstance.ShowConferenceOptionsButtonInOpenAppointment();

                    conference.Display();
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CreateNewAsync {ex}");
            }
        }

        /// <summary>
        /// Returns true only when the folder's StoreID differs, by ordinal comparison, from the
        /// StoreID of the session's default store. A null folder, null default store or empty
        /// StoreID gives false. The session and store objects taken here are released in finally;
        /// the folder belongs to the caller and is not released.
        /// </summary>
        internal static bool IsOnBehalf(MAPIFolder a_folder)
        {
            Microsoft.Office.Interop.Outlook.NameSpace namespaceSession = null;
            Microsoft.Office.Interop.Outlook.Store defaultStore = null;
            try
            {
                if (a_folder == null)
                {
                    // should not happen
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("IsOnBehalf - MAPIFolder is null");
                    return false;
                }

                if (string.IsNullOrEmpty(a_folder.StoreID))
                {
                    // should not happen
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("IsOnBehalf - MAPIFolder.StoreID is null");
                    return false;
                } 

                // Session and DefaultStore are COM objects held in locals so the finally block can
                // release them on every return path.
                namespaceSession = AddinModule.CurrentInstance.OutlookApp.Session;
                defaultStore = namespaceSession.DefaultStore;

                if (defaultStore == null)
                {
                    // should not happen
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("IsOnBehalf - Session.DefaultStore is null");
                    return false;
                }

                if (string.IsNullOrEmpty(defaultStore.StoreID))
                {
                    // should not happen
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("IsOnBehalf - Session.DefaultStore.StoreID is null");
                    return false;
                }

                // Ordinal comparison, so StoreIDs match only if they are identical character by
                // character.
                if (a_folder.StoreID.Equals(defaultStore.StoreID, StringComparison.Ordinal))
                {
                    // is not OnBehalf, because items are located in own StoreID
                    return false;
                }

                // is OnBehalf, because address book folder is not located in the default StoreID
                return true;
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(namespaceSession, defaultStore);
            }
        }

        /// <summary>
        /// Determine SmtpAddress for the calander owner if the cur open cal is an "onbehalf" cal.
        /// </summary>
        /// <param name="a_mapiFolder"></param>
        private string GetCalendarOwnerSmtpAddress(MAPIFolder a_mapiFolder)
        {
            string smtpAddress = string.Empty;

            string profile = string.Empty;

            object rdoSession = null;
            object rdmpMapiUtils = null;

            object store = null;
            int storeKind = 0;
            object storeOwner = null;
            object storeOwnerSmtpAddress = null;

            try
            {
                // Each Try_ helper hands its result to the first lambda and any exception to the
                // second, then returns false; a false return stops the chain here.
                if (!Redemption.Try_MAPIUtils_Create(x => { rdmpMapiUtils = x; },
                                                     ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }

                if (!Redemption.Try_MAPIUtils_GetCurrentProfileName(rdmpMapiUtils, x => { profile = x; },
                                                                    ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }
                // A session cannot log on without a profile name, so an empty name stops the
                // chain.
                if (string.IsNullOrEmpty(profile))
                {
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("No current Outlook profile");
                    return smtpAddress;
                }

                if (!Redemption.Try_RDOSession_Create(x => { rdoSession = x; },
                                                      ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }

                if (!Redemption.Try_RDOSession_Logon(rdoSession, profile,
                                                     ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }

                // The Outlook folder's StoreID is used to find the same store inside the RDO
                // session.
                var storeId = a_mapiFolder.StoreID;

                if (!Redemption.Try_RDOFolder_GetStoreFromID(rdoSession, storeId, x => { store = x; },
                                                             ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }

                if (!Redemption.Try_RDOFolder_GetStoreKind(store, x => { storeKind = Convert.ToInt32(x); },
                                                           ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return smtpAddress;
                }

                // For any other store kind, storeOwnerSmtpAddress stays null and the method
                // returns an empty string.
                if (storeKind == 3 ||
                    storeKind == 4)
                {
                    if (!Redemption.Try_RDOFolder_GetStoreOwner(store, x => { storeOwner = x; },
                                                                ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                    {
                        return smtpAddress;
                    }

                    if (!Redemption.Try_RDOFolder_GetStoreOwnerSmtpAddress(storeOwner, x => { storeOwnerSmtpAddress = x; },
                                                                           ex => AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))

                    {
                        return smtpAddress;
                    }
                }

                if (storeOwnerSmtpAddress != null)
                {
                    smtpAddress = storeOwnerSmtpAddress.ToString();
                }
            }
            catch (Exception ex)
            {
                // Anything the helpers did not catch is logged as an error, and the empty default
                // is returned.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetCalendarOwnerSmtpAddress {ex}");
            }

            return smtpAddress;
        }

        /// <summary>
        /// Reads the owner's SMTP address from the folder's hex StoreID without further COM calls.
        /// Bytes 4 to 19 must equal two fixed 64-bit values. The scan then skips from byte 60 past
        /// two zero terminators; the next four bytes must match a fixed marker, and the 32-bit
        /// value 12 bytes after the marker gives the offset from the marker to a null-terminated
        /// UTF-16 string. A mismatch returns false; an exception from a short or malformed StoreID
        /// is logged and also returns false, with the out value empty.
        /// </summary>
        public static bool TryGetSmtpAddress(MAPIFolder folder, out string smtpAddress)
        {            
           try
            {
                smtpAddress = string.Empty;
                // BitConverter reads these values in machine byte order.
                var bytes = HexToBytes(folder.StoreID);

                //store contains a exchange:guid which is E30A84EB33E4514299DA34141DB1ED5F (PS obtain it with 'Get-MAilbox')
                if (BitConverter.ToUInt64(bytes, 4) != 1878252854531825976 ||
                    BitConverter.ToUInt64(bytes, 12) != 14003426455527668641)
                {
                    return false;
                }

                // If no zero byte is found, IndexOf returns -1, so the next search starts at 0.
                // Example: a zero at 70 gives indexStartOfDN 71, and the next zero at 90 gives
                // indexStartOfLegacyRDN 91.
                var indexStartOfDN = Array.IndexOf(bytes, (byte)0, 60) + 1;
                var indexStartOfLegacyRDN = Array.IndexOf(bytes, (byte)0, indexStartOfDN) + 1;

                //check if its from type WEBOWNEREntryId
                if (BitConverter.ToUInt32(bytes, indexStartOfLegacyRDN) != 0xf43246e9)
                {
                    return false;
                }

                // Example: marker at 91 and stored offset 40, so the string starts at byte 131.
                var smtpOffset = BitConverter.ToUInt32(bytes, indexStartOfLegacyRDN + 12);
                smtpAddress = BytesToUnicode(bytes, (int)(indexStartOfLegacyRDN + smtpOffset));

                return true;
            }
            catch(Exception ex)            
            {
                AddinModule.CurrentInstance.DI.GetLogger().WARNING($"Could not determine smtpadress {ex}");
            }
            // Reached only after an exception; the out value is reset because it may already have
            // been assigned.
            smtpAddress = string.Empty;
                return false;
        }

        /// <summary>
        /// Turns every two hex characters into one byte, in either letter case; "0aFF" gives {0x0A,
        /// 0xFF}. An odd final character is dropped, and a non-hex pair throws FormatException.
        /// </summary>
        private static byte[] HexToBytes(string input)
        {
            var bytesLength = input.Length / 2;
            var bytes = new byte[bytesLength];
            for (var i = 0; i < bytesLength; ++i)
            {
                bytes[i] = Convert.ToByte(input.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Decodes two bytes per character, in machine byte order, until the first '\0' or the end
        /// of the array, and drops an odd trailing byte. Bytes 61 00 62 00 00 00 give "ab".
        /// </summary>
        private static string BytesToUnicode(byte[] value, int startIndex)
        {
            var chars = (value.Length - startIndex) / 2;
            var result = new char[chars];
            for (var i = 0; i < chars; i++)
            {
                if ((result[i] = BitConverter.ToChar(value, startIndex + i * 2)) == '\0')
                    return new string(result, 0, i);
            }
            return new string(result);
        }

        /// <summary>
        /// Determine SmtpAddress for the calander owner if the cur open cal is an "onbehalf" cal.
        /// </summary>
        internal static string GetPrincipalSmtpAddress(MAPIFolder a_folder)
        {
            var smtpAdress = string.Empty;

            if (IsOnBehalf(a_folder))
            {
                TryGetSmtpAddress(a_folder, out smtpAdress);
            }

            return smtpAdress;
        }

        /// <summary>
        /// Like CreateNewAsync, but it adds the owner address directly to the appointment's
        /// Recipients and does not display the conference. The parent folder and recipient objects
        /// are released in finally, while the appointment stays owned by the caller. Declared async
        /// void, so failures are only logged.
        /// </summary>
        public async void CreateFromAppointmentAsync(AppointmentItem a_olAppointment)
        {
            object olAppointmentParent = null;
            Microsoft.Office.Interop.Outlook.Recipients olRecipients = null;
            Microsoft.Office.Interop.Outlook.Recipient olRecipient = null;

            try
            {
                string pseudoAttendeeSmtpAddress = string.Empty;
                olAppointmentParent = a_olAppointment.Parent;
                // The cast gives null when the parent is not a folder, and IsOnBehalf then returns
                // false.
                var olAppointmentParentMapi = olAppointmentParent as MAPIFolder;
                bool isOnBehalf = IsOnBehalf(olAppointmentParentMapi);
                if (isOnBehalf)
                {
                    //If appointment is in Shared Calendar or Atlas Public Calendar
                    if (olAppointmentParentMapi != null)
                    {
                        pseudoAttendeeSmtpAddress = GetCalendarOwnerSmtpAddress(olAppointmentParentMapi);

                        olRecipients = a_olAppointment.Recipients;

                        if (!string.IsNullOrEmpty(pseudoAttendeeSmtpAddress))  //If GetCalendarOwnerSmtpAddress fails, we use the next steps
                        {
                            // The returned Recipient is kept so finally can release it; the
                            // address is only added here, not resolved.
                            olRecipient = olRecipients.Add(pseudoAttendeeSmtpAddress);
                        }
                        else
                        {
                            pseudoAttendeeSmtpAddress = GetPrincipalSmtpAddress(olAppointmentParentMapi);
                            if (!string.IsNullOrEmpty(pseudoAttendeeSmtpAddress))
                            {
                                olRecipient = olRecipients.Add(pseudoAttendeeSmtpAddress);
                            }
                        }
                    }
                    else
                    {
                        AddinModule.CurrentInstance.DI.GetLogger().WARNING("CreateFromAppointmentAsync - MAPIFolder is null");
                    }
                }

                var createConferenceResult = await Conference.CreateNewMeetingFromAppointmentAsync(this, a_olAppointment, isOnBehalf).ContinueWithThreadPool();
                // Only a non-null result marked Succeeded is registered and changes the ribbon
                // buttons.
                if (createConferenceResult != null && createConferenceResult.Succeeded)
                {
                    var conference = createConferenceResult.Conference;
                    lock (m_sync)
                    {
                        m_conferenceIdToConference.Add(conference.MeetingGuid, conference);
                    }

                    AddinModule.CurrentInstance.HideNewConferenceButtonInOpenAppointment();
                    AddinModule.CurrentInstance.ShowConferenceOptionsButtonInOpenAppointment();
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CreateFromAppointmentAsync {ex}");
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(olAppointmentParent, olRecipient, olRecipients);
            }
        }

        /// <summary>
        /// Lookup by MeetingGuid key under the lock; the comparison is case-sensitive.
        /// </summary>
        public bool ConferenceExists(string a_conferenceId)
        {
            lock (m_sync)
            {
                return m_conferenceIdToConference.ContainsKey(a_conferenceId);
            }
        }

        /// <summary>
        /// Has no catch, so a creation failure or an already registered MeetingGuid throws to the
        /// awaiting caller. A null conference is not registered.
        /// </summary>
        public async Task CreateFromExistingConference(AppointmentItem a_olAppointment)
        {
            var conference = await Conference.CreateFromExistingConference(this, a_olAppointment);
            if (conference != null)
            {
                lock (m_sync)
                {
                    m_conferenceIdToConference.Add(conference.MeetingGuid, conference);
                }
            }
        }

        /// <summary>
        /// The id is read from the appointment outside the lock; only the map lookup is locked.
        /// When nothing is found, the out value is null.
        /// </summary>
        public bool TryGetByAppointment(AppointmentItem a_olAppointment, out Conference a_conference)
        {
            string conferenceId = ConferenceHelper.GetConferenceId(a_olAppointment);
            lock (m_sync)
            {
                return m_conferenceIdToConference.TryGetValue(conferenceId, out a_conference);
            }
        }

        /// <summary>
        /// Has no catch, so exceptions reach the awaiting caller.
        /// </summary>
        public async Task<bool> UpdateExistingConferenceAppointment(AppointmentItem a_olAppointment, ConferenceMeetingData a_conferenceMeetingData, bool a_languageChanged)
        {
            return await Conference.UpdateConferenceAppointment(this, a_olAppointment, a_conferenceMeetingData, a_languageChanged);
        }

        /// <summary>
        /// Disposes and removes every conference whose key is not in the list. For example, map
        /// {A,B,C} with list [B] leaves only B.
        /// </summary>
        public void ReleaseNotSelectedOrOpenedConferences(List<string> a_entryIdsFromOpenedOrSelectedConferences)
        {
            lock (m_sync)
            {
                // ToList copies the keys first, because removing from a Dictionary while
                // enumerating it throws InvalidOperationException.
                m_conferenceIdToConference.Where(kvp => !a_entryIdsFromOpenedOrSelectedConferences.Contains(kvp.Key))
                                .Select(kvp => kvp.Key).ToList()
                                .ForEach(a_entryId =>
                                                {
                                                    m_conferenceIdToConference[a_entryId].Dispose();                    // unregister event and clean up resources
                                                    m_conferenceIdToConference.Remove(a_entryId);
                                                });
            }
        }

        /// <summary>
        /// An unknown id does nothing. A known conference is removed from the map before it is
        /// disposed.
        /// </summary>
        public void ReleaseConference(string a_conferenceId)
        {
            lock (m_sync)
            {
                if (m_conferenceIdToConference.TryGetValue(a_conferenceId, out Conference conference))
                {
                    m_conferenceIdToConference.Remove(a_conferenceId);
                    conference.Dispose();
                }
            }
        }
        /// <summary>
        /// Checks each conference recorded as deleted against the default calendar's store. If the
        /// item is still found, the entry is kept and checked again on a later call. A COMException
        /// from the lookup is taken to mean the item is gone: the server meeting is removed only
        /// when the current user owns it, and the entry is dropped either way. Other exceptions are
        /// logged, and the entry is kept.
        /// </summary>
        public async void CheckDeletedConferenceCollection()
        {
            NameSpace olSession = null;
            MAPIFolder olCalendarFolder = null;
            try
            {
                // take a snapshot
                var deletedConferencesSnapshot = DeletedConferenceCollection.GetSnapshot().ToList();

                OutLogDebug?.Invoke($"ConferenceManager.CheckDeletedConferenceCollection(): ItemCount = {deletedConferencesSnapshot.Count}");

                // Returns before any COM object is acquired, so finally only releases nulls.
                if (!deletedConferencesSnapshot.Any())
                    return;

                olSession = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                // Every entry is looked up against this folder's StoreID, so items are searched
                // only in the default calendar's store.
                olCalendarFolder = olSession.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                foreach (var kvp in deletedConferencesSnapshot)
                {
                    OutLogDebug?.Invoke($"ConferenceManager.CheckDeletedConferenceCollection(): kvp.Key = {kvp.Key}, kvp.Value.Subject = {kvp.Value?.FormSettings?.Title}");
                    if (!string.IsNullOrEmpty(kvp.Key))
                    {
                        var entryId = kvp.Key;
                        object olItem = null;
                        try
                        {
                            olItem = olSession.GetItemFromID(entryId, olCalendarFolder.StoreID);
                            var olAppointment = olItem as AppointmentItem;
                            // A found item is only logged; its entry stays in the collection.
                            if (olAppointment != null)
                            {
                                var foundEntryId = olAppointment.EntryID;
                                OutLogDebug?.Invoke($"ConferenceManager.CheckDeletedConferenceCollection(): Conference Found! EntryID = {foundEntryId}, Subject {olAppointment.Subject} ");
                            }
                        }
                        catch (COMException)
                        {
                            OutLogDebug?.Invoke($"ConferenceManager.CheckDeletedConferenceCollection(): Deleting Conference GUID: {kvp.Value?.MeetingId}, Subject {kvp.Value?.FormSettings?.Title} ");
                            var ownerGuid = kvp.Value?.OwnerGuid?.ToString();
                            // Compares the owner GUID with the authenticated user without regard
                            // to case; a missing owner skips the server delete.
                            if (!string.IsNullOrEmpty(ownerGuid) && string.Equals(ownerGuid, MeetingService.AuthenticatedUserGuid(), StringComparison.OrdinalIgnoreCase))
                            {
                                // An exception thrown here is not caught by the sibling catch
                                // clauses. The outer catch logs it, and the remaining snapshot
                                // entries are skipped on this call.
                                await DeleteConference(kvp.Value.MeetingId.ToString()).ConfigureAwait(false);
                            }
                            // Removed whether or not this user owned the meeting, so the entry is
                            // not checked again.
                            DeletedConferenceCollection.Remove(entryId);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CheckDeletedConferenceCollection - Index out of Range");
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CheckDeletedConferenceCollection {ex}");
                        }
                        finally
                        {
                            ATMarshalHelper.ReleaseComObjectSafe(olItem);
                        }
                        olItem = null;
                    }
                }

            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.CheckDeletedConferenceCollection {ex}");
            }
            finally
            {
                // The namespace and calendar folder are released once, after the whole loop.
                ATMarshalHelper.ReleaseComObjectSafe(olCalendarFolder, olSession);
            }
        }

        /// <summary>
        /// Has no catch, so failures from the service reach the awaiting caller.
        /// </summary>
        public async Task DeleteConference(string a_conferenceId)
        {
            await m_meetingService.RemovePlannedMeeting(a_conferenceId).ContinueWithThreadPool(true);
        }

        /// <summary>
        /// Determines and logs the mail address of the current user to remove from the attendees of the conference.
        /// </summary>
        public void RemoveMemberFromConference(string a_conferenceId)
        {
            Microsoft.Office.Interop.Outlook.NameSpace olSession = null;
            Microsoft.Office.Interop.Outlook.Recipient olRecipient = null;
            Microsoft.Office.Interop.Outlook.AddressEntry olAddressEntry = null;
            Microsoft.Office.Interop.Outlook.ExchangeUser olExchangeUser = null;
            Microsoft.Office.Interop.Outlook.PropertyAccessor olPropertyAccessor = null;
            object propertyValue = null;
            try
            {
                var smtpAddress = string.Empty;
                olSession = AddinModule.CurrentInstance.OutlookApp.Session;
                

                olRecipient = olSession.CurrentUser;

                olAddressEntry = olRecipient.AddressEntry;
                // Only "EX" entries, compared without regard to case, take the Exchange user path.
                if (string.Equals(olAddressEntry.Type, "EX", StringComparison.OrdinalIgnoreCase))
                {
                    olExchangeUser = olAddressEntry.GetExchangeUser();
                    if (olExchangeUser != null)
                    {
                        if (string.IsNullOrEmpty(olExchangeUser.PrimarySmtpAddress))
                        {
                            // This can happen when the meeting is being responded to immediately after
                            // a new configuration with a meetings server (connection, account) has been added.
                            // Outlook can not resolve the smpt address.
                            return;
                        }
                        else
                        {
                            //its an Exchange AddressEntry, primarySmtpAdress is valid -> proceed with primarySmtpAdress
                            smtpAddress = olExchangeUser.PrimarySmtpAddress;
                            AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.RemoveMemberFromConference() Member mail address to remove from conference: {smtpAddress}");
                            return;
                        }
                    }
                }

                //its not an Exchange AddressEntry, may be e.g. an SMTP Address because Outlook switched to cached mode, or normal smtp account (Gmail etc.)
                olPropertyAccessor = olRecipient.PropertyAccessor;
                // If reading the property or converting it to a string throws, the catch below
                // logs an error and no address reaches the INFO log.
                propertyValue = olPropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                var smtpProxy = propertyValue.ToString();
                if (!string.IsNullOrEmpty(smtpProxy))
                {
                    smtpAddress = smtpProxy;
                    AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.RemoveMemberFromConference() Member mail address to remove from conference: {smtpAddress}");
                }
                else if (!string.IsNullOrEmpty(olRecipient.Address))
                {
                    // Fallback when the property holds an empty string.
                    smtpAddress = olRecipient.Address;
                    AddinModule.CurrentInstance.DI.GetLogger().INFO($"{LogPrefix}.RemoveMemberFromConference() Member mail address to remove from conference: {smtpAddress}");
                }
                return;
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.RemoveMemberFromConference {ex}");
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(propertyValue, olPropertyAccessor, olExchangeUser, olAddressEntry, olRecipient, olSession);
            }
        }        

        /// <summary>
        /// A null argument throws inside the try, so it ends as a logged error with null returned,
        /// like any service failure.
        /// </summary>
        public async Task<ConferenceMeetingData> GetMeetingAsync(ConferenceMeetingData a_conferenceMeetingDataFromAppointentItem)
        {
            try
            {
                if (a_conferenceMeetingDataFromAppointentItem == null)
                {
                   throw new Exception("a_conferenceMeetingData is null");
                }

                return await MeetingService.GetMeetingWithConferenceMeetingDataAsync(a_conferenceMeetingDataFromAppointentItem);
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.GetMeetingAsync {ex}");
            }
            return null;
        }

        /// <summary>
        /// Returns the service's result, or false when the call throws, after logging.
        /// </summary>
        public async Task<bool> UpdateMeetingAsync(ConferenceMeetingData a_conferenceMeetingData)
        {
            try
            {
                return await MeetingService.UpdateMeetingAsync(a_conferenceMeetingData);
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.UpdateMeetingAsync {ex}");
            }
            return false;
        }

        /// <summary>
        /// Gives callers outside this class the service passed to the constructor.
        /// </summary>
        public MeetingService MeetingService => m_meetingService;

    }
}

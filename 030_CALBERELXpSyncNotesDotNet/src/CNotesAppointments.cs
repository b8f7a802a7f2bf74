/*
 * Reads calendar entries from the current user's mail database through late-bound COM calls on a
 * Notes session and turns them into CalendarSourceAppointment objects keyed by entry id. Load
 * creates an instance, runs LoadAppointments once on the calling thread, then drops the form
 * reference. CreateServerListForUser later wraps the collected dictionary in a
 * CalendarAppointmentListData for one user. LoadAppointments walks the calendar view from today
 * onward and filters documents by form and appointment type. Each time slot in the window then
 * passes through IsDateValid, CheckAndAddNotesAppointment and AddNotesAppointment, which share the
 * session in m_notesApp until the load's finally block releases it. Progress goes to an optional
 * frmSync through InvokeSafe, and an optional stop callback can end the walk early.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XpSyncNotesDotNet.CalendarListing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// Extends NotesFunctions, whose document helpers and ReleaseComObjectSafe overloads are used
    /// throughout. The constructor is protected, so outside callers obtain a loaded instance
    /// through Load.
    /// </summary>
    public class CNotesAppointments : CALBEREL.XpSyncNotesDotNet.CalendarListing.NotesFunctions
    {
        /// <summary>
        /// Number of days added to today to form the end of the search window; it is also copied
        /// into SyncDays of the list data.
        /// </summary>
        private readonly int m_syncDays;
        /// <summary>
        /// Null until LoadAppointments runs, and reset to null if the load throws. Keys come from
        /// ModifyEntryId, so a uid that yields several occurrences is stored under several keys.
        /// </summary>
        private Dictionary<string, CalendarSourceAppointment> m_appointments;
        /// <summary>
        /// Holds uid plus invariant-culture start time for every slot already accepted by
        /// IsDateValid. Each occurrence of a multi-date document passes once, and the same slot
        /// seen again is rejected.
        /// </summary>
        private HashSet<string> m_docKeyList;
        /// <summary>
        /// Universal ids of documents already visited during the view walk. A document met a second
        /// time is only logged.
        /// </summary>
        private HashSet<string> m_docUnidList;
        /// <summary>
        /// COM session created by StartNotes and released at the end of LoadAppointments. Methods
        /// that read it, such as CheckAndAddNotesAppointment, only work while that load is running.
        /// </summary>
        private object m_notesApp;
        /// <summary>
        /// Optional progress form. Load clears it after loading, so the returned instance keeps no
        /// reference to the form.
        /// </summary>
        private frmSync _frmSyncRef;

        // ---- Konstanten ----------------------

        // NotesAppointments
        private const int asfMeeting = 1;
        /// <summary>
        /// Bit values combined into AppointmentStateFlags. The organizer's meeting gets asfMeeting
        /// alone (1), and an invitee's meeting gets asfMeeting | asfReceived (3).
        /// </summary>
        private const int asfReceived = 2;
        private const int asfCancelled = 4;

        /// <summary>
        /// Returns the live dictionary itself, which is null after a failed load.
        /// </summary>
        public Dictionary<string, CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment> Appointments
        {
            get
            {
                return m_appointments;
            }
        }
        /// <summary>
        /// Optional callback, polled once per document in the view walk.
        /// </summary>
        protected readonly System.Func<bool> _fnStopRequested;

        /// <summary>
        /// Yields false when no callback was given or when it throws, so a faulty callback can
        /// neither stop nor abort the load.
        /// </summary>
        protected bool IsStopRequested
        {
            get
            {
                if (_fnStopRequested == null)
                {
                    return false;
                }

                try
                {
                    return _fnStopRequested();
                }
                catch
                {
                    // Stop-Check niemals die Sync-Logik sprengen.
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs a UI update on the form's thread with Invoke, which blocks the loading thread until
        /// the form has executed it. The update is skipped when no form is set, no action is given
        /// or the form is not visible. Any exception is logged as a warning and not rethrown.
        /// </summary>
        private void InvokeSafe(Action<frmSync> fnInvokeOnForm)
        {
            // Reads the field once into a local, so the checks and the Invoke all use the same
            // form reference.
            frmSync SyncForm = _frmSyncRef;
            if (SyncForm == null) return;
            if (fnInvokeOnForm == null) return;
            try
            {
                if (SyncForm.Visible)
                {
                    SyncForm.Invoke((MethodInvoker)delegate () {
                        fnInvokeOnForm(SyncForm);
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex, null, ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Leaves m_appointments null, so CreateAppointmentListData returns null until
        /// LoadAppointments has run.
        /// </summary>
        protected CNotesAppointments(int nSyncDays, frmSync syncForm, Func<bool> fnStopRequested)
        {
            m_syncDays = nSyncDays;
            _frmSyncRef = syncForm;
            _fnStopRequested = fnStopRequested;
            m_appointments = null;
        }

        /// <summary>
        /// Always returns an instance, even when loading fails. Its Appointments is null after an
        /// exception, or an empty dictionary when the session, database or view could not be
        /// opened. Because the form reference is cleared afterwards, later InvokeSafe calls do
        /// nothing.
        /// </summary>
        public static CNotesAppointments Load(int nSyncDays, frmSync syncForm, Func<bool> fnStopRequested = null)
        {
            CNotesAppointments notesAppointmentsObj = new CNotesAppointments(nSyncDays, syncForm, fnStopRequested);
            notesAppointmentsObj.LoadAppointments();
            notesAppointmentsObj._frmSyncRef = null;

            return notesAppointmentsObj;
        }

        /// <summary>
        /// Logs and swallows any exception from CreateAppointmentListData and returns null instead.
        /// A null loader also ends here as null, since the resulting NullReferenceException is
        /// raised inside the try.
        /// </summary>
        public static CalendarAppointmentListData CreateServerListForUser(
            CNotesAppointments loader,
            ATGuid a_userGuid)
        {
            try
            {
                return loader.CreateAppointmentListData(a_userGuid);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex, null, ATLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// The dictionary is recreated first, so every early return leaves it empty rather than
        /// null. The window runs from today's date, as read back from a session date object, to
        /// that date plus m_syncDays days. The finally block releases the document, view, database
        /// and directory objects before the session they came from.
        /// </summary>
        protected void LoadAppointments()
        {
            string sAppointmentType = null;
            object objMail = null;
            object objView = null;
            dynamic objDoc = null;
            object objFolderReferences = null;
            object objGetFilePath = null;
            object objGetServer = null;

            try
            {
                Logger.INFO(">>>>>>>>>>>>>> Clear m_appointments dictionary");
                m_appointments = new Dictionary<string, CalendarSourceAppointment>();

                Logger.INFO(">>>>>>>>>>>>>> Opening Notes Session");
                // StartNotes returns null when the session cannot be created, and the load then
                // ends with an empty dictionary.
                if (StartNotes() == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot create NotesSession object, exit");
                    return;
                }

                // Get current user
                object objCurrentUser = m_notesApp.GetType().InvokeMember("CommonUserName",
                      System.Reflection.BindingFlags.GetProperty,
                      null, m_notesApp, null);
                Logger.INFO(">>>>>>>>>>>>>> Current User = " + Convert.ToString(objCurrentUser));
                // The user name is only logged, so its COM object is released right away.
                ReleaseComObjectSafe(ref objCurrentUser);

                // Get mail database
                Logger.INFO(">>>>>>>>>>>>>> Get Mail Database");
                // The directory object is kept only to reach the mail database and is released in
                // the finally block.
                objFolderReferences = m_notesApp.GetType().InvokeMember("GetDbDirectory",
                               System.Reflection.BindingFlags.InvokeMethod,
                               null, m_notesApp, new object[] { "" });
                if (objFolderReferences == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot get database directory, exit");
                    return;
                }

                // A null database ends the load with an empty dictionary.
                objMail = objFolderReferences.GetType().InvokeMember("GetFirstDatabase",
                              System.Reflection.BindingFlags.InvokeMethod,
                              null, objFolderReferences, new object[] { 1247 });
                if (objMail == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot get mail database, exit");
                    return;
                }

                Log.Write.INFO(() => ">>>>>>>>>>>>>> Open mail database");
                // The return value is ignored. Whether the database is usable is decided by the
                // IsOpen check below.
                objMail.GetType().InvokeMember("openmail",
                                     System.Reflection.BindingFlags.InvokeMethod,
                                     null, objMail, new object[] { 1247 });

                // FilePath and Server are read only for the log line and are released immediately
                // after it.
                objGetFilePath = objMail.GetType().InvokeMember("FilePath",
                                   System.Reflection.BindingFlags.GetProperty,
                                   null, objMail, null);
                objGetServer = objMail.GetType().InvokeMember("Server",
                                 System.Reflection.BindingFlags.GetProperty,
                                 null, objMail, null);
                Log.Write.INFO(() => ">>>>>>>>>>>>>> Mail database is '" + Convert.ToString(objGetFilePath) + "' on server '" + Convert.ToString(objGetServer) + "'");
                ATMarshalHelper.ReleaseComObjectSafe(objGetFilePath);
                ATMarshalHelper.ReleaseComObjectSafe(objGetServer);

                if (!Convert.ToBoolean(objMail.GetType().InvokeMember("IsOpen",
                                               System.Reflection.BindingFlags.GetProperty,
                                               null, objMail, null)))
                {
                    Log.Write.WARNING(() => ">>>>>>>>>>>>>> Mail database is not opened, exit");
                    return;
                }

                Log.Write.INFO(() => ">>>>>>>>>>>>>> Get view 'Calendar' from the database");
                // The walk below looks documents up by a date key and stops at the first document
                // past the window, so it depends on this view being keyed by date.
                objView = objMail.GetType().InvokeMember("GetView",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, objMail, new object[] { "calendar" });
                if (objView == null)
                {
                    Log.Write.WARNING(() => ">>>>>>>>>>>>>> Cannot get view 'Calendar', exit");
                    return;
                }

                // Search from
                dynamic objNotesDateTime1 = m_notesApp.GetType().InvokeMember("CreateDateTime",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, m_notesApp, new object[] { DateTime.Now.ToShortDateString() });
                // dtStart is today's short date string, parsed by the session and read back as
                // local time. It serves as the lower bound passed to IsDateValid.
                dynamic objGetLocalDateTime1 = objNotesDateTime1.GetType().InvokeMember("lslocaltime",
                               System.Reflection.BindingFlags.GetProperty,
                               null, objNotesDateTime1, null);
                DateTime dtStart = Convert.ToDateTime(objGetLocalDateTime1);
                ATMarshalHelper.ReleaseComObjectSafe(objNotesDateTime1);
                ATMarshalHelper.ReleaseComObjectSafe(objGetLocalDateTime1);

                // Search to
                dynamic objDateTimeTo = m_notesApp.GetType().InvokeMember("CreateDateTime",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null, m_notesApp, new object[] { DateTime.Now.ToShortDateString() });
                // The end date is moved forward by m_syncDays days. For example, day D with
                // m_syncDays 14 gives dtEnd on day D+14.
                objDateTimeTo.GetType().InvokeMember("adjustday",
                            System.Reflection.BindingFlags.GetProperty,
                            null, objDateTimeTo, new object[] { m_syncDays });
                dynamic objGetLocalDateTimeTo = objDateTimeTo.GetType().InvokeMember("lslocaltime",
                                System.Reflection.BindingFlags.GetProperty,
                                null, objDateTimeTo, null);
                DateTime dtEnd = Convert.ToDateTime(objGetLocalDateTimeTo);
                ATMarshalHelper.ReleaseComObjectSafe(objDateTimeTo);
                ATMarshalHelper.ReleaseComObjectSafe(objGetLocalDateTimeTo);

                // Get the first document in calendarview by key
                dynamic objDateTime = m_notesApp.GetType().InvokeMember("CreateDateTime",
                       System.Reflection.BindingFlags.InvokeMethod,
                       null, m_notesApp, new object[] { DateTime.Now.ToShortDateString() });
                // A third date object serves as the moving search key, starting at today. Unlike
                // the other two, it stays alive after its value is read, because the loop below
                // keeps adjusting it.
                dynamic objGetLocalDateTime2 = objDateTime.GetType().InvokeMember("lslocaltime",
                               System.Reflection.BindingFlags.GetProperty,
                               null, objDateTime, null);
                DateTime actDatum = Convert.ToDateTime(objGetLocalDateTime2);
                ATMarshalHelper.ReleaseComObjectSafe(objGetLocalDateTime2);
                Logger.INFO($">>>>>>>>>>>>>> Search first document in interval.\nStartDateTime: {dtStart}\nEndDateTime: {dtEnd}\nKey: {actDatum}");
                // The lookup yields null when no document is keyed to that day.
                objDoc = objView.GetType().InvokeMember("GetDocumentByKey",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, objView, new object[] { objDateTime });
                // Advances one day at a time until a day has a document or the key passes dtEnd.
                // With nothing today and the first entry on day 3, three further lookups are made.
                // With nothing in the window, the last lookup lands one day after dtEnd, so the
                // walk below must still check the end itself.
                while (actDatum <= dtEnd && objDoc == null)
                {
                    objDateTime.GetType().InvokeMember("adjustday",
                               System.Reflection.BindingFlags.InvokeMethod,
                               null, objDateTime, new object[] { 1 });
                    object dtTemp = objDateTime.GetType().InvokeMember("lslocaltime",
                             System.Reflection.BindingFlags.GetProperty,
                             null, objDateTime, null);
                    actDatum = Convert.ToDateTime(dtTemp);
                    ReleaseComObjectSafe(ref dtTemp);
                    Log.Write.INFO(() => $">>>>>>>>>>>>>> Search first document in interval.\nKey: {actDatum}");
                    objDoc = objView.GetType().InvokeMember("GetDocumentByKey",
                             System.Reflection.BindingFlags.InvokeMethod,
                             null, objView, new object[] { objDateTime });
                }
                // The key date object is released only after the search, since every iteration
                // adjusts it.
                ATMarshalHelper.ReleaseComObjectSafe(objDateTime);

                // Both sets are recreated on each load, so no uid or slot carries over from an
                // earlier run.
                m_docKeyList = new HashSet<string>();
                m_docUnidList = new HashSet<string>();
                string sUid;
                int n = 0;
                while (objDoc != null)
                {
                    // Checked first in every iteration. A stop keeps the appointments gathered so
                    // far, and the finally block still releases all COM objects.
                    if (IsStopRequested)
                    {
                        Logger.INFO("Stop requested");
                        break;
                    }
                    // n counts every visited document, including skipped ones, and drives the
                    // progress bar.
                    n = n + 1;
                    sUid = GetDocumentIniversalId(objDoc);
                    Logger.INFO($">>>>>>>>>>>>>> Loop #{n}: found next document\nUID of document: {sUid}");
                    // A document yielded again by the view is only logged. All of its dates were
                    // already taken from its item values the first time it was seen.
                    if (m_docUnidList.Contains(sUid))
                    {
                        Log.Write.INFO(() => $"Document already processed\nUID of document: {sUid}");
                    }
                    else
                    {
                        // Get the appointment type from the document
                        string sForm = GetDocumentForm(objDoc);
                        // The end check runs before the form filter, so any document can end the
                        // walk. The break leaves the rest of the view unread.
                        if (IsStartDateAfterEnd(objDoc, dtEnd, sForm))
                        {
                            Log.Write.INFO(() => "Last document in interval processed");
                            break;
                        }
                        // Only documents whose form is exactly "Appointment" are considered;
                        // documents with any other form are logged and skipped.
                        if (sForm.Equals("Appointment"))  // Is appointment or meeting
                        {
                            sAppointmentType = GetDocumentAppointmentType(objDoc);
                            Log.Write.INFO(() => $"Document: '{sForm}'\nAppointmentType: '{sAppointmentType}' (0:Appointment 2:Event or Group ToDo 3:Meeting)");
                            // Types 0 and 3 can carry several occurrences. CalendarDateTime is
                            // read only for its length, and the i-th values of StartDateTime and
                            // EndDateTime form each occurrence.
                            if (sAppointmentType.Equals("0") || sAppointmentType.Equals("3"))
                            {
                                // Add only Appointments and Meetings
                                string sSubject = GetDocumentSubject(objDoc);
                                dynamic objResults = objDoc.GetType().InvokeMember("GetItemValue",
                                    System.Reflection.BindingFlags.GetProperty,
                                    null, objDoc, new object[] { "CalendardateTime" });
                                // A value that is not an array makes this cast throw, and the
                                // outer catch then ends the whole load with a null dictionary.
                                Array vColleaction = (Array)objResults;
                                for (System.Int32 i = 0; i < vColleaction.Length; i++)
                                {
                                    // StartDateTime and EndDateTime are fetched again on every
                                    // pass, and index i picks the matching pair. For example,
                                    // three CalendarDateTime values give three pairs, each checked
                                    // separately. Both items need at least as many values as
                                    // CalendarDateTime, otherwise GetValue throws and the load
                                    // ends with null.
                                    dynamic objStart = objDoc.GetType().InvokeMember("GetItemValue",
                                        System.Reflection.BindingFlags.GetProperty,
                                        null, objDoc, new object[] { "StartDateTime" });
                                    DateTime dtStartDateTime = System.Convert.ToDateTime(objStart.GetValue(i));
                                    dynamic objEnd = objDoc.GetType().InvokeMember("GetItemValue",
                                        System.Reflection.BindingFlags.GetProperty,
                                        null, objDoc, new object[] { "EndDateTime" });
                                    DateTime dtEndDateTime = System.Convert.ToDateTime(objEnd.GetValue(i));
                                    // IsDateValid both tests the window and records the slot key,
                                    // so it runs exactly once per occurrence, before the
                                    // appointment is built.
                                    if (IsDateValid(objDoc, sUid, dtStartDateTime, dtEndDateTime, dtStart, dtEnd, sAppointmentType))
                                    {
                                        CheckAndAddNotesAppointment(objDoc, sUid, sSubject, dtStartDateTime, dtEndDateTime, sAppointmentType);
                                    }
                                    ATMarshalHelper.ReleaseComObjectSafe(objStart);
                                    ATMarshalHelper.ReleaseComObjectSafe(objEnd);
                                }
                                ATMarshalHelper.ReleaseComObjectSafe(objResults);
                            }
                            else if (sAppointmentType.Equals("2"))
                            {
                                // A type 2 document is handled as one start and end pair read
                                // through the base helpers.
                                string sSubject = GetDocumentSubject(objDoc);
                                DateTime dtStartDateTime = GetDocumentStartDateTime(objDoc);
                                DateTime dtEndDateTime = GetDocumentEndDateTime(objDoc);

                                if (IsDateValid(objDoc, sUid, dtStartDateTime, dtEndDateTime, dtStart, dtEnd, sAppointmentType))
                                {
                                    // The window test above used the exact times, and only the
                                    // stored span is widened to whole days. Start becomes midnight
                                    // of the first day and end becomes midnight after the last
                                    // day. For example, D 10:00 to D 11:00 becomes D 00:00 to D+1
                                    // 00:00.
                                    DateTime dtStartDateTimeBegin = new DateTime(dtStartDateTime.Year, dtStartDateTime.Month, dtStartDateTime.Day, 0, 0, 0);
                                    DateTime dtEndDateTimeEnd = new DateTime(dtEndDateTime.Year, dtEndDateTime.Month, dtEndDateTime.Day, 0, 0, 0);
                                    dtEndDateTimeEnd = dtEndDateTimeEnd.AddDays(1);
                                    CheckAndAddNotesAppointment(objDoc, sUid, sSubject, dtStartDateTimeBegin, dtEndDateTimeEnd, sAppointmentType);
                                }
                            }
                            else
                            {
                                Log.Write.INFO(() => $"Skip Notes Appointment of type '{sAppointmentType}'");
                            }
                        }
                        else
                        {
                            Logger.INFO($"Skip document '{sForm}'");
                        }
                    }
                    // The uid is recorded whatever the outcome, including skipped forms and types,
                    // so each document is handled once per load unless the loop broke before this
                    // line.
                    m_docUnidList.Add(sUid);

                    // The bar value is min(n, 100). After 100 documents it stays at 100.
                    InvokeSafe(SyncForm => SyncForm.PgbValue = Math.Min(n, 100));

                    // The next document is fetched before the current one is released, because
                    // GetNextDocument takes the current document as its argument.
                    dynamic objNextDoc = objView.GetType().InvokeMember("GetNextDocument",
                           System.Reflection.BindingFlags.InvokeMethod,
                           null, objView, new object[] { objDoc });
                    ATMarshalHelper.ReleaseComObjectSafe(objDoc);
                    objDoc = objNextDoc;
                }
                Logger.INFO($">>>>>>>>>>>>>> All documents in interval processed.\nStartDateTime: {dtStart}\nEndDateTime: {dtEnd}");
            }
            catch (Exception ex)
            {
                // Everything gathered so far is discarded, so callers see null instead of a
                // partial dictionary.
                Logger.ERROR(ex);
                m_appointments = null;
            }
            finally
            {
                // The session is released after the objects obtained through it. After this point
                // m_notesApp can no longer serve the helpers.
                ReleaseComObjectSafe(objDoc, objView, objMail, objFolderReferences);
                ReleaseComObjectSafe(ref m_notesApp);
            }
        }

        /// <summary>
        /// Copies every dictionary value into ComplexAppointments of a new list data object.
        /// SyncStartTime is today's local midnight converted to UTC, and SyncDays repeats
        /// m_syncDays. Any exception is logged and yields null.
        /// </summary>
        protected CalendarAppointmentListData CreateAppointmentListData(
            ATGuid a_userGuid)
        {
            // Null means loading never started or threw, so no partial list is built; an empty
            // dictionary still yields a list with no
            // appointments.
            if (m_appointments == null) { return null; }
            try
            {
                // ----------------------------
                // AppointmentsListData
                // ----------------------------
                ATGuid userGuid = a_userGuid;
                Logger.INFO($"{m_appointments.Count}. Notes Appointments loaded. UserGuid:{userGuid}");
                CalendarAppointmentListData calendarAppointmentListData = new CalendarAppointmentListData()
                {
                    SourceOrigin = "Notes",
                    SyncMethod = CalendarSyncMethod.Client,
                    SyncSource = CalendarSyncSource.Notes,
                    Version = 1,
                    UserGuid = userGuid,
                    SyncStartTime = DateTime.Now.Date.ToUniversalTime(),
                    SyncDays = m_syncDays,
                    ComplexAppointments = new List<CalendarSourceAppointment>()
                };
                foreach (CalendarSourceAppointment item in m_appointments.Values)
                {
                    // The recipient list is logged only when the appointment carries one.
                    if (item.MessageRecipients != null)
                    {
                        Logger.INFO($"Notes Appointment \n{item}\nIs XPhone Conference: {!item.ConferenceGuid.IsEmptyGuid}\nMessage recipients:\n{string.Join("\n", item.MessageRecipients?.Select(e => $"{e.SmtpAddress} '{e.DisplayName}'"))}");
                    }
                    else
                    {
                        Logger.INFO($"Notes Appointment \n{item}\nIs XPhone Conference: {!item.ConferenceGuid.IsEmptyGuid}");
                    }
                    calendarAppointmentListData.ComplexAppointments.Add(item);
                }
                Logger.INFO("Creation of AppointmentListData successfull.");
                return calendarAppointmentListData;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Accepts a slot when its start or its end lies inside the window, bounds included. A slot
        /// that starts before the window and ends after it matches neither test and is rejected.
        /// True is returned only the first time a given uid and start appear. The progress label is
        /// updated for every in-window slot, accepted or repeated. Exceptions are logged and reject
        /// the slot.
        /// </summary>
        private bool IsDateValid(
                    object a_notesDocument,
             string a_uid,
             DateTime a_dtStart,
             DateTime a_dtEnd,
             DateTime a_intervalStart,
             DateTime a_intervalEnd,
             string a_appointmentType
         )
        {
            bool isValid = false;
            try
            {
                if ((a_dtStart <= a_intervalEnd && a_dtStart >= a_intervalStart) ||
                    (a_dtEnd <= a_intervalEnd && a_dtEnd >= a_intervalStart))
                {
                    // append time of start because of recurring dates. Recurring dates are not stored as separate entries.
                    string key = a_uid + a_dtStart.ToString(CultureInfo.InvariantCulture);
                    if (!m_docKeyList.Contains(key))
                    {
                        Log.Write.INFO(() => $"Found appointment to sync: Typ = {a_appointmentType}\nStartDateTime: {a_dtStart}\nEndDateTime: {a_dtEnd}");
                        m_docKeyList.Add(key);
                        isValid = true;
                    }
                    // The label shows the slot's end date as reading progress.
                    InvokeSafe(SyncForm => SyncForm.LblSync = $"{ResX.RES_ReadNotes} {a_dtEnd.ToShortDateString()}");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return isValid;
        }

        /// <summary>
        /// Truncates the document's CalendarDateTime to midnight and reports true only when that
        /// day is later than a_intervalEnd. A document on the end day itself still counts as
        /// inside.
        /// </summary>
        private bool CalenderDateTimeAfterEnd(dynamic a_notesDocument, DateTime a_intervalEnd, string a_form)
        {
            bool startAfterEnd = false;
            DateTime dt = GetDocumentCalendarDateTime(a_notesDocument);
            DateTime vglstart = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            if (vglstart > a_intervalEnd)
            {
                startAfterEnd = true;
            }
            Log.Write.INFO(()=>$"Document form '{a_form}'\nCalenderDateTime: {dt} / {vglstart}\nStartAfterEnd: {startAfterEnd}");
            return startAfterEnd;
        }

        /// <summary>
        /// Derives the organizer, busy state, response state, state flags, categories and
        /// conference data, then passes them to AddNotesAppointment. Any failure, such as a missing
        /// item, is logged and drops only this occurrence. Its slot key is already recorded by
        /// IsDateValid, so the same start is not retried during this load.
        /// </summary>
        private void CheckAndAddNotesAppointment(object a_notesDocument, string a_uid, string a_subject, DateTime a_dtStart, DateTime a_dtEnd, string a_appointmentType)
        {
            object objGetChairList = null;
            object objNotesNameChair = null;
            object objNotesNameUser = null;
            object objUserName = null;
            object objUser = null;
            object objGetCategory = null;
            object objBookFreeTime = null;

            try
            {
                // Only type "3" counts as a meeting. Types 0 and 2 never receive asfMeeting.
                bool bIsMeeting = a_appointmentType.Equals("3");
                Log.Write.INFO(() => $"Subject: '{a_subject}'\nAppointmentType: {a_appointmentType}\nIsMeeting: {bIsMeeting}\nUID: {a_uid}");

                List<CalendarMessageRecipient> messageRecipients = null;

                // The session's user name is turned into its abbreviated form, so it can be
                // compared with the chair's abbreviated name below.
                objUserName = m_notesApp.GetType().InvokeMember("username", System.Reflection.BindingFlags.GetProperty,
                     null, m_notesApp, null);
                objNotesNameUser = m_notesApp.GetType().InvokeMember("CreateName", System.Reflection.BindingFlags.InvokeMethod,
                    null, m_notesApp, new object[] { objUserName });
                objUser = objNotesNameUser.GetType().InvokeMember("Abbreviated", System.Reflection.BindingFlags.GetProperty,
                    null, objNotesNameUser, null);
                string sUserAbbreviatedName = Convert.ToString(objUser);

                objGetChairList = a_notesDocument.GetType().InvokeMember("GetItemValue",
                    System.Reflection.BindingFlags.GetProperty,
                    null, a_notesDocument, new object[] { "chair" });

                // Only the first chair value is used. An empty array makes GetValue(0) throw and
                // drops this occurrence.
                Array vColleaction3 = (Array)objGetChairList;
                objNotesNameChair = m_notesApp.GetType().InvokeMember("CreateName", System.Reflection.BindingFlags.InvokeMethod,
                    null, m_notesApp, new object[] { vColleaction3.GetValue(0) });
                object objAbbreviatedChair = objNotesNameChair.GetType().InvokeMember("Abbreviated",
                    System.Reflection.BindingFlags.GetProperty,
                    null, objNotesNameChair, null);
                string sChairAbbreviatedName = Convert.ToString(objAbbreviatedChair);
                string sChairCommonName = string.Empty;
                // If the common name cannot be read, the abbreviated name is used instead. The
                // result becomes OrganizerName.
                try
                {
                    object objCommonChair = objNotesNameChair.GetType().InvokeMember("Common",
                        System.Reflection.BindingFlags.GetProperty,
                        null, objNotesNameChair, null);
                    sChairCommonName = Convert.ToString(objCommonChair);
                }
                catch (Exception ex)
                {
                    Log.Write.INFO(() => $"Cannot resolve chair name '{sChairAbbreviatedName}'. \n\nException: {ex}\n\nInnerException: {ex.InnerException}");
                    sChairCommonName = sChairAbbreviatedName;
                }

                // Category values are joined with "; ". For example, A, B and C give "A; B; C".
                // While the text is still empty, the next value replaces it, so "" followed by B
                // gives "B".
                string categories = string.Empty;
                objGetCategory = a_notesDocument.GetType().InvokeMember("GetItemValue",
                              System.Reflection.BindingFlags.InvokeMethod,
                              null, a_notesDocument, new object[] { "categories" });
                foreach (var kat in (Array)objGetCategory)
                {
                    if (string.IsNullOrEmpty(categories))
                    {
                        categories = kat.ToString();
                    }
                    else
                    {
                        categories = categories + "; " + kat?.ToString();
                    }
                }
                Log.Write.INFO(() => $"Categories in document: {categories}");

                objBookFreeTime = a_notesDocument.GetType().InvokeMember("GetItemValue",
                              System.Reflection.BindingFlags.GetProperty,
                              null, a_notesDocument, new object[] { "BookFreeTime" });
                // Only the first BookFreeTime value is read. An empty value maps to Busy and any
                // other value maps to Free.
                string bookFreeTime = ((Array)objBookFreeTime).GetValue(0).ToString();
                eCalendarBusyState busyState = bookFreeTime.Equals("") ? eCalendarBusyState.Busy : eCalendarBusyState.Free;
                Log.Write.INFO(() => $"BookFreeTime: '{bookFreeTime}'. BusyState: {busyState}");

                // Returns the conference guid, owner guid and original entry id, in the order
                // AddNotesAppointment expects.
                var xphoneConferenceFields = GetXphoneConferenceFieldsFromNotesAppointment(a_notesDocument);

                int appointmentStateFlags = 0;
                eCalendarResponseState responseState;
                // Ownership rests on an exact, case-sensitive string match of the two abbreviated
                // names. On a match the state is Organized; otherwise it is Accepted, whatever the
                // user actually replied.
                if (sUserAbbreviatedName.Equals(sChairAbbreviatedName))
                {
                    // User is chair of the appointment -> responseOrganized
                    responseState = eCalendarResponseState.Organized;
                    if (bIsMeeting)
                    {
                        appointmentStateFlags = asfMeeting;
                    }
                    // Recipients are collected only for the organizer's meetings that carry a
                    // conference guid. In all other cases the list stays null and
                    // AddNotesAppointment leaves MessageRecipients unassigned.
                    if (bIsMeeting && !xphoneConferenceFields.Item1.IsEmptyGuid)
                    {
                        messageRecipients = GetMessageRecipientsFromNotesAppointment(
                            m_notesApp, a_notesDocument, sChairAbbreviatedName);
                    }
                    Log.Write.INFO(() => $"User is owner of the appointment.\nResponseState={responseState}\nAppointmentStateFlags={appointmentStateFlags}\nUser={sUserAbbreviatedName}\nChair={sChairAbbreviatedName}\nChairCommonName={sChairCommonName}");
                }
                else
                {
                    responseState = eCalendarResponseState.Accepted;
                    if (bIsMeeting)
                    {
                        // An invitee's meeting gets 1 | 2 = 3.
                        appointmentStateFlags = asfMeeting | asfReceived;
                    }
                    Log.Write.INFO(() => $"User is NOT the owner of the appointment.\nResponseState={responseState}\nAppointmentStateFlags={appointmentStateFlags}\nUser={sUserAbbreviatedName}\nChair={sChairAbbreviatedName}\nChairCommonName={sChairCommonName}");
                }
                AddNotesAppointment(
                    a_notesDocument, a_uid, a_subject, a_dtStart, a_dtEnd, categories, sChairCommonName,
                    (int)busyState, (int)responseState, appointmentStateFlags, messageRecipients,
                    xphoneConferenceFields);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            finally
            {
                ReleaseComObjectSafe(objNotesNameUser, objUser, objUserName, objGetChairList, objNotesNameChair,
                    objGetCategory, objBookFreeTime);
            }
        }

        /// <summary>
        /// Builds one CalendarSourceAppointment and stores it under the key from ModifyEntryId.
        /// Start and end go through ToUniversalTime, which treats DateTime values of Unspecified
        /// kind as local time. Private and Location come from the first value of their items. Any
        /// failure is logged, and the appointment is not added.
        /// </summary>
        private void AddNotesAppointment(object a_notesDocument, string a_uid, string a_subject,
                     DateTime a_dtStart, DateTime a_dtEnd,
                     string a_categories, string a_organizerName,
                     int a_busyState, int a_responseState, int a_appointmentStateFlags,
                     List<CalendarMessageRecipient> a_messageRecipients,
                     (ATGuid Conferenceguid, ATGuid OwnerGuid, string OriginalEntryId) a_xphoneConferenceFields)
        {
            CalendarSourceAppointment appNotes;
            object objGetPrivate = null;
            object objGetLocation = null;
            object objGetCSFlags = null;

            try
            {
                appNotes = new CalendarSourceAppointment();
                appNotes.BusyState = a_busyState;
                appNotes.ResponseState = a_responseState;
                appNotes.AppointmentStateFlags = a_appointmentStateFlags;
                // ModifyEntryId inspects the keys already in the dictionary, so it must run before
                // this appointment is added.
                appNotes.EntryId = ModifyEntryId(a_uid, a_dtStart);
                // The conference guid and owner guid are copied only when they are not empty;
                // otherwise those properties are not assigned here.
                if (!a_xphoneConferenceFields.Conferenceguid.IsEmptyGuid)
                {
                    appNotes.ConferenceGuid = a_xphoneConferenceFields.Conferenceguid;
                }
                if (!a_xphoneConferenceFields.OwnerGuid.IsEmptyGuid)
                {
                    appNotes.ConferenceOwnerGuid = a_xphoneConferenceFields.OwnerGuid;
                }
                if (!string.IsNullOrEmpty(a_xphoneConferenceFields.OriginalEntryId))
                {
                    // Field 'OriginalEntryId' present in Notes Appointment document (as set by sync agent Notes)
                    string csFlags = string.Empty;
                    // If $CSFlags cannot be read, csFlags stays empty and the document is treated
                    // as not repeating.
                    try
                    {
                        objGetCSFlags = a_notesDocument.GetType().InvokeMember("GetItemValue",
                            System.Reflection.BindingFlags.GetProperty,
                            null, a_notesDocument, new object[] { "$CSFlags" });
                        csFlags = ((Array)objGetCSFlags).GetValue(0).ToString();
                    }
                    catch (Exception ex)
                    {
                        Log.Write.WARNING(() => $"Cannot get the field 'CSFlags' from Notes Appointment {a_uid}.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
                    }
                    if (!csFlags.Contains("i"))
                    {
                        // Notes Appointment is not a repeating instance, because this type gets no ConferenceOriginalEntryId
                        // If this Notes Appointment was created by an Exchange or Google calendar sync agent, theses calendar systems
                        // are able to open a conference w/o re-opening. These systems get the ConferenceOriginalEntryId associated.
                        // Notes produce another entryID for an appointment on every change, therefore this append would
                        // create orphaned conferences.
                        if (a_xphoneConferenceFields.OriginalEntryId.Equals(a_uid))
                        {
                            // Set only when the stored original entry id equals this document's
                            // own uid; otherwise ConferenceFlags is not assigned here.
                            appNotes.ConferenceFlags = 2;
                        }
                        appNotes.ConferenceOriginalEntryId = a_xphoneConferenceFields.OriginalEntryId;
                        Log.Write.INFO(() => $"Field 'c4boriginalentryid' found in Notes Appointment {a_uid}\nModifiedEntryId={appNotes.EntryId}\nConferenceOriginalEntryId={appNotes.ConferenceOriginalEntryId}\nConferenceFlags={appNotes.ConferenceFlags}\nCsFlags={csFlags}");
                    }
                    else
                    {
                        Log.Write.INFO(() => $"Notes Appointment {a_uid} is a repeating instance -> ConferenceOriginalEntryId NOT set.\nModifiedEntryId={appNotes.EntryId}\nConferenceOriginalEntryId={appNotes.ConferenceOriginalEntryId}\nConferenceFlags={appNotes.ConferenceFlags}\nCsFlags={csFlags}");
                    }
                }
                else if (!appNotes.ConferenceGuid.IsEmptyGuid)
                {
                    // The warning is written only for appointments that carry a conference guid
                    // but no original entry id.
                    Log.Write.WARNING(() => $"Field 'c4boriginalentryid' not found in Notes Appointment {a_uid} (-> check the version of Notes Mail Template)\nModifiedEntryId={appNotes.EntryId}");
                }
                appNotes.StartTime = a_dtStart.ToUniversalTime();
                appNotes.EndTime = a_dtEnd.ToUniversalTime();
                appNotes.Category = a_categories;
                // LastModified is read straight from the document and converted without a time
                // zone change, unlike StartTime and EndTime.
                appNotes.LastModificationTime = Convert.ToDateTime(a_notesDocument.GetType().InvokeMember("LastModified",
                    System.Reflection.BindingFlags.GetProperty,
                    null, a_notesDocument, null));

                objGetPrivate = a_notesDocument.GetType().InvokeMember("GetItemValue",
                    System.Reflection.BindingFlags.GetProperty,
                    null, a_notesDocument, new object[] { "OrgConfidential" });
                // Only the value "1" marks the appointment private; any other first value gives
                // false.
                appNotes.Private = ((Array)objGetPrivate).GetValue(0).ToString().Equals("1") ? true : false;

                appNotes.OrganizerName = a_organizerName;
                appNotes.Subject = a_subject;
                if (a_messageRecipients != null)
                {
                    appNotes.MessageRecipients = a_messageRecipients;
                }

                objGetLocation = a_notesDocument.GetType().InvokeMember("GetItemValue",
                    System.Reflection.BindingFlags.GetProperty,
                    null, a_notesDocument, new object[] { "Location" });
                // A missing Location item makes this line throw, and the outer catch then drops
                // the whole appointment.
                appNotes.Location = ((Array)objGetLocation).GetValue(0).ToString();
                try
                {
                    // A duplicate key makes Dictionary.Add throw. The error is logged, and the
                    // appointment stored first is kept.
                    m_appointments.Add(appNotes.EntryId, appNotes);
                }
                catch (Exception ex)
                {
                    Log.Write.WARNING(() => $"Doppelte EntryID={appNotes.EntryId}. Exception: {ex}");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            finally
            {
                ReleaseComObjectSafe(objGetPrivate, objGetLocation, objGetCSFlags);
            }
        }

        /// <summary>
        /// Creates the session late-bound from its ProgID. When the ProgID is not registered,
        /// GetTypeFromProgID returns null and CreateInstance throws ArgumentNullException, which is
        /// caught here. Both that case and any other creation failure yield null.
        /// </summary>
        internal object StartNotes()
        {
            try
            {
                Log.Write.INFO(() => "CreateInstance Notes.NotesSession");
                Type tpe = Type.GetTypeFromProgID("Notes.NotesSession");
                m_notesApp = Activator.CreateInstance(tpe);
                if (m_notesApp != null)
                {
                    return m_notesApp;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(() => $"Cannot create Notes.NotesSession.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
            }
            return null;
        }

        /// <summary>
        /// The first occurrence of a uid keys under the bare uid, and a later one keys under
        /// uid@start in the invariant format. If that key is taken too, suffixes _1, _2 and so on
        /// are tried up to _32766. For example, three occurrences give "U", "U@start2" and
        /// "U@start3". When every suffix is taken, uid@start is returned and collides in Add. Any
        /// exception falls back to the bare uid.
        /// </summary>
        private string ModifyEntryId(string a_uid, DateTime a_dtStart)
        {
            try
            {
                if (m_appointments.ContainsKey(a_uid))
                {
                    string id = $"{a_uid}@{a_dtStart.ToString(CultureInfo.InvariantCulture)}";
                    if (!m_appointments.ContainsKey(id))
                    {
                        return id;
                    }
                    for (int n = 1; n < 32767; n++)
                    {
                        string sid = $"{id}_{n.ToString()}";
                        if (!m_appointments.ContainsKey(sid))
                        {
                            Log.Write.WARNING(() => $"Use unexpected id1={sid}");
                            return sid;
                        }
                    }
                    Logger.WARNING($"Use unexpected id2={id}");
                    return id;
                }
                return a_uid;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                return a_uid;
            }
        }
    }
}

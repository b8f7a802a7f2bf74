/*
 * Runs the Notes sync program and its appointment loader against the in-process Notes classes.
 * Installing rewrites notes.ini and sets a registry flag. A forced update reports its counts
 * through the sync events, and the loaded calendar is turned into a server list with conference
 * fields. The Notes session keeps static state (ini file, user name, mail database) that each test
 * sets for itself. The Registry collection keeps these tests from running in parallel with other
 * tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.XPhoneConnector;
using Microsoft.Win32;
using Notes;
using Xunit;

namespace GroupwareSync.Tests
{
    [Collection("Registry")]
    public class XpSyncNotesTests
    {
        /// <summary>
        /// One temporary folder per test run, created when the class is first used, holds the
        /// written notes.ini.
        /// </summary>
        private static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// ComRelease.Enable keeps Marshal.ReleaseComObject from throwing on the plain .NET Notes
        /// objects, and it patches only once however often it is called.
        /// </summary>
        private static void RunProgram(params string[] a_args)
        {
            TestSupport.ComActivation.Enable();
            ComRelease.Enable();
            Assert.NotNull(typeof(NotesSession));
            // The switches are passed as the entry point's string array argument, as a command
            // line would pass them.
            typeof(CALBEREL.XpSyncNotesDotNet.CAppSync).Assembly.EntryPoint.Invoke(null, new object[] { a_args });
        }

        [Fact]
        public void InstallWritesTheAddInsIntoNotesIniInPlaceOfTheTeamAddIns()
        {
            // The team add-in follows another add-in here. After install the team entry is gone
            // and the sync add-in leads the list. An AddInMenus line is appended at the end.
            string ini = Path.Combine(Dir, "notes.ini");
            File.WriteAllLines(ini, new[] { "[Notes]", "EXTMGR_ADDINS=Other.dll,XPTeamNotesExtMgrAddin.DLL", "KeyFileName=user.id" });
            // The finally block resets IniFile and deletes the registry key, because both outlive
            // the test.
            NotesSession.IniFile = ini;
            try
            {
                RunProgram("/install");
                Assert.Equal(new[] { "[Notes]", "EXTMGR_ADDINS=XPNotesExtMgrAddin.DLL,Other.dll", "KeyFileName=user.id", "AddInMenus=XPNotesMenuAddin.DLL" },
                    File.ReadAllLines(ini));
                // Only the presence of V5AddinInstalled under HKCU is checked, not its value.
                Assert.NotNull(Registry.GetValue(@"HKEY_CURRENT_USER\Software\CALBEREL\XPSyncNotes", "V5AddinInstalled", null));
            }
            finally
            {
                NotesSession.IniFile = null;
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL\XPSyncNotes", false);
            }
        }

        /// <summary>
        /// Records the three counts from OnStopped and signals Done, so the test can wait for a
        /// sync that may finish after RunProgram returns.
        /// </summary>
        private class Events : IC4BGroupWareSyncEvents
        {
            public int[] Stopped;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public void OnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
            {
            }

            public void OnStopped(int a_new, int a_changed, int a_deleted, object a_options)
            {
                Stopped = new[] { a_new, a_changed, a_deleted };
                Done.Set();
            }
        }

        /// <summary>
        /// Builds a calendar document with the items the loader reads, takes StartDate from the
        /// start's date part, adds it to the mail database and returns it so that callers can add
        /// items.
        /// </summary>
        private static NotesDocument Appointment(string a_type, string a_subject, DateTime a_start, DateTime a_end, string a_chair)
        {
            var doc = new NotesDocument();
            doc.replaceitemvalue("Form", "Appointment");
            doc.replaceitemvalue("AppointmentType", a_type);
            doc.replaceitemvalue("Subject", a_subject);
            doc.replaceitemvalue("StartDate", a_start.Date);
            doc.replaceitemvalue("StartDateTime", a_start);
            doc.replaceitemvalue("EndDateTime", a_end);
            doc.replaceitemvalue("CalendarDateTime", a_start);
            doc.replaceitemvalue("Chair", a_chair);
            NotesSession.MailDatabase.Documents.Add(doc);
            return doc;
        }

        [Fact]
        public void AnAppointmentThatCannotBeReadLeavesNoPartialListToSend()
        {
            TestSupport.ComActivation.Enable();
            ComRelease.Enable();
            DateTime day1 = DateTime.Today.AddDays(1);
            // A fresh mail database keeps documents added by other tests out of this one.
            NotesSession.MailDatabase = new NotesDatabase("", "mail.nsf");
            Appointment("0", "Review", day1.AddHours(9), day1.AddHours(10), "CN=Ann User/O=Org");
            // the next day's appointment has no start and end time items, so reading it fails
            var broken = new NotesDocument();
            broken.replaceitemvalue("Form", "Appointment");
            broken.replaceitemvalue("AppointmentType", "0");
            broken.replaceitemvalue("StartDate", day1.AddDays(1));
            broken.replaceitemvalue("CalendarDateTime", day1.AddDays(1).AddHours(9));
            NotesSession.MailDatabase.Documents.Add(broken);

            // Building the list fails on the broken document, and the whole result is null rather
            // than a list holding only the readable appointment.
            var loaded = CALBEREL.XpSyncNotesDotNet.CNotesAppointments.Load(7, null);
            Assert.Null(CALBEREL.XpSyncNotesDotNet.CNotesAppointments.CreateServerListForUser(loaded, CALBEREL.Atlas.ATGuid.EmptyGuid()));
        }

        [Fact]
        public void ForceUpdateConvertsTheNotesCalendarWithTheConferenceFields()
        {
            DateTime day1 = DateTime.Today.AddDays(1);
            // The user name matches the chair of the first two entries but not the chair of the
            // meeting, whose organizer is someone else.
            NotesSession.UserName = "CN=Ann User/O=Org";
            NotesSession.MailDatabase = new NotesDatabase("", "mail.nsf");
            Appointment("0", "Review", day1.AddHours(9), day1.AddHours(10), "CN=Ann User/O=Org");
            // Type "2" with start and end on the same day; its converted end comes out as the
            // following midnight in UTC.
            Appointment("2", "Holiday", day1.AddDays(1), day1.AddDays(1), "CN=Ann User/O=Org");
            var meeting = Appointment("3", "Team call", day1.AddHours(14), day1.AddHours(15), "CN=Bob Chair/O=Org");
            Guid conference = Guid.NewGuid(), owner = Guid.NewGuid();
            // The conference items are stored as strings; the meeting's own universal id serves as
            // the original entry id, so it comes back unchanged.
            meeting.replaceitemvalue("c4bconferenceguid", conference.ToString());
            meeting.replaceitemvalue("c4bconferenceownerguid", owner.ToString());
            meeting.replaceitemvalue("c4boriginalentryid", meeting.universalid);

            var events = new Events();
            var sync = new CALBEREL.XpSyncNotesDotNet.CAppSync();
            // Advise returns a cookie; Unadvise in the finally block detaches the handler even
            // when waiting fails.
            int cookie = sync.Advise(events);
            try
            {
                RunProgram("/forceupdate");
                // Waiting gives up after two minutes, so the assertion fails instead of the test
                // hanging.
                Assert.True(events.Done.Wait(TimeSpan.FromMinutes(2)));
            }
            finally
            {
                sync.Unadvise(cookie);
            }
            // All three appointments count as new, and none as changed or deleted.
            Assert.Equal(new[] { 3, 0, 0 }, events.Stopped);

            var loaded = CALBEREL.XpSyncNotesDotNet.CNotesAppointments.Load(7, null);
            var list = CALBEREL.XpSyncNotesDotNet.CNotesAppointments.CreateServerListForUser(loaded, CALBEREL.Atlas.ATGuid.EmptyGuid());
            var call = list.ComplexAppointments.Single(a => a.Subject == "Team call");
            Assert.Equal(new CALBEREL.Atlas.ATGuid(conference), call.ConferenceGuid);
            Assert.Equal(new CALBEREL.Atlas.ATGuid(owner), call.ConferenceOwnerGuid);
            Assert.Equal(meeting.universalid, call.ConferenceOriginalEntryId);
            Assert.Equal(2, call.ConferenceFlags);
            // The organizer name is the common-name part of the chair's hierarchical name, without
            // "CN=" and "/O=Org".
            Assert.Equal("Bob Chair", call.OrganizerName);
            var holiday = list.ComplexAppointments.Single(a => a.Subject == "Holiday");
            Assert.Equal(day1.AddDays(2).ToUniversalTime(), holiday.EndTime);
        }
    }
}

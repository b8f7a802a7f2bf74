/*
 * Builds model roots with Model.Create and checks how XPContact gets its data from different
 * sources: a directory VDCContact, journal entries pushed through the journal client, reminder
 * appointments, and the team display-string converter. Journal and reminder updates show up after
 * the call returns, so Wait polls until a value appears. The journal client is a private field
 * read by reflection, and the test calls it as if the server had sent the entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.UserService.Appointment;
using System.Linq;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using Xunit;

namespace Model.Tests
{
    public class ContactTests
    {
        [Fact]
        public void ContactFromVdcContact()
        {
            // Only the contacts component is created; the contact needs a root to live in.
            var root = Model.Create(XPComponentType.Contacts);
            var vdc = new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object>
            {
                { "givenName", "Anna" }, { "sn", "Berg" }, { "telephoneNumber", "+49 7031 100" }, { "mobile", "+49 171 200" },
                { "us_teamText", "Im Termin" }
            });

            var contact = XPContact.Create(root, vdc);

            Assert.Equal("Anna Berg", contact.DisplayName);
            // The directory's telephoneNumber and mobile fields are expected to become an Office
            // and a Mobile number, in that order.
            Assert.Equal("Office,Mobile", string.Join(",", contact.CallNumbers.Select(n => n.Type)));
            Assert.Equal("Im Termin", contact.PresenceStatusText);
        }
    
        [Fact]
        public void ContactFromJournalEntry()
        {
            var journal = Model.Create(XPComponentType.Journal).GetComponent<XPComponentJournal>();
            // the server's callbacks reach the model through the journal client
            var server = (JournalClient)typeof(XPComponentJournal).GetField("m_journalClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(journal);
            // The partner is linked to the entry through its JournalGuid.
            var partner = new JournalContact(new Dictionary<string, object> { { "displayName", "Carl Dorn" }, { "telephoneNumber", "+49 7031 300" } }) { JournalGuid = Guid.NewGuid() };
            var entry = new JournalEntry { Guid = Guid.NewGuid(), PartnerContactGuid = partner.JournalGuid, TimeStarted = DateTime.UtcNow };

            server.NewJournalEntry(Tuple.Create(entry, partner));
            // Polls until the entry appears and has a partner contact.
            var contact = Wait(() => journal.FindFirstEntry(e => e.BaseEntry.Guid == entry.Guid)?.PartnerContact);

            Assert.Equal("Carl Dorn", contact.DisplayName);
            // Only telephoneNumber was given, so only an Office number is expected.
            Assert.Equal("Office", string.Join(",", contact.CallNumbers.Select(n => n.Type)));

            // the journal's contact data of a later change goes into the same contact
            var changed = new JournalContact(new Dictionary<string, object> { { "displayName", "Carl Dorn" }, { "mobile", "+49 171 400" } }) { JournalGuid = partner.JournalGuid };
            server.ModifiedJournalEntries(Tuple.Create(new List<JournalEntry> { entry }, new List<JournalContact> { changed }));
            // Waits until the mobile number from the change shows up on the contact that already
            // exists.
            Wait(() => contact.CallNumbers.Any(n => n.Type == XPCallNumberType.Mobile) ? contact : null);
            // Same instance: the change updated the existing contact rather than replacing it.
            Assert.Same(contact, journal.FindFirstEntry(e => e.BaseEntry.Guid == entry.Guid).PartnerContact);
        }

        [Fact]
        public void AnAppointmentOverThreeDaysEndsOnItsLastDay()
        {
            var reminder = Model.Create(XPComponentType.Contacts).GetComponent<XPComponentContacts>().Reminder;
            // Tomorrow at 10:00; the end two days and two hours later is 12:00 on the third day.
            var start = DateTime.UtcNow.Date.AddDays(1).AddHours(10);
            var appointment = new USMAppointmentEntry(Guid.NewGuid()) { OriginItemId = "1", StartTime = start, EndTime = start.AddDays(2).AddHours(2) };

            // LoadAppointments is private and takes an array of appointments.
            typeof(XPReminder).GetMethod("LoadAppointments", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reminder, new object[] { new[] { appointment } });

            // The last entry that carries an appointment is expected to keep the original end
            // time.
            Assert.Equal(appointment.EndTime, Wait(() => reminder.AppointmentEntries.LastOrDefault(a => a.Item2 != null)).Item2.EndTime);
        }

        [Fact]
        public void ATeamViewShowsAContactWhoseInfoTypeIsNotBound()
        {
            var root = Model.Create(XPComponentType.Contacts);
            var contact = XPContact.Create(root, new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object> { { "givenName", "Anna" }, { "sn", "Berg" } }));

            // The values are the contact and a display-name type, and the parameter is "team".
            var shown = new CALBEREL.XPhone.Model.Converter.XPContactToDisplayStringConverter().Convert(
                new object[] { contact, CALBEREL.Atlas.ContactList.CLSContactDisplayNameType.DefaultDisplayName }, typeof(object), "team", null);

            Assert.Equal("Anna Berg", ((CALBEREL.XPhone.Model.Converter.XPContactUiData)shown).DisplayName);
        }

        /// <summary>
        /// Calls a_value up to 100 times, 50 ms apart (about five seconds), returns the first
        /// non-null result, and throws TimeoutException if none comes.
        /// </summary>
        private static T Wait<T>(Func<T> a_value) where T : class
        {
            for (var i = 0; i < 100; i++)
            {
                var value = a_value();
                if (value != null)
                    return value;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }
}
}

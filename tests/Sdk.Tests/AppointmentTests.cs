/*
 * Tests parts of the appointment and user-presence SDK against local fakes and in-memory round
 * trips, with no server connection. The first test serves one full-sync data set from a
 * ContractFake through the container built by TestConnectionState.Container. It checks that the
 * client's init flags decide both which server call is made and which calendar sources end up in
 * its cache. The other tests build presence periods, XML appointment lists and user caps directly,
 * and check that their values survive creation, serialization or cloning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserService.Appointment;
using Xunit;

namespace Sdk.Tests
{
    public class AppointmentTests
    {
        /// <summary>
        /// Uses the origin's name as the subject, so a test can tell the cached entries apart by
        /// subject alone; the entry ends two hours from now, so it is not over while the test runs.
        /// </summary>
        static USMAppointmentEntry Entry(CalendarSyncSource a_origin) => new USMAppointmentEntry(Guid.NewGuid()) { Subject = a_origin.ToString(), OriginType = a_origin, EndTime = DateTime.UtcNow.AddHours(2) };

        [Fact]
        public async Task TheModelsSourceFlagsChooseServerOrLocalCacheAndTheSyncedCalendars()
        {
            var server = new ContractFake<IUSMAppointmentContract>();
            // One data set with one entry per origin answers both server calls below, so the two
            // init paths differ only in how the client treats the same data.
            var all = new USMAppointmentFullSyncData { Timestamp = "T1" };
            foreach (var entry in new[] { Entry(CalendarSyncSource.Outlook), Entry(CalendarSyncSource.Office365), Entry(CalendarSyncSource.Notes) })
                all.AppointmentCollection.TryAdd(entry.Id, entry);
            // The answer goes through Wire, so the client gets a freshly deserialized copy, as it
            // would from WCF, and never the test's own objects.
            server.Handlers["GetAppointmentListAsync"] = a => Task.FromResult(TestConnectionState.Wire(all));
            server.Handlers["SynchronizeAsync"] = a => Task.FromResult(TestConnectionState.Wire(all));
            var unity = TestConnectionState.Container<IUSMAppointmentContract, IUSMAppointmentCallbackContract>(server);

            // Without local storage the list comes from the server only, with the Outlook and Office 365 appointments.
            using (var client = new USMAppointmentClient(ATLogFactory.GetOrCreateClientLog("Appointment")))
            {
                // Two source flags are set here, without UseLocalCache; only entries from those
                // two origins are expected in the cache.
                await client.InitAsync(unity, new CCUserSettings(), USMAppointmentClient.InitFlag.DontUseContainer | USMAppointmentClient.InitFlag.UseOutlook | USMAppointmentClient.InitFlag.UseOffice365);
                // Sorted, so the check does not depend on dictionary order; the third origin's
                // entry must be missing.
                Assert.Equal(new[] { "Office365", "Outlook" }, client.Cache.AppointmentCollection.Values.Select(a_e => a_e.Subject).OrderBy(a_s => a_s));
                // Exactly one call is recorded, and it is the list call, not the sync call.
                Assert.Equal(new[] { "GetAppointmentListAsync" }, server.Calls.Select(a_c => a_c.Item1));
            }

            // With the local cache the client compares its cache with the server and takes every calendar.
            server.Calls.Clear();
            // Calls was cleared first, so the next assertion sees only this client's calls; the
            // fake and its handlers are reused unchanged.
            using (var client = new USMAppointmentClient(ATLogFactory.GetOrCreateClientLog("Appointment")))
            {
                // No source flag is set, yet all three entries are expected, so on the local-cache
                // path the origin filter does not apply.
                await client.InitAsync(unity, new CCUserSettings(), USMAppointmentClient.InitFlag.DontUseContainer | USMAppointmentClient.InitFlag.UseLocalCache);
                Assert.Equal(3, client.Cache.AppointmentCollection.Count);
                Assert.Equal(new[] { "SynchronizeAsync" }, server.Calls.Select(a_c => a_c.Item1));
            }
        }

        [Fact]
        public void APermanentStatusStartsNowAndNeverEnds()
        {
            // With the Permanent duration, the period must end at DateTime.MaxValue and start at
            // the current UTC time.
            var period = AUPPeriod.NewPeriod(AUPStatusDurations.Permanent);
            Assert.Equal(DateTime.MaxValue, period.EndTime);
            // Two minutes of slack allow for a slow run while still showing that StartTime is near
            // the current UTC time.
            Assert.True(DateTime.UtcNow - period.StartTime < TimeSpan.FromMinutes(2));
        }

        [Fact]
        public void AnAppointmentListKeepsItsMailboxRecipientsAndFlagsThroughItsXml()
        {
            // The ampersands in the mailbox and the display name must survive XML escaping; the
            // flag value 4 shows that a plain integer field is written and read back.
            var appointment = new CalendarSourceAppointment { Subject = "s", StartTime = new DateTime(2024, 5, 6, 9, 0, 0), Duration = 30, AppointmentAuxiliaryFlags = 4,
                MessageRecipients = new List<CalendarMessageRecipient> { new CalendarMessageRecipient { DisplayName = "Sales & Service", SmtpAddress = "sales@contoso.example" } } };
            var list = new CalendarAppointmentListData { UserMailbox = "r&d@contoso.example", Appointments = new List<CalendarSourceAppointment> { appointment } };

            // Round trip through the list's own ToXml and FromXml, with no file or server
            // involved.
            var read = CalendarAppointmentListData.FromXml(list.ToXml());

            Assert.Equal("r&d@contoso.example", read.UserMailbox);
            // Assert.Single fails unless exactly one appointment came back, and returns it for the
            // checks below.
            var back = Assert.Single(read.Appointments);
            Assert.Equal(4, back.AppointmentAuxiliaryFlags);
            Assert.Equal(new[] { "Sales & Service" }, back.MessageRecipients.Select(a_r => a_r.DisplayName));
        }

        [Fact]
        public void CapsWithAStatusFromTheServerCloneWithItAndTheirAgentFlags()
        {
            var statuses = new AUPAppointmentStatusCollection();
            // The status passes through Wire first, as if it had arrived from the server; its name
            // table holds one entry under the key default.
            statuses.Add(TestConnectionState.Wire(new AUPAppointmentStatus(ATGuid.NewGuid(), true, true, 0, AUPStatusFlags.Empty, new Hashtable { { "default", "Away" } }, AUPStatusDurations.Permanent, 1, true)));
            var caps = new AUPUserCaps(statuses, AUPPolicy.Empty, AUPAccessRights.Empty, new Dictionary<string, List<string>>(), AUPAgentProvider.CallCenter, AUPAgentFlags.LoginWithAgentPIN);

            // The clone must carry over the status list, including the name taken from that table,
            // and the agent flags.
            var clone = caps.Clone();

            Assert.Equal("Away", clone.StatusList[0].GetName());
            Assert.Equal(AUPAgentFlags.LoginWithAgentPIN, clone.AgentFlags);
        }
    }
}

/*
 * Builds client components with different component types and flags and checks single behaviours:
 * settings are set up for a client built with the web default flags, only drop-down commands ask
 * their toolbar callback before running, a federation with a pending request-state change still
 * stops, contacts start their observer without the configuration component, and several converters
 * produce display values. Private members are reached through reflection with the Flags binding
 * set.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Journal;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using Xunit;

namespace Model.Tests
{
    public class ComponentFlagTests
    {
        private const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        [Fact]
        public void AClientWithoutLocalStorageGetsItsSettings()
        {
            // Set before the connector and the client are built, so both see the non-WPF weak
            // event manager.
            CALBEREL.Atlas.Model.ATWeakEventManagerServices.UseWPFImplementation = false;
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            // The test treats the web default flags as a client without local storage; the
            // assertion passes only if Init set up the configuration's sections.
            var root = new XPhoneClient(unity, XPComponentType.Main | XPComponentType.Configuration, XPComponentFlags.Default_Web);

            // The settings were initialised (their sections exist) instead of failing at Init.
            Assert.NotNull(root.GetComponent<XPComponentConfiguration>().AppointmentAppDataLocal);
        }

        [Fact]
        public async System.Threading.Tasks.Task OnlyDropDownModeCommandsAskTheToolbarForANewContextFirst()
        {
            var manager = Model.Create(XPComponentType.Main).Main.CommandManager;
            var asked = 0;
            // The callback counts how often the toolbar is asked and always allows the command.
            var toolbar = manager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.MainWindow, (a_t, a_c) => { asked++; return System.Threading.Tasks.Task.FromResult(true); });
            var run = 0;
            var command = new CALBEREL.Atlas.Model.ATCommand<XPEmptyContext>(CALBEREL.Atlas.Model.ATCommandId.Help, (a_c, a_d) => { run++; return System.Threading.Tasks.Task.FromResult(true); });

            await toolbar.AddCommand(command, XPEmptyContext.Instance, CALBEREL.Atlas.Model.ATCommandMode.ToolbarIcon, null, null, true).ExecuteAsync();
            Assert.Equal(0, asked);
            // One ask for the drop-down command and none for the icon command; both commands ran,
            // so run is 2.
            await toolbar.AddCommand(command, XPEmptyContext.Instance, CALBEREL.Atlas.Model.ATCommandMode.DropDown, null, CALBEREL.Atlas.Model.ATCommandId.Copy, true).ExecuteAsync();
            Assert.Equal(1, asked);
            Assert.Equal(2, run);
        }

        [Fact]
        public async System.Threading.Tasks.Task AFederationWithAStateChangeStillWaitingStops()
        {
            var federation = Model.Create(XPComponentType.Contacts | XPComponentType.Federation).GetComponent<XPComponentFederation>();
            // Leaves a state change for request 7 pending before the stop; a StopAsync that waited
            // on it would hang the test.
            typeof(XPComponentFederation).GetMethod("ChangeContactRequestsState", Flags).Invoke(federation, new object[] { 7L, CALBEREL.Atlas.Federation.FederationContactRequestState.Processed });

            await (System.Threading.Tasks.Task)typeof(XPComponentFederation).GetMethod("StopAsync", Flags).Invoke(federation, null);
        }

        [Fact]
        public void ContactsStartWithoutTheConfiguration()
        {
            var contacts = Model.Create(XPComponentType.Contacts).GetComponent<XPComponentContacts>();
            var info = typeof(XPComponentContacts).GetField("ContactInfoService", Flags).GetValue(contacts);

            // The call must not throw even though the model has no configuration component.
            info.GetType().GetMethod("StartObserver", Flags).Invoke(info, null);
        }

        [Fact]
        public void ADateInAnotherTimeZoneIsShownOnItsDayThere()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("UTC+3", TimeSpan.FromHours(3), "UTC+3", "UTC+3");
            // 20:00 UTC shifted by three hours is 23:00, still the same date, which is the date
            // the converter must show for the zone in its parameter.
            var time = DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(-10).AddHours(20), DateTimeKind.Utc);

            Assert.Equal(time.AddHours(3).ToShortDateString(),
                new XPDateTimeToDisplayStringConverter().Convert(time, typeof(string), new object[] { null, zone }, null));
        }

        [Fact]
        public void TheFaxKeywordForNumbersCountsTheFaxNumbers()
        {
            var numbers = new[] { new XPCallNumber("+49 7031 1", XPCallNumberType.Fax), new XPCallNumber("+49 7031 2", XPCallNumberType.Office) };

            // Of the two numbers only one has the fax type, so the count is 1.
            Assert.Equal(1, new XPCallNumbersFilterConverter().Convert(numbers, typeof(int), "faxAsNumber", null));
        }

        [Fact]
        public void OnlyMissedAndOutgoingCallsShowTheirDuration()
        {
            // Every entry is connected for 150 seconds, so only the state decides whether the
            // duration resource key appears.
            string Line(ATComStateEnum a_state) => XPJournalDateTimeAndDurationToDisplayStringConverter.GetDisplayString(
                new JournalEntry { ComState = a_state, TimeStarted = DateTime.UtcNow, SecondsConnected = 150 });

            Assert.DoesNotContain("ids_Duration", Line(ATComStateEnum.Incall_Connect));
            Assert.Contains("ids_Duration", Line(ATComStateEnum.Outcall_Connect));
            Assert.Contains("ids_Duration", Line(ATComStateEnum.Incall_NoConnect));
        }

        [Fact]
        public void ASentOrFailedFaxIsNotDescribedAsReceived()
        {
            string Line(ATComStateEnum a_state) => XPJournalDateTimeAndDurationToDisplayStringConverter.GetDisplayString(
                new JournalEntry { ComState = a_state, TimeStarted = DateTime.UtcNow });

            // Each state must choose its own description key; the sent and failed fax states must
            // not use the received key.
            Assert.StartsWith("ids_Journal_SendedFaxDescr,", Line(ATComStateEnum.OutFax_Success));
            Assert.StartsWith("ids_Journal_SendedFaxErrorDescr,", Line(ATComStateEnum.OutFax_Error));
            Assert.StartsWith("ids_Journal_ReceivedFaxDescr,", Line(ATComStateEnum.InFax_Success));
        }
    }
}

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
        [Fact]
        public void AClientWithoutLocalStorageGetsItsSettings()
        {
            CALBEREL.Atlas.Model.ATWeakEventManagerServices.UseWPFImplementation = false;
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            var root = new XPhoneClient(unity, XPComponentType.Main | XPComponentType.Configuration, XPComponentFlags.Default_Web);

            // The settings were initialised (their sections exist) instead of failing at Init.
            Assert.NotNull(root.GetComponent<XPComponentConfiguration>().AppointmentAppDataLocal);
        }

        [Fact]
        public void OnlyMissedAndOutgoingCallsShowTheirDuration()
        {
            string Line(ATComStateEnum a_state) => XPJournalDateTimeAndDurationToDisplayStringConverter.GetDisplayString(
                new JournalEntry { ComState = a_state, TimeStarted = DateTime.UtcNow, SecondsConnected = 150 });

            Assert.DoesNotContain("ids_Duration", Line(ATComStateEnum.Incall_Connect));
            Assert.Contains("ids_Duration", Line(ATComStateEnum.Outcall_Connect));
            Assert.Contains("ids_Duration", Line(ATComStateEnum.Incall_NoConnect));
        }
    }
}

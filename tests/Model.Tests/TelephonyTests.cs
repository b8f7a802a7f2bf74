/*
 * Exercises the telephony component of the client model against Moq line mocks, with no server
 * connection. Each test builds a fresh model through Model.Create, takes its XPComponentTelephony,
 * hands it a device whose Line is a mock, and checks which line calls the component makes. Line
 * gives a line that is in service, on hook and able to call, and Device wraps it with a fixed ID.
 * The tests of forwarding and call state reach non-public members by reflection, so renaming those
 * members breaks the tests at run time, not at compile time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.XPhone.Model;
using Moq;
using Xunit;

namespace Model.Tests
{
    public class TelephonyTests
    {
        /// <summary>A line of the telephony SDK as the server would hand it on, with its own command extension.</summary>
        private static Mock<IATTLine> Line()
        {
            // Properties not set up return Moq's defaults (false, null, 0); IsInService and
            // CanMakeCall are true so that a call passes the component's checks unless a test
            // overrides them.
            var line = new Mock<IATTLine>();
            line.SetupGet(l => l.IsInService).Returns(true);
            line.SetupGet(l => l.CanMakeCall).Returns(true);
            line.SetupGet(l => l.State).Returns(enumLineStates.LS_ONHOOK);
            line.SetupGet(l => l.HasExtensions).Returns(true);
            // The getter set up next returns this one instance on every read, so the command
            // extension added below is the one the model finds.
            var extensions = new ExtensionCollection<IATTLine>(line.Object);
            line.SetupGet(l => l.Extensions).Returns(extensions);
            extensions.Add(new ATTLineCommands(line.Object));
            return line;
        }

        private static IXPDevice Device(IATTLine a_line)
        {
            var device = new Mock<IXPDevice>();
            device.SetupGet(d => d.ID).Returns(4711);
            device.SetupGet(d => d.Line).Returns(a_line);
            return device.Object;
        }

        [Fact]
        public async Task MakeCallDialsOnTheLine()
        {
            var line = Line();
            ATTCallNumber dialed = null;
            ATTMakeCallParams callParams = null;
            // The callback keeps the arguments of the MakeCallAsync call, and the completed task
            // with a null call lets the component's awaited call finish; if the component never
            // reaches the line, dialed stays null and the assertion throws a
            // NullReferenceException.
            line.Setup(l => l.MakeCallAsync(It.IsAny<ATTCallNumber>(), It.IsAny<ATTMakeCallParams>()))
                .Callback<ATTCallNumber, ATTMakeCallParams>((n, p) => { dialed = n; callParams = p; })
                .Returns(Task.FromResult<IATTCall>(null));
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();

            await telephony.MakeCallAsync("+49 7031 123456", Device(line.Object));

            Assert.Equal("+49 7031 123456", dialed.CallNumber);
            // OnPreCallPublish is not set by the test, so the component must fill it in before
            // dialling.
            Assert.NotNull(callParams.OnPreCallPublish);
        }

        [Fact]
        public async Task ForwardingGoesToTheLine()
        {
            var line = Line();
            var forwarding = new ATTForwardDataList { new ATTForwardData(enumFeatures.FEATURE_FORWARD, enumFeatureStates.FEATURESTATE_ON) };
            // Moq compares the arguments with Equals, so the component must hand on this list and
            // exactly this flag; line.Verify fails if no call matched.
            line.Setup(l => l.SetFeatureForwardAsync(enumFeatures.FEATURE_FORWARD, forwarding, enumFeatureForwardFlags.FWDFLAG_EXTERNAL)).Returns(Task.CompletedTask).Verifiable();
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();

            await telephony.SetAdvancedForwardingAsync(Device(line.Object), forwarding, enumFeatureForwardFlags.FWDFLAG_EXTERNAL);

            line.Verify();
        }

        [Fact]
        public void AnActiveLineForwardingTakesOverFromTheFollowMeOffEntry()
        {
            // Static and Instance together let one set of flags find the static
            // CreateFMCForwarding and AddForwarding as well as the instance property Client.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();
            var fmc = new Mock<IXPDevice>();
            fmc.SetupGet(d => d.Type).Returns(XPDeviceType.FMC);
            // mobile on / mobile off; with no FMC device at the client the Off entry is the active one
            var list = (List<XPForwarding>)typeof(XPForwarding).GetMethod("CreateFMCForwarding", flags)
                .Invoke(null, new object[] { telephony, fmc.Object, typeof(XPComponentTelephony).GetProperty("Client", flags).GetValue(telephony), false });
            // The constructor is non-public; the device comes from a fresh line mock and the
            // second argument is null.
            var lineForwarding = (XPForwarding)Activator.CreateInstance(typeof(XPForwarding), flags, null, new object[] { Device(Line().Object), null }, null);
            typeof(XPForwarding).GetProperty("ForwardMode").SetValue(lineForwarding, ATTSimpleForwardMode.Unconditional);
            typeof(XPForwarding).GetProperty("IsActive").SetValue(lineForwarding, true);

            // AddForwarding takes its list by reference, so after Invoke args[0] holds whatever
            // list the method left there; that is why the assertion reads args[0] and not list.
            var args = new object[] { list, lineForwarding, false, true };
            typeof(XPComponentTelephony).GetMethod("AddForwarding", flags, null,
                new[] { typeof(List<XPForwarding>).MakeByRefType(), typeof(XPForwarding), typeof(bool), typeof(bool) }, null).Invoke(null, args);

            // Three entries in order: the mobile-on and mobile-off entries both inactive and the
            // added line forwarding active, so the active line forwarding has switched the
            // formerly active Off entry off.
            Assert.Equal(new[] { false, false, true }, ((List<XPForwarding>)args[0]).Select(f => f.IsActive).ToArray());
        }

        [Fact]
        public void ARerouteCallKeepsItsAssistanceState()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();
            var baseCall = new Mock<IATTCall>();
            baseCall.SetupGet(c => c.State).Returns(enumCallStates.CS_CONNECTED);
            baseCall.SetupGet(c => c.Flags).Returns(enumCallStateFlags.CSA_REDIRECTED);
            // The base call is connected, redirected and has the assisted-pending flag; these are
            // all Update sees.
            baseCall.SetupGet(c => c.Flags2).Returns(enumCallStateFlags2.CSA2_ASSISTED_PENDING);
            var call = (XPCall)Activator.CreateInstance(typeof(XPCall), flags, null, new object[] { telephony, baseCall.Object, null }, null);

            typeof(XPCall).GetMethod("Update", flags).Invoke(call, new object[] { null });

            Assert.True(call.IsAssisted);
            // After Update the call still counts as assisted, and its assisted state reads
            // CSA2_LOCAL_CONNECT_PENDING although the base call reports CSA2_ASSISTED_PENDING.
            Assert.Equal(enumCallStateFlags2.CSA2_LOCAL_CONNECT_PENDING, call.AssistedState);
        }

        [Fact]
        public async Task NoCallOnALineOutOfService()
        {
            var line = Line();
            // A later SetupGet on the same property replaces the one made in Line; only
            // IsInService changes.
            line.SetupGet(l => l.IsInService).Returns(false);
            var telephony = Model.Create(XPComponentType.Telephony).GetComponent<XPComponentTelephony>();

            await Assert.ThrowsAsync<XPException>(() => telephony.MakeCallAsync("+49 7031 123456", Device(line.Object)));
            // Times.Never checks that the component threw before it ever called MakeCallAsync on
            // the line.
            line.Verify(l => l.MakeCallAsync(It.IsAny<ATTCallNumber>(), It.IsAny<ATTMakeCallParams>()), Times.Never);
        }
}
}

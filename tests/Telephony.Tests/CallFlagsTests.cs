/*
 * Tests how telephony calls read their state, numbers and flags from a PhoneSnapShotClass
 * snapshot. Call builds a connection, a virtual line, a line and a call in that order through
 * their non-public constructors, passing each object into the next. It gives the call handle 1,
 * which is the index the tests fill in the snapshot. The last test calls the static
 * ATTCltRoot.WeightCallState directly, without building a call.
 */
using System;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using Unity;
using Xunit;

namespace Telephony.Tests
{
    public class CallFlagsTests
    {
        /// <summary>A call of a line as the line creates it from the server's snapshot (handle 1).</summary>
        static IATTCall Call(PhoneSnapShotClass a_snapshot)
        {
            // A bare connection: an empty container, ATTLicense.Null and a null third argument.
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            // The arguments must match a non-public constructor in count, order and type.
            // Otherwise Activator.CreateInstance throws MissingMethodException.
            object vline = New("IntVirtualLine", root, ATGuid.NewGuid(), "Line", enumVirtualLineType.VLTYPE_STATIC, enumVirtualLineFlags.VLFLAGS_NONE, ATGuid.EmptyGuid(), 0);
            object line = New("IntLine", root, vline, ATGuid.NewGuid(), "Line", "200", "tel", true);
            // Handle 1 ties the call to the snapshot entries that the tests set at index 1.
            return (IATTCall)New("IntCall", root, line, a_snapshot, 1, ATGuid.NewGuid());
        }

        /// <summary>
        /// Looks up the type by its full name in the assembly that holds IntCltConnection. A wrong
        /// name leaves the type null, and CreateInstance then throws.
        /// </summary>
        static object New(string a_type, params object[] a_args)
            => Activator.CreateInstance(typeof(IntCltConnection).Assembly.GetType("CALBEREL.Atlas.Telephony." + a_type),
                BindingFlags.Instance | BindingFlags.NonPublic, null, a_args, null);

        [Fact]
        public void ThePartnerCarriesTheExternalNameFlagsOfTheCall()
        {
            var snapshot = new PhoneSnapShotClass();
            snapshot.set_CallState(1, enumCallStates.CS_CONNECTED);
            snapshot.set_CallNumber(1, enumCallNumbers.CN_PARTNER, "4930123");
            // The call carries CSA_INCALL as well, yet the partner's Reason is expected to hold
            // the external-name flag alone.
            snapshot.set_CallFlags(1, enumCallStateFlags.CSA_INCALL | enumCallStateFlags.ddcCallStateFlag_ExternalName);

            var partner = Call(snapshot).CallParty(enumCallNumbers.CN_PARTNER);

            Assert.Equal("4930123", partner.Number.GetCallNumber());
            Assert.Equal(enumCallStateFlags.ddcCallStateFlag_ExternalName, partner.Reason);
        }

        [Theory]
        [InlineData(enumCallStates.CS_DIALTONE, false)]
        [InlineData(enumCallStates.CS_DIALING, false)]
        [InlineData(enumCallStates.CS_CONNECTED, true)]
        public void PublicLinesHoldBackDialtoneAndOutgoingAlertingCalls(enumCallStates a_state, bool a_published)
        {
            var snapshot = new PhoneSnapShotClass();
            snapshot.set_CallState(1, a_state);
            var call = Call(snapshot);

            // CanPublishCall is non-public, so it is found and invoked by reflection on the call's
            // own line.
            var canPublish = call.Line.GetType().GetMethod("CanPublishCall", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(a_published, (bool)canPublish.Invoke(call.Line, new object[] { call }));
        }

        [Fact]
        public void ConferencedVoiceCallsWeighAsConferencedAndAnnouncementsLess()
        {
            var conferenced = enumCallStateFlags.CSA_CONF_CHILD | enumCallStateFlags.CALLSTATEFLAG_VOICE;
            // For the same connected state and flags, the default mode gives 111 and
            // PreferConnected gives 91. Replacing the voice flag with the announcement flag gives
            // 108, which is 3 less.
            Assert.Equal(111, ATTCltRoot.WeightCallState(enumCallStates.CS_CONNECTED, conferenced));
            Assert.Equal(91, ATTCltRoot.WeightCallState(enumCallStates.CS_CONNECTED, conferenced, ATTCltRoot.WeightCallStateMode.PreferConnected));
            Assert.Equal(108, ATTCltRoot.WeightCallState(enumCallStates.CS_CONNECTED, enumCallStateFlags.CSA_CONF_CHILD | enumCallStateFlags.CALLSTATEFLAG_ANNOUNCEMENT));
        }
    }
}

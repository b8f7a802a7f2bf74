/*
 * Exercises telephony classes of the assembly that holds IntCltConnection, creating its non-public
 * ones through reflection on a fresh connection with an empty Unity container and ATTLicense.Null.
 * The tests cover when a line open operation completes, a forward request on a line that is not
 * open, which party of an outgoing call is taken as its destination, delivery of softphone data
 * with negative IDs, the order of virtual lines and which authentication states count as inactive.
 * Each test builds its own root, virtual line and line, so the tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.APM;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;
using Unity;
using Xunit;

namespace Telephony.Tests
{
    public class LineStateTests
    {
        /// <summary>
        /// Resolves the type by name under the CALBEREL.Atlas.Telephony namespace and calls
        /// whichever constructor, public or not, matches a_args. A misspelt name makes GetType
        /// return null, and CreateInstance then throws.
        /// </summary>
        static object New(string a_type, params object[] a_args)
            => Activator.CreateInstance(typeof(IntCltConnection).Assembly.GetType("CALBEREL.Atlas.Telephony." + a_type),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, a_args, null);

        [Theory]
        [InlineData(enumLineStates.LocalHold, true)]
        [InlineData(enumLineStates.RemoteHoldConference, true)]
        [InlineData(enumLineStates.LSA_CAMPEDON, false)]
        public void OpeningALineEndsOnAHeldCallOrConference(enumLineStates a_state, bool a_completed)
        {
            // The open operation of a line waits for a line report of a connected, held, idle or
            // ringing line; a hold is its own state, not the connected one.
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            // Empty parent guid and child index 0, the same positions the Line helper in the
            // ordering test names a_parent and a_childIndex.
            object vline = New("IntVirtualLine", root, ATGuid.NewGuid(), "Line", enumVirtualLineType.VLTYPE_STATIC, enumVirtualLineFlags.VLFLAGS_NONE, ATGuid.EmptyGuid(), 0);
            object line = New("IntLine", root, vline, ATGuid.NewGuid(), "Line", "200", "tel", true);
            // Built with its first two arguments null; the test drives it only through
            // OnPreLineChange.
            var open = (IAsyncResult)New("AsyncOpenLineOperation", null, null, "Open");

            // Looks up OnPreLineChange by name and calls it with the line and an event argument
            // that carries the state and a null exception, the shape of a line report.
            open.GetType().GetMethod("OnPreLineChange").Invoke(open, new[] { line, new ATEventArg<Tuple<enumLineStates, Exception>>(Tuple.Create(a_state, (Exception)null)) });

            // LocalHold and RemoteHoldConference are expected to complete the operation, while
            // LSA_CAMPEDON leaves it pending.
            Assert.Equal(a_completed, open.IsCompleted);
        }

        [Fact]
        public void TheForwardBeginExtensionHandsTheRequestToTheLine()
        {
            // The line itself answers: this one is not open, so it refuses the request.
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            object vline = New("IntVirtualLine", root, ATGuid.NewGuid(), "Line", enumVirtualLineType.VLTYPE_STATIC, enumVirtualLineFlags.VLFLAGS_NONE, ATGuid.EmptyGuid(), 0);
            var line = (IATTLine)New("IntLine", root, vline, ATGuid.NewGuid(), "Line", "200", "tel", true);

            // The line was never opened, so the call is expected to throw ATTCltException at once
            // instead of returning an IAsyncResult.
            Assert.Throws<ATTCltException>(() => line.BeginSetFeatureForward(enumFeatures.FEATURE_FORWARD, new ATTForwardDataList(), null, null));
        }

        [Fact]
        public void TheMadeUpDestinationOfAnOutgoingCallIsNotGivenTheCallsForwardReason()
        {
            // Two partner numbers and no redirection party: the final destination is made up from
            // the last partner, with a reason of its own, not the forward reason of the call.
            var parties = new List<ATTCallParty>
            {
                new ATTCallParty(enumCallNumbers.CN_PARTNER, new ATTCallNumber("201"), "First", enumCallStateFlags.CSF_EMPTY),
                new ATTCallParty(enumCallNumbers.CN_PARTNER, new ATTCallNumber("202"), "Last", enumCallStateFlags.CSF_EMPTY),
            };

            // Own number "200", connected, flagged outgoing and CSA_FORWARDED2; both parties are
            // CN_PARTNER entries, and none of them is a redirection party.
            var found = ATTCltRoot.FindMostInterestingCallHistory(new ATTCallNumber("200"), enumCallStates.CS_CONNECTED,
                enumCallStateFlags.CSA_OUTCALL | enumCallStateFlags.CSA_FORWARDED2, parties);

            // "202" is the later of the two partners.
            Assert.Equal("202", found.Item1.Number.GetCallNumber());
            // CSA_REASON2_MASK isolates the reason bits of the returned flags; they must read
            // CALLPARTYREASON_UNKNOWN although the call carries CSA_FORWARDED2.
            Assert.Equal(enumCallStateFlags.CALLPARTYREASON_UNKNOWN, found.Item2 & enumCallStateFlags.CSA_REASON2_MASK);
        }

        [Fact]
        public async Task SoftphoneDataWithALowerNegativeIdAfterANegativeOneIsDelivered()
        {
            // Negative IDs come after a client dead loop or a regenerated database; they are always delivered.
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            object vline = New("IntVirtualLine", root, ATGuid.NewGuid(), "Line", enumVirtualLineType.VLTYPE_STATIC, enumVirtualLineFlags.VLFLAGS_NONE, ATGuid.EmptyGuid(), 0);
            // The phone is reached through the line's Phone property; IsSoftphoneOpen is then set
            // through reflection.
            var phone = (IntPhone)((IntLine)New("IntLine", root, vline, ATGuid.NewGuid(), "Line", "200", "tel", true)).Phone;
            typeof(IntPhone).GetProperty("IsSoftphoneOpen").SetValue(phone, true);
            // Published before any data arrives, so the phone already has SOFTPHONE among its
            // active local softphone types.
            phone.Messenger.Send(ATTFmcDeviceTypes.SOFTPHONE, "phone.ActiveLocalSoftphoneTypes");
            var delivered = new List<long>();
            phone.OnSoftphoneData += (s, e) => delivered.Add(e.Data.Id);

            phone.FireOnSoftphoneData(-3, new ATTSoftphoneData("Event", -3, "text", "a"));
            // -7 is lower than the earlier -3; both are expected to be delivered, in send order.
            phone.FireOnSoftphoneData(-7, new ATTSoftphoneData("Event", -7, "text", "b"));
            // Delivery runs on the private m_softphoneDataQueue. Awaiting an empty action queued
            // after the two items waits for the work ahead of it, so the assert sees both
            // deliveries.
            await ((ATTaskQueueEx)typeof(IntPhone).GetField("m_softphoneDataQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(phone)).EnqueueAction(() => { });

            Assert.Equal(new long[] { -3, -7 }, delivered);
        }

        [Fact]
        public void ALineOfAnotherParentSortsOnTheSameSideOfTwoSiblings()
        {
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            // Builds a static virtual line with the given name, parent and child index.
            IATTVirtualLine Line(string a_name, ATGuid a_parent, int a_childIndex) => (IATTVirtualLine)New("IntVirtualLine", root, ATGuid.NewGuid(), a_name,
                enumVirtualLineType.VLTYPE_STATIC, enumVirtualLineFlags.VLFLAGS_NONE, a_parent, a_childIndex);
            var parent = ATGuid.NewGuid();
            // first and second share a parent, with indexes 0 and 1; other has a parent of its
            // own. The names C, A and B put alphabetical order against child order.
            IATTVirtualLine first = Line("C", parent, 0), second = Line("A", parent, 1), other = Line("B", ATGuid.NewGuid(), 0);
            var compare = new Services.CompareVirtualLine(ATGuid.Empty);

            // first (index 0, name C) sorts before second (index 1, name A), so under one parent
            // the child index outranks the name.
            Assert.True(compare.Compare(first, second) < 0);
            // Both siblings must fall on the same side of other; if other sorted between them, the
            // ordering would not be consistent enough for a sort.
            Assert.Equal(Math.Sign(compare.Compare(first, other)), Math.Sign(compare.Compare(second, other)));
        }

        [Fact]
        public void AnUnusedOrSkippedAuthenticationIsInactive()
        {
            // Unused and Skipped count as inactive; Locked does not.
            Assert.True(ATTAuthenticationStatus.Unused.IsInactive());
            Assert.True(ATTAuthenticationStatus.Skipped.IsInactive());
            Assert.False(ATTAuthenticationStatus.Locked.IsInactive());
        }
    }
}

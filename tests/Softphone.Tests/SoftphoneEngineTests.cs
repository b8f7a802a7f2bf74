using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Softphone.IceLinkV3;
using Xunit;

namespace Softphone.Tests
{
    public class SoftphoneEngineTests
    {
        /// <summary>
        /// The call's origin is set by the base class when the server asks for a call; the test plays that part.
        /// </summary>
        private static FMCall NewCall(SoftphoneIceLink a_engine, ATTSoftphoneCallBase.CallOrigin a_origin)
        {
            var call = new FMCall(a_engine, ATGuid.NewGuid());
            typeof(ATTSoftphoneCallBase).GetMethod("SetOrigin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(call, new object[] { a_origin });
            return call;
        }

        private static async Task WaitForState(FMCall a_call, ATTSoftphoneCallBase.CallState a_state)
        {
            for (var i = 0; i < 100 && a_call.State != a_state; i++)
                await Task.Delay(50);
            Assert.Equal(a_state, a_call.State);
        }

        [Fact]
        public async Task LoaderCreatesEngineFromItsFileNameAndInitFailsWithoutWasapi()
        {
            var client = ATTSoftphoneClientConfig.CreateClient(null, "TelephonySoftphoneIceLinkV3.dll", a_emulateDevices: true);
            Assert.Equal(typeof(SoftphoneIceLink).FullName, client.GetType().FullName);

            // The device enumerator of Windows core audio is created first; without it the init fails and is undone.
            await Assert.ThrowsAnyAsync<Exception>(() => client.InitAsync(new Dictionary<string, string> { { "Enable", "true" } }));
            Assert.False(client.IsInitialized);
        }

        [Fact]
        public async Task OutgoingCallOffersAnswerConnectsAndHangUpEnds()
        {
            using (var engine = new SoftphoneIceLink(null, true))
            {
                var caller = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Outgoing);
                var (offer, _) = await caller.InitOutgoingAsync();
                Assert.Contains("m=audio 9 UDP/TLS/RTP/SAVPF 96 0 8", offer);
                Assert.Contains("a=rtpmap:96 opus/48000/2", offer);

                var callee = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Incoming);
                var (answer, _) = await callee.InitIncomingAsync(offer);
                Assert.Contains("a=rtpmap:96 opus/48000/2", answer);

                await caller.ReceiveSDPAsync(answer);
                await WaitForState(caller, ATTSoftphoneCallBase.CallState.Connected);
                Assert.True(caller.OfferAnswerReceived);

                await caller.CancelAsync();
                Assert.Equal(ATTSoftphoneCallBase.CallState.Idle, caller.State);
                caller.Dispose();
                callee.Dispose();
            }
        }
    }
}

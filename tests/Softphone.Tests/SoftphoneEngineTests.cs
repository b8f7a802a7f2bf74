/*
 * Tests the softphone engine SoftphoneIceLink and its FMCall calls without a server: the engine is
 * created with null and true, and the tests plant a mocked IATTSoftphone in the private
 * m_signalling field, call non-public handlers and read private fields by reflection. NewCall
 * creates a call and sets its origin as the base class would, WaitForState polls a call's state
 * for about five seconds, and Connection builds a mocked signalling connection with a given line
 * state and a working messenger. Tests that set m_signalling reset it to null before the engine is
 * disposed. The last tests cover the audio ring buffer, the capture source across a change of wave
 * format and a full offer and answer between two calls of one engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Softphone.IceLinkV3;
using Moq;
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
            // Every call gets a new ID.
            var call = new FMCall(a_engine, ATGuid.NewGuid());
            // SetOrigin is non-public on ATTSoftphoneCallBase, so it is looked up there and
            // invoked on the call.
            typeof(ATTSoftphoneCallBase).GetMethod("SetOrigin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(call, new object[] { a_origin });
            return call;
        }

        private static async Task WaitForState(FMCall a_call, ATTSoftphoneCallBase.CallState a_state)
        {
            // At most 100 rounds of 50 ms, about 5 s, ending early once the state matches; the
            // assertion after the loop then reports the last state seen.
            for (var i = 0; i < 100 && a_call.State != a_state; i++)
                await Task.Delay(50);
            Assert.Equal(a_state, a_call.State);
        }

        private static Mock<IATTSoftphone> Connection(enumLineStates a_lineState)
        {
            var line = new Mock<IATTLine>();
            line.Setup(l => l.State).Returns(a_lineState);
            var connection = new Mock<IATTSoftphone>();
            connection.Setup(c => c.Line).Returns(line.Object);
            // A real messenger, so messages the engine sends reach receivers the test registers on
            // it.
            connection.Setup(c => c.Messenger).Returns(new ATSimpleMessenger());
            return connection;
        }

        [Fact]
        public void OnlyALineInStimulusModeKeepsSoftphoneCallsOff()
        {
            // The private field is declared on ATTSoftphoneBase and must be looked up there:
            // GetField does not return private fields of a base class through the derived type.
            var field = typeof(ATTSoftphoneBase).GetField("m_signalling", BindingFlags.Instance | BindingFlags.NonPublic);
            var update = typeof(SoftphoneIceLink).GetMethod("UpdateFmcData", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var state in new[] { enumLineStates.LS_UNKNOWN, enumLineStates.LS_STIMULUS })
            {
                using (var engine = new SoftphoneIceLink(null, true))
                {
                    // The mock is planted before UpdateFmcData, which reads the line state through
                    // it.
                    field.SetValue(engine, Connection(state).Object);
                    update.Invoke(engine, new object[] { new ATTFmcData(enumFeatureStates.FEATURESTATE_ON, null, null, false, true) });
                    // LS_UNKNOWN still allows softphone calls; only LS_STIMULUS turns them off.
                    Assert.Equal(state != enumLineStates.LS_STIMULUS, engine.CanHaveActiveSoftphoneCalls);
                    field.SetValue(engine, null);
                }
            }
        }

        [Fact]
        public void ServersBefore52GetOnlyTheSoftclientAsActiveServerType()
        {
            var field = typeof(ATTSoftphoneBase).GetField("m_signalling", BindingFlags.Instance | BindingFlags.NonPublic);
            var update = typeof(SoftphoneIceLink).GetMethod("UpdateFmcData", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var version in new[] { ATClientVersionInfo.Version_51, ATClientVersionInfo.Version_52 })
            {
                using (var engine = new SoftphoneIceLink(null, true))
                {
                    var connection = Connection(enumLineStates.LS_ONHOOK);
                    connection.Setup(c => c.ClientVersion).Returns(version);
                    connection.Setup(c => c.IsInService).Returns(true);
                    var sent = new List<ATTFmcDeviceTypes>();
                    // Registers under the token "phone.ActiveServerSoftphoneTypes" with the test
                    // as recipient; sent collects every value the engine sends under it.
                    connection.Object.Messenger.Register<ATTFmcDeviceTypes>(this, sent.Add, "phone.ActiveServerSoftphoneTypes");
                    field.SetValue(engine, connection.Object);
                    update.Invoke(engine, new object[] { new ATTFmcData(enumFeatureStates.FEATURESTATE_ON, null, null, false, true) });
                    // Version_51 must get SOFTPHONE and Version_52 EMPTY; Assert.Single also
                    // checks that exactly one message was sent.
                    var expected = version < ATClientVersionInfo.Version_52 ? ATTFmcDeviceTypes.SOFTPHONE : ATTFmcDeviceTypes.EMPTY;
                    Assert.Equal(expected, Assert.Single(sent));
                    field.SetValue(engine, null);
                }
            }
        }

        [Fact]
        public void ALineLeavingServiceCancelsTheSoftphoneCalls()
        {
            using (var engine = new SoftphoneIceLink(null, true))
            {
                var id = Guid.NewGuid();
                // GetOrAddCall is declared on the direct base class and is looked up there by its
                // exact signature (Guid, bool, bool) to select that overload.
                typeof(SoftphoneIceLink).BaseType.GetMethod("GetOrAddCall", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Guid), typeof(bool), typeof(bool) }, null)
                    .Invoke(engine, new object[] { id, true, true });
                var lineChange = typeof(ATTSoftphoneBase).GetMethod("signalling_OnLineChange", BindingFlags.Instance | BindingFlags.NonPublic);

                // The handler gets the new line state before the old one; here the line comes into
                // service, and the call stays.
                lineChange.Invoke(engine, new object[] { null, enumLineStates.LS_ONHOOK | enumLineStates.LSA_INSERVICE, enumLineStates.LS_ONHOOK, enumLineChange.LC_STATE, enumFeatures.FEATURE_UNKNOWN });
                Assert.NotNull(engine.GetCall(id, false));
                // Now the old state has LSA_INSERVICE and the new one does not, and the engine
                // removes the call.
                lineChange.Invoke(engine, new object[] { null, enumLineStates.LS_ONHOOK, enumLineStates.LS_ONHOOK | enumLineStates.LSA_INSERVICE, enumLineChange.LC_STATE, enumFeatures.FEATURE_UNKNOWN });
                Assert.Null(engine.GetCall(id, false));
            }
        }

        [Fact]
        public async Task OpeningWithVideoResetsTheSlidersOfTheWebcam()
        {
            using (var engine = new SoftphoneIceLink(null, true))
            {
                // InitAsync, which needs core audio, would have run.
                typeof(ATTSoftphoneBase).GetProperty("IsInitialized").SetValue(engine, true);
                // A 640x480 camera at 30 frames per second, placed in the private field the engine
                // keeps its webcam source in.
                var webcam = new VALMEBEX.IceLink.AForge.CameraSource(new VALMEBEX.IceLink.VideoConfig(640, 480, 30));
                typeof(SoftphoneIceLink).GetField("m_webcamSource", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, webcam);
                engine.EnableVideo = true;

                await engine.OpenAsync(Connection(enumLineStates.LS_ONHOOK).Object);
                // Opening with video enabled sets the flag on the webcam.
                Assert.True(webcam.ResetForSliders);
                await engine.CloseAsync();
            }
        }

        [Fact]
        public async Task LoaderCreatesEngineFromItsFileNameAndInitFailsWithoutWasapi()
        {
            // The engine is created from the name of its assembly file, with emulated devices.
            var client = ATTSoftphoneClientConfig.CreateClient(null, "TelephonySoftphoneIceLinkV3.dll", a_emulateDevices: true);
            Assert.Equal(typeof(SoftphoneIceLink).FullName, client.GetType().FullName);

            // The device enumerator of Windows core audio is created first; without it the init fails and is undone.
            await Assert.ThrowsAnyAsync<Exception>(() => client.InitAsync(new Dictionary<string, string> { { "Enable", "true" } }));
            // The failed init is undone, so the client does not count as initialised.
            Assert.False(client.IsInitialized);
        }

        /// <summary>
        /// A new call takes its microphone from the phone: the phone reports its microphone mute (FEATURE_VOL_MIC) off,
        /// which is no audio state of its own, so the call starts unmuted.
        /// </summary>
        [Fact]
        public async Task ACallOnAnUnmutedPhoneStartsUnmuted()
        {
            using (var engine = new SoftphoneIceLink(null, true))
            {
                var connection = Connection(enumLineStates.LS_ONHOOK);
                connection.Setup(c => c.IsInService).Returns(true);
                connection.Setup(c => c.Features).Returns(enumFeatures.FEATURE_VOL_MIC);
                // The phone offers the microphone feature and reports it off.
                connection.Setup(c => c.GetFeature(enumFeatures.FEATURE_VOL_MIC)).Returns(enumFeatureStates.FEATURESTATE_OFF);
                var field = typeof(ATTSoftphoneBase).GetField("m_signalling", BindingFlags.Instance | BindingFlags.NonPublic);
                field.SetValue(engine, connection.Object);
                var caller = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Outgoing);
                await caller.InitOutgoingAsync();
                // The private field holds the local media together with a task; only the media is
                // checked.
                var media = (Tuple<VALMEBEX.IceLink.LocalMedia, Task>)typeof(FMCall).GetField("m_localMedia", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(caller);
                Assert.False(media.Item1.AudioMuted);
                await caller.CancelAsync();
                caller.Dispose();
                field.SetValue(engine, null);
            }
        }

        /// <summary>
        /// The phone system's ringing state on the caller's side lifts a call to RingingCampedon; an incoming call
        /// rung in the same state stays Ringing.
        /// </summary>
        [Fact]
        public void ARingingCallOnTheCallersSideIsRingingCampedOn()
        {
            // The handler is declared on the generic base closed over SoftphoneIceLink, so it is
            // looked up on that type.
            var change = typeof(ATTSoftphoneCallBase<SoftphoneIceLink>).GetMethod("signalling_OnCallChange", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var engine = new SoftphoneIceLink(null, true))
            {
                foreach (var (flags, state) in new[] { (enumCallStateFlags.CSA_OUTCALL, ATTSoftphoneCallBase.CallState.RingingCampedon), (enumCallStateFlags.CSA_INCALL, ATTSoftphoneCallBase.CallState.Ringing) })
                {
                    var call = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Outgoing);
                    // The handler gets the new call state CS_SIGNALLING before the old state
                    // CS_DIALING, with the same flags as new and old; both calls are outgoing, so
                    // only the flags decide between RingingCampedon and Ringing.
                    change.Invoke(call, new object[] { null, enumCallStates.CS_SIGNALLING, enumCallStates.CS_DIALING, flags, flags, default(enumCallChange), default(enumCallNumbers), default(enumCallInfo) });
                    Assert.Equal(state, call.State);
                    call.Dispose();
                }
            }
        }

        /// <summary>
        /// The calls share the local media: a call that ends leaves it to the call still going on, and the last call
        /// to end stops it after the stop delay.
        /// </summary>
        [Fact]
        public async Task TheLocalMediaStopsOnlyWhenTheLastCallHasEnded()
        {
            var add = typeof(SoftphoneIceLink).BaseType.GetMethod("GetOrAddCall", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Guid), typeof(bool), typeof(bool) }, null);
            var remove = typeof(SoftphoneIceLink).BaseType.GetMethod("RemoveCall", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Guid), typeof(TimeSpan?) }, null);
            var localMedia = typeof(SoftphoneIceLink).GetProperty("LocalMedia", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var engine = new SoftphoneIceLink(null, true))
            {
                var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
                foreach (var id in ids)
                {
                    // GetOrAddCall returns a tuple whose first item is the call; the bool is not
                    // used.
                    var call = ((Tuple<FMCall, bool>)add.Invoke(engine, new object[] { id, true, true })).Item1;
                    typeof(ATTSoftphoneCallBase).GetMethod("SetOrigin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(call, new object[] { ATTSoftphoneCallBase.CallOrigin.Outgoing });
                    await call.InitOutgoingAsync();
                }
                // Both calls use the engine's one LocalMedia.
                var media = localMedia.GetValue(engine);
                Assert.NotNull(media);

                // A null delay leaves RemoveCall to its own stop delay; the waits of 3 s rely on
                // that delay being shorter.
                remove.Invoke(engine, new object[] { ids[0], null });
                await Task.Delay(3000);
                // The second call still runs, so the very same media object is still in place.
                Assert.Same(media, localMedia.GetValue(engine));

                remove.Invoke(engine, new object[] { ids[1], null });
                await Task.Delay(3000);
                // After the last call has ended and the delay has passed, the engine no longer
                // holds local media.
                Assert.Null(localMedia.GetValue(engine));
            }
        }

        [Fact]
        public void APackageDropKeepsTheRemainingBlocksInOrder()
        {
            // A buffer of 100 bytes holds the 20 written bytes with room to spare.
            using (var buffer = new NACircularBuffer(100))
            {
                // Ten 2-byte blocks, 1,1,2,2 up to 10,10: each block is one 16-bit mono sample, so
                // every block is recognisable by its value.
                var blocks = Enumerable.Range(1, 10).SelectMany(i => new[] { (byte)i, (byte)i }).ToArray();
                buffer.Write(blocks, 0, blocks.Length);

                // 0x1 drops whole blocks instead of stretching the audio.
                Assert.Equal(4, buffer.WaveShrink(4, new NAudio.Wave.WaveFormat(8000, 16, 1), 0x1));
                var left = new byte[buffer.Count];
                buffer.Read(left, 0, left.Length);
                // One byte per block shows which blocks remain: 5 and 10 are gone, and the other
                // eight keep their order.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 6, 7, 8, 9 }, left.Where((b, i) => i % 2 == 0));
            }
        }

        /// <summary>
        /// A capture device that takes over from one of another wave format is set up for its own format: after a
        /// 32-bit float microphone, one that gives the output format itself passes its data on as it is.
        /// </summary>
        [Fact]
        public void ANewCaptureDeviceIsSetUpForItsOwnWaveFormat()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The generator type is not public and is looked up by name in the assembly of
            // NASource.
            var generator = typeof(NASource).Assembly.GetType("CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.NASignalGenerator");
            var output = new NAudio.Wave.WaveFormat(48000, 16, 2);
            using (var engine = new SoftphoneIceLink(null, true))
            {
                // 48 kHz stereo, enabled so that captured data is passed on.
                var source = new NASource(engine, new VALMEBEX.IceLink.AudioConfig(48000, 2)) { IsEnabled = true };
                typeof(NASource).GetField("OutputWaveFormat", flags).SetValue(source, output); // as StartWasapi sets it
                var raised = new List<byte[]>();
                source.OnRaiseFrame += f => raised.Add(f.Buffer.DataBuffer.Data);
                var data = new byte[1920];
                // First a 32-bit float device, then one that delivers the output format itself.
                foreach (var format in new[] { NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(48000, 2), output })
                {
                    // a device change stops the capture before the next device's capture reports its format
                    typeof(NASource).GetMethod("StopWasapi", flags).Invoke(source, null);
                    // The generator is created without running its constructor; only its wave
                    // format field is set.
                    var device = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(generator);
                    generator.GetField("m_waveFormat", flags).SetValue(device, format);
                    typeof(NASource).GetField("WasapiIn", flags).SetValue(source, device);
                    // 1920 bytes at 48 kHz, 16 bits and 2 channels are 1920 / 4 = 480 frames, i.e.
                    // 10 ms.
                    typeof(NASource).GetMethod("WasapiIn_DataAvailable", flags).Invoke(source, new object[] { device, new NAudio.Wave.WaveInEventArgs(data, data.Length) });
                }
                // The same array as the input means the last frame was passed on unconverted; if
                // nothing was raised, LastOrDefault gives null and the assertion fails.
                Assert.Same(data, raised.LastOrDefault());
            }
        }

        [Fact]
        public async Task OutgoingCallOffersAnswerConnectsAndHangUpEnds()
        {
            using (var engine = new SoftphoneIceLink(null, true))
            {
                var caller = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Outgoing);
                // The first item of the result is the SDP offer.
                var (offer, _) = await caller.InitOutgoingAsync();
                // The audio line offers payload 96, mapped to Opus at 48 kHz stereo, before the
                // static payload types 0 and 8 (G.711 µ-law and A-law).
                Assert.Contains("m=audio 9 UDP/TLS/RTP/SAVPF 96 0 8", offer);
                Assert.Contains("a=rtpmap:96 opus/48000/2", offer);

                var callee = NewCall(engine, ATTSoftphoneCallBase.CallOrigin.Incoming);
                // A second call on the same engine answers the offer.
                var (answer, _) = await callee.InitIncomingAsync(offer);
                Assert.Contains("a=rtpmap:96 opus/48000/2", answer);

                await caller.ReceiveSDPAsync(answer);
                // Connecting finishes asynchronously after the answer, so the state is polled.
                await WaitForState(caller, ATTSoftphoneCallBase.CallState.Connected);
                Assert.True(caller.OfferAnswerReceived);

                await caller.CancelAsync();
                // Cancelling brings the caller back to Idle as soon as the await returns.
                Assert.Equal(ATTSoftphoneCallBase.CallState.Idle, caller.State);
                caller.Dispose();
                callee.Dispose();
            }
        }
    }
}

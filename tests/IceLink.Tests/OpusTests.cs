/*
 * Drives the Opus encoder and decoder through SDP negotiation, raw PCM frames and control frames.
 * The encoder takes in-band FEC from the remote description and adapts FEC and the loss percentage
 * to smoothed reported loss. The decoder advertises FEC in the local description. It fills gaps in
 * timestamps with concealed or recovered frames.
 */
using System.Collections.Generic;
using System.Linq;
using VALMEBEX.IceLink;
using Xunit;

namespace IceLink.Tests
{
    public class OpusTests
    {
        /// <summary>
        /// A minimal SDP with one audio line offering payload type 111 as Opus at 48 kHz stereo;
        /// tests append fmtp or ptime lines to it.
        /// </summary>
        private const string Sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\nm=audio 9 UDP/TLS/RTP/SAVPF 111\r\nc=IN IP4 0.0.0.0\r\na=rtpmap:111 opus/48000/2\r\n";
        private static readonly AudioConfig Stereo = new AudioConfig(48000, 2);

        /// <summary>
        /// Parses the base SDP plus the extra lines and returns the first, and only, media
        /// description.
        /// </summary>
        private static VALMEBEX.IceLink.Sdp.MediaDescription Media(string extraLines)
        {
            return VALMEBEX.IceLink.Sdp.Message.Parse(Sdp + extraLines).MediaDescriptions[0];
        }

        private static AudioFrame PcmFrame(int milliseconds, long timestamp = 0)
        {
            // 48 samples per millisecond at 48 kHz, times two channels of two bytes each, gives 4
            // bytes per sample; 20 ms is 3840 bytes.
            var buffer = new AudioBuffer(DataBuffer.Allocate(48 * milliseconds * 4), new VALMEBEX.IceLink.Pcm.Format(Stereo));
            return new AudioFrame(milliseconds, buffer) { Timestamp = timestamp };
        }

        [Fact]
        public void Encoder_TakesFecFromRemoteSdp_AndAppliesTargetBitrate()
        {
            foreach (var fec in new[] { "1", "0" })
            {
                var encoder = new VALMEBEX.IceLink.Opus.Encoder(Stereo);
                AudioFrame raised = null;
                encoder.OnRaiseFrame += f => raised = f;
                encoder.ProcessSdpMediaDescription(Media("a=fmtp:111 minptime=10;useinbandfec=" + fec + "\r\n"), true, false);

                // The frame follows the SDP, so the encoder is already configured when it first
                // encodes; raised captures the encoded output.
                encoder.ProcessFrame(PcmFrame(20));

                Assert.Equal(fec == "1", encoder.CodecConfig.ForwardErrorCorrection);
                Assert.Equal(32, encoder.Bitrate);
                Assert.Equal("opus", raised.LastBuffer.Format.Name);
            }
        }

        [Fact]
        public void Encoder_SmoothsReportedLoss_AndSwitchesFecOnAtTrigger()
        {
            // The source 1234 matches only the first report block of the later report; the block
            // for 99 is ignored.
            var encoder = new VALMEBEX.IceLink.Opus.Encoder(Stereo) { OutputSynchronizationSource = 1234 };
            encoder.ProcessSdpMediaDescription(Media("a=fmtp:111 useinbandfec=1\r\n"), true, false);
            encoder.ProcessFrame(PcmFrame(20));
            var config = encoder.CodecConfig;
            config.ForwardErrorCorrection = false;
            config.PacketLossPercent = 10;
            // A result of 0 means the config was accepted; FEC starts off and loss at 10, so the
            // next reports show the adaptation.
            Assert.Equal(0, encoder.SetCodecConfig(config));

            // 0.2 lost: smoothed 0.05, 5 % is below the trigger (10)
            encoder.ProcessControlFrames(new MediaControlFrame[] { new ReportControlFrame(new ReportBlock { SynchronizationSource = 1234, PercentLost = 0.2 }, new ReportBlock { SynchronizationSource = 99, PercentLost = 1 }) });
            Assert.False(encoder.CodecConfig.ForwardErrorCorrection);
            // Below the trigger the configured percent is not lowered to the smoothed 5.
            Assert.Equal(10, encoder.CodecConfig.PacketLossPercent);

            // 1.0 lost: change 0.8, smoothed 0.75 * 0.05 + 0.25 * 0.8 = 0.2375
            encoder.ProcessControlFrames(new MediaControlFrame[] { new ReportControlFrame(new ReportBlock { SynchronizationSource = 1234, PercentLost = 1 }) });
            Assert.True(encoder.CodecConfig.ForwardErrorCorrection);
            // The smoothed 0.2375 as a percent is 23.75, stored as 23, and reaching the trigger
            // switches FEC on.
            Assert.Equal(23, encoder.CodecConfig.PacketLossPercent);
        }

        [Fact]
        public void Decoder_AdvertisesFec_AndFillsLossWithFecThenPlc()
        {
            var decoder = new VALMEBEX.IceLink.Opus.Decoder(Stereo);
            var local = Media(string.Empty);
            // The description passed with both flags true gets the fmtp line written into it.
            decoder.ProcessSdpMediaDescription(local, true, true);
            Assert.Contains("a=fmtp:111 useinbandfec=1;stereo=1\r\n", local.ToString());
            // The other side's ptime of 40 sets the 40 ms frame length that the generated frames
            // use as well.
            decoder.ProcessSdpMediaDescription(Media("a=ptime:40\r\n"), false, false);
            var raised = new List<AudioFrame>();
            decoder.OnRaiseFrame += f => raised.Add(f);

            decoder.ProcessFrame(PcmFrame(40, 0));
            // two 40 ms packets (3840 samples) are lost before this one
            decoder.ProcessFrame(PcmFrame(40, 3 * 1920));

            Assert.Equal(4, raised.Count);
            Assert.All(raised, f => Assert.Equal(40, f.Duration));
            // The first frame arrives normally; the first gap is concealed by PLC, the second is
            // recovered by FEC from the packet that did arrive, and then that packet itself is
            // decoded.
            Assert.Equal(new[] { false, true, false, false }, raised.Select(f => f.LastBuffer.GeneratedByPlc));
            Assert.Equal(new[] { false, false, true, false }, raised.Select(f => f.LastBuffer.RecoveredByFec));
        }
    }
}

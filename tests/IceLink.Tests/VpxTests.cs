/*
 * Checks how encoder quality maps to the VP8 max quantizer and how configs are validated. It
 * checks the default CPU setting of VP8 and VP9. It covers VP8 bitrate and key-frame behaviour. It
 * also checks that the VP8 decoder outputs nothing and requests a key frame until one arrives.
 */
using System;
using System.Collections.Generic;
using VALMEBEX.IceLink;
using Xunit;

namespace IceLink.Tests
{
    public class VpxTests
    {
        private static VideoFrame I420Frame()
        {
            // A 16x16 I420 frame needs 256 luma bytes plus two quarter-size chroma planes, 384
            // bytes in all.
            return new VideoFrame(new VideoBuffer(16, 16, DataBuffer.Allocate(16 * 16 * 3 / 2), VideoFormat.I420));
        }

        [Fact]
        public void Encoder_QualityMapsToMaxQuantizer_AndRejectedConfigsStayOut()
        {
            var encoder = new VALMEBEX.IceLink.Vp8.Encoder();
            encoder.Quality = 0.5;
            // Higher quality gives a lower max quantizer: 0.5 maps to 47, and 2 maps to 31.
            Assert.Equal(47, encoder.CodecConfig.MaxQuantizer);
            Assert.Equal(0.5, encoder.Quality);
            encoder.Quality = 2;
            Assert.Equal(31, encoder.CodecConfig.MaxQuantizer);

            var config = encoder.CodecConfig;
            config.MinQuantizer = 50;
            // A min of 50 above the current max of 31 is rejected with a nonzero result, and the
            // old min of 0 is kept.
            Assert.NotEqual(0, encoder.SetCodecConfig(config));
            Assert.Equal(0, encoder.CodecConfig.MinQuantizer);

            // With quality 0 the same config is accepted, and once that min is in place, setting
            // quality 1 throws.
            encoder.Quality = 0;
            config = encoder.CodecConfig;
            config.MinQuantizer = 50;
            Assert.Equal(0, encoder.SetCodecConfig(config));
            Assert.Throws<Exception>(() => encoder.Quality = 1);

            Assert.Equal(0, new VALMEBEX.IceLink.Vp8.Encoder().CodecConfig.Cpu);
            Assert.Equal(7, new VALMEBEX.IceLink.Vp9.Encoder().CodecConfig.Cpu);
        }

        [Fact]
        public void Encoder_AppliesTargetBitrate_AndKeyFramesOnRequest()
        {
            var encoder = new VALMEBEX.IceLink.Vp8.Encoder();
            var keyFrames = new List<bool>();
            encoder.OnRaiseFrame += f => keyFrames.Add(VALMEBEX.IceLink.Vp8.Utility.IsKeyFrame(f.LastBuffer.DataBuffer));

            encoder.ProcessFrame(I420Frame());
            // Without a target the first frame encodes at 768; a target of 300 applies from the
            // next frame, and a target of 0 later keeps the last rate.
            Assert.Equal(768, encoder.Bitrate);
            encoder.TargetBitrate = 300;
            encoder.ProcessFrame(I420Frame());
            Assert.Equal(300, encoder.Bitrate);
            encoder.TargetBitrate = 0;
            // The request makes the following frame a key frame; the first frame is one anyway,
            // which gives true, false, true.
            encoder.ProcessControlFrames(new MediaControlFrame[] { new KeyFrameRequestControlFrame() });
            encoder.ProcessFrame(I420Frame());
            Assert.Equal(300, encoder.Bitrate);

            Assert.Equal(new[] { true, false, true }, keyFrames);
        }

        [Fact]
        public void Decoder_RequestsKeyFrameUntilOneArrives()
        {
            var encoder = new VALMEBEX.IceLink.Vp8.Encoder();
            var encoded = new List<VideoFrame>();
            encoder.OnRaiseFrame += f => encoded.Add(new VideoFrame(f.LastBuffer));
            encoder.ProcessFrame(I420Frame());
            encoder.ProcessFrame(I420Frame());
            var decoder = new VALMEBEX.IceLink.Vp8.Decoder();
            var decoded = new List<VideoBuffer>();
            var requests = 0;
            decoder.OnRaiseFrame += f => decoded.Add(f.LastBuffer);
            decoder.OnRaiseControlFrames += c => requests++;

            // The second encoded frame cannot be decoded before a key frame: each attempt outputs
            // nothing and raises one control frame.
            decoder.ProcessFrame(encoded[1]);
            decoder.ProcessFrame(encoded[1]);
            Assert.Empty(decoded);
            Assert.Equal(2, requests);

            // After the key frame both frames decode, and no further request is raised.
            decoder.ProcessFrame(encoded[0]);
            decoder.ProcessFrame(encoded[1]);
            Assert.Equal(2, decoded.Count);
            Assert.Equal(2, requests);
            Assert.True(decoded[0].IsI420);
            Assert.Equal(16, decoded[0].Width);
        }
    }
}

// Stand-in for the native libvpx wrapper (native codec, not on this machine): no VP8/VP9 bitstream is made.
// An "encoded" frame is the codec's first header byte(s) with the real key-frame flag (VP8: 3-byte frame tag,
// VP9: first byte of the uncompressed header), then width and height (16 bit each) and the I420 planes
// unchanged. A frame is a key frame when it is the first, when one is forced, or in auto key frame mode when
// KeyframeMaxDistance frames have passed. The decoder needs a key frame before it gives pictures. Quantizer
// settings out of the codec's range are refused with the codec's invalid-parameter code (8).
using System;

namespace VALMEBEX.IceLink.Vpx
{
    internal class Native
    {
        private NativeEncoderConfig _Config;
        private int _FramesSinceKeyFrame = -1;

        public Native(bool encoder)
        {
            // a decoder has no reference picture yet
            NeedsKeyFrame = !encoder;
        }

        public Codec Codec { get; set; }

        public bool NeedsKeyFrame { get; set; }

        public bool ForceKeyFrame { get; set; }

        public int Bitrate { get; set; }

        public int SetEncoderConfig(NativeEncoderConfig config)
        {
            if (config.MinQuantizer < 0 || config.MaxQuantizer > 63 || config.MinQuantizer > config.MaxQuantizer)
            {
                return 8;
            }
            _Config = config.DeepCopy();
            return 0;
        }

        public VideoBuffer Encode(VideoBuffer buffer, VideoFormat outputFormat)
        {
            var keyFrame = _FramesSinceKeyFrame < 0 || ForceKeyFrame
                || (_Config != null && _Config.KeyframeMode == 1 && _Config.KeyframeMaxDistance > 0 && _FramesSinceKeyFrame >= _Config.KeyframeMaxDistance);
            ForceKeyFrame = false;
            _FramesSinceKeyFrame = keyFrame ? 1 : _FramesSinceKeyFrame + 1;

            var header = Codec == Codec.Vp8
                ? new byte[] { (byte)(keyFrame ? 0x00 : 0x01), 0, 0 }
                : new byte[] { (byte)(keyFrame ? 0x82 : 0x86) };
            var length = header.Length + 4;
            for (var i = 0; i < 3; i++)
            {
                length += PlaneWidth(buffer.Width, i) * buffer.PlaneHeight(i);
            }
            var data = new byte[length];
            Buffer.BlockCopy(header, 0, data, 0, header.Length);
            var offset = header.Length;
            data[offset++] = (byte)buffer.Width;
            data[offset++] = (byte)(buffer.Width >> 8);
            data[offset++] = (byte)buffer.Height;
            data[offset++] = (byte)(buffer.Height >> 8);
            for (var i = 0; i < 3; i++)
            {
                var plane = buffer.DataBuffers[i];
                var width = PlaneWidth(buffer.Width, i);
                for (var y = 0; y < buffer.PlaneHeight(i); y++, offset += width)
                {
                    Buffer.BlockCopy(plane.Data, plane.Index + y * buffer.Strides[i], data, offset, width);
                }
            }
            return new VideoBuffer(buffer.Width, buffer.Height, DataBuffer.Wrap(data), outputFormat);
        }

        public VideoBuffer Decode(VideoBuffer buffer, VideoFormat outputFormat)
        {
            var dataBuffer = buffer.DataBuffer;
            var keyFrame = Codec == Codec.Vp8 ? Vp8.Utility.IsKeyFrame(dataBuffer) : Vp9.Utility.IsKeyFrame(dataBuffer);
            if (!keyFrame && NeedsKeyFrame)
            {
                return null;
            }
            NeedsKeyFrame = false;
            var offset = dataBuffer.Index + (Codec == Codec.Vp8 ? 3 : 1);
            var data = dataBuffer.Data;
            var width = data[offset] | (data[offset + 1] << 8);
            var height = data[offset + 2] | (data[offset + 3] << 8);
            var headerLength = offset + 4 - dataBuffer.Index;
            return new VideoBuffer(width, height, dataBuffer.Subset(headerLength, dataBuffer.Length - headerLength), outputFormat);
        }

        public void Destroy()
        {
        }

        private static int PlaneWidth(int width, int plane)
        {
            return plane == 0 ? width : (width + 1) / 2;
        }
    }
}

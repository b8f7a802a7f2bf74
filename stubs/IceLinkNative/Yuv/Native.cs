// Stand-in for the native libyuv wrapper (native library, not on this machine): the same conversions in
// plain managed code. RGB types to and from I420 use the BT.601 integer formulas with the chroma of each 2x2
// block taken from its top-left pixel; scaling takes the nearest pixel whatever the filter mode; rotation turns
// by the buffer's RotationRequired. I420 results are planar with rows aligned to the given alignment.
using System;

namespace VALMEBEX.IceLink.Yuv
{
    internal class Native
    {
        public VideoBuffer ConvertToI420(VideoBuffer buffer, int alignment)
        {
            var result = CreateI420(buffer.Width, buffer.Height, alignment);
            if (buffer.IsI420)
            {
                var planar = buffer.ToPlanar();
                for (var i = 0; i < 3; i++)
                {
                    Remap(planar, result, i, (x, y) => new[] { x, y });
                }
                return result;
            }
            int r, g, b, bytes;
            ChannelOffsets(buffer.Format, out r, out g, out b, out bytes);
            var src = buffer.DataBuffer;
            for (var y = 0; y < buffer.Height; y++)
            {
                for (var x = 0; x < buffer.Width; x++)
                {
                    var p = src.Index + y * buffer.Stride + x * bytes;
                    int R = src.Data[p + r], G = src.Data[p + g], B = src.Data[p + b];
                    Set(result, 0, x, y, ((66 * R + 129 * G + 25 * B + 128) >> 8) + 16);
                    // Chroma is taken from the top-left pixel of each 2x2 block alone in this
                    // stub, unlike libyuv, which averages the four pixels of the block.
                    if (x % 2 == 0 && y % 2 == 0)
                    {
                        Set(result, 1, x / 2, y / 2, ((-38 * R - 74 * G + 112 * B + 128) >> 8) + 128);
                        Set(result, 2, x / 2, y / 2, ((112 * R - 94 * G - 18 * B + 128) >> 8) + 128);
                    }
                }
            }
            return result;
        }

        public VideoBuffer ConvertFromI420(VideoBuffer buffer, VideoFormat outputFormat)
        {
            int r, g, b, bytes;
            ChannelOffsets(outputFormat, out r, out g, out b, out bytes);
            var stride = buffer.Width * bytes;
            var data = new byte[stride * buffer.Height];
            for (var y = 0; y < buffer.Height; y++)
            {
                for (var x = 0; x < buffer.Width; x++)
                {
                    int c = Get(buffer, 0, x, y) - 16, d = Get(buffer, 1, x / 2, y / 2) - 128, e = Get(buffer, 2, x / 2, y / 2) - 128;
                    var p = y * stride + x * bytes;
                    data[p + r] = Clip((298 * c + 409 * e + 128) >> 8);
                    data[p + g] = Clip((298 * c - 100 * d - 208 * e + 128) >> 8);
                    data[p + b] = Clip((298 * c + 516 * d + 128) >> 8);
                    if (bytes == 4)
                    {
                        data[p + 6 - r - g - b] = 255;
                    }
                }
            }
            return new VideoBuffer(buffer.Width, buffer.Height, new[] { DataBuffer.Wrap(data) }, new[] { stride }, outputFormat);
        }

        /// <summary>
        /// filterMode is ignored in this stub, which always picks the nearest source pixel, unlike
        /// libyuv, where the bilinear and box modes blend neighbouring source pixels and only the
        /// none mode picks the nearest one.
        /// </summary>
        public VideoBuffer Scale(VideoBuffer buffer, int width, int height, int filterMode)
        {
            var result = CreateI420(width, height, 1);
            for (var i = 0; i < 3; i++)
            {
                Remap(buffer, result, i, (x, y) => new[] { x * buffer.Width / width, y * buffer.Height / height });
            }
            return result;
        }

        public VideoBuffer Rotate(VideoBuffer buffer)
        {
            int w = buffer.Width, h = buffer.Height, rotation = buffer.RotationRequired;
            var turned = rotation == 90 || rotation == 270;
            var result = CreateI420(turned ? h : w, turned ? w : h, 1);
            for (var i = 0; i < 3; i++)
            {
                Remap(buffer, result, i, (x, y) =>
                    rotation == 90 ? new[] { y, h - 1 - x }
                    : rotation == 180 ? new[] { w - 1 - x, h - 1 - y }
                    : rotation == 270 ? new[] { w - 1 - y, x }
                    : new[] { x, y });
            }
            return result;
        }

        public void Destroy()
        {
        }

        private static VideoBuffer CreateI420(int width, int height, int alignment)
        {
            var strides = new int[3];
            var planes = new DataBuffer[3];
            for (var i = 0; i < 3; i++)
            {
                var planeWidth = i == 0 ? width : (width + 1) / 2;
                strides[i] = (planeWidth + alignment - 1) / alignment * alignment;
                planes[i] = DataBuffer.Allocate(strides[i] * (i == 0 ? height : (height + 1) / 2));
            }
            return new VideoBuffer(width, height, planes, strides, VideoFormat.I420);
        }

        /// <summary>
        /// Fills a plane of the planar I420 target; map gives for a target pixel position the source pixel
        /// position, both in luma coordinates.
        /// </summary>
        private static void Remap(VideoBuffer source, VideoBuffer target, int plane, Func<int, int, int[]> map)
        {
            var targetWidth = plane == 0 ? target.Width : (target.Width + 1) / 2;
            var scaleDown = plane == 0 ? 1 : 2;
            for (var y = 0; y < target.PlaneHeight(plane); y++)
            {
                for (var x = 0; x < targetWidth; x++)
                {
                    var from = map(x * scaleDown, y * scaleDown);
                    Set(target, plane, x, y, Get(source, plane, from[0] / scaleDown, from[1] / scaleDown));
                }
            }
        }

        private static int Get(VideoBuffer buffer, int plane, int x, int y)
        {
            var data = buffer.DataBuffers[plane];
            return data.Data[data.Index + y * buffer.Strides[plane] + x];
        }

        private static void Set(VideoBuffer buffer, int plane, int x, int y, int value)
        {
            var data = buffer.DataBuffers[plane];
            data.Data[data.Index + y * buffer.Strides[plane] + x] = Clip(value);
        }

        private static byte Clip(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        /// <summary>
        /// The letters of the format name give the byte order of a pixel, e.g. BGRA.
        /// </summary>
        private static void ChannelOffsets(VideoFormat format, out int r, out int g, out int b, out int bytes)
        {
            var name = format.Name.ToUpperInvariant();
            bytes = name.Length;
            r = name.IndexOf('R');
            g = name.IndexOf('G');
            b = name.IndexOf('B');
        }
    }
}

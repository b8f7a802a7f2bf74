/*
 * Runs frames through the scaling and converting video pipes and checks what they raise. The
 * Raised helper subscribes to a pipe's OnRaiseFrame, pushes one frame through ProcessFrame and
 * returns the last buffer of the frame the pipe raised, or null if it raised nothing.
 */
using System.Linq;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.Yuv;
using Xunit;

namespace IceLink.Tests
{
    public class YuvTests
    {
        private static VideoBuffer Raised(VideoPipe pipe, VideoBuffer input)
        {
            VideoBuffer raised = null;
            // The handler stays subscribed, which is harmless because each call is given a new
            // pipe.
            pipe.OnRaiseFrame += f => raised = f.LastBuffer;
            pipe.ProcessFrame(new VideoFrame(input));
            return raised;
        }

        [Fact]
        public void ImageScaler_RoundsDownToEvenSize_AndPassesThroughAtScaleOne()
        {
            // At 0.5, 1281x721 gives 640.5x360.5, and the asserts below expect 640x360.
            var input = new VideoBuffer(1281, 721, DataBuffer.Allocate(1281 * 721 * 2), VideoFormat.I420);

            var scaled = Raised(new ImageScaler(0.5), input);
            Assert.Equal(640, scaled.Width);
            Assert.Equal(360, scaled.Height);

            // A scale of -1 hands back the input buffer object itself.
            Assert.Same(input, Raised(new ImageScaler(-1), input));
        }

        [Fact]
        public void ImageConverter_ConvertsScalesThenRotatesRgb_AndPassesThroughI420()
        {
            // Ten by six BGR pixels at three bytes each, every byte 255, marked as turned by 90.
            var white = new VideoBuffer(10, 6, DataBuffer.Wrap(Enumerable.Repeat((byte)255, 10 * 6 * 3).ToArray()), VideoFormat.Bgr) { Orientation = 90 };
            var converter = new ImageConverter(VideoFormat.Bgr, VideoFormat.I420) { TargetScale = 0.5 };

            var output = Raised(converter, white);

            // 10x6 at 0.5 is 5x3, rounded down to 4x2, then turned to 2x4
            Assert.True(output.IsI420);
            Assert.Equal(3, output.DataBuffers.Length);
            Assert.Equal(new[] { 2, 4 }, new[] { output.Width, output.Height });
            Assert.Equal(0, output.Orientation);
            // The first luma byte is read at the plane's Index offset, not at position 0.
            Assert.Equal(235, output.DataBuffers[0].Data[output.DataBuffers[0].Index]);

            // A 4x4 I420 image takes 24 bytes: 16 luma bytes and 4 for each of the two 2x2 chroma
            // planes.
            var i420 = new VideoBuffer(4, 4, DataBuffer.Allocate(24), VideoFormat.I420);
            Assert.Same(i420, Raised(new ImageConverter(VideoFormat.I420, VideoFormat.I420), i420));
        }
    }
}

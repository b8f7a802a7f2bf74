/*
 * Drives RdpViewer through FakeRdpProxy, which Unity builds in place of the real proxy wrapper and
 * which calls the viewer's callback straight back on Connect and Disconnect. The test plays a
 * frame exchange: OnLockSurface, header and picture chunks through OnChunk, then OnUnlockSurface.
 * It expects a snapshot event, acks for each chunk number, and a snapshot that is first a full
 * JPEG frame and then one dirty tile. RdpViewer keeps static setup, so StartViewer calls Deinit
 * and Init before each viewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.RdpProxy;
using Unity;
using Xunit;

namespace Meeting.Tests
{
    /// <summary>Plays the RdpProxy server through the viewer's own contract.</summary>
    public class FakeRdpProxy : ATContractWrapper<IRDPProxyContract, IRDPProxyCallbackContract>, IRDPProxyContract
    {
        public static FakeRdpProxy Last;
        public readonly IRDPProxyCallbackContract Callback;
        /// <summary>
        /// Chunk numbers the viewer acknowledged, in order; the test expects one per chunk it
        /// delivered.
        /// </summary>
        public readonly List<ulong> Acked = new List<ulong>();
        public bool Destroyed;

        public FakeRdpProxy(IRDPProxyCallbackContract a_callback) { Callback = a_callback; Last = this; }
        public override IRDPProxyContract Interface => this;
        protected override void Release() { }

        public bool Create(string a_connectionString, string a_name, string a_password, out int a_samplingInterval, out int a_firstFrameDelay,
            out int a_finalQuality, out int a_lowestQuality, out int a_smoothBandwidth, out int a_mode, out Tuple<int, int, int, int, int, string, string> a_params)
        {
            // Fixed session settings handed back to the viewer; the test does not check them.
            a_samplingInterval = 250; a_firstFrameDelay = 1000; a_finalQuality = 90; a_lowestQuality = 30; a_smoothBandwidth = 5; a_mode = 0;
            a_params = Tuple.Create(0, 0, 0, 0, 0, "", "");
            // The connection string "refused" makes Create fail, which
            // RefusedSessionGivesNoDispatcher relies on.
            return a_connectionString != "refused";
        }
        /// <summary>
        /// Raises the established event at once, which sets the event StartViewer hands out.
        /// </summary>
        public void Connect() => Callback.OnConnectionEstablished();
        public void ReverseConnect() { }
        public void Disconnect() => Callback.OnConnectionTerminated();
        public void Destroy() => Destroyed = true;
        /// <summary>
        /// The lock serializes appends, since the viewer may ack from more than one thread.
        /// </summary>
        public void AckNewFrameOrDirtyRect(ulong[] a_lfnos) { lock (Acked) Acked.AddRange(a_lfnos); }
        public string LogId => "[fake]";
    }

    public class RdpViewerTests
    {
        /// <summary>
        /// 4 bytes per pixel, so a row takes 640 * 4 = 2560 bytes and a full frame takes 2560 * 320
        /// = 819200 bytes.
        /// </summary>
        private const int W = 640, H = 320, Stride = W * 4;

        private static RdpViewer StartViewer(out ManualResetEventSlim connected)
        {
            var unity = new UnityContainer();
            unity.RegisterType<ATContractWrapper<IRDPProxyContract, IRDPProxyCallbackContract>, FakeRdpProxy>();
            // Init is static, so Deinit first clears whatever an earlier test left behind.
            RdpViewer.Deinit();
            // GetUninitializedObject creates a connector without running its constructor; the
            // viewer only needs an instance to hold.
            RdpViewer.Init(unity, (ATClientConnector)FormatterServices.GetUninitializedObject(typeof(ATClientConnector)));
            var viewer = new RdpViewer(new ATGuid(Guid.NewGuid()), "viewer");
            var ev = new ManualResetEventSlim();
            viewer.OnConnectionEstablished += (s, e) => ev.Set();
            connected = ev;
            return viewer;
        }

        private static byte[] Pixels(int a_count, byte a_value) => Enumerable.Repeat(a_value, a_count).ToArray();

        [Fact]
        public void ChunksBecomeFullFrameThenDirtyTileSnapshots()
        {
            var viewer = StartViewer(out var connected);
            int newSnapshots = 0;
            viewer.OnNewSnapshot += (s, e) => newSnapshots++;
            // A fresh Guid in the name gives each run its own session name.
            Assert.True(viewer.StartSession("desktop-" + Guid.NewGuid(), "viewer", "pw", ATUri.Empty, RdpViewer.Const.BandwidthDefault, 10, "visible"));
            var server = FakeRdpProxy.Last;
            viewer.Connect();
            // Waits up to five seconds for OnConnectionEstablished; false fails the test.
            Assert.True(connected.Wait(5000));

            server.Callback.OnLockSurface(Tuple.Create(0, 0, W, H, 1));
            // Full-frame header: stride 2560 and data size 2560 * 320 match the 640 x 320 surface.
            server.Callback.OnChunk(1, new RDPFrameHeaderChunk { Flags = RDPChunk.FlagFrameHeader, FrameWidth = W, FrameHeight = H, FrameStride = Stride, FrameDataSize = Stride * H });
            // Marked ready, so the frame is complete when the surface unlocks.
            server.Callback.OnChunk(2, new RDPPictureChunk { Flags = RDPChunk.FlagPicture | RDPPictureChunk.FlagPictureReady, PictureData = Pixels(Stride * H, 0x20), Size = Stride * H });
            server.Callback.OnUnlockSurface();

            Assert.Equal(1, newSnapshots);
            // One ack per chunk number passed to OnChunk.
            Assert.Equal(new ulong[] { 1, 2 }, server.Acked);
            var full = viewer.GetSnapshot(RdpViewer.Const.BandwidthDefault, 10);
            Assert.True(full.IsFullFrame);
            Assert.Equal(new[] { W, H }, new[] { full.FrameWidth, full.FrameHeight });
            var jpg = full.Images.Single().JpgData;
            // 0xFF 0xD8 is the start-of-image marker every JPEG begins with.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2).ToArray());
            // Nothing changed since the last snapshot, so none is expected.
            Assert.Null(viewer.GetSnapshot(RdpViewer.Const.BandwidthDefault, 10));

            // A 16x16 rect at (70,10) lies in the second tile of the first row.
            server.Callback.OnLockSurface(Tuple.Create(70, 10, 16, 16, 1));
            // 16 pixels at 4 bytes each give a rect stride of 64, and 64 * 16 = 1024 bytes of
            // data.
            server.Callback.OnChunk(3, new RDPDirtyRectHeaderChunk { Flags = RDPChunk.FlagDirtyRectHeader, FrameWidth = W, FrameHeight = H, RectLeft = 70, RectTop = 10, RectWidth = 16, RectHeight = 16, RectStride = 64, RectDataSize = 64 * 16 });
            server.Callback.OnChunk(4, new RDPPictureChunk { Flags = RDPChunk.FlagPicture | RDPPictureChunk.FlagPictureReady, PictureData = Pixels(64 * 16, 0xE0), Size = 64 * 16 });
            server.Callback.OnUnlockSurface();

            Assert.Equal(2, newSnapshots);
            var delta = viewer.GetSnapshot(RdpViewer.Const.BandwidthDefault, 10);
            Assert.False(delta.IsFullFrame);
            var image = delta.Images.Single();
            // Tiles are 64 x 64, and x = 70 falls into the second column (64 to 127) of the first
            // row.
            Assert.Equal(new System.Drawing.Rectangle(64, 0, 64, 64), image.Rect);
            // A 640 x 320 frame has 5 rows of tiles; with ids from 1, column 0 holds 1 to 5, so
            // column 1, row 0 is 6.
            Assert.Equal(6, image.DirtyTileId); // ids run down each column: 5 rows in column 0

            viewer.Destroy();
            // Destroy on the viewer is expected to reach the proxy.
            Assert.True(server.Destroyed);
        }

        [Fact]
        public void RefusedSessionGivesNoDispatcher()
        {
            var viewer = StartViewer(out _);
            // The fake's Create returns false for "refused", and StartSession is expected to
            // report that as false.
            Assert.False(viewer.StartSession("refused", "viewer", "pw", ATUri.Empty, RdpViewer.Const.BandwidthDefault, 10, "visible"));
        }
    }
}

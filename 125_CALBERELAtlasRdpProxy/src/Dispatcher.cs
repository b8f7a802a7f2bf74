/*
 * Shares one RdpProxy server session among all viewers of the same desktop. GetDispatcher finds or
 * creates the Dispatcher for a connection string and adds the viewer, and RemoveViewer ends the
 * session when the last viewer leaves. The server pushes the desktop through the callback contract
 * in three steps. OnLockSurface comes first, then OnChunk for each header and picture chunk, which
 * are written into the shared Surface. OnUnlockSurface follows, which marks tiles dirty in every
 * viewer's DirtyRectMatrix, acknowledges the received lfnos and notifies the viewers. Viewers pull
 * JPEG snapshots with GetSnapshot, whose quality follows their bandwidth. A static lock guards the
 * dispatcher table, m_sync guards the viewer and matrix tables, and the lock on m_surface guards
 * the pixel data.
 */
using RdpProxyUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Unity;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.RdpProxy
{
    public static class RdpProxyConstants
    {
        /// <summary>
        /// Mode of a dispatcher: the server chooses Normal or ReducedCpu in Create; Closing is set
        /// when the last viewer leaves.
        /// </summary>
        public enum DispatcherMode
        {
            Normal = 0,
            ReducedCpu = 1,
            Closing = 2
        }
    }

    /// <summary>
    /// One dispatcher per shared desktop (connection string): it holds the RdpProxy session of the
    /// server, rebuilds the sharer's frame from the incoming chunks and serves snapshots to every
    /// viewer of that desktop, each with its own dirty tile matrix.
    /// </summary>
    internal class Dispatcher : IRDPProxyCallbackContract
    {
        /// <summary>
        /// This is the edge length in pixels of the tiles that each viewer's matrix divides the
        /// frame into.
        /// </summary>
        private const int TileSize = 64;

        /// <summary>
        /// Maps each connection string to its dispatcher. It is read and changed only under
        /// lock(s_dispatchers).
        /// </summary>
        private static readonly Dictionary<string, Dispatcher> s_dispatchers = new Dictionary<string, Dispatcher>();
        /// <summary>
        /// This counter numbers the LogIds. It is incremented with Interlocked, so dispatchers
        /// constructed at the same time still get distinct numbers.
        /// </summary>
        private static long s_logidNo = 0;

        private readonly object m_sync = new object();
        private readonly string m_connectionString;
        private readonly ATUri m_sharerUri;
        private readonly ATContractWrapper<IRDPProxyContract, IRDPProxyCallbackContract> m_service;
        private readonly Dictionary<ATGuid, RdpViewer> m_viewers = new Dictionary<ATGuid, RdpViewer>();
        private readonly Dictionary<ATGuid, DirtyRectMatrix> m_matrices = new Dictionary<ATGuid, DirtyRectMatrix>();
        private readonly Surface m_surface = new Surface();
        /// <summary>
        /// Holds the header of the rectangle that picture chunks are filling. While it is null,
        /// picture data is written linearly into the whole frame.
        /// </summary>
        private RDPDirtyRectHeaderChunk m_currentRect;
        /// <summary>
        /// Counts the bytes of picture data already consumed for the current frame or rectangle.
        /// Every frame or rect header resets it to 0.
        /// </summary>
        private int m_writeOffset;
        /// <summary>
        /// Collects the lfno of every chunk received since the last OnUnlockSurface, which
        /// acknowledges them in one call.
        /// </summary>
        private readonly List<ulong> m_lfnos = new List<ulong>();
        /// <summary>
        /// This value comes from the server in Create and is passed to every new viewer matrix.
        /// </summary>
        private int m_smoothBandwidth;

        internal string LogId { get; private set; }
        internal RdpProxyConstants.DispatcherMode Mode { get; private set; }
        internal int FinalQuality { get; private set; }
        internal int LowestQuality { get; private set; }
        internal int FrameWidth => m_surface.FrameWidth;
        internal int FrameHeight => m_surface.FrameHeight;

        private Dispatcher(string a_connectionString, ATUri a_sharerUri, IUnityContainer a_unity)
        {
            m_connectionString = a_connectionString;
            m_sharerUri = a_sharerUri;
            // The first dispatcher gets "[Dispatcher0000000001]", and Create later appends the
            // service's own LogId.
            LogId = string.Format("[Dispatcher{0:D10}]", System.Threading.Interlocked.Increment(ref s_logidNo));
            // The wrapper is created with this instance, so the server's callbacks arrive at the
            // IRDPProxyCallbackContract methods below.
            m_service = ATContractWrapper<IRDPProxyContract, IRDPProxyCallbackContract>.Create(a_unity, this);
        }

        /// <summary>
        /// Returns the dispatcher of the shared desktop and adds the viewer to it; a new dispatcher
        /// creates its session at the server first. Null when the server refuses the session.
        /// </summary>
        internal static Dispatcher GetDispatcher(RdpViewer a_viewer, string a_connectionString, string a_name, string a_password,
            IUnityContainer a_unity, ATClientConnector a_connector, ATUri a_sharerUri, int a_bandwidth)
        {
            Dispatcher dispatcher;
            lock (s_dispatchers)
            {
                // A dispatcher whose last viewer has left is in Closing mode and may still be in
                // the table briefly. It is not reused: a new dispatcher takes its place.
                if (!s_dispatchers.TryGetValue(a_connectionString, out dispatcher) || dispatcher.Mode == RdpProxyConstants.DispatcherMode.Closing)
                {
                    dispatcher = new Dispatcher(a_connectionString, a_sharerUri, a_unity);
                    // Create runs inside the static lock, so two viewers of the same desktop
                    // cannot open two sessions. Other lookups wait for the server's answer
                    // meanwhile.
                    if (!dispatcher.Create(a_name, a_password))
                    {
                        // On refusal the wrapper is disposed and nothing is stored in the table.
                        dispatcher.m_service.Dispose();
                        return null;
                    }
                    s_dispatchers[a_connectionString] = dispatcher;
                }
            }
            // AddViewer runs outside the static lock and takes only m_sync.
            dispatcher.AddViewer(a_viewer, a_bandwidth);
            return dispatcher;
        }

        private bool Create(string a_name, string a_password)
        {
            int samplingInterval, firstFrameDelay, finalQuality, lowestQuality, smoothBandwidth, mode;
            Tuple<int, int, int, int, int, String, String> parameters;
            if (!m_service.Interface.Create(m_connectionString, a_name, a_password, out samplingInterval, out firstFrameDelay,
                    out finalQuality, out lowestQuality, out smoothBandwidth, out mode, out parameters))
            {
                return false;
            }
            FinalQuality = finalQuality;
            LowestQuality = lowestQuality;
            m_smoothBandwidth = smoothBandwidth;
            Mode = (RdpProxyConstants.DispatcherMode)mode;
            // The server's LogId is appended so that log lines can be matched to the server
            // session.
            LogId += m_service.Interface.LogId;
            Log.Common.INFO(() => string.Format("Dispatcher created {0} SamplingInterval:{1} FirstFrameDelay:{2} Quality:{3}/{4} Mode:{5}",
                LogId, samplingInterval, firstFrameDelay, finalQuality, lowestQuality, Mode));
            return true;
        }

        private void AddViewer(RdpViewer a_viewer, int a_bandwidth)
        {
            lock (m_sync)
            {
                // A new matrix starts at the final quality with the viewer's bandwidth.
                var matrix = new DirtyRectMatrix(a_viewer.Id, SnapshotQuality.EnQuality.Final, a_bandwidth, m_smoothBandwidth);
                // If a frame has already arrived, the matrix is sized now and the whole frame is
                // marked dirty, so the new viewer gets the full picture. Otherwise OnUnlockSurface
                // initializes it at the next update.
                if (m_surface.FrameDataRawBitmap != null)
                {
                    matrix.Init(m_surface.FrameWidth, m_surface.FrameHeight, TileSize);
                    matrix.SetFullFrameDirty("viewer added");
                }
                m_viewers[a_viewer.Id] = a_viewer;
                m_matrices[a_viewer.Id] = matrix;
            }
        }

        internal void RemoveViewer(RdpViewer a_viewer, bool a_destroy)
        {
            bool last;
            lock (m_sync)
            {
                m_viewers.Remove(a_viewer.Id);
                m_matrices.Remove(a_viewer.Id);
                // Closing is set under the same lock that removes the viewer, so GetDispatcher
                // sees the mode before the table entry goes away.
                last = m_viewers.Count == 0;
                if (last)
                {
                    Mode = RdpProxyConstants.DispatcherMode.Closing;
                }
            }
            if (!last)
            {
                return;
            }
            lock (s_dispatchers)
            {
                // The entry is removed only if it still points to this instance. A newer
                // dispatcher created for the same connection string after Closing stays in the
                // table.
                if (s_dispatchers.TryGetValue(m_connectionString, out var d) && d == this)
                {
                    s_dispatchers.Remove(m_connectionString);
                }
            }
            try
            {
                // a_destroy decides whether the server session is destroyed explicitly. The
                // wrapper is disposed in either case, even when Destroy throws.
                if (a_destroy)
                {
                    m_service.Interface.Destroy();
                }
            }
            finally
            {
                m_service.Dispose();
            }
        }

        internal void Connect(RdpViewer a_viewer) => m_service.Interface.Connect();
        internal void ReverseConnect(RdpViewer a_viewer) => m_service.Interface.ReverseConnect();
        internal void Disconnect(RdpViewer a_viewer) => m_service.Interface.Disconnect();

        private DirtyRectMatrix GetMatrix(ATGuid a_viewerId)
        {
            lock (m_sync)
            {
                // An unknown viewer yields null, and the callers below treat that as nothing to
                // do.
                m_matrices.TryGetValue(a_viewerId, out var matrix);
                return matrix;
            }
        }

        private RdpViewer[] Viewers()
        {
            lock (m_sync)
            {
                // A copy is returned so that the callbacks can call viewer handlers without
                // holding m_sync.
                return m_viewers.Values.ToArray();
            }
        }

        #region Snapshots for the viewers

        internal void StopSendingSnapshot(ATGuid a_viewerId)
        {
            var matrix = GetMatrix(a_viewerId);
            if (matrix != null)
            {
                matrix.StopSendingSnapshot = true;
            }
        }

        internal void ContinueSendingSnapshot(ATGuid a_viewerId, string a_perfCounterInstanceName, int a_bandwidth)
        {
            var matrix = GetMatrix(a_viewerId);
            if (matrix == null)
            {
                return;
            }
            // Resuming takes the reported bandwidth as the new average. An initialized matrix also
            // marks the whole frame dirty, so the viewer catches up with everything missed. An
            // uninitialized matrix gets a full frame at its first Init anyway.
            matrix.StopSendingSnapshot = false;
            matrix.SnapshotQuality.SetAverageBandwidthNew(a_bandwidth);
            if (matrix.Initialized)
            {
                matrix.SetFullFrameDirty("continue sending");
            }
        }

        internal void TriggerWholeFrame(ATGuid a_viewerId, string a_perfCounterInstanceName, int a_bandwidth)
        {
            var matrix = GetMatrix(a_viewerId);
            if (matrix != null && matrix.Initialized)
            {
                matrix.SnapshotQuality.SetAverageBandwidthNew(a_bandwidth);
                matrix.SetFullFrameDirty("trigger whole frame");
            }
        }

        /// <summary>
        /// The browser's bandwidth picks the quality: below BandwidthLow the lowest quality is used,
        /// above BandwidthLow times the hysteresis factor the final quality again.
        /// </summary>
        internal Snapshot GetSnapshot(ATGuid a_viewerId, string a_perfCounterInstanceName, int a_bandwidth)
        {
            var matrix = GetMatrix(a_viewerId);
            // Until the first update has initialized this viewer's matrix, there is no snapshot
            // and the result is null.
            if (matrix == null || !matrix.Initialized)
            {
                return null;
            }
            var quality = matrix.SnapshotQuality;
            quality.SetAverageBandwidthNextSample(a_bandwidth);
            // Between BandwidthLow and BandwidthLow times BandwidthLowHysteresisPercent, the
            // current quality is kept. This band stops the quality from switching at every sample.
            if (quality.AverageBandwidth.Value < RdpViewer.Const.BandwidthLow)
            {
                quality.SetLowestQualityAndAverageBandwidth(a_bandwidth);
            }
            else if (quality.AverageBandwidth.Value > RdpViewer.Const.BandwidthLow * RdpViewer.Const.BandwidthLowHysteresisPercent)
            {
                quality.SetFinalQuality();
            }
            // The surface lock keeps OnChunk from rewriting the frame while the matrix builds the
            // snapshot. The matrix receives this dispatcher, whose GetRect, GetTotalFrame and
            // HasTileChanged take no lock of their own.
            lock (m_surface)
            {
                return matrix.GetSnapshot(a_perfCounterInstanceName, this);
            }
        }

        internal RdpViewer.OnNewSnapshotEventArgs GetOnNewSnapshotEventArgs(ATGuid a_viewerId)
        {
            var matrix = GetMatrix(a_viewerId);
            return new RdpViewer.OnNewSnapshotEventArgs
            {
                BigSnapshotExpected = matrix != null && matrix.Initialized && matrix.IsBigSnapshotExpected(),
                FinalQualityExpected = matrix != null && matrix.SnapshotQuality.CurrentQuality == SnapshotQuality.EnQuality.Final
            };
        }

        internal string GetSessionInfo()
        {
            return string.Format("{0} Mode:{1} Viewers:{2} {3}", LogId, Mode, Viewers().Length, m_surface);
        }

        #endregion

        #region JPEG of the frame

        internal IntPtr InitJpegTurboCompressor() => TurboJpeg.InitCompressor();

        internal void DestroyJpegTurboCompressor(IntPtr a_compressor) => TurboJpeg.DestroyCompressor(a_compressor);

        internal bool GetTotalFrame(IntPtr a_compressor, int a_quality, out int a_frameWidth, out int a_frameHeight, out byte[] a_jpg)
        {
            a_frameWidth = m_surface.FrameWidth;
            a_frameHeight = m_surface.FrameHeight;
            // The whole frame is compressed as one rectangle starting at 0,0.
            return GetRect(a_compressor, a_quality, 0, 0, a_frameWidth, a_frameHeight, out a_jpg);
        }

        internal bool GetRect(IntPtr a_compressor, int a_quality, int a_left, int a_top, int a_width, int a_height, out byte[] a_jpg)
        {
            a_jpg = null;
            var frame = m_surface.FrameDataRawBitmap;
            if (frame == null)
            {
                return false;
            }
            // A missing frame returns false. An empty rectangle returns true with no JPEG, so
            // callers tell the two apart by the return value.
            if (a_width <= 0 || a_height <= 0)
            {
                return true;
            }
            // A zero compressor handle selects the System.Drawing encoder instead of TurboJpeg.
            a_jpg = a_compressor != IntPtr.Zero
                ? TurboJpeg.Compress(a_compressor, frame, m_surface.FrameStride, a_left, a_top, a_width, a_height, a_quality)
                : CompressDotnet(frame, m_surface.FrameStride, a_left, a_top, a_width, a_height, a_quality);
            // Fails when the encoder produced no data.
            return a_jpg != null;
        }

        private static byte[] CompressDotnet(byte[] a_frame, int a_stride, int a_left, int a_top, int a_width, int a_height, int a_quality)
        {
            using (var bmp = new Bitmap(a_width, a_height, PixelFormat.Format32bppRgb))
            {
                var data = bmp.LockBits(new Rectangle(0, 0, a_width, a_height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                try
                {
                    for (int row = 0; row < a_height; row++)
                    {
                        // The frame holds 4 bytes per pixel in rows FrameStride bytes apart. With
                        // stride 7680, a rect at left 10 and top 20 starts its first row at
                        // 20*7680+40 = 153640. Each row copies width*4 bytes into the bitmap's own
                        // stride.
                        Marshal.Copy(a_frame, (a_top + row) * a_stride + a_left * 4, data.Scan0 + row * data.Stride, a_width * 4);
                    }
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
                // First throws if no JPEG encoder is installed.
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                using (var parameters = new EncoderParameters(1))
                using (var stream = new MemoryStream())
                {
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)a_quality);
                    bmp.Save(stream, codec, parameters);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Compares the tile's pixels with the ones sent last time; an unchanged tile is no longer
        /// dirty. The cache holds the tile's pixels of the last snapshot.
        /// </summary>
        internal void HasTileChanged(DirtyRectMatrix.Tile a_tile)
        {
            var frame = m_surface.FrameDataRawBitmap;
            if (frame == null)
            {
                return;
            }
            // The tile is copied row by row into a compact work buffer. A 64-pixel-wide tile has
            // 256-byte rows, and a 64x64 tile fills 16384 bytes.
            int rowLength = a_tile.Width * 4;
            for (int row = 0; row < a_tile.Height; row++)
            {
                Buffer.BlockCopy(frame, (a_tile.Top + row) * m_surface.FrameStride + a_tile.Left * 4, a_tile.BitmapCacheWork, row * rowLength, rowLength);
            }
            int length = rowLength * a_tile.Height;
            // Without a valid cache the comparison is skipped and same stays false, so a tile's
            // first check always leaves it dirty.
            bool same = a_tile.BitmapCacheValid;
            for (int i = 0; same && i < length; i++)
            {
                same = a_tile.BitmapCache[i] == a_tile.BitmapCacheWork[i];
            }
            // Swapping the buffers makes the newly read pixels the cache and reuses the old cache
            // as the next work buffer, without allocating. Dirty is only ever cleared here, never
            // set.
            var cache = a_tile.BitmapCache;
            a_tile.BitmapCache = a_tile.BitmapCacheWork;
            a_tile.BitmapCacheWork = cache;
            a_tile.BitmapCacheValid = true;
            if (same)
            {
                a_tile.Dirty = false;
            }
        }

        #endregion

        #region IRDPProxyCallbackContract

        public void OnError(string a_error)
        {
            foreach (var viewer in Viewers())
            {
                viewer.Handle_OnError(a_error);
            }
        }

        /// <summary>
        /// A frame header starts a whole frame, a dirty rect header a rectangle of it; the picture
        /// chunks after it carry its pixels, row after row.
        /// </summary>
        public void OnChunk(ulong a_lfno, RDPChunk a_chunk)
        {
            lock (m_surface)
            {
                if (a_chunk is RDPFrameHeaderChunk frame)
                {
                    // The pixel buffer is reallocated only when the frame data size changes. The
                    // header then starts linear writing at offset 0 and marks the whole frame
                    // dirty.
                    if (m_surface.FrameDataRawBitmap == null || m_surface.FrameDataRawBitmap.Length != frame.FrameDataSize)
                    {
                        m_surface.FrameDataRawBitmap = new byte[frame.FrameDataSize];
                    }
                    m_surface.FrameWidth = frame.FrameWidth;
                    m_surface.FrameHeight = frame.FrameHeight;
                    m_surface.FrameStride = frame.FrameStride;
                    m_currentRect = null;
                    m_writeOffset = 0;
                    m_surface.SetFullFrameDirty();
                }
                else if (a_chunk is RDPDirtyRectHeaderChunk rect)
                {
                    // The picture chunks that follow fill this rectangle from its first byte.
                    m_currentRect = rect;
                    m_writeOffset = 0;
                }
                else if (a_chunk is RDPPictureChunk picture && picture.PictureData != null && m_surface.FrameDataRawBitmap != null)
                {
                    WritePicture(picture);
                    // A rectangle counts as changed only once a chunk with the ready flag arrives.
                    // Only then is its area added to the surface's dirty rects.
                    if ((picture.Flags & RDPPictureChunk.FlagPictureReady) != 0 && m_currentRect != null)
                    {
                        m_surface.SetRectDirty(m_currentRect.RectLeft, m_currentRect.RectTop, m_currentRect.RectWidth, m_currentRect.RectHeight);
                        m_currentRect = null;
                    }
                }
                // Every chunk's lfno is recorded, including chunks that were ignored, so that all
                // of them are acknowledged.
                m_lfnos.Add(a_lfno);
            }
        }

        private void WritePicture(RDPPictureChunk a_picture)
        {
            var frame = m_surface.FrameDataRawBitmap;
            // A positive Size limits the bytes used, but never beyond the array: Size 5000 with a
            // 4096-byte array uses 4096. A Size of 0 or less uses the whole array.
            int size = Math.Min(a_picture.Size > 0 ? a_picture.Size : a_picture.PictureData.Length, a_picture.PictureData.Length);
            if (m_currentRect == null)
            {
                // Whole-frame data is clipped at the end of the buffer, and bytes beyond it are
                // dropped.
                int count = Math.Min(size, frame.Length - m_writeOffset);
                Buffer.BlockCopy(a_picture.PictureData, 0, frame, m_writeOffset, count);
                m_writeOffset += count;
                return;
            }
            // Rect pixels arrive with the rect's stride and go to their place in the frame.
            for (int i = 0; i < size; )
            {
                // Take RectStride 1024 and RectWidth 250, which gives rowBytes 1000. At offset
                // 1010 the row is 0 and the column 1010, so at most 14 padding bytes are skipped.
                // At offset 1024 the row is 1 and the column 0, and up to 1000 bytes go to
                // (RectTop+1)*FrameStride + RectLeft*4.
                int row = m_writeOffset / m_currentRect.RectStride;
                int column = m_writeOffset % m_currentRect.RectStride;
                int count = Math.Min(size - i, m_currentRect.RectStride - column);
                int rowBytes = m_currentRect.RectWidth * 4;
                // Padding past the row width and data past the rect height are consumed without
                // being written.
                if (column < rowBytes && row < m_currentRect.RectHeight)
                {
                    int copy = Math.Min(count, rowBytes - column);
                    Buffer.BlockCopy(a_picture.PictureData, i, frame, (m_currentRect.RectTop + row) * m_surface.FrameStride + m_currentRect.RectLeft * 4 + column, copy);
                }
                i += count;
                m_writeOffset += count;
            }
        }

        public void OnLockSurface(Tuple<int, int, int, int, int> a_params)
        {
            // Blocks until the semaphore is free. OnUnlockSurface releases it, so each lock and
            // unlock pair brackets one update.
            m_surface.SemaphoreDirtyRectsInProgress.WaitOne();
            Log.Common.INFO(() => string.Format("OnLockSurface {0} {1}", a_params, LogId), Atlas.Log.ATLogLevel.Debug);
        }

        /// <summary>
        /// The update is complete: every viewer's matrix gets the dirty rects (or the whole frame),
        /// the received frame numbers are acknowledged and the viewers are told of a new snapshot.
        /// </summary>
        public void OnUnlockSurface()
        {
            ulong[] lfnos;
            try
            {
                lock (m_surface)
                {
                    foreach (var matrix in m_matrices.Values.ToArray())
                    {
                        // On the first update or after a size change a matrix is re-initialized
                        // with the whole frame dirty. Otherwise it takes either the full frame or
                        // just the dirty rects.
                        if (!matrix.Initialized || matrix.FrameWidth != m_surface.FrameWidth || matrix.FrameHeight != m_surface.FrameHeight)
                        {
                            matrix.Init(m_surface.FrameWidth, m_surface.FrameHeight, TileSize);
                            matrix.SetFullFrameDirty("frame size");
                        }
                        else if (m_surface.IsFullFrameDirty)
                        {
                            matrix.SetFullFrameDirty("full frame");
                        }
                        else
                        {
                            matrix.SetTilesDirty(m_surface.DirtyRects);
                        }
                    }
                    // The flag records whether anything changed before the dirty state is reset
                    // for the next update.
                    m_surface.ProcessNewSnapshotAllowed = m_surface.IsDirty();
                    m_surface.ResetDirtyRectsAndFrame();
                    lfnos = m_lfnos.ToArray();
                    m_lfnos.Clear();
                }
            }
            finally
            {
                // The semaphore is released even when a matrix update throws, so the next
                // OnLockSurface is not blocked.
                m_surface.SemaphoreDirtyRectsInProgress.Release();
            }
            if (lfnos.Length > 0)
            {
                // The acknowledgement is sent outside the locks, and only if chunks arrived.
                m_service.Interface.AckNewFrameOrDirtyRect(lfnos);
            }
            // Viewers are told of a new snapshot only when the surface had changes.
            if (m_surface.ProcessNewSnapshotAllowed)
            {
                foreach (var viewer in Viewers())
                {
                    viewer.ProcessNewSnapshot();
                }
            }
        }

        public void OnConnectionTerminated()
        {
            foreach (var viewer in Viewers())
            {
                viewer.Handle_OnConnectionTerminated();
            }
        }

        public void OnConnectionFailed()
        {
            foreach (var viewer in Viewers())
            {
                viewer.Handle_OnConnectionFailed(false);
            }
        }

        public void OnConnectionEstablished()
        {
            foreach (var viewer in Viewers())
            {
                viewer.Handle_OnConnectionEstablished();
            }
        }

        public void OnSharedDesktopSettingsChanged(int a_width, int a_height)
        {
            // This stores the shared desktop's size, which is kept apart from the frame size that
            // the frame headers set.
            m_surface.DesktopWidth = a_width;
            m_surface.DesktopHeight = a_height;
        }

        public void OnReverseConnectionString(string a_reverseConnectionsString)
        {
            foreach (var viewer in Viewers())
            {
                // Each viewer receives the reverse connection string together with this
                // dispatcher's connection string and sharer URI.
                viewer.Handle_OnReverseConnectionString(a_reverseConnectionsString, m_connectionString, m_sharerUri);
            }
        }

        #endregion
    }
}

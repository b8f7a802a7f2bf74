/*
 * Splits a remote desktop frame into a grid of tiles, records which tiles changed, and turns those
 * changes into JPEG snapshots. Init must run first to build the grid. SetTilesDirty maps incoming
 * change rectangles onto tiles and switches to a full-frame update once enough distinct tiles are
 * dirty; SetFullFrameDirty forces that switch directly. GetSnapshot then either fetches and
 * encodes the whole frame through the Dispatcher, or merges dirty tiles into rectangles and
 * encodes each one, and finally calls Reset to clear the dirty state. Tile flags and counters are
 * shared under the Sync lock, and snapshot ids come from one counter shared by both paths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.RdpProxy
{
    internal class DirtyRectMatrix
    {
        #region public properties

        /// <summary>
        /// Only Init sets this to true; until then GetSnapshot throws and GetInfo returns a
        /// placeholder text.
        /// </summary>
        internal bool Initialized { get; private set; }
        internal ATGuid ViewerId { get; private set; }
        /// <summary>
        /// Nominal tile size computed by Init; tiles in the last column or row can be narrower or
        /// shorter because they are clipped to the frame.
        /// </summary>
        internal int TileWidth { get; private set; }
        internal int TileHeight { get; private set; }
        /// <summary>
        /// Byte size of one tile buffer at four bytes per pixel, based on the nominal tile size, so
        /// clipped edge tiles get buffers of the same size.
        /// </summary>
        internal int TileBitmapLength { get; private set; }
        internal int TileCount { get; private set; }
        internal int Columns { get; private set; }
        internal int Rows { get; private set; }
        /// <summary>
        /// Number of distinct tiles marked dirty since the last Reset; a tile that is hit
        /// repeatedly counts once.
        /// </summary>
        internal int DirtyTileTotalCount { get; private set; }
        /// <summary>
        /// Running total of incoming change rectangles since the last Reset, including those that
        /// arrive while a full-frame update is already pending.
        /// </summary>
        internal int FreeRdpDirtyRectCount { get; private set; }
        /// <summary>
        /// Threshold of distinct dirty tiles at which SetTilesDirty switches to a full-frame
        /// update.
        /// </summary>
        internal int DirtyTileUpperLimit { get; private set; }
        /// <summary>
        /// Tile hits from the most recent SetTilesDirty call, counting repeats and overlaps;
        /// SetFullFrameDirty and Reset set it to zero.
        /// </summary>
        internal int DirtyTileLastCount { get; private set; }
        /// <summary>
        /// Unlike most properties, the frame size has a setter outside Init, and ForEachTileInRect
        /// compares rectangle edges against it.
        /// </summary>
        internal int FrameWidth { get; set; }
        internal int FrameHeight { get; set; }
        internal bool IsFullFrameDirty { get; private set; }
        /// <summary>
        /// While true, GetSnapshot returns null without touching any tile state; Init sets it back
        /// to false.
        /// </summary>
        internal bool StopSendingSnapshot { get; set; }
        internal SnapshotQuality SnapshotQuality { get; set; }      

        #endregion // public properties
        #region Private Fields

        /// <summary>
        /// Guards the tile grid, the dirty flags and the counters against concurrent SetTilesDirty,
        /// SetFullFrameDirty and snapshot collection.
        /// </summary>
        private object Sync = new object();

        /// <summary>
        /// Only changed through Interlocked.Increment, so each snapshot that is returned gets the
        /// next id starting at 1, whichever path built it.
        /// </summary>
        private int m_snapshotId = 0;
        /// <summary>
        /// Indexed as [column, row]; Init replaces the whole grid.
        /// </summary>
        private Tile[,] m_tiles = null;

        #endregion // Private Fields

        #region ctor

        /// <summary>
        /// Stores the viewer and the quality settings only; the grid does not exist until Init
        /// runs, so Initialized stays false.
        /// </summary>
        internal DirtyRectMatrix(ATGuid a_viewerId, SnapshotQuality.EnQuality a_quality, int a_currentBandwidth, int a_smoothBandwidth)
        {
            Initialized = false;
            ViewerId = a_viewerId;
            SnapshotQuality = new SnapshotQuality(a_quality, a_currentBandwidth, a_smoothBandwidth);                        
        }

        #endregion // ctor

        #region internal methods

        /// <summary>
        /// Builds a new tile grid for the given frame size and clears all dirty state, all under
        /// the lock so no dirty marking sees a half-built grid.
        /// </summary>
        internal void Init(int a_frameWidth, int a_frameHeight, int a_tileSize)
        {
            lock (Sync)
            {
                FrameWidth = a_frameWidth;
                FrameHeight = a_frameHeight;

                int divRemainder;
                // Column and row counts round up so partial tiles at the right and bottom edges
                // are covered. Example: width 1000 with tile size 256 gives 3 remainder 232, so 4
                // columns; height 700 gives 2 remainder 188, so 3 rows.
                int cols = Math.DivRem(FrameWidth, a_tileSize, out divRemainder);
                if (divRemainder != 0)
                    cols++;

                int rows = Math.DivRem(FrameHeight, a_tileSize, out divRemainder);
                if (divRemainder != 0)
                    rows++;

                // The tile size is then recomputed from the counts to spread the frame evenly over
                // the grid. Continuing the example: 1000 / 4 = 250 exactly, and 700 / 3 = 233
                // remainder 1, so TileHeight becomes 234.
                TileWidth = Math.DivRem(FrameWidth, cols, out divRemainder);
                if (divRemainder != 0)
                    TileWidth++;
                TileHeight = Math.DivRem(a_frameHeight, rows, out divRemainder);
                if (divRemainder != 0)
                    TileHeight++;

                // With the example values each buffer is 250 * 4 * 234 = 234000 bytes.
                int tileBitmapRowLength = (TileWidth * 4);
                TileBitmapLength = tileBitmapRowLength * TileHeight;

                int tileId = 0;

                // m_tiles[COLUMN, ROW] = Tile
                m_tiles = new Tile[cols, rows];
                for (int col = 0; col < cols; col++)
                {
                    for (int row = 0; row < rows; row++)
                    {
                        // Ids start at 1 and run down each column first, so id = col * rows + row
                        // + 1; with 3 rows the tile at column 1, row 0 has id 4. CollectDirtyTiles
                        // relies on tile ids being positive and merged-rectangle ids negative.
                        tileId++;
                        // The last column or row is clipped to the frame: in the example the
                        // bottom row starts at 468 and gets height min(234, 700 - 468) = 232.
                        Tile tile = new Tile(this, tileId, col, row,
                            col * TileWidth, row * TileHeight,
                            Math.Min(TileWidth, FrameWidth - (col * TileWidth)),
                            Math.Min(TileHeight, a_frameHeight - (row * TileHeight))
                            );
                        m_tiles[col, row] = tile;
                    }
                }

                // With the example grid of 12 tiles, the full-frame threshold below becomes
                // (int)(12 * 0.9) = 10.
                TileCount = cols * rows;
                Columns = cols;
                Rows = rows;

                // Set the value for a full-frame update if there are more
                // than 90% dirty tiles
                // This means we evaluate: "More than 90% of the tiles are dirty? - "Full Frame update" else "Dirty Tile based update"
                DirtyTileUpperLimit = (int)((double)TileCount * 0.9);

                DirtyTileTotalCount = 0;
                DirtyTileLastCount = 0;
                FreeRdpDirtyRectCount = 0;

                // Clearing these flags means a freshly initialised matrix produces incremental
                // snapshots until tiles become dirty or a full frame is forced.
                IsFullFrameDirty = false;
                StopSendingSnapshot = false;                
                Initialized = true;
            }
        }

        /// <summary>
        /// Requests that the next snapshot be a full frame; the tile flags are left as they are,
        /// because GetSnapshot takes the full-frame path and its Reset clears them.
        /// </summary>
        internal void SetFullFrameDirty(string a_reason)
        {
            // The log text is built by GetInfo before the lock is taken, so it shows the state
            // prior to this request.
            Log.Common.INFO(() =>
            {
                return String.Format("SetFullFrameDirty, reason:'{0}'.\n{1}", a_reason, GetInfo());
            }, Atlas.Log.ATLogLevel.Debug);

            lock (Sync)
            {
                IsFullFrameDirty = true;
                DirtyTileLastCount = 0;
            }
        }

        /// <summary>
        /// Marks every tile overlapped by each incoming rectangle as dirty and may switch to a
        /// full-frame update when too many distinct tiles are dirty.
        /// </summary>
        internal void SetTilesDirty(List<Rectangle> a_freeRdpRects)
        {
            bool dirtyFullFrame = false;
            lock (Sync)
            {
                // The incoming count is added even when a full frame is already pending, so
                // snapshot statistics include rectangles that mark no tiles.
                if (a_freeRdpRects != null)
                    FreeRdpDirtyRectCount += a_freeRdpRects.Count();
                // Once a full frame is pending, marking tiles is pointless because the whole frame
                // will be encoded anyway.
                if (IsFullFrameDirty)
                    return;

                // Zeroed before the empty-input check, so a null or empty list still leaves the
                // last count at zero.
                DirtyTileLastCount = 0;

                if (a_freeRdpRects == null || a_freeRdpRects.Count == 0)
                    return;

                foreach (Rectangle rc in a_freeRdpRects)
                {
                    ForEachTileInRect(rc.Left, rc.Top, rc.Width, rc.Height, false, (a_tile) =>
                        {                           
                            // Counts every tile hit, including tiles already dirty and tiles
                            // covered by several overlapping rectangles; only first hits raise the
                            // total.
                            DirtyTileLastCount++;                                                        
                            if (a_tile.Dirty == false)
                            {                            
                                a_tile.Dirty = true;
                                DirtyTileTotalCount++;                                
                            }                            
                        });
                }

                // Evaluated once after all rectangles are applied, still inside the lock, so the
                // threshold sees the final total.
                dirtyFullFrame = CheckDirtyTileTotalCount();
            }
            // Logging runs after the lock is released, and only when this call is the one that
            // crossed the threshold.
            if (dirtyFullFrame)
            {
                Log.Common.INFO(() =>
                {
                    return String.Format("SetFullFrameDirty, reason:'{0}'.\n{1}", "dirty tiles count", GetInfo());
                }, Atlas.Log.ATLogLevel.Debug);
            }
        }        

        /// <returns>true if full frame update is next snapshot (and the snapshot must not wait for Dispatcher-Frame-Timer), otherwise false</returns>
        private bool CheckDirtyTileTotalCount()
        {
            // A full frame that is already pending returns false, so only the call that first
            // reaches the limit reports true. Example: with a limit of 10, the call that takes the
            // total from 9 to 10 sets the flag and returns true.
            if (IsFullFrameDirty)
                return false;

            if (DirtyTileTotalCount >= DirtyTileUpperLimit)
            {
                IsFullFrameDirty = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: with 12 tiles, 6 dirty tiles give 6 * 2 = 12 &gt;= 12, so a big snapshot is
        /// expected; 5 dirty tiles are not enough.
        /// </summary>
        internal bool IsBigSnapshotExpected()
        {
            if(IsFullFrameDirty)
                return true;

            // Because we only send dirty tiles approximately half the snapshot size
            //  than a full frame snapshot (with our average JPEG-Quality).
            // If more than half of the tiles are dirty - then we will send a full frame
            //  instead because will create a snapshot which has the same size as
            //  a tile based snapshot.
            if (DirtyTileTotalCount * 2 >= TileCount)
                return true;

            return false;
        }

        internal Snapshot GetSnapshot(string a_perfCountInstanceName, Dispatcher a_dispatcher)
        {
            // Init must have run because both snapshot paths read the tile grid.
            if (Initialized == false)
                throw new Exception("DirtyRectMatrix is not initalized, OnUnlockSurface should be called before");

            if (StopSendingSnapshot)
                return null;

            if (a_dispatcher.Mode == RdpProxyConstants.DispatcherMode.Closing)
                return null;

            bool forceSendFrame = false;
            // The quality object is only asked about forcing a frame when no full frame is already
            // pending, and a positive answer turns into a normal full-frame request.
            if (IsFullFrameDirty == false)
            {
                forceSendFrame = SnapshotQuality.GetForceSendFrame();
                if (forceSendFrame)
                {
                    SetFullFrameDirty("force send frame");
                }
            }

            // Full-frame path: the Dispatcher encodes the whole frame in one call, and the result
            // becomes a single image at 0,0.
            if (IsFullFrameDirty)
            {                
                var startTime = DateTime.Now;

                int frameWidth;
                int frameHeight;
                int quality;
                byte[] jpgFromAllTiles;
                SnapshotQuality.EnQuality doFastJpegQuality;

                // Get full frame
                quality = SnapshotQuality.GetRealJpegQuality(a_dispatcher, out doFastJpegQuality);

                // A zero handle means no turbo compressor is available, and the snapshot records
                // the Windows converter as the one in use.
                IntPtr turboCompressor = a_dispatcher.InitJpegTurboCompressor();
                Snapshot.EnJpegConverter jpegConverter = ((turboCompressor == IntPtr.Zero) ? Snapshot.EnJpegConverter.WindowsLib : Snapshot.EnJpegConverter.JpegTurboLib);

                // The finally block releases the compressor even when GetTotalFrame fails and the
                // exception propagates.
                try
                {
                    bool result = a_dispatcher.GetTotalFrame(turboCompressor, quality, out frameWidth, out frameHeight, out jpgFromAllTiles);
                    if (result == false)
                        throw new Exception("Dispatcher.GetTotalFrame failed");
                }
                finally
                {
                    a_dispatcher.DestroyJpegTurboCompressor(turboCompressor);
                }

                // Id stays 0 until the snapshot proves non-empty, so empty results never consume
                // an id.
                var snapshot = new Snapshot()
                {
                    Id = 0,
                    IsFullFrame = true,
                    ForceSendFrame = forceSendFrame,
                    AverageBandwidth = (int)SnapshotQuality.AverageBandwidth.Value,
                    FrameHeight = frameHeight,
                    FrameWidth = frameWidth,
                    Quality = quality,
                    Images = new List<Snapshot.DirtyRectImage>(),
                    JpgDataLength = 0,
                    ElapsedTicks = 0,
                    DirtyTileIds = "FullFrame",                    
                    FreeRdpDirtyRectCount = this.FreeRdpDirtyRectCount,
                    DirtyTileTotalCount = this.DirtyTileTotalCount,
                    JpegConverter = jpegConverter
                };

                // A null image from the Dispatcher is tolerated and leads to the empty-snapshot
                // branch below.
                if (jpgFromAllTiles != null)
                {
                    snapshot.Images.Add(
                        new Snapshot.DirtyRectImage(0, 0, frameWidth, frameHeight, jpgFromAllTiles, 0));
                    snapshot.JpgDataLength += jpgFromAllTiles.Length;
                }
                
                // Reset runs before the empty check, so dirty state and bitmap cache validity are
                // cleared even when no image is returned.
                Reset(true);

                // An empty snapshot is reported to the counters with the full-frame flag set and
                // returned as null.
                if (snapshot.Images.Count == 0)
                {
                    CounterServicesWebMeeting.Instance.SnapshotEmpty_SetValue(a_perfCountInstanceName, true, DateTime.Now.Ticks - startTime.Ticks,
                        snapshot.FreeRdpDirtyRectCount, snapshot.DirtyTileTotalCount, snapshot.AverageBandwidth);
                    return null;
                }
                
                snapshot.ElapsedTicks = DateTime.Now.Ticks - startTime.Ticks;
                int newId = Interlocked.Increment(ref m_snapshotId);
                snapshot.Id = newId;
                CounterServicesWebMeeting.Instance.Snapshot_SetValue(a_perfCountInstanceName, snapshot);

                // The pending forced frame is only cleared when the quality level reported for
                // this encode is Final.
                if (doFastJpegQuality == SnapshotQuality.EnQuality.Final)
                    this.SnapshotQuality.ResetNextForceSendFrame();

                return snapshot;
            }

            // No full frame pending, so only the dirty tiles are encoded.
            return GetSnapshotForDirtyRects(a_perfCountInstanceName, a_dispatcher);
        }

        /// <summary>
        /// Collects the dirty tiles into rectangles under the lock, then encodes each rectangle
        /// outside the lock, so new dirty marks can arrive while encoding runs.
        /// </summary>
        private Snapshot GetSnapshotForDirtyRects(string a_perfCountInstanceName, Dispatcher a_dispatcher)
        {
            int freeRdpDirtyRectCount = 0;
            int dirtyTileTotalCount = 0;
            string dirtyTileIds;
            List<Snapshot.DirtyRectImage> dirtyCollectedRects = null;
            var startTime = DateTime.Now;

            SnapshotQuality.EnQuality doFastJpegQuality;

            lock (Sync)
            {
                // Counters are copied before Reset clears them, so the snapshot reports the values
                // that led to it.
                freeRdpDirtyRectCount = FreeRdpDirtyRectCount;
                dirtyTileTotalCount = DirtyTileTotalCount;
                
                var tiles = m_tiles;
                int columnUpperBounds = tiles.GetUpperBound(0);
                int rowUpperBounds = tiles.GetUpperBound(1);
                for (int column = tiles.GetLowerBound(0); column <= columnUpperBounds; column++)
                {
                    for (int row = tiles.GetLowerBound(1); row <= rowUpperBounds; row++)
                    {
                        Tile tile = tiles[column, row];
                        if (tile.Dirty == false)
                            continue;                        
                        
                        // Every dirty tile is passed to the Dispatcher before collection reads the
                        // Dirty flags; the return value is not used here.
                        a_dispatcher.HasTileChanged(tile);                        
                    }
                }
                
                dirtyCollectedRects = CollectDirtyTiles(out dirtyTileIds);

                // Passing false keeps the tile bitmap caches valid between incremental snapshots.
                // The reset runs under the same lock as the collection, so rects and full-frame
                // requests that arrive while the tiles are encoded stay for the next snapshot.
                Reset(false);
            }

            // The collected list can also be empty, in which case the loop adds no images and the
            // empty-snapshot branch returns null.
            if(dirtyCollectedRects == null)
                return null;

            // Quality and frame size are read after the lock is released.
            int quality = SnapshotQuality.GetRealJpegQuality(a_dispatcher, out doFastJpegQuality);
            int frameWidth = a_dispatcher.FrameWidth;
            int frameHeight = a_dispatcher.FrameHeight;

            Snapshot snapshot = new Snapshot()
            {
                Id = 0,
                IsFullFrame = false,
                ForceSendFrame = false,
                AverageBandwidth = (int)SnapshotQuality.AverageBandwidth.Value,
                FrameHeight = frameHeight,
                FrameWidth = frameWidth,
                Quality = quality,
                Images = new List<Snapshot.DirtyRectImage>(),
                JpgDataLength = 0,
                ElapsedTicks = 0,                
                DirtyTileIds = String.Empty,
                FreeRdpDirtyRectCount = freeRdpDirtyRectCount,
                DirtyTileTotalCount = dirtyTileTotalCount,
                JpegConverter = Snapshot.EnJpegConverter.Unknown
            };

            // As in the full-frame path, a zero handle selects the Windows converter, and the
            // finally block releases the compressor even if GetRect fails.
            IntPtr turboCompressor = a_dispatcher.InitJpegTurboCompressor();
            snapshot.JpegConverter = ((turboCompressor == IntPtr.Zero) ? Snapshot.EnJpegConverter.WindowsLib : Snapshot.EnJpegConverter.JpegTurboLib);
            try
            {
                byte[] jpg;
                foreach (var dirtyRect in dirtyCollectedRects)
                {
                    jpg = null;
                    // A false result aborts the whole snapshot with an exception instead of
                    // skipping that rectangle.
                    if (a_dispatcher.GetRect(turboCompressor, snapshot.Quality, dirtyRect.Rect.Left, dirtyRect.Rect.Top, dirtyRect.Rect.Width, dirtyRect.Rect.Height, out jpg) == false)
                        throw new Exception("Dispatcher.GetRect failed");

                    // Rectangles for which the Dispatcher returns no image are left out of the
                    // snapshot.
                    if (jpg != null)
                    {
                        dirtyRect.JpgData = jpg;
                        snapshot.Images.Add(dirtyRect);
                        snapshot.JpgDataLength += jpg.Length;
                    }
                }
            }
            finally
            {
                a_dispatcher.DestroyJpegTurboCompressor(turboCompressor);
            }

            // The empty case is reported with the full-frame flag false and returns null without
            // using an id.
            if (snapshot.Images.Count == 0)
            {
                CounterServicesWebMeeting.Instance.SnapshotEmpty_SetValue(a_perfCountInstanceName, false, DateTime.Now.Ticks - startTime.Ticks,
                    snapshot.FreeRdpDirtyRectCount, snapshot.DirtyTileTotalCount, snapshot.AverageBandwidth);
                return null;
            }

            // The id list is attached only to snapshots that are returned.
            snapshot.DirtyTileIds = dirtyTileIds;
            snapshot.ElapsedTicks = DateTime.Now.Ticks - startTime.Ticks;
            int newId = Interlocked.Increment(ref m_snapshotId);
            snapshot.Id = newId;
            CounterServicesWebMeeting.Instance.Snapshot_SetValue(a_perfCountInstanceName, snapshot);

            return snapshot;  
        }

        #endregion // internal methods

        #region Collecting Dirty Tiles

        /// <summary>
        /// Two passes turn dirty tiles into rectangles. The first pass scans each row left to
        /// right, joins runs of adjacent dirty tiles into one rectangle and clears their Dirty
        /// flags. The second pass stacks runs that share left edge and width in consecutive rows
        /// into taller rectangles.
        /// </summary>
        private List<Snapshot.DirtyRectImage> CollectDirtyTiles(out string a_dirtyTileIds)
        {
            a_dirtyTileIds = String.Empty;
            List<Snapshot.DirtyRectImage> dirtyCollectedRects = new List<Snapshot.DirtyRectImage>();

            int rectId = -1;

            // Runs are closed by a clean tile or by the end of the row, so each run stays within
            // one row.
            for (int rowIdx = 0; rowIdx < this.Rows; rowIdx++)
            {
                Tile firstTile = null;
                Tile lastTile = null;
                for (int colIdx = 0; colIdx < this.Columns; colIdx++)
                {
                    var tile = m_tiles[colIdx, rowIdx];
                    if (tile.Dirty == true)
                    {
                        if (firstTile == null)
                        {
                            firstTile = tile;
                            lastTile = null;
                        }

                        lastTile = tile;
                        // Flags are cleared during collection; the Reset that follows finds
                        // nothing left to clear here.
                        tile.Dirty = false;
                    }
                    else
                    {
                        if (firstTile != null)
                        {
                            EndOfRow(firstTile, lastTile, ref dirtyCollectedRects, ref rectId, ref a_dirtyTileIds);

                            firstTile = null;
                            lastTile = null;
                        }
                    }
                }
                // Closes a run that reaches the last column.
                if (firstTile != null)
                {
                    EndOfRow(firstTile, lastTile, ref dirtyCollectedRects, ref rectId, ref a_dirtyTileIds);

                    firstTile = null;
                    lastTile = null;
                }
            }

            // Sorting by left edge, then top, places runs with the same left edge next to each
            // other in top-to-bottom order, which the merge below needs.
            dirtyCollectedRects.Sort((x, y) =>
            {
                if (x.Rect.Left == y.Rect.Left)
                    return x.Rect.Top.CompareTo(y.Rect.Top);
                else
                    return x.Rect.Left.CompareTo(y.Rect.Left);
            }
            );

            rectId = -1;
            List<Snapshot.DirtyRectImage> finalRtList = new List<Snapshot.DirtyRectImage>();
            Snapshot.DirtyRectImage rowBegin = null;
            Snapshot.DirtyRectImage rowEnd = null;

            foreach (var rt in dirtyCollectedRects)
            {
                if (rowBegin == null)
                {
                    rowBegin = rt;
                    rowEnd = rt;
                    continue;
                }

                // A run joins the current stack only if it has the same left edge and width and
                // starts exactly one tile height below the previous run. Example: runs covering
                // columns 0 to 1 in rows 0 and 1 become one rectangle two tiles wide and two tiles
                // high.
                if (rt.Rect.Left == rowBegin.Rect.Left &&
                    rt.Rect.Width == rowBegin.Rect.Width &&
                    rt.Rect.Top == rowEnd.Rect.Top + TileHeight)
                {
                    rowEnd = rt;
                    continue;
                }
                else
                {
                    EndOfRectangle(rowBegin, rowEnd, finalRtList, ref rectId);
                    rowBegin = rt;
                    rowEnd = rt;
                }
            }
            // Flushes the last stack; with no dirty tiles both arguments are null and nothing is
            // added.
            EndOfRectangle(rowBegin, rowEnd, finalRtList, ref rectId);
            return finalRtList;
        }

        /// <summary>
        /// A single-tile run keeps its positive tile id; a longer run becomes the union of its
        /// first and last tiles and takes the next negative id. Each id is also appended to the
        /// comma-separated id list.
        /// </summary>
        private void EndOfRow(Tile a_first, Tile a_last, ref List<Snapshot.DirtyRectImage> a_dirtyRects, ref int a_rectId, ref string a_dirtyTileIds)
        {
            if (a_first.Id == a_last.Id)
            {
                a_dirtyRects.Add(
                    new Snapshot.DirtyRectImage(a_first.Left, a_first.Top, a_first.Width, a_first.Height, null, a_first.Id)
                    );
                a_dirtyTileIds += a_first.Id + ",";
            }
            else
            {
                Rectangle rectFirst = new Rectangle(a_first.Left, a_first.Top, a_first.Width, a_first.Height);
                Rectangle rectLast = new Rectangle(a_last.Left, a_last.Top, a_last.Width, a_last.Height);
                Rectangle rectU = Rectangle.Union(rectFirst, rectLast);
                a_dirtyRects.Add(
                    new Snapshot.DirtyRectImage(rectU, null, a_rectId)
                    );

                a_dirtyTileIds += a_rectId + ",";
                a_rectId--;
            }
        }

        /// <summary>
        /// Adds one finished stack to the result. A single entry keeps a positive tile id but gets
        /// a freshly numbered negative id if it was a multi-tile run, because the second pass
        /// restarts numbering at -1. A stack of several runs is widened in place to their union and
        /// also gets a new negative id.
        /// </summary>
        private void EndOfRectangle(Snapshot.DirtyRectImage a_rowBegin, Snapshot.DirtyRectImage a_rowEnd, List<Snapshot.DirtyRectImage> a_dirtyCollectedRects, ref int a_rectId)
        {
            if (a_rowBegin != null && a_rowEnd != null)
            {
                if (a_rowBegin.Rect == a_rowEnd.Rect)
                {
                    if (a_rowBegin.DirtyTileId < 0)
                    {
                        a_rowBegin.DirtyTileId = a_rectId;
                        a_rectId--;
                    }
                    a_dirtyCollectedRects.Add(a_rowBegin);
                }
                else
                {
                    Rectangle rc = Rectangle.Union(a_rowBegin.Rect, a_rowEnd.Rect);
                    a_rowBegin.Rect = rc;
                    a_rowBegin.DirtyTileId = a_rectId;
                    a_rectId--;
                    a_dirtyCollectedRects.Add(a_rowBegin);
                }
            }
        }

        #endregion // Collecting Dirty Tiles

        #region Private Methods

        /// <summary>
        /// Clears every dirty flag, the full-frame request and all counters; only a full-frame
        /// snapshot passes true, which also marks every tile bitmap cache invalid.
        /// </summary>
        private void Reset(bool a_clearBmpCache)
        {
            // The lock is re-entrant for the same thread, so calling this while
            // GetSnapshotForDirtyRects already holds it does not block.
            lock (Sync)
            {
                var tiles = m_tiles;
                int columnUpperBounds = tiles.GetUpperBound(0);
                int rowUpperBounds = tiles.GetUpperBound(1);
                for (int column = tiles.GetLowerBound(0); column <= columnUpperBounds; column++)
                {
                    for (int row = tiles.GetLowerBound(1); row <= rowUpperBounds; row++)
                    {
                        Tile tile = tiles[column, row];
                        if (tile.Dirty == true)
                        {
                            tile.Dirty = false;
                        }
                        if (a_clearBmpCache)
                            tile.BitmapCacheValid = false;
                    }
                }
                IsFullFrameDirty = false;
                DirtyTileTotalCount = 0;
                DirtyTileLastCount = 0;
                FreeRdpDirtyRectCount = 0;
            }
        }

        /// <summary>
        /// Applies an action to every tile in the half-open column and row ranges covered by a
        /// rectangle. With whole-tiles-only off, partly covered tiles are included; with it on,
        /// start indexes round up and end indexes round down, so only fully covered tiles remain.
        /// </summary>
        private void ForEachTileInRect(int a_left, int a_top, int a_width, int a_height, bool a_wholeTilesOnly, Action<Tile> a_action)
        {
            int divRemainder;
            // Example with TileWidth 250: left 240 and width 20 give fromColumn 0 and an end of
            // 260, that is 1 remainder 10, so toColumn 2 and columns 0 and 1 are visited. Left 250
            // with width 0 gives from 1 and to 1, so no tile is visited.
            int fromColumn = Math.DivRem(a_left, TileWidth, out divRemainder);
            if (a_wholeTilesOnly && divRemainder != 0)
                fromColumn++;
            int fromRow = Math.DivRem(a_top, TileHeight, out divRemainder);
            if (a_wholeTilesOnly && divRemainder != 0)
                fromRow++;

            int toColumn;
            // A rectangle reaching the frame edge takes every remaining column or row, which
            // covers clipped edge tiles whose size differs from the nominal tile size.
            if (a_left + a_width >= FrameWidth)
            {
                toColumn = m_tiles.GetLength(0);
            }
            else
            {
                toColumn = Math.DivRem(a_left + a_width, TileWidth, out divRemainder);
                if ((a_wholeTilesOnly == false) && (divRemainder > 0))
                    toColumn++;
            }

            int toRow;
            if (a_top + a_height >= FrameHeight)
            {
                toRow = m_tiles.GetLength(1);
            }
            else
            {
                toRow = Math.DivRem(a_top + a_height, TileHeight, out divRemainder);
                if ((a_wholeTilesOnly == false) && (divRemainder > 0))
                    toRow++;
            }

            for (int column = fromColumn; column < toColumn; column++)
            {
                for (int row = fromRow; row < toRow; row++)
                {
                    var tile = m_tiles[column, row];
                    a_action(tile);
                }
            }
        }

        #endregion // Private Methods
                        
        #region helper methods

        /// <summary>
        /// Builds a one-line state summary for log messages; it reads the fields without taking the
        /// lock.
        /// </summary>
        internal string GetInfo()
        {
            if (Initialized == false)
                return "DirtyRectMatrix is not initialized";

            return String.Format(
                "StopSendingSnapshot:{0} IsFullFrameDirty:{1} DirtyTileTotalCount:{2} TileCount:{3} (Rows:{4} Columns:{5}) TileBitmapLength:{6} {7} ViewerId:{8}",
                StopSendingSnapshot, IsFullFrameDirty, DirtyTileTotalCount, TileCount, Rows, Columns, TileBitmapLength, SnapshotQuality.GetInfo(), ViewerId);
        }

        #endregion // helper methods
        
        #region Private Classes

        /// <summary>
        /// One grid cell: fixed position and size in frame pixels, a dirty flag set by
        /// SetTilesDirty and cleared by collection or Reset, and two bitmap buffers with a validity
        /// flag.
        /// </summary>
        internal class Tile
        {
            internal Tile(DirtyRectMatrix a_parent, int a_id, int a_column, int a_row, int a_left, int a_top, int a_widht, int a_height)
            {
                Parent = a_parent;
                Id = a_id;
                Column = a_column;
                Row = a_row;
                Left = a_left;
                Top = a_top;
                Width = a_widht;
                Height = a_height;
                Dirty = false;
                BitmapCacheValid = false;

                // Both buffers use the parent's TileBitmapLength, so TileWidth and TileHeight on
                // the parent must be set before any tile is constructed, as Init does.
                this.BitmapCache = new byte[a_parent.TileBitmapLength];
                for (int t = 0; t < a_parent.TileBitmapLength; t++)
                    BitmapCache[t] = 0;
                
                this.BitmapCacheWork = new byte[a_parent.TileBitmapLength];
                for (int t = 0; t < a_parent.TileBitmapLength; t++)
                    BitmapCacheWork[t] = 0;                
            }
                        
            internal int Id { get; private set; }
            internal int Column { get; private set; }
            internal int Row { get; private set; }            
            internal int Top { get; private set; }
            internal int Left { get; private set; }
            internal int Width { get; private set; }
            internal int Height { get; private set; }
            internal DirtyRectMatrix Parent { get; private set; }
            internal bool Dirty { get; set; }
            internal byte[] BitmapCache { get; set; }
            internal byte[] BitmapCacheWork { get; set; }
            internal bool BitmapCacheValid { get; set; }
        }        
        #endregion // Private Classes
    }
}

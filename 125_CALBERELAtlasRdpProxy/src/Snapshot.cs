/*
 * Holds one encoded frame update for a viewer: frame size, JPEG quality, the list of dirty
 * rectangles with their JPEG bytes and tile ids, and statistics for logging. All members are
 * settable properties filled by the producer. Only ToString and CountImages compute anything, and
 * both accept a null Images list.
 */
using System.Collections.Generic;

namespace CALBEREL.Atlas.RdpProxy
{
    public class Snapshot
    {
        public enum EnJpegConverter
        {
            Unknown =0,
            WindowsLib = 1,
            JpegTurboLib = 2
        }

        /// <summary>
        /// One changed region: its place in the frame, its JPEG bytes and its tile id; both
        /// constructors set the same three properties.
        /// </summary>
        public class DirtyRectImage
        {
            public System.Drawing.Rectangle Rect { get; set; }
            public byte[] JpgData { get; set; }
            public int DirtyTileId { get; set; }

            public DirtyRectImage(int a_left, int a_top, int a_width, int a_height, byte[] a_jpgData, int a_dirtyTileId)
            {
                this.Rect = new System.Drawing.Rectangle(a_left, a_top, a_width, a_height);
                this.JpgData = a_jpgData;
                this.DirtyTileId = a_dirtyTileId;
            }

            public DirtyRectImage(System.Drawing.Rectangle a_rect, byte[] a_jpgData, int a_dirtyTileId)
            {
                this.Rect = a_rect;
                this.JpgData = a_jpgData;
                this.DirtyTileId = a_dirtyTileId;
            }
        }

        public int Id { get; set; }
        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }
        public int Quality { get; set; }
        public bool IsFullFrame { get; set; }
        public bool ForceSendFrame { get; set; }
        public int AverageBandwidth { get; set; }
        public List<DirtyRectImage> Images { get; set; }
        /// <summary>
        /// Set by the producer, not computed from Images here.
        /// </summary>
        public int JpgDataLength { get; set; }
        public long ElapsedTicks { get; set; }
        public string DirtyTileIds { get; set; }
        public int FreeRdpDirtyRectCount { get; set; }
        public int DirtyTileTotalCount { get; set; }
        public EnJpegConverter JpegConverter { get; set; }
        
        /// <summary>
        /// ElapsedTicks is shown in milliseconds by integer division, so 25000 ticks print as 2; a
        /// null Images list prints a count of 0, and ForceSendFrame appears under the label
        /// ForceSendFullFrame.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id:{0} \n IsFullFrame:{1} \n ImagesCount:{2} \n FreeRdpDirtyRectCount:{3} \n DirtyTileTotalCount:{4} \n JpgDataLength:{5} \n Quality:{6} \n FrameWidth:{7} \n FrameHeight:{8} \n ElapsedMilliseconds:{9} \n DirtyTileIds:{10} \n ForceSendFullFrame:{11} \n JpegConverter:{12}",
                this.Id, this.IsFullFrame, this.Images == null ? "0" : this.Images.Count.ToString(), this.FreeRdpDirtyRectCount, this.DirtyTileTotalCount, this.JpgDataLength, this.Quality, this.FrameWidth, this.FrameHeight, this.ElapsedTicks / System.TimeSpan.TicksPerMillisecond, this.DirtyTileIds, this.ForceSendFrame, this.JpegConverter);
        }

		public int CountImageMetadataHeaders { get; set; }

	    public int CountImages
	    {
            // Returns 0 for a null list instead of throwing.
            get {  return Images?.Count ?? 0; }
	    }
    }
}

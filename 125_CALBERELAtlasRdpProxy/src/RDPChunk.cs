using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.RdpProxy
{
    /* base class of all RDP chunks
     */
    [DataContract]
    public class RDPChunk
    {
        /// <summary>
        /// Flags is a bit set; these three values are distinct single bits, so a chunk may carry
        /// more than one and each is tested independently.
        /// </summary>
        public const int FlagFrameHeader = 0x00000001;
        public const int FlagDirtyRectHeader = 0x00000002;
        public const int FlagPicture = 0x00000004;
        [DataMember]
        public int Flags;
        /// <summary>
        /// Base size is zero; only a picture chunk reports a nonzero size from its data.
        /// </summary>
        public virtual int GetChunkSize()
        {
            return 0;
        }
    }

    // header with information about the frame
    [DataContract]
    public class RDPFrameHeaderChunk : RDPChunk
    {
        [DataMember]
        public int FrameWidth;
        [DataMember]
        public int FrameHeight;
        [DataMember]
        public int FrameStride;
        [DataMember]
        public int FrameDataSize;

        /// <summary>
        /// Headers report zero size, so only picture chunks count toward transferred payload size.
        /// </summary>
        public override int GetChunkSize()
        {
            return 0;
        }
    }

    // A header describing the position and size of the following dirty (=changed) rect's pixels
    [DataContract]
    public class RDPDirtyRectHeaderChunk : RDPChunk
    {
        // information about the full frame (include this in this special case!)
        // contains some redundant information that is needed, especially when transfering the dirty rects only
        [DataMember]
        public int FrameWidth;
        [DataMember]
        public int FrameHeight;

        // information about the (dirty)rect
        [DataMember]
        public int RectLeft;
        [DataMember]
        public int RectTop;
        [DataMember]
        public int RectWidth;
        [DataMember]
        public int RectHeight;
        [DataMember]
        public int RectStride;
        [DataMember]
        public int RectDataSize;

        /// <summary>
        /// Reports zero like the frame header; the rect's pixels travel in the following picture
        /// chunk.
        /// </summary>
        public override int GetChunkSize()
        {
            return 0;
        }
    }

    // A block of picture data
    [DataContract]
    public class RDPPictureChunk : RDPChunk
    {
        /// <summary>
        /// This value sits above the low bits used by the base flags, so it can be combined with
        /// FlagPicture without clashing.
        /// </summary>
        public const int FlagPictureReady = 0x00000100;
        [DataMember]
        public byte[] PictureData;
        [DataMember]
        public int Size;

        public override int GetChunkSize()
        {
            // A missing buffer counts as an empty chunk instead of throwing.
            if (PictureData == null)
            {
                return 0;
            }
            return PictureData.Length;
        }
    }
}

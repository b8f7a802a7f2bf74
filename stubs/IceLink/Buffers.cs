// Stand-in for the IceLink core library (media engine, not served): data, audio and video buffers.
// There is no buffer pool: memory is left to the garbage collector, so Keep and Free only mark ownership.
using System;

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// Keeps bytes as windows over arrays: a DataBuffer is an Index and Length into Data, Subset
    /// shares the same array, and Copy and ToArray copy the window out. VideoBuffer moves between
    /// one packed buffer and three I420 planes by way of PlaneHeight. ToPlanar hands back Subset
    /// windows over the packed array, ToPacked copies the planes into a new buffer, and each
    /// returns the buffer itself when it already has that shape. For a 5x3 I420 picture the default
    /// strides are 5, 3 and 3, and the plane lengths are 15, 6 and 6. RotationRequired folds
    /// Orientation into 0 to 359, so -90 gives 270.
    /// </summary>
    public class DataBuffer
    {
        public DataBuffer(byte[] data, int index, int length)
        {
            Data = data;
            Index = index;
            Length = length;
        }

        public static DataBuffer Allocate(int length)
        {
            return new DataBuffer(new byte[length], 0, length);
        }

        public static DataBuffer Allocate(int length, bool littleEndian)
        {
            return new DataBuffer(new byte[length], 0, length) { LittleEndian = littleEndian };
        }

        public static DataBuffer Wrap(byte[] data)
        {
            return new DataBuffer(data, 0, data.Length);
        }

        public static DataBuffer Wrap(byte[] data, int index, int length, bool littleEndian)
        {
            return new DataBuffer(data, index, length) { LittleEndian = littleEndian };
        }

        public static DataBuffer Wrap(byte[] data, bool littleEndian)
        {
            return new DataBuffer(data, 0, data.Length) { LittleEndian = littleEndian };
        }

        /// <summary>
        /// A buffer of its own holding the same bytes.
        /// </summary>
        public DataBuffer Copy()
        {
            return new DataBuffer(ToArray(), 0, Length) { LittleEndian = LittleEndian };
        }

        public byte[] Data { get; private set; }

        public int Index { get; private set; }

        public int Length { get; private set; }

        public bool LittleEndian { get; set; }

        public DataBuffer Subset(int offset, int length)
        {
            return new DataBuffer(Data, Index + offset, length);
        }

        public byte[] ToArray()
        {
            var array = new byte[Length];
            Buffer.BlockCopy(Data, Index, array, 0, Length);
            return array;
        }

        /// <summary>
        /// Writes a 16-bit value at the offset, in the buffer's byte order.
        /// </summary>
        public void Write16(int value, int offset)
        {
            var first = LittleEndian ? value : value >> 8;
            var second = LittleEndian ? value >> 8 : value;
            Data[Index + offset] = (byte)first;
            Data[Index + offset + 1] = (byte)second;
        }

        public void Keep()
        {
        }

        public void Free()
        {
        }
    }

    public class AudioBuffer
    {
        public AudioBuffer(DataBuffer dataBuffer, AudioFormat format)
        {
            DataBuffer = dataBuffer;
            Format = format;
        }

        public DataBuffer DataBuffer { get; private set; }

        public AudioFormat Format { get; private set; }

        public bool GeneratedByPlc { get; set; }

        public bool RecoveredByFec { get; set; }

        /// <summary>
        /// Scales the 16-bit little-endian samples in place, clipping at the sample range.
        /// </summary>
        public void ApplyGain(float gain)
        {
            var data = DataBuffer.Data;
            for (var i = DataBuffer.Index; i + 1 < DataBuffer.Index + DataBuffer.Length; i += 2)
            {
                var sample = (short)(data[i] | (data[i + 1] << 8));
                var scaled = (int)Math.Max(short.MinValue, Math.Min(short.MaxValue, sample * gain));
                data[i] = (byte)scaled;
                data[i + 1] = (byte)(scaled >> 8);
            }
        }
    }

    /// <summary>
    /// Hands out data buffers for reuse.
    /// </summary>
    public interface IDataBufferPool
    {
        DataBuffer Take(int length);
    }

    /// <summary>
    /// A picture: one data buffer for a packed layout (RGB types, or I420 with its three planes one after the
    /// other), or one per plane for planar I420. Orientation is the clockwise turn in degrees still to apply.
    /// </summary>
    public class VideoBuffer
    {
        public VideoBuffer(int width, int height, DataBuffer dataBuffer, VideoFormat format)
            : this(width, height, new[] { dataBuffer }, DefaultStrides(width, format), format)
        {
        }

        public VideoBuffer(int width, int height, DataBuffer[] dataBuffers, int[] strides, VideoFormat format)
        {
            Width = width;
            Height = height;
            DataBuffers = dataBuffers;
            Strides = strides;
            Format = format;
        }

        private static int[] DefaultStrides(int width, VideoFormat format)
        {
            if (format.IsI420)
            {
                return new[] { width, (width + 1) / 2, (width + 1) / 2 };
            }
            return new[] { width * (format.IsRgbaType ? 4 : 3) };
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public VideoFormat Format { get; private set; }

        public DataBuffer[] DataBuffers { get; private set; }

        public int[] Strides { get; private set; }

        public DataBuffer DataBuffer
        {
            get { return DataBuffers[0]; }
        }

        public int Stride
        {
            get { return Strides[0]; }
        }

        public bool IsI420
        {
            get { return Format.IsI420; }
        }

        public bool IsRgbType
        {
            get { return Format.IsRgbType; }
        }

        public bool IsRgbaType
        {
            get { return Format.IsRgbaType; }
        }

        public int Orientation { get; set; }

        public int RotationRequired
        {
            get { return ((Orientation % 360) + 360) % 360; }
        }

        public bool TransformRequired
        {
            get { return RotationRequired != 0; }
        }

        public void ResetTransformationAttributes()
        {
            Orientation = 0;
        }

        public void CopyTransformationAttributes(VideoBuffer buffer)
        {
            Orientation = buffer.Orientation;
        }

        public void Keep()
        {
            foreach (var dataBuffer in DataBuffers)
            {
                dataBuffer.Keep();
            }
        }

        public void Free()
        {
            foreach (var dataBuffer in DataBuffers)
            {
                dataBuffer.Free();
            }
        }

        /// <summary>
        /// Height in rows of a plane: the I420 chroma planes have half the rows.
        /// </summary>
        public int PlaneHeight(int plane)
        {
            return plane == 0 ? Height : (Height + 1) / 2;
        }

        public VideoBuffer ToPlanar()
        {
            if (!IsI420 || DataBuffers.Length == Strides.Length)
            {
                return this;
            }
            var planes = new DataBuffer[Strides.Length];
            var offset = 0;
            for (var i = 0; i < planes.Length; i++)
            {
                var length = Strides[i] * PlaneHeight(i);
                planes[i] = DataBuffer.Subset(offset, length);
                offset += length;
            }
            return new VideoBuffer(Width, Height, planes, Strides, Format) { Orientation = Orientation };
        }

        public VideoBuffer ToPacked()
        {
            if (DataBuffers.Length == 1)
            {
                return this;
            }
            var length = 0;
            for (var i = 0; i < Strides.Length; i++)
            {
                length += Strides[i] * PlaneHeight(i);
            }
            var packed = DataBuffer.Allocate(length);
            var offset = 0;
            for (var i = 0; i < DataBuffers.Length; i++)
            {
                var planeLength = Strides[i] * PlaneHeight(i);
                Buffer.BlockCopy(DataBuffers[i].Data, DataBuffers[i].Index, packed.Data, offset, planeLength);
                offset += planeLength;
            }
            return new VideoBuffer(Width, Height, new[] { packed }, Strides, Format) { Orientation = Orientation };
        }
    }
}

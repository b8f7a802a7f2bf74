/*
 * Holds audio bytes in a fixed-size ring buffer that Write fills and Read drains, all under one
 * lock object, and can shorten the buffered audio on demand. WaveShrink chooses between two
 * methods: time-compressing the whole buffered content through SoundTouch, or dropping whole
 * sample blocks spread evenly across it. Both methods rebuild the buffer by reading everything
 * out, resetting it and writing the result back. A running count of bytes read paces the
 * constant-rate SoundTouch mode, so that mode shrinks at most once per buffer's worth of consumed
 * audio.
 */
using NAudio.Wave;
using soundtouch;
using System;
using System.Linq;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Provides a read/write-able byte buffer with a fixed size using a circular/ring buffer algorithm and the
    /// sound time stretching library SoundTouch. 
    /// </summary>
    public sealed class NACircularBuffer : IDisposable
    {
        private readonly byte[] buffer;
        private readonly object lockObject;
        /// <summary>
        /// writePosition and readPosition index into buffer, and byteCount is the number of unread
        /// bytes between them. All three change only while lockObject is held.
        /// </summary>
        private int writePosition;
        private int readPosition;
        private int byteCount;

        //ShrinkWithSoundTouch
        private long readTotalCount;
        private long readTotalCountForNextConstShrink;

        //ShrinkWithSoundTouch
        private SoundTouch m_soundTouch;
        /// <summary>
        /// Set once SoundTouch reports it is unavailable. After that, ShrinkWithSoundTouch returns
        /// 0 immediately for the life of this instance, because no reset clears this flag.
        /// </summary>
        private bool m_soundTouchDisabled;


        /// <summary>
        /// Create a new circular buffer.
        /// </summary>
        /// <param name="size">Max buffer size in bytes.</param>
        public NACircularBuffer(int size)
        {
            buffer = new byte[size];
            lockObject = new object();
            ResetInner();
        }

        public void Dispose()
        {
            if (m_soundTouch != null)
            {
                m_soundTouch.Dispose();
            }
        }
        /// <summary>
        /// Write data to the buffer.
        /// </summary>
        /// <param name="data">Data to write.</param>
        /// <param name="offset">Offset into data.</param>
        /// <param name="count">Number of bytes to write.</param>
        /// <returns>Number of bytes written.</returns>
        public int Write(byte[] data, int offset, int count)
        {
            lock (lockObject)
            {
                int bytesWritten = 0;

                // Input that would overflow is cut down to the free space rather than rejected, so
                // callers must check the return value. Example with capacity 8, writePosition 6,
                // byteCount 2 and count 5: free space is 6, two bytes go to indexes 6-7,
                // writePosition wraps to 0, and the other three bytes go to 0-2, leaving
                // writePosition 3 and byteCount 7.
                if (count > buffer.Length - byteCount)
                    count = buffer.Length - byteCount;

                // write to end
                int writeToEnd = Math.Min(buffer.Length - writePosition, count);
                Array.Copy(data, offset, buffer, writePosition, writeToEnd);
                writePosition += writeToEnd;
                writePosition %= buffer.Length;
                bytesWritten += writeToEnd;
                if (bytesWritten < count)
                {
                    // must have wrapped round. Write from beginning
                    Array.Copy(data, offset + bytesWritten, buffer, writePosition, count - bytesWritten);
                    writePosition += (count - bytesWritten);
                    bytesWritten = count;
                }
                byteCount += bytesWritten;
                return bytesWritten;
            }
        }

        /// <summary>
        /// Read from the buffer.
        /// </summary>
        /// <param name="data">Buffer to read into.</param>
        /// <param name="offset">Offset into buffer.</param>
        /// <param name="count">Number of bytes required.</param>
        /// <returns>Number of bytes read.</returns>
        public int Read(byte[] data, int offset, int count)
        {
            lock (lockObject)
            {
                if (count > byteCount)
                    count = byteCount;

                int bytesRead = 0;

                int readToEnd = Math.Min(buffer.Length - readPosition, count);
                Array.Copy(buffer, readPosition, data, offset, readToEnd);
                bytesRead += readToEnd;
                readPosition += readToEnd;
                readPosition %= buffer.Length;
                if (bytesRead < count)
                {
                    Array.Copy(buffer, readPosition, data, offset + bytesRead, count - bytesRead);
                    readPosition += (count - bytesRead);
                    bytesRead = count;
                }
                byteCount -= bytesRead;
                // Every byte read counts toward readTotalCount, including the reads the shrink
                // methods make internally. The constant-rate shrink uses this total as its clock.
                readTotalCount += bytesRead;
                return bytesRead;
            }
        }


        /// <summary>
        /// Maximum length of buffer
        /// </summary>
        public int MaxLength
        {
            get
            {
                return buffer.Length;
            }
        }

        /// <summary>
        /// Number of buffered bytes
        /// </summary>
        public int Count
        {
            get
            {
                lock (lockObject)
                {
                    return byteCount;
                }
            }
        }

        /// <summary>
        /// Reset the buffer for reuse.
        /// </summary>
        public void Reset()
        {
            lock (lockObject)
            {
                ResetInner();
            }
        }

        /// <summary>
        /// Reset the buffer for reuse without locking.
        /// </summary>
        private void ResetInner()
        {
            byteCount = 0;
            readPosition = 0;
            writePosition = 0;

            writePosition = 0;
            readPosition = 0;

            readTotalCount = 0;
            readTotalCountForNextConstShrink = 0;
        }

        /// <summary>
        /// Advances the buffer, discarding bytes. Equivalent to a forced read.
        /// </summary>
        /// <param name="count">Number of bytes to advance.</param>
        public void Advance(int count)
        {
            lock (lockObject)
            {
                // Discarding at least everything buffered goes through ResetInner, which also
                // clears readTotalCount and the constant-shrink threshold. A partial advance
                // leaves both counters alone and, unlike Read, adds nothing to readTotalCount.
                if (count >= byteCount)
                {
                    ResetInner();
                }
                else
                {
                    byteCount -= count;
                    readPosition += count;
                    readPosition %= MaxLength;
                }
            }
        }

        /// <summary>
        /// Shrinks the buffer, discarding bytes.
        /// </summary>
        public int WaveShrink(int count, WaveFormat waveFormat, int flags)
        {
            if (waveFormat == null)
                return 0;

            int result = 0;
            // Bit 0x1 forces packet dropping. Otherwise, for SoundTouch, bit 0x2 selects rate
            // change instead of tempo change, bit 0x4 enables the anti-aliasing filter, and bit
            // 0x8 selects the constant-rate mode.
            if ((flags & 0x1) == 0)
            {
                //shrink with soundtouch
                result = ShrinkWithSoundTouch(count, waveFormat, (flags & 0x2) != 0, (flags & 0x4) != 0, (flags & 0x8) != 0);
                // -1 means the constant-rate mode is still waiting for enough audio to be read, so
                // nothing is dropped at all. A result of 0 from SoundTouch instead falls through
                // to packet dropping below.
                if(result == -1)
                {
                    //sound touch can not shrink now.
                    return 0;
                }
            }
            if (result == 0)
            {
                //shrink with package drop
                result = ShrinkWithPackageDrop(count, waveFormat.BlockAlign);
            }
            return result;
        }

        private int ShrinkWithPackageDrop(int count, int blockSize)
        {
            if (blockSize < 1 || count <= 0)
            {
                return 0;
            }

            // Only whole blocks are dropped. For example, count 10 with blockSize 4 drops 2
            // blocks, and a count smaller than one block drops nothing.
            int packageCount = count / blockSize;
            if (packageCount == 0)
            {
                return 0;
            }

            lock (lockObject)
            {
                // Monitor locks are reentrant on the same thread, so the nested locks taken by
                // Count, Read, Reset and Write do not deadlock here.
                if (Count % blockSize != 0)
                {
                    return 0;
                }

                if (count >= Count)
                {
                    int droppedCount = Count;
                    Reset();
                    return droppedCount;
                }

                //Read the packages in chunks, dropping one package per chunk.
                int originalPckageCount = Count / blockSize;
                int readPackageCount = originalPckageCount / packageCount;
                int readCount = readPackageCount * blockSize;
                int skipPackageCount = originalPckageCount % packageCount;
                int dropCount = packageCount * blockSize;

                if (readPackageCount == 0)
                {
                    Advance(dropCount);
                    return dropCount;
                }

                var bytes = new byte[Count];
                int offset = 0;
                for (int i = 0; i < packageCount; i++)
                {
                    Read(bytes, offset, readCount);
                    offset += readCount - blockSize;
                }
                Read(bytes, offset, skipPackageCount * blockSize);
                // Reset also zeroes the constant-shrink threshold, so after a packet drop the next
                // constant-rate SoundTouch shrink may run at once.
                Reset();
                Write(bytes, 0, (originalPckageCount - packageCount) * blockSize);

                return dropCount;
            }
        }

        /// <summary>
        /// Shrink the buffer by change the tempo or speed of the buffer data.
        /// </summary>
        public int ShrinkWithSoundTouch(int count, WaveFormat waveFormat, bool useRateChange, bool enableAntiAliasing, bool constShrink)
        {
            if (m_soundTouchDisabled || waveFormat == null)
                return 0;

            lock (lockObject)
            {
                if (Count % waveFormat.BlockAlign != 0)
                {
                    return 0;
                }

                if (count >= Count)
                {
                    int droppedCount = Count;
                    Reset();
                    return droppedCount;
                }

                // In constant-rate mode, count matters only for the drop-everything check above.
                // The shrink itself uses a fixed 20 percent.
                if (constShrink)
                {
                    //not enough data read since last shrink
                    if (readTotalCountForNextConstShrink > readTotalCount)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (count <= 0)
                    {
                        return 0;
                    }
                }

                try
                {
                    // SoundTouch is created lazily, and its channels, sample rate and
                    // anti-aliasing setting come from the first call's arguments only. Later calls
                    // with a different format or flag do not reconfigure it.
                    if (m_soundTouch == null)
                    {
                        if (!SoundTouch.IsAvailable)
                        {
                            m_soundTouchDisabled = true;
                            return 0;
                        }

                        // Initialize the SoundTouch DLL
                        m_soundTouch = new SoundTouch();
                        m_soundTouch.Channels = (uint)waveFormat.Channels;
                        m_soundTouch.SampleRate = (uint)waveFormat.SampleRate;
                        m_soundTouch[SoundTouch.Setting.UseAntiAliasFilter] = enableAntiAliasing ? 1 : 0;
                    }

                    if (useRateChange)
                    {
                        // The percentage is chosen to shorten Count bytes by count bytes. With
                        // 4000 bytes buffered and count 1000, it is 1000 / 3000 * 100, about 33.3,
                        // so the audio plays about a third faster and comes out near 3000 bytes.
                        m_soundTouch.RateChange = constShrink ? 20 : count * 1.0f / (Count - count) * 100;
                    }
                    else
                    {
                        m_soundTouch.TempoChange = constShrink ? 20 : count * 1.0f / (Count - count) * 100;
                    }

                    m_soundTouch.Clear();
                    var waveBuffer = new WaveBuffer(Count);
                    // The whole buffer is drained into the WaveBuffer and handed over as 16-bit
                    // samples. The sample count is per channel, so the byte size is divided by two
                    // bytes per sample times the channel count.
                    Read(waveBuffer.ByteBuffer, 0, Count);
                    m_soundTouch.PutSamplesI16(waveBuffer.ShortBuffer, (uint)(waveBuffer.MaxSize / (2 * waveFormat.Channels)));
                    m_soundTouch.Flush();
                    // ReceiveSamplesI16 returns samples per channel, so multiplying by Channels
                    // gives the number of 16-bit values. That is why receivedBytes is doubled
                    // before the write-back.
                    var receivedBytes = (int)(m_soundTouch.ReceiveSamplesI16(waveBuffer.ShortBuffer, (uint)(waveBuffer.MaxSize / (2 * waveFormat.Channels))) * waveFormat.Channels);

                    Write(waveBuffer.ByteBuffer, 0, receivedBytes * 2);
                    // After the write-back, Count holds the new length, so subtracting it from the
                    // allocated size of the old content gives the number of bytes removed.
                    var result = waveBuffer.MaxSize - Count;

                    if (constShrink)
                    {
                        // The next constant-rate shrink is refused with -1 until a further Count
                        // bytes, the length just written back, have been read.
                        readTotalCountForNextConstShrink = readTotalCount + Count;
                    }
                    return result;
                }
                catch (Exception)
                {
                }
                // Any SoundTouch failure ends here as 0, which makes WaveShrink fall back to
                // packet dropping.
                return 0;
            }
        }
    }
}

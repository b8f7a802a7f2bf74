/*
 * Wraps a wave stream so that reading past its end rewinds it to the start, giving continuous
 * audio until the loop budget is used up. Read fills the whole requested count across as many
 * passes as it needs. Format, length and position all pass straight through to the wrapped stream.
 */
using System;
using NAudio.Wave;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public class NALoopStream : WaveStream
    {
        private WaveStream sourceStream;
        private int m_loopCount = 0;

        public NALoopStream(WaveStream sourceStream, int? a_loopCount = null)
        {
            this.sourceStream = sourceStream;
            EnableLoop = true;
            LoopCount = a_loopCount;
            // m_loopCount is the countdown that Read decrements. LoopCount keeps the requested
            // value and only decides whether there is a limit at all.
            m_loopCount = a_loopCount ?? 0;
            if (m_loopCount < 0) throw new ArgumentOutOfRangeException(nameof(a_loopCount));
        }

        public bool EnableLoop { get; set; }

        /// <summary>Null will be loop forever</summary>
        public int? LoopCount { get; private set; } = null;

        public override WaveFormat WaveFormat { get { return sourceStream.WaveFormat; } }

        public override long Length { get { return sourceStream.Length; } }

        public override long Position
        {
            get { return sourceStream.Position; }
            set { sourceStream.Position = value; }
        }

        /// <summary>
        /// With LoopCount 3 the countdown goes from 3 to 2 at the first end and from 2 to 1 at the
        /// second, and the third end breaks, so the source plays three times. A count of 0 or 1
        /// plays it once, and null rewinds forever.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var totalBytesRead = 0;

            while (totalBytesRead < count)
            {
                var bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
                if (bytesRead == 0)
                {
                    // A zero read at position 0 means the source yields nothing, so rewinding
                    // would spin forever. A disabled loop also ends the read with a short count.
                    if (sourceStream.Position == 0 || !EnableLoop)
                    {
                        // something wrong with the source stream
                        break;
                    }
                    else
                    {
                        //end loop
                        if (LoopCount.HasValue)
                        {
                            if (m_loopCount <= 1) break;

                            System.Threading.Interlocked.Decrement(ref m_loopCount);
                        }

                        // loop : set position to 0 and continue
                        sourceStream.Position = 0;
                    }
                }

                totalBytesRead += bytesRead;
            }
            return totalBytesRead;
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing EnableLoop first makes any further Read stop at the end instead of
            // rewinding the stream being disposed.
            EnableLoop = false;
            sourceStream?.SafeDispose(disposing);
            base.Dispose(disposing);
        }
    }
}

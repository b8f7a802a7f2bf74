using System;
using System.Collections.Generic;
using NAudio.Utils;
using NAudio.Wave;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// This wave provider can be used to play a sounds looped
    /// A bit flocky, the first time we have to load everything to check the data length
    /// <para>https://stackoverflow.com/a/12895731</para>
    /// </summary>
    public class NALoopWaveProvider : IWaveProvider
    {
        private readonly IWaveProvider m_source;
        private readonly List<byte[]> m_dataTemp = new List<byte[]>();
        private int m_loopCount = 0;

        /// <summary>Contains the actual data in memory</summary>
        private byte[] m_data = null;
        /// <summary>
        /// -1 marks that the first pass came from the source, so the first ReadLoopData call counts
        /// as a wrap and uses up one loop.
        /// </summary>
        private int m_dataIndex = -1;

        public NALoopWaveProvider(IWaveProvider source, int? a_loopCount = null)
        {
            m_source = source ?? throw new ArgumentNullException(nameof(source));
            EnableLoop = true;
            LoopCount = a_loopCount;
            m_loopCount = a_loopCount ?? 0;
        }

        public bool EnableLoop { get; set; }

        /// <summary>Null will be loop forever</summary>
        public int? LoopCount { get; private set; } = null;

        public WaveFormat WaveFormat { get { return m_source.WaveFormat; } }

        /// <summary>
        /// The first pass streams from the source straight into the caller's buffer and keeps a
        /// copy of every chunk. Later passes replay that copy. LoopCount is the total number of
        /// plays: 2 plays twice, 0 or 1 plays once, and null repeats until EnableLoop is false.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            //load data into memory
            if (m_data == null)
            {
                var readCount = m_source.Read(buffer, offset, count);
                //copy to memory
                if (readCount > 0)
                {
                    var data = new byte[readCount];
                    Array.Copy(buffer, offset, data, 0, readCount);
                    m_dataTemp.Add(data);
                }

                //-> fast exit
                if (readCount >= count || count <= 0) return readCount;

                //end of source reached
                if (m_dataTemp.Count > 0) m_data = ByteArrayExtensions.Concat(m_dataTemp.ToArray());
                else m_data = new byte[0]; //better luck next time

                readCount += ReadLoopData(buffer, offset + readCount, count - readCount);
                return readCount;
            }

            return ReadLoopData(buffer, offset, count);
        }

        private int ReadLoopData(byte[] buffer, int offset, int count)
        {
            // An empty source yields 0 here, which also keeps the recursion below from running
            // forever.
            if (!EnableLoop || m_data.Length == 0 || count <= 0) return 0;

            //set index to end of array
            if (m_dataIndex >= m_data.Length || m_dataIndex < 0)
            {
                //end loop
                if (LoopCount.HasValue)
                {
                    if (m_loopCount <= 1) return 0;

                    System.Threading.Interlocked.Decrement(ref m_loopCount);
                }

                m_dataIndex = 0;
            }

            var readCount = Math.Min(count, m_data.Length - m_dataIndex);
            Array.Copy(m_data, m_dataIndex, buffer, offset, readCount);
            m_dataIndex += readCount;

            //read more?
            if (readCount < count) readCount += ReadLoopData(buffer, offset + readCount, count - readCount);

            //return total written to buffer
            return readCount;
        }
    }
}

/*
 * Wraps a stream so that each read checks a cancellation token and reports progress; all other
 * members pass straight through to the inner stream. After each read, a snapshot is built from the
 * inner Position and Length, and its rate is computed from timing state held in this wrapper. A
 * finished snapshot, always at 100 percent, is sent only through the static
 * RaiseFinishedProgressInfo, which ignores streams of other types. Closing the wrapper closes the
 * inner stream only when the constructor was asked to.
 */
using System;
using System.IO;
using System.Threading;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    public class ATUploadProgressStream : Stream
    {
        private readonly Stream m_innerStream;
        private readonly CancellationToken m_cancellationToken;
        private readonly IProgress<ATTransferProgressInfo> m_progressReadInfo;
        /// <summary>
        /// When true, Close also closes the inner stream; otherwise the caller keeps ownership of
        /// it.
        /// </summary>
        private readonly bool m_close;

        // Used for calculate the BytesPerSecond
        private long m_bpsTime;
        private Tuple<long, int> m_bpsValue;

        public ATUploadProgressStream(Stream a_innerStream, CancellationToken a_cancellationToken,
            IProgress<ATTransferProgressInfo> a_readProgressInfo, bool a_close = false)
        {
            if (a_innerStream == null) throw new ArgumentNullException(nameof(a_innerStream));

            m_innerStream = a_innerStream;
            m_cancellationToken = a_cancellationToken;
            m_progressReadInfo = a_readProgressInfo;
            m_close = a_close;
        }

        public override void Close()
        {
            base.Close();
            if (m_close) m_innerStream.Close();
        }

        public override void Flush()
        {
            m_innerStream.Flush();
        }

        public override long Seek(long a_offset, SeekOrigin a_origin)
        {
            return m_innerStream.Seek(a_offset, a_origin);
        }

        public override void SetLength(long a_value)
        {
            m_innerStream.SetLength(a_value);
        }

        public override int Read(byte[] a_buffer, int a_offset, int a_count)
        {
            // Cancellation is checked before each read, so a cancelled upload stops at the next
            // read with OperationCanceledException.
            m_cancellationToken.ThrowIfCancellationRequested();

            int result = m_innerStream.Read(a_buffer, a_offset, a_count);
            // Progress is reported after every read, including the final zero-byte read at the end
            // of the stream.
            RaiseProgressInfo();

            return result;
        }

        /// <summary>
        /// Writes are forwarded with no progress report or cancellation check.
        /// </summary>
        public override void Write(byte[] a_buffer, int a_offset, int a_count)
        {
            m_innerStream.Write(a_buffer, a_offset, a_count);
        }

        public override bool CanRead => m_innerStream.CanRead;
        public override bool CanSeek => m_innerStream.CanSeek;
        public override bool CanWrite => m_innerStream.CanWrite;
        public override long Length => m_innerStream.Length;

        public override long Position
        {
            get { return m_innerStream.Position; }
            set { m_innerStream.Position = value;}
        }

        private void RaiseProgressInfo()
        {
            if (m_progressReadInfo == null) return;

            // Position and Length are read inside the try, so an inner stream that cannot report
            // them, or a failing reporter, only causes a trace and reading goes on.
            try
            {
                m_progressReadInfo.Report(new ATTransferProgressInfo(Position, false, Length,
                    x =>
                    {
                        //Calculate BPS
                        m_bpsValue = x.CalculateBytesPerSecond(ref m_bpsTime, m_bpsValue);
                    }
                ));
            }
            catch (Exception x)
            {
                AtlasCltLog.Connection.TRACE(x);
            }
        }

        private void RaiseFinishedProgressInfo()
        {
            if (m_progressReadInfo == null) return;

            try
            {
                // Passing finished with a maximum of 0 sets the percent to 100 whatever the
                // position.
                m_progressReadInfo.Report(new ATTransferProgressInfo(Position, true, 0,
                   x =>
                   {
                       //Calculate BPS
                       m_bpsValue = x.CalculateBytesPerSecond(ref m_bpsTime, m_bpsValue);
                   }));
            }
            catch (Exception x)
            {
                AtlasCltLog.Connection.TRACE(x);
            }
        }

        /// <summary>
        /// Helper for the current data stream used in <see cref="ATClientDataTransferCommand{TResult}.SourceStreamFunc"/>.
        /// The event will call 'RaiseFinishedProgressInfo()' when data stream is an ATUploadProgressStream
        /// and the stream is still active.
        /// </summary>
        /// <param name="a_stream"></param>
        public static void RaiseFinishedProgressInfo(Stream a_stream)
        {
            if (a_stream is ATUploadProgressStream p)
            {
                p.RaiseFinishedProgressInfo();
            }
        }
    }
}

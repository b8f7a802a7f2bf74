using CALBEREL.Atlas.TPL;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
  /// <summary>
  /// Memory stream that allows simultaneous reading and writing.
  /// </summary>
  public class ATReadWriteStream : Stream
  {
    /// <summary>
    /// Auto-reset, so each write wakes one waiting reader, while the finish event stays set for all
    /// later reads.
    /// </summary>
    private readonly AutoResetEvent m_writeEvent = new AutoResetEvent(false);
    private readonly ManualResetEvent m_finishEvent = new ManualResetEvent(false);
    private readonly object m_sync = new object();
    private readonly WaitHandle[] m_allWaitHandles;

    /// <summary>
    /// Gets the internal stream instance.
    /// </summary>
    /// <value>
    /// The internal stream.
    /// </value>
    protected Stream InternalStream { get; set; }

    /// <summary>
    /// Gets the read exception that raised during writing.
    /// </summary>
    /// <value>
    /// The read exception.
    /// </value>
    public Exception ReadException { get; private set;}

    /// <summary>
    /// The time to wait for a writer before a read exception occur
    /// </summary>
    public TimeSpan WaitForWriterTimeout { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ATReadWriteStream"/> class.
    /// </summary>
    /// <param name="a_internalStream">The internal stream.</param>
    public ATReadWriteStream(Stream a_internalStream)
        :this(a_internalStream, TimeSpan.FromSeconds(60))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ATReadWriteStream"/> class.
    /// </summary>
    /// <param name="a_internalStream">The internal stream.</param>
    /// <param name="a_waitForWriterTimeout">The wait for writer timeout.</param>
    public ATReadWriteStream(Stream a_internalStream, TimeSpan a_waitForWriterTimeout)
    {
      InternalStream = a_internalStream;
      WaitForWriterTimeout = a_waitForWriterTimeout;
      // Order matters for WaitAny: a pending write is reported before finish, though both cases
      // just continue to the read.
      m_allWaitHandles = new WaitHandle[]{m_writeEvent, m_finishEvent};
    }

    /// <summary>
    /// Sets the read exception.
    /// </summary>
    /// <param name="a_exception">The exception.</param>
    public void SetReadException(Exception a_exception)
    {
      ReadException = a_exception;
    }

    #region Stream implementation

    /// <summary>
    /// Gets a value indicating whether the current stream supports reading..
    /// </summary>
    /// <value><c>true</c> if this instance can read; otherwise, <c>false</c>.</value>
    public override bool CanRead => InternalStream.CanRead;

    /// <summary>
    /// Gets a value indicating whether the current stream supports seeking.
    /// </summary>
    /// <value><c>true</c> if this instance can seek; otherwise, <c>false</c>.</value>
    public override bool CanSeek => InternalStream.CanSeek;

    /// <summary>
    /// Gets a value indicating whether the current stream supports writing.
    /// </summary>
    /// <value><c>true</c> if this instance can write; otherwise, <c>false</c>.</value>
    public override bool CanWrite => InternalStream.CanWrite;

    /// <summary>
    /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device.
    /// </summary>
    public override void Flush()
    {
      InternalStream.Flush();
    }

    /// <summary>
    /// When overridden in a derived class, gets the length in bytes of the stream.
    /// </summary>
    public override long Length
    {
      get => InternalStream.Length;
    }

    /// <summary>
    /// When overridden in a derived class, gets or sets the position within the current stream.
    /// </summary>
    /// <returns>The current position within the stream.</returns>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support seeking. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override long Position
    {
      get => InternalStream.Position;
      set => InternalStream.Position = value;
    }

    /// <summary>
    /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
    /// </summary>
    /// <param name="a_buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
    /// <param name="a_offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
    /// <param name="a_count">The maximum number of bytes to be read from the current stream.</param>
    /// <returns>The total number of bytes read into the buffer. This can be less than the number of bytes requested if that many bytes are not currently available, or zero (0) if the end of the stream has been reached.</returns>
    /// <exception cref="T:System.ArgumentException">The sum of offset and count is larger than the buffer length. </exception>
    /// <exception cref="T:System.ArgumentNullException">buffer is null.</exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative.</exception>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support reading. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override int Read(byte[] a_buffer, int a_offset, int a_count)
    {
      int ret;
      bool waitForWriter = false;
      lock (m_sync)
      {
        // Reader has caught up with the writer, so it must wait for more data or for the finish
        // signal.
        if (Position >= Length)
        {
          // don't lock the reading of the internal stream because we must wait for the write access, otherwise we have a deadlock
          waitForWriter = true;
          // Clearing a stale signal here means only a write after this check can wake the reader.
          m_writeEvent.Reset();
        }
      }

      if (waitForWriter)
      {
        // The wait is outside the lock because the writer needs the lock to append and signal. A
        // timeout raises a read exception.
        if (WaitHandle.WaitAny(m_allWaitHandles, WaitForWriterTimeout) == WaitHandle.WaitTimeout)
        {
          throw new IOException("Timed out waiting for the writer.");
        }
      }

      lock (m_sync)
      {
        // Zero bytes here means end of data after finish.
        ret = InternalStream.Read(a_buffer, a_offset, a_count);

        if (ret == 0)
        {
          // A stored failure is raised only at end of data, so bytes already received can still be
          // read first.
          ThrowReadExceptionIfFaulted();
        }
      }

      return ret;
    }

    /// <summary>
    /// When overridden in a derived class, sets the position within the current stream.
    /// </summary>
    /// <param name="a_offset">A byte offset relative to the origin parameter.</param>
    /// <param name="a_origin">A value of type <see cref="T:System.IO.SeekOrigin" /> indicating the reference point used to obtain the new position.</param>
    /// <returns>
    /// The new position within the current stream.
    /// </returns>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support seeking, such as if the stream is constructed from a pipe or console output. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override long Seek(long a_offset, SeekOrigin a_origin)
    {
      lock (m_sync)
      {
        return InternalStream.Seek(a_offset, a_origin);
      }
    }

    /// <summary>
    /// When overridden in a derived class, sets the length of the current stream.
    /// </summary>
    /// <param name="a_value">The desired length of the current stream in bytes.</param>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support both writing and seeking, such as if the stream is constructed from a pipe or console output. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override void SetLength(long a_value)
    {
      lock (m_sync)
      {
        InternalStream.SetLength(a_value);
      }
    }

    /// <summary>
    /// Writes the specified data.
    /// </summary>
    /// <param name="a_buffer">The buffer.</param>
    /// <param name="a_offset">The offset.</param>
    /// <param name="a_count">The count.</param>
    /// <exception cref="Exception"></exception>
    public override void Write(byte[] a_buffer, int a_offset, int a_count)
    {
      // The reader and writer share one position, so the write appends at the end and then
      // restores the reader's position; without the restore the reader would skip the new bytes.
      lock (m_sync)
      {
        // If the write failed at an intermediary step after writing, because the
        // relocation of position to the end, would cause data corruption
        long currentPosition = Position;
        InternalStream.Position = InternalStream.Length;
        InternalStream.Write(a_buffer, a_offset, a_count);
        InternalStream.Position = currentPosition;
        // Signalled inside the lock, after the data is in place, so a woken reader always finds
        // the new bytes.
        m_writeEvent.Set();
      }
    }

    #endregion

    #region Additional methods

    /// <summary>
    /// Sets that the writing is finished, so the reader can stop waiting for new data.
    /// </summary>
    public void SetWritingFinished()
    {
      lock (m_sync)
      {
        m_finishEvent.Set();
      }
    }

    /// <summary>
    /// Test if the writing was finished
    /// </summary>
    public bool IsWritingFinished => m_finishEvent.WaitOne(0);

    /// <summary>
    /// Waits for finished writing.
    /// </summary>
    public void WaitForFinishedWriting()
    {
      // Blocks with no timeout until SetWritingFinished is called.
      m_finishEvent.WaitOne();
      ThrowReadExceptionIfFaulted();
    }

    /// <summary>
    /// Waits for finished writing.
    /// </summary>
    /// <param name="a_cancellationToken">The cancellation token.</param>
    /// <returns>the task.</returns>
    public async Task WaitForFinishedWritingAsync(CancellationToken a_cancellationToken = default)
    {
      // Cancellation only stops this wait; writing goes on and the stream stays usable.
      await Task.WhenAny(m_finishEvent.ToTask(), a_cancellationToken.WhenCanceled()).ContinueWithThreadPool(false);
      if (a_cancellationToken.IsCancellationRequested)
      {
        // Cancellation is checked before the stored failure, so a cancelled wait raises
        // cancellation even if the transfer also failed.
        throw new TaskCanceledException();
      }

      ThrowReadExceptionIfFaulted();
    }

    private void ThrowReadExceptionIfFaulted()
    {
      if (ReadException != null)
      {
        // Rethrowing the stored instance replaces its stack trace with this one.
        throw ReadException;
      }
    }

    #endregion
  }
}

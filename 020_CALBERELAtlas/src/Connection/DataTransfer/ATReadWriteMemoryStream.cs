using System;
using System.IO;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
  /// <summary>
  /// Memory stream that allows simultaneous reading and writing.
  /// </summary>
  public class ATReadWriteMemoryStream : ATReadWriteStream
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ATReadWriteMemoryStream" /> class.
    /// </summary>
    /// <param name="a_content">The content.</param>
    /// <param name="a_isFinishedWriting">if set to <c>true</c> [is finished writing].</param>
    public ATReadWriteMemoryStream(byte[] a_content, bool a_isFinishedWriting = false)
      : base(CreateExpandableStream(a_content), TimeSpan.FromSeconds(60))
    {
      // Content passed here counts as already written: the read position starts at zero with the
      // full length available.
      if (a_isFinishedWriting)
      {
        SetWritingFinished();
      }
    }

    /// <summary>
    /// Creates a resizable memory stream holding the given content, positioned at its start.
    /// </summary>
    private static MemoryStream CreateExpandableStream(byte[] a_content)
    {
      if (a_content == null)
      {
        throw new ArgumentNullException("a_content");
      }
      var stream = new MemoryStream(a_content.Length);
      stream.Write(a_content, 0, a_content.Length);
      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ATReadWriteMemoryStream"/> class.
    /// </summary>
    public ATReadWriteMemoryStream()
        : this(TimeSpan.FromSeconds(60))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ATReadWriteMemoryStream"/> class.
    /// </summary>
    /// <param name="a_waitForWriterTimeout">The wait for writer timeout.</param>
    public ATReadWriteMemoryStream(TimeSpan a_waitForWriterTimeout)
      : base(new MemoryStream(), a_waitForWriterTimeout)
    {
    }
  }
}

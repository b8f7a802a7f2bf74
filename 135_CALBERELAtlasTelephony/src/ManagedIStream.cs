/*
 * Adapts a .NET Stream to the COM IStream interface by forwarding reads, writes, seeks, size
 * changes and flushes to the wrapped stream, and by writing result counts through the optional out
 * pointers that COM passes. Copying, reverting, region locks and cloning throw
 * NotSupportedException.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// COM IStream over a managed stream, to hand snapshot streams to the COM server.
    /// </summary>
    internal class ManagedIStream : IStream
    {
        /// <summary>
        /// The wrapped stream is never null, and this class neither disposes nor closes it.
        /// </summary>
        private readonly Stream m_stream;

        public ManagedIStream(Stream a_stream)
        {
            m_stream = a_stream ?? throw new ArgumentNullException(nameof(a_stream));
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = m_stream.Read(pv, 0, cb);
            // A COM caller may pass a null pointer when it doesn't want the count. Stream.Read may
            // return fewer bytes than cb, and returns 0 at the end of the stream.
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            m_stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The COM seek origins 0, 1 and 2 (set, current, end) have the same values as
            // SeekOrigin.Begin, Current and End, so a plain cast maps them.
            long pos = m_stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, pos);
        }

        public void SetSize(long libNewSize) { m_stream.SetLength(libNewSize); }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // Only the type and size are filled in, and grfStatFlag is not read.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2 /*STGTY_STREAM*/, cbSize = m_stream.Length };
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Commit(int grfCommitFlags) { m_stream.Flush(); }
        public void Revert() { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
    }
}

using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Remoting.SSPI
{
    /// <summary>
    /// Ein SecBuffer: nicht verwalteter Speicher mit Typ und Länge. Solange die Beschreibung gepinnt ist,
    /// stehen Länge, Typ und Zeiger im SecBuffer-Array der SecBufferDesc.
    /// </summary>
    public partial class ATSSPISecurityBuffer
    {
        private IntPtr m_allocated; // der selbst angelegte Speicher, SSPI kann pvBuffer umsetzen

        public ATSSPISecurityBuffer(uint a_type, uint a_maxSize)
        {
            m_type = a_type;
            m_maxSize = a_maxSize;
            m_length = a_maxSize;
            m_allocated = a_maxSize > 0 ? Marshal.AllocHGlobal((int)a_maxSize) : IntPtr.Zero;
            m_buffer = m_allocated;
        }

        internal bool Pinned { get { return m_arrayBase != IntPtr.Zero; } }

        /// <summary>
        /// Übernimmt die Werte, die SSPI in das Array geschrieben hat, und löst den Puffer vom Array.
        /// </summary>
        internal void Unpin()
        {
            if (!Pinned) return;
            m_length = (uint)Marshal.ReadInt32(m_arrayBase, m_arrayElementOffset + OFFSET_SIZE);
            m_type = (uint)Marshal.ReadInt32(m_arrayBase, m_arrayElementOffset + OFFSET_TYPE);
            m_buffer = Marshal.ReadIntPtr(m_arrayBase, m_arrayElementOffset + OFFSET_PTR);
            m_arrayBase = IntPtr.Zero;
        }

        protected virtual void Dispose(bool a_disposing)
        {
            if (m_disposed) return;
            if (m_allocated != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_allocated);
                m_allocated = IntPtr.Zero;
            }
            m_buffer = IntPtr.Zero;
            m_disposed = true;
            if (a_disposing) GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Eine SecBufferDesc: Pin legt die Beschreibung mit dem Array ihrer Puffer in nicht verwaltetem Speicher an,
    /// Unpin übernimmt die Werte zurück und gibt den Speicher frei. Die Puffer selbst gibt der Aufrufer frei.
    /// </summary>
    public partial class ATSSPISecurityBufferDescription
    {
        private const uint SECBUFFER_VERSION = 0;

        public ATSSPISecurityBufferDescription()
        {
            m_buffers = new System.Collections.ArrayList();
        }

        public void AddBuffer(ATSSPISecurityBuffer a_buffer)
        {
            m_buffers.Add(a_buffer);
        }

        internal IntPtr Pin()
        {
            if (m_secBufDesc != IntPtr.Zero) return m_secBufDesc;
            m_secBufDesc = Marshal.AllocHGlobal(OFFSET_ARRAY + ATSSPISecurityBuffer.SIZE_SECBUF * m_buffers.Count);
            Marshal.WriteInt32(m_secBufDesc, OFFSET_VERSION, (Int32)SECBUFFER_VERSION);
            Marshal.WriteInt32(m_secBufDesc, OFFSET_COUNT, m_buffers.Count);
            IntPtr arrayBase = m_secBufDesc + OFFSET_ARRAY;
            Marshal.WriteIntPtr(m_secBufDesc, OFFSET_PTR, arrayBase);
            for (int i = 0; i < m_buffers.Count; i++)
                this[i].Pin(arrayBase, i);
            return m_secBufDesc;
        }

        internal void Unpin()
        {
            if (m_secBufDesc == IntPtr.Zero) return;
            for (int i = 0; i < m_buffers.Count; i++)
                this[i].Unpin();
            Marshal.FreeHGlobal(m_secBufDesc);
            m_secBufDesc = IntPtr.Zero;
        }

        protected virtual void Dispose(bool a_disposing)
        {
            if (m_disposed) return;
            Unpin();
            m_disposed = true;
            if (a_disposing) GC.SuppressFinalize(this);
        }
    }
}

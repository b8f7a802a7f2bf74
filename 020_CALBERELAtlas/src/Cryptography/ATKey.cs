/*
 * Wraps a key of Size bytes: the byte array is created lazily as zeros, copied by the copy
 * constructor and Clone, and compared byte by byte by ==, !=, Equals and GetHashCode.
 */
namespace CALBEREL.Atlas.Cryptography
{
    using System;

    [Serializable]
    public sealed class ATKey : ICloneable
    {
        /// <summary>
        /// 128 bits expressed in bytes, so every valid key array holds 16 bytes.
        /// </summary>
        public static int Size { get { return 128 / 8; } }

        private byte[] m_bytes;
        public byte[] Bytes
        {
            get
            {
                // A key built with the parameterless constructor gets a zero-filled array on first
                // access, so comparisons never see a null array.
                if (null == m_bytes) { m_bytes = new byte[Size]; }
                return m_bytes;
            }
        }

        public ATKey() { m_bytes = null; }
        public ATKey(ATKey a_key) { this.m_bytes = a_key.Bytes.Clone() as byte[]; }
        public ATKey(byte[] a_key)
        {
            if (Size != a_key.Length) { throw new ArgumentOutOfRangeException("a_key"); }
            // Keeps the caller's array itself rather than a copy, so later writes to that array
            // change this key.
            this.m_bytes = a_key;
        }

        object ICloneable.Clone()
        {
            ATKey keyClone = new ATKey();
            keyClone.m_bytes = Bytes.Clone() as byte[];
            return keyClone;
        }

        public static bool operator ==(ATKey a_rkey, ATKey a_lkey)
        {
            // Compares byte by byte. A null operand equals only another null.
            if (ReferenceEquals(a_rkey, a_lkey)) { return true; }
            if (ReferenceEquals(a_rkey, null) || ReferenceEquals(a_lkey, null)) { return false; }
            for (int i = 0; i < Size; i++)
                if (a_rkey.Bytes[i] != a_lkey.Bytes[i])
                    return false;

            return true;
        }

        public static bool operator !=(ATKey a_rkey, ATKey a_lkey) { return !(a_rkey == a_lkey); }

        public override bool Equals(object a_o)
        {
            if (!a_o.GetType().Equals(typeof(ATKey))) { return false; }
            return (this == (a_o as ATKey));
        }

        public override int GetHashCode()
        {
            // XORs all bytes, so the hash stays in 0..255, and keys that are equal under == hash
            // alike.
            int hash = 0;
            for (int i = 0; i < Size; i++)
                hash ^= this.Bytes[i];

            return hash;
        }
    }
}

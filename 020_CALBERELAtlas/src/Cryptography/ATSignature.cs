/*
 * Carries a signature of Size bytes, 128/8 = 16, in a lazily zero-filled byte array, with copying
 * constructors, a public Clone and byte-wise equality shared by ==, !=, Equals and GetHashCode.
 * The byte[] constructor rejects any other length with ArgumentOutOfRangeException.
 */
#region Using Directives

using System;

#endregion

namespace CALBEREL.Atlas.Cryptography
{
    /* *************************************************************************
     * ATSignature
     * ************************************************************************* */
    [Serializable]
    public sealed class ATSignature : ICloneable
    {
        /* ..... Class Members ..... */
        #region Class Members
        
        public static int Size { get { return 128 / 8; } }
        
        /// <summary>
        /// Null until Bytes is first read or a constructor supplies an array.
        /// </summary>
        private byte[] m_bytes;
        public byte[] Bytes
        {
            get
            {
                if (null == m_bytes) { m_bytes = new byte[Size]; }
                return m_bytes;
            }
        }

        #endregion


        /* ..... Construction / Destruction ..... */
        #region Construction / Destruction
        
        public ATSignature() { m_bytes = null; }
        /// <summary>
        /// Reading Bytes on the source forces its array into existence, so copying a signature that
        /// never got bytes yields a zero-filled copy.
        /// </summary>
        public ATSignature(ATSignature a_signature) { this.m_bytes = a_signature.Bytes.Clone() as byte[]; }
        public ATSignature(byte[] a_sig) 
        {
            if(Size != a_sig.Length) { throw new ArgumentOutOfRangeException("a_sig"); }
            // Stores the given array by reference, so the signature and the caller share the same
            // storage.
            this.m_bytes = a_sig;
        }
        
        #endregion
       

        /* ..... Public Functions ..... */
        #region Public Functions
        
        public object Clone()
        {
            // The clone gets its own array copy, so changing the clone's bytes leaves this
            // instance untouched.
            ATSignature sigClone = new ATSignature();
            sigClone.m_bytes = Bytes.Clone() as byte[];
            return sigClone;
        }
        
        public static bool operator ==(ATSignature a_rsig, ATSignature a_lsig)
        {
            // Byte-wise comparison over Size bytes. Two nulls are equal; a single null operand
            // compares unequal.
            if (object.ReferenceEquals(a_rsig, a_lsig)) { return true; }
            if (object.ReferenceEquals(a_rsig, null) || object.ReferenceEquals(a_lsig, null)) { return false; }
            for (int i = 0; i < Size; i++) 
                if (a_rsig.Bytes[i] != a_lsig.Bytes[i])
                    return false;

            return true;
        }
        
        public static bool operator!=(ATSignature a_rsig, ATSignature a_lsig) { return !(a_rsig == a_lsig); }
        
        #endregion

        #region Overrides

        public override bool Equals(object a_o)
        {
            // Only an object whose runtime type is exactly ATSignature gets past this check;
            // anything else is unequal.
            if (!a_o.GetType().Equals(typeof(ATSignature))) { return false; }
            return(this == (a_o as ATSignature));
        }

        public override int GetHashCode()
        {
            // XOR over the bytes: for bytes 0x0F and 0xF0 with the rest zero the hash is 0xFF, and
            // the value never exceeds 255.
            int hash = 0;
            for (int i = 0; i < Size; i++)
                hash ^= this.Bytes[i];

            return hash;
        }

        #endregion
    }
}

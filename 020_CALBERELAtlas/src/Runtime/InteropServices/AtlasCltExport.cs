/*
 * Wraps Windows security identifiers and Security Support Provider Interface (SSPI) structures for
 * managed callers. ATSID holds a SID as its own byte array. Its factories validate native memory,
 * raw bytes, SID strings or account names before building one, and its Name and ToString render it
 * as an account name or in S-R-A-... form. The SSPI types own a credential handle, raise
 * error-code exceptions, describe a queried security package, and keep buffer fields either in
 * managed fields or in a native descriptor array once a buffer is pinned into it.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Runtime.InteropServices;
namespace CALBEREL.Atlas.Runtime.InteropServices
{
    public class ATSID
    {
        /// <summary>
        /// Raw binary SID. Every instance comes from a factory, so it is set before any member
        /// reads it.
        /// </summary>
        byte[] m_sid;
        public static ATSID Create(System.IntPtr a_sid)
        {
            // An invalid SID yields null rather than an exception, so callers must check the
            // result.
            if (!ATAdvapi32.IsValidSid(a_sid)) return null;
            int len = (int)ATAdvapi32.GetLengthSid(a_sid);
            ATSID sid = new ATSID();
            sid.m_sid = new Byte[len];
            // Copies the native bytes one at a time into a managed array, so the instance does not
            // depend on the native memory staying alive.
            for (int i=0; i<len; i++) sid.m_sid[i] = System.Runtime.InteropServices.Marshal.ReadByte(a_sid,i);
            return sid;
        }
        public static ATSID Create(byte[] a_sid)
        {
            System.Runtime.InteropServices.GCHandle gh = new System.Runtime.InteropServices.GCHandle();
            try
            {
                // The array is pinned only for the validity check and is freed in finally,
                // whatever the outcome.
                gh = System.Runtime.InteropServices.GCHandle.Alloc(a_sid,System.Runtime.InteropServices.GCHandleType.Pinned);
                System.IntPtr pSid = gh.AddrOfPinnedObject();
                if (!ATAdvapi32.IsValidSid(pSid)) return null;
                ATSID sid = new ATSID();
                // Keeps a reference to the caller's array rather than a copy, so later changes the
                // caller makes to it show through this instance.
                sid.m_sid = a_sid;
                return sid;
            }
            catch
            {
                // Any exception while pinning or validating is turned into a null result, just
                // like an invalid SID.
                return null;
            }
            finally
            {
                if (gh.IsAllocated) gh.Free();
            }
        }
        /// <summary>
        /// The SID of its string form (S-1-5-...), null when the system does not accept it.
        /// </summary>
        public static ATSID Create(string a_sid)
        {
            // SecurityIdentifier parses the text and GetBinaryForm writes its bytes, which then
            // pass through the byte-array validation.
            var sid = new System.Security.Principal.SecurityIdentifier(a_sid);
            byte[] binary = new byte[sid.BinaryLength];
            sid.GetBinaryForm(binary, 0);
            return Create(binary);
        }
        /// <summary>
        /// The SID of an account name (DOMAIN\name or a machine name).
        /// </summary>
        public static ATSID CreateFromName(string a_name)
        {
            // Resolves the account to a SID, takes its string form, and parses that back through
            // Create(string). An account that cannot be mapped makes Translate throw.
            return Create(new System.Security.Principal.NTAccount(a_name).Translate(typeof(System.Security.Principal.SecurityIdentifier)).Value);
        }
        public int Length  {  get { return m_sid.Length; } }
        public string Name
        {
            get
            {
                System.Runtime.InteropServices.GCHandle gh = new System.Runtime.InteropServices.GCHandle();
                try
                {
                    gh = System.Runtime.InteropServices.GCHandle.Alloc(m_sid,System.Runtime.InteropServices.GCHandleType.Pinned);
                    uint name_len = 0;
                    uint domain_len = 0;
                    ATAdvapi32.SID_NAME_USE sid_use = ATAdvapi32.SID_NAME_USE.SidTypeInvalid;
                    // The first lookup passes no buffers and only reports the name and domain
                    // lengths, which include the terminating character.
                    ATAdvapi32.LookupAccountSid(null,gh.AddrOfPinnedObject(),null,ref name_len,null,ref domain_len,ref sid_use);
                    // A zero name length means the lookup found nothing, so the S-... text form is
                    // used instead.
                    if (name_len==0) return ToString();
                    // Buffers are sized one below the reported length because the reported count
                    // includes the terminator.
                    string a_name = new string(' ',(int)name_len-1);
                    string a_domain = null;
                    if (domain_len>0) a_domain = new string(' ', (int)domain_len-1);
                    if (!ATAdvapi32.LookupAccountSid(null,gh.AddrOfPinnedObject(),a_name,ref name_len,a_domain,ref domain_len,ref sid_use)) return ToString();
                    if (domain_len==0) return a_name;
                    // Places the domain first, giving DOMAIN\name.
                    return string.Format("{1}\\{0}",a_name,a_domain);
                }
                finally
                {
                    if (gh.IsAllocated) gh.Free();
                }
            }
        }
        public override string ToString()
        {
            System.Runtime.InteropServices.GCHandle gh = new System.Runtime.InteropServices.GCHandle();
            try
            {
                gh = System.Runtime.InteropServices.GCHandle.Alloc(m_sid,System.Runtime.InteropServices.GCHandleType.Pinned);
                IntPtr pSid = gh.AddrOfPinnedObject();
                // Reads the fixed SID header, including the revision, the identifier authority
                // bytes and the sub-authority count, from the pinned bytes.
                ATAdvapi32.SID sd = (ATAdvapi32.SID)System.Runtime.InteropServices.Marshal.PtrToStructure(pSid, typeof(ATAdvapi32.SID));
                System.Text.StringBuilder sb = new System.Text.StringBuilder(28);
                sb.Append("S");
                sb.AppendFormat("-{0}-",sd.Revision);
                // If either of the two high authority bytes is nonzero, all six bytes are printed
                // as 0x-prefixed hex. Otherwise bytes 2 to 5 are read as a big-endian number, so
                // authority bytes 0,0,0,0,0,5 print as 5.
                if (sd.IdentifierAuthority.Value[0] != 0 || sd.IdentifierAuthority.Value[1] != 0)
                   sb.AppendFormat("0x{0:x2}0x{1:x2}0x{2:x2}0x{3:x2}0x{4:x2}0x{5:x2}", sd.IdentifierAuthority.Value[0],
                        sd.IdentifierAuthority.Value[1], sd.IdentifierAuthority.Value[2],
                        sd.IdentifierAuthority.Value[3], sd.IdentifierAuthority.Value[4],
                        sd.IdentifierAuthority.Value[5]);
                else
                    sb.AppendFormat("{0}", (uint)(sd.IdentifierAuthority.Value[5]+
                     ((uint)sd.IdentifierAuthority.Value[4] << 8) + ((uint)sd.IdentifierAuthority.Value[3] << 16) + ((uint)sd.IdentifierAuthority.Value[2] << 24)));
                // Appends each sub-authority as an unsigned decimal. A well-known SID with
                // revision 1, authority 5 and sub-authority 18 becomes S-1-5-18.
                for (uint i=0; i<sd.SubAuthorityCount; i++)
                {
                    IntPtr apSub = ATAdvapi32.GetSidSubAuthority(pSid,i);
                    sb.AppendFormat("-{0}", (uint)System.Runtime.InteropServices.Marshal.ReadInt32(apSub));
                }
				return sb.ToString();
			}
            catch
            {
                // Any failure while marshalling or reading sub-authorities produces this marker
                // text instead of an exception.
                return "<invalid sid>";
            }
            finally
            {
                if (gh.IsAllocated) gh.Free();
            }
        }
        /// <summary>
        /// A private constructor forces creation through the validating factories.
        /// </summary>
        private ATSID()
        {
        }
    }
}
namespace CALBEREL.Atlas.Remoting
{
    [Serializable]
    public class ATRemotingException : ATException
    {
        public ATRemotingException() {}
        public ATRemotingException(CALBEREL.Atlas.Resource.ATResourceString a_res) : base(a_res) {}
        public ATRemotingException(CALBEREL.Atlas.Resource.ATResourceString a_message,System.Exception a_innerException) : base(a_message,a_innerException) {}
        /// <summary>
        /// Serialization constructor that lets the [Serializable] exception be rebuilt from
        /// serialized data.
        /// </summary>
        protected ATRemotingException(System.Runtime.Serialization.SerializationInfo a_info,System.Runtime.Serialization.StreamingContext a_context) : base (a_info,a_context) {}
    }
}
namespace CALBEREL.Atlas.Remoting.SSPI
{
    public class ATSSPICredentialsHandle : System.IDisposable
	{        
        ATSSPIPackage m_package;
        /// <summary>
        /// Starts invalidated by the constructor. Dispose frees it only while it is still valid.
        /// </summary>
        public ATSecur32.CredHandle m_hCredential;
        ATSecur32.TimeStamp          m_expiry;	
        bool m_disposed;
        /// <summary>
        /// The finalizer covers instances that were never disposed, routing through the same
        /// guarded Dispose path.
        /// </summary>
        ~ATSSPICredentialsHandle() { Dispose(false); }            

        /// <summary>
        /// Flags values. Both is 3, the combination of Inbound (1) and Outbound (2).
        /// </summary>
        public enum CredentialUse : uint
        {
            Inbound  = 0x00000001,
            Outbound = 0x00000002,
            Both     = Inbound | Outbound,
            Default  = 0x00000004,
            Reserved = 0xF0000000
        }
        
        public ATSSPICredentialsHandle()
        {
            m_hCredential = new ATSecur32.CredHandle();
            // Marking the handle invalid from the start keeps Dispose from freeing a handle that
            // was never acquired.
            m_hCredential.Invalidate();
        }
        public ATSecur32.CredHandle Handle {get { return m_hCredential; }}        
        public ATSSPIPackage Package { get { return m_package; }}

        public void Dispose()
        {
            Dispose(true);
        }
        void Dispose(bool a_indispose)
        {
            // The m_disposed flag makes repeated Dispose calls, and a finalizer running after an
            // explicit Dispose, do nothing.
            if (m_disposed) return;
            if (m_hCredential.Valid) 
            {
                uint result = ATSecur32.FreeCredentialsHandle(ref m_hCredential);
                // Invalidating the handle after freeing it keeps the stale value from being seen
                // as a live handle.
                m_hCredential.Invalidate();				
            }
            m_disposed = true;
        }           
    }
    public class ATSSPIException : Remoting.ATRemotingException
    {                
        #region Construction
        /// <summary>
        /// The error code becomes a parameter of the resource message, and ErrorCode later reads it
        /// back from there.
        /// </summary>
        public ATSSPIException(uint a_errorCode) : base(GetMessage(a_errorCode)) {}
        public ATSSPIException(uint a_errorCode, System.Exception a_innerException) : base(GetMessage(a_errorCode),a_innerException) {}
        #endregion
        #region Public members
        /// <summary>
        /// Recovers the code by converting the first resource parameter back to uint, so it relies
        /// on GetMessage putting the code first.
        /// </summary>
        public uint ErrorCode { get { return Convert.ToUInt32(m_rs.Params[0].ToString()); } }                      
        #endregion
        #region ctor
        protected ATSSPIException(System.Runtime.Serialization.SerializationInfo a_info,System.Runtime.Serialization.StreamingContext a_context) : base(a_info,a_context) {}
        #endregion
        static CALBEREL.Atlas.Resource.ATResourceString GetMessage(uint a_errorCode)
        {
            return ResX.Ids_Ex_SSPIErrorExceptionObj(a_errorCode); 
        }
    }
    public class ATSSPIPackage
	{
        /// <summary>
        /// Copy of the package information marshalled in QueryPackage. The properties below expose
        /// its fields.
        /// </summary>
        ATSecur32.SecPkgInfo m_info;
        PackageTypes m_type;
        public enum PackageTypes
        {
            Kerberos  = 0,
            NTLM      = 1,
            Negotiate = 2,
            Unknown   = 3
        }
        public PackageTypes Type { get { return m_type; } }
        public uint Capabilities { get { return m_info.fCapabilities; } }
        public ushort Version { get { return m_info.wVersion; } }
        public ushort RPCID { get { return m_info.wRPCID; } }
        public uint MaxToken { get { return m_info.cbMaxToken; } }
        public string Name { get { return m_info.Name; } }
        public string Comment { get { return m_info.Comment; } }        
        private ATSSPIPackage(PackageTypes a_type,ATSecur32.SecPkgInfo a_info)
        {
            m_info = a_info;
            m_type = a_type;
        }
        /// <summary>
        /// Maps the enum to its package name first, so Unknown queries the empty string.
        /// </summary>
        public static ATSSPIPackage QueryPackage(PackageTypes a_package) { return QueryPackage(PackageType2String(a_package)); }
        public static ATSSPIPackage QueryPackage(string a_package)
        {
            System.IntPtr ptr = new System.IntPtr(0);
            uint errorCode = ATSecur32.QuerySecurityPackageInfo(a_package,ref ptr);
            // A nonzero status returns null instead of throwing.
            if (errorCode != 0) return null;            
            ATSecur32.SecPkgInfo packageInfo = (ATSecur32.SecPkgInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr,typeof(ATSecur32.SecPkgInfo));
            // The structure is copied to managed memory before the native buffer is released.
            errorCode = ATSecur32.FreeContextBuffer(ptr);
            // The type comes from the name the system returns, not from the string the caller
            // passed.
            return new ATSSPIPackage(String2PackageType(packageInfo.Name),packageInfo);
        }  
        public static string PackageType2String(PackageTypes a_package)
        {
            switch (a_package)
            {
                case PackageTypes.Kerberos  : return "Kerberos";
                case PackageTypes.NTLM      : return "NTLM";
                case PackageTypes.Negotiate : return "Negotiate";
                default: return "";
            }
        }
        public static PackageTypes String2PackageType(string a_name)
        { 
            // String.Compare is case-sensitive, so "ntlm" maps to Unknown.
            if (String.Compare(a_name,"Kerberos")==0) return PackageTypes.Kerberos;
            if (String.Compare(a_name,"NTLM")==0)     return PackageTypes.NTLM;
            if (String.Compare(a_name,"Negotiate")==0) return PackageTypes.Negotiate;             
            return PackageTypes.Unknown;
        }
    }
    public partial class ATSSPISecurityBuffer : System.IDisposable
	{
        /// <summary>
        /// Field layout of one native buffer entry: size at 0, type after one uint, and the data
        /// pointer after a second uint.
        /// </summary>
        static int OFFSET_SIZE     = 0;
        static int OFFSET_TYPE     = System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint));
        static int OFFSET_PTR      = OFFSET_TYPE + System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint));        
        /// <summary>
        /// The entry size is 8 bytes plus the pointer size, which is 16 bytes in a 64-bit process
        /// and 12 in a 32-bit one.
        /// </summary>
        public static int SIZE_SECBUF = OFFSET_PTR + System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr));        
        private uint m_length;
        private uint m_maxSize;
        private uint m_type;
        /// <summary>
        /// Buffer address used until the buffer is pinned into a descriptor array.
        /// </summary>
        private System.IntPtr m_buffer; // the actual location of the buffer
        private int m_arrayElementOffset; //offset of first byte of this instance in the SecBufDesc.
        private bool m_disposed;
        private System.IntPtr m_arrayBase; //base of the array in  the SecBufDesc.

        ~ATSSPISecurityBuffer()
        {
            Dispose(false);
        }
        public byte[] Buffer
        {
            get //should marshal and return a copy of the data
            {
                // Copies Length bytes out of the native buffer, so the caller gets a snapshot that
                // later native writes do not change.
                byte[] buf = new byte[Length];
                if (buf.Length == 0) return buf;

                IntPtr ptrBuf = PtrBuffer;

                System.Runtime.InteropServices.Marshal.Copy(ptrBuf, buf, 0, buf.Length);
                return buf;
            }
            set //copy from managed to unmanaged
            {
                // Length is set before copying, so when pinned the native size field already
                // matches the new data.
                Length = (uint) value.Length;
                if (value.Length == 0) return;

                IntPtr ptrBuf = PtrBuffer;

                System.Runtime.InteropServices.Marshal.Copy(value, 0, ptrBuf, value.Length);
            }
        }
        public void Copy(ref byte[] a_dest, int a_destOffset)
        {
            int copyLength = (int)Length;
            if (copyLength == 0) return;
            // Grows the destination when it is too short. A 4-byte array, offset 2 and Length 5
            // give a new 7-byte array that keeps the original 4 bytes.
            int tlen = a_destOffset + copyLength;
            if (a_dest == null) a_dest = new byte[tlen];
            else if (a_dest.Length < tlen)
            {
                byte[] dest = new byte[tlen];
                a_dest.CopyTo(dest, 0);
                a_dest = dest;
            }
            IntPtr sourceBuf = PtrBuffer;

            for (int i = 0; i < copyLength; i++)
            {
                a_dest[a_destOffset + i] = System.Runtime.InteropServices.Marshal.ReadByte(sourceBuf, i);
            }

        }
        public byte this[int a_idx]
        {
            get
            {
                // Bounds are checked against the current Length, which may be read from the native
                // slot.
                if (a_idx < 0 || a_idx >= Length) throw new IndexOutOfRangeException();
                return System.Runtime.InteropServices.Marshal.ReadByte(PtrBuffer, a_idx);
            }
            set
            {
                if (a_idx < 0 || a_idx >= Length) throw new IndexOutOfRangeException();
                System.Runtime.InteropServices.Marshal.WriteByte(PtrBuffer, a_idx, value);
            }
        }
        public uint MaxLength {  get { return m_maxSize; }  }
        public uint Length
        {
            get
            {
                // Once pinned, the native slot is the source of truth, so a size the native side
                // writes there is what this returns.
                if (Pinned) return (uint)System.Runtime.InteropServices.Marshal.ReadInt32(m_arrayBase, m_arrayElementOffset + OFFSET_SIZE);
                else return m_length;
            }
            set
            {
                // The cached value is updated too, so it still holds the last size set through
                // this property.
                m_length = value;
                if (Pinned)
                    System.Runtime.InteropServices.Marshal.WriteInt32(m_arrayBase, m_arrayElementOffset + OFFSET_SIZE, (Int32)m_length);
            }
        }
        public uint Type
        {
            get
            {
                if (Pinned) return (uint)System.Runtime.InteropServices.Marshal.ReadInt32(m_arrayBase, m_arrayElementOffset + OFFSET_TYPE);
                else return m_type;
            }
            set
            {
                m_type = value;
                if (Pinned)
                    System.Runtime.InteropServices.Marshal.WriteInt32(m_arrayBase, m_arrayElementOffset + OFFSET_TYPE, (Int32)m_type);
            }
        }
        private System.IntPtr PtrBuffer
        {
            get
            {
                // When pinned, the data address is read from the native entry rather than the
                // cached field.
                if (Pinned) return System.Runtime.InteropServices.Marshal.ReadIntPtr(m_arrayBase, m_arrayElementOffset + OFFSET_PTR);
                else return m_buffer;
            }
            set
            {
                if (Pinned)
                {
                    System.IntPtr oldAddr = System.Runtime.InteropServices.Marshal.ReadIntPtr(m_arrayBase, m_arrayElementOffset + OFFSET_PTR);
                    if (oldAddr != m_buffer)
                        System.Runtime.InteropServices.Marshal.WriteIntPtr(m_arrayBase, m_arrayElementOffset + OFFSET_PTR, value);
                }
                m_buffer = value;
            }
        }
        internal void Pin(System.IntPtr a_arrayBase, int a_arrayIdx)
        {
            // A second Pin keeps the first array and slot and ignores the new arguments.
            if (Pinned) return; //already pinned
            // Slot offset is the index times the entry size. Index 2 in a 64-bit process gives 32.
            m_arrayElementOffset = SIZE_SECBUF * a_arrayIdx;
            m_arrayBase = a_arrayBase;
            // Writes the cached size, type and address into the slot so the native entry matches
            // the managed state from this point on.
            System.Runtime.InteropServices.Marshal.WriteInt32(m_arrayBase, m_arrayElementOffset + OFFSET_SIZE, (Int32)m_length);
            System.Runtime.InteropServices.Marshal.WriteInt32(m_arrayBase, m_arrayElementOffset + OFFSET_TYPE, (Int32)m_type);
            System.Runtime.InteropServices.Marshal.WriteIntPtr(m_arrayBase, m_arrayElementOffset + OFFSET_PTR, m_buffer);
        }
        public void Dispose()
        {
            Dispose(true);
        }
    }
    public partial class ATSSPISecurityBufferDescription : System.IDisposable
	{
        bool m_disposed;
        /// <summary>
        /// Buffers making up the description. The indexer casts entries back to
        /// ATSSPISecurityBuffer.
        /// </summary>
        System.Collections.ArrayList m_buffers;
        System.IntPtr m_secBufDesc;
        /// <summary>
        /// Native descriptor layout: version at 0, count after one uint, array pointer after a
        /// second uint, with the buffer entries starting after the pointer.
        /// </summary>
        static int OFFSET_VERSION  = 0;
        static int OFFSET_COUNT    = OFFSET_VERSION + System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint));
        static int OFFSET_PTR      = OFFSET_COUNT   + System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint));
        /// <summary>
        /// The entry array starts at 8 plus the pointer size, which is 16 in a 64-bit process.
        /// </summary>
        static int OFFSET_ARRAY    = OFFSET_PTR     + System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr));
        
        ~ATSSPISecurityBufferDescription()
        {
            Dispose(false);
        }
        /// <summary>
        /// The as cast returns null for an entry of another type, and an index outside the list
        /// throws from ArrayList.
        /// </summary>
        public ATSSPISecurityBuffer this[int a_idx] { get { return m_buffers[a_idx] as ATSSPISecurityBuffer; } }
        public void Dispose()
        {
            Dispose(true);
        }
    }
}

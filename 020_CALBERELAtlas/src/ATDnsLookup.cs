using System;
using System.Linq;

namespace CALBEREL.Atlas
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Dns Wrapper class for dnsapi.dll.
    /// </summary>
    public class ATDnsLookup
    {
        #region DnsQuery

        /// <summary>
        /// dnsapi.DLL
        /// DnsQuery
        /// </summary>
        /// <param name="lpstrName">Name to query</param>
        /// <param name="wType">ushort</param>
        /// <param name="options">Query options</param>
        /// <param name="aipServers">Servers to query (null for name servers)</param>
        /// <param name="queryResultsSet">pointer to DNS_RECORD list</param>
        /// <param name="pReserved">MUST be NULL</param>
        /// <returns>0 for success</returns>
        [DllImport("dnsapi.dll", EntryPoint = "DnsQuery_A", CharSet = CharSet.Ansi)]
        private static extern uint DnsQuery([MarshalAs(UnmanagedType.LPStr)] string lpstrName,
                                             [MarshalAs(UnmanagedType.U2)] ushort wType,
                                             [MarshalAs(UnmanagedType.U4)] uint options,
                                             IntPtr aipServers,
                                             ref IntPtr queryResultsSet,
                                             IntPtr pReserved);

        /// <summary>
        /// dnsapi.DLL
        /// DnsRecordListFree
        /// </summary>
        /// <param name="pRecordList">pointer to DNS_RECORD list returned by DnsQuery</param>
        /// <param name="FreeType">1 (DnsFreeRecordList)</param>
        [DllImport("dnsapi.dll", EntryPoint = "DnsRecordListFree")]
        private static extern void DnsRecordListFree(IntPtr pRecordList, int FreeType);
        #endregion

        #region Marshalling Structures
        /// <summary>
        /// Official list of DNS TYPES can be found at:
        /// Domain Name System (DNS) Parameters
        /// http://www.iana.org/assignments/dns-parameters/dns-parameters.xml
        /// Search for: "DNS QUERY TYPE (QTYPE)"
        /// </summary>
        public struct DNSTypes
        {
            public const ushort DNS_TYPE_A = 0x0001;  //  1 a host address
            public const ushort DNS_TYPE_NS = 0x0002;  //  2 an authoritative name server
            public const ushort DNS_TYPE_MD = 0x0003;  //  3 a mail destination (Obsolete - use MX)
            public const ushort DNS_TYPE_MF = 0x0004;  //  4 a mail forwarder (Obsolete - use MX)
            public const ushort DNS_TYPE_CNAME = 0x0005;  //  5 the canonical name for an alias
            public const ushort DNS_TYPE_SOA = 0x0006;  //  6 marks the start of a zone of authority
            public const ushort DNS_TYPE_MB = 0x0007;  //  7 a mailbox domain name (EXPERIMENTAL)
            public const ushort DNS_TYPE_MG = 0x0008;  //  8 a mail group member (EXPERIMENTAL)
            public const ushort DNS_TYPE_MR = 0x0009;  //  9 a mail rename domain name (EXPERIMENTAL)
            public const ushort DNS_TYPE_NULL = 0x000a;  // 10 a null RR (EXPERIMENTAL)
            public const ushort DNS_TYPE_WKS = 0x000b;  // 11 a well known service description
            public const ushort DNS_TYPE_PTR = 0x000c;  // 12 a domain name pointer
            public const ushort DNS_TYPE_HINFO = 0x000d;  // 13 host information
            public const ushort DNS_TYPE_MINFO = 0x000e;  // 14 mailbox or mail list information
            public const ushort DNS_TYPE_MX = 0x000f;  // 15 mail exchange
            public const ushort DNS_TYPE_TEXT = 0x0010;  // 16 text strings
            public const ushort DNS_TYPE_RP = 0x0011;  // 17 for Responsible Person
            public const ushort DNS_TYPE_AFSDB = 0x0012;  // 18 for AFS Data Base location
            public const ushort DNS_TYPE_X25 = 0x0013;  // 19 for X.25 PSDN address
            public const ushort DNS_TYPE_ISDN = 0x0014;  // 20 for ISDN address
            public const ushort DNS_TYPE_RT = 0x0015;  // 21 for Route Through
            public const ushort DNS_TYPE_NSAP = 0x0016;  // 22 for NSAP address, NSAP style A record (DEPRECATED)
            public const ushort DNS_TYPE_NSAPPTR = 0x0017;  // 23 for domain name pointer, NSAP style (DEPRECATED)
            public const ushort DNS_TYPE_SIG = 0x0018;  // 24 for security signature
            public const ushort DNS_TYPE_KEY = 0x0019;  // 25 for security key
            public const ushort DNS_TYPE_PX = 0x001a;  // 26 X.400 mail mapping information
            public const ushort DNS_TYPE_GPOS = 0x001b;  // 27 Geographical Position
            public const ushort DNS_TYPE_AAAA = 0x001c;  // 28 IP6 Address
            public const ushort DNS_TYPE_LOC = 0x001d;  // 29 Location Information
            public const ushort DNS_TYPE_NXT = 0x001e;  // 30 Next Valid Name in Zone
            public const ushort DNS_TYPE_SRV = 0x0021;  // 33 Server Selection
            public const ushort DNS_TYPE_ATMA = 0x0022;  // 34 ATM Address
            public const ushort DNS_TYPE_TKEY = 0x00f9;  // 249 Transaction Key
            public const ushort DNS_TYPE_TSIG = 0x00fa;  // 250 Transaction Signature
            public const ushort DNS_TYPE_IXFR = 0x00fb;  // 251 Incremental zone transfer
            public const ushort DNS_TYPE_AXFR = 0x00fc;  // 252 Transfer zone of authority
            public const ushort DNS_TYPE_MAILB = 0x00fd;  // 253 Transfer mailbox records
            public const ushort DNS_TYPE_MAILA = 0x00fe;  // 254 Transfer mail agent records
            public const ushort DNS_TYPE_ALL = 0x00ff;  // 255 All records
            /// <summary>
            /// ALL and ANY both equal 255. Two case labels using them in one switch would not
            /// compile.
            /// </summary>
            public const ushort DNS_TYPE_ANY = 0x00ff;  // 255 All records


            //---------------------------------------------------------------------------
            // Microsoft Windows 2000 Server Specific Record Types
            //---------------------------------------------------------------------------
            public const ushort DNS_TYPE_WINS = 0xff01;  // 65281 Windows Internet Name Service (WINS) Record
            public const ushort DNS_TYPE_WINSR = 0xff02;  // 65282 Windows Internet Name Service (WINSR) Record
            /// <summary>
            /// NBSTAT is the same value as WINSR (65282), so a switch cannot treat the two
            /// separately.
            /// </summary>
            public const ushort DNS_TYPE_NBSTAT = DNS_TYPE_WINSR;   // 65282 NetBIOS Name Service (NBSTAT) Record
            /// <summary>
            /// The query option values below are bit flags and can be combined with OR.
            /// </summary>
            public const uint DNS_QUERY_STANDARD = 0x00000000;
            public const uint DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE = 0x00000001;
            public const uint DNS_QUERY_USE_TCP_ONLY = 0x00000002;
            public const uint DNS_QUERY_NO_RECURSION = 0x00000004;
            public const uint DNS_QUERY_BYPASS_CACHE = 0x00000008;
            public const uint DNS_QUERY_CACHE_ONLY = 0x00000010;
            public const uint DNS_QUERY_SOCKET_KEEPALIVE = 0x00000100;
            public const uint DNS_QUERY_TREAT_AS_FQDN = 0x00001000;
            public const uint DNS_QUERY_ALLOW_EMPTY_AUTH_RESP = 0x00010000;
            public const uint DNS_QUERY_DONT_RESET_TTL_VALUES = 0x00100000;
            /// <summary>
            /// The top 8 bits are reserved, and a combined option value should leave them clear.
            /// </summary>
            public const uint DNS_QUERY_RESERVED = 0xff000000;
        }
        /// <summary>
        /// Windows 2000: IPv6 Address
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_AAAA_DATA
        {
            public DNS_IP6_ADDRESS Ip6Address;
        }

        /// <summary>
        /// Windows 2000: ATM Address
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DNS_ATMA_DATA
        {
            public byte AddressType;

            public string Address;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_A_DATA
        {
            /// <summary>
            /// Raw 32-bit address as stored in the record, with no byte-order conversion applied
            /// here.
            /// </summary>
            public uint IpAddress;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_IP6_ADDRESS
        {
            /// <summary>
            /// Each word takes two bytes in memory order, so the values are not converted to host
            /// byte order.
            /// </summary>
            public ushort IP6Word1; // byte[0] & byte[1]
            public ushort IP6Word2; // byte[2] & byte[3]
            public ushort IP6Word3; // byte[4] & byte[5]
            public ushort IP6Word4; // byte[6] & byte[7]
            public ushort IP6Word5; // byte[8] & byte[9]
            public ushort IP6Word6; // byte[10] & byte[11]
            public ushort IP6Word7; // byte[12] & byte[13]
            public ushort IP6Word8; // byte[14] & byte[15]
        }

        /// <summary>
        /// Windows 2000: DNSSEC, KEY record
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_KEY_DATA
        {
            public ushort wFlags;
            public byte chProtocol;
            public byte chAlgorithm;
            public byte Key;
        }

        /// <summary>
        /// Windows 2000: DNSSEC, LOC record
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_LOC_DATA
        {
            public ushort wVersion; // low 4-bits
            public ushort wSize;    // 4-bit w exp, 4-bit w base
            public ushort wHorPrec; // 4-bit horiz exp, 4-bit horz base
            public uint dwLatitude;
            public uint dwLongitude;
            public uint dwAltitude;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_MINFO_DATA
        {
            public string pNameMailbox;
            public string pNameErrorsMailbox;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_MX_DATA
        {
            public string pNameExchange;
            public ushort wPreference;
            /// <summary>
            /// The pad fills the struct after the two 16-bit fields so its size matches the native
            /// layout.
            /// </summary>
            public ushort wPad;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DNS_NULL_DATA
        {
            public uint dwByteCount;
            public string pData;
        }

        /// <summary>
        /// Windows 2000: DNSSEC, NXT record
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_NXT_DATA
        {
            public string pNameNext;
            public byte bTypeBitMap;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_PTR_DATA
        {
            public string pNameHost;
        }

        /// <summary> DNS_RECORD structure:
        /// http://msdn.microsoft.com/en-us/library/ms682082.aspx 
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DNS_RECORD
        {
            //Pointer to the next record
            public IntPtr pNext;

            //DNS Record Name
            public string pName;

            //Resource Record (RR) TYPE
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 wType;

            /// <summary>
            /// Field order and sizes must follow the native record header exactly. GetData finds
            /// the payload by adding this struct's marshalled size to the record address.
            /// </summary>
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 wDataLength;

            /// <summary>
            /// DW and S share offset 0. They are two views of the same 32 flag bits, and the struct
            /// stays 4 bytes wide.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct DNS_RECORD_FLAGS
            {
                [FieldOffset(0), MarshalAs(UnmanagedType.U4)]
                public UInt32 DW;
                [FieldOffset(0), MarshalAs(UnmanagedType.U4)]
                public UInt32 S;
            }
            // Flags
            public DNS_RECORD_FLAGS flags;

            //time to live
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTtl;

            //Reserved for future use
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwReserved;
        }

        /// <summary>
        /// Windows 2000: DNSSEC, SIG record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_SIG_DATA
        {
            public string pNameSigner;
            public ushort wTypeCovered;
            public byte chAlgorithm;
            public byte chLabelCount;
            public uint dwOriginalTtl;
            public uint dwExpiration;
            public uint dwTimeSigned;
            public ushort wKeyTag;
            /// <summary>
            /// The pad keeps the following byte field at the offset the native struct uses.
            /// Removing it shifts Signature.
            /// </summary>
            public ushort Pad; // keep byte field aligned
            public byte Signature;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_SOA_DATA
        {
            public string pNamePrimaryServer;
            public string pNameAdministrator;
            public uint dwSerialNo;
            public uint dwRefresh;
            public uint dwRetry;
            public uint dwExpire;
            public uint dwDefaultTtl;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_SRV_DATA
        {
            public string pNameNext;
            public ushort wPriority;
            public ushort wWeight;
            public ushort wPort;
            /// <summary>
            /// The pad keeps the struct size matching the native layout. Removing it changes the
            /// marshalled size.
            /// </summary>
            public ushort Pad; // keep ptrs DWORD aligned
        }

        /// <summary>
        /// Windows 2000: Transaction Key record, DnsSectionAddtional
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_TKEY_DATA
        {
            public string pNameAlgorithm;
            public IntPtr pAlgorithmPacket;
            public IntPtr pKey;
            public IntPtr pOtherData;
            public uint dwCreateTime;
            public uint ExpireTime;
            public ushort wMode;
            public ushort wError;
            public ushort wKeyLength;
            public ushort wOtherLength;
            public char cAlgNameLength;
            public bool bPacketPointers;
        }

        /// <summary> Windows 2000: Transaction Signature record, DnsSectionAdditional </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_TSIG_DATA
        {
            public string pNameAlgorithm;
            // pointer to name or first hash field
            public IntPtr pAlgorithmPacket;
            public IntPtr pKey;
            public IntPtr pOtherData;
            public ulong i64CreateTime;
            public ushort wFudgeTime;
            public ushort wOriginalXid;
            public ushort wError;
            public ushort wKeyLength;
            public ushort wOtherLength;
            public char cAlgNameLength;
            public bool bPacketPointers;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_TXT_DATA
        {
            public uint dwStringCount;
            public string pStringArray;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_WINSR_DATA
        {
            public uint dwMappingFlag;
            public uint dwLookupTimeout;
            public uint dwCacheTimeout;
            public string pNameResultDomain;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DNS_WINS_DATA
        {
            public uint dwMappingFlag;
            public uint dwLookupTimeout;
            public uint dwCacheTimeout;
            public uint cWinsServerCount;
            public uint WinsServers;
        }

        /// <summary>
        /// Opaque data for windows' Well Known Service (WKS) resource records. Used by DnsQuery.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DNS_WKS_DATA
        {
            public uint IpAddress;
            public char chProtocol;
            public byte BitMask;
        }
        /// <summary>
        /// One result entry, holding the record type and the marshalled payload boxed as object,
        /// which may be null. Callers cast dnsData according to dnsType.
        /// </summary>
        public struct DNS_WRAPPER
        {
            public ushort dnsType;
            public object dnsData;
        }
        #endregion

        /// <summary>
        /// Runs one query and turns the returned record chain into a list of DNS_WRAPPER, in the
        /// order the resolver returned them.
        /// </summary>
        private System.Collections.ArrayList Lookup(ref string strDomain, ushort dnstype, uint querytype)
        {

            DNS_RECORD dnrec;
            DNS_WRAPPER dnswp;
            IntPtr queryResultSet = IntPtr.Zero;
            object data = new object();
            ArrayList list = new ArrayList();

            try
            {
                // Status 0 means success, and queryResultSet then holds the address of the first
                // DNS_RECORD. Zero is passed for both the server list and the reserved argument,
                // so the resolver uses its own configured servers.
                uint results = DnsQuery(strDomain, dnstype, querytype, IntPtr.Zero, ref queryResultSet, IntPtr.Zero);
                // On any nonzero status the list comes back empty. No status code is reported, so
                // a caller cannot tell a failed lookup from a name with no records.
                if (results == 0)
                {
                    IntPtr pointer = queryResultSet;

                    // A do-while is used because a success status is taken to mean at least one
                    // record is present. The walk follows pNext until it reads zero.
                    do
                    {
                        dnrec = (DNS_RECORD)Marshal.PtrToStructure(pointer, typeof(DNS_RECORD));
                        // GetData replaces data with a new boxed struct, or with null, on each
                        // pass. Each wrapper therefore holds its own value even though the
                        // variable is reused.
                        GetData(pointer.ToInt64(), ref dnrec, ref data);
                        dnswp = new DNS_WRAPPER();
                        dnswp.dnsType = dnrec.wType;
                        dnswp.dnsData = data;
                        list.Add(dnswp);
                        // Move to the next record only after this one has been copied into managed
                        // structs, since both the header and the payload are read from the current
                        // address.
                        pointer = dnrec.pNext;
                    } while (pointer != IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced and never rethrown. The caller gets whatever records
                // were collected before the failure.
                AtlasCltLog.Common.TRACE(ex);
                // log entry
            }
            finally
            {
                if (queryResultSet != IntPtr.Zero)
                {
                    DnsRecordListFree(queryResultSet, 1);
                }
            }

            return list;
        }

        public ArrayList LookupAll(string strDomain)
        {
            // DNS_TYPE_ALL asks for every type (255). TREAT_AS_FQDN stops the resolver from
            // appending suffixes to the name.
            return Lookup(ref strDomain, DNSTypes.DNS_TYPE_ALL, DNSTypes.DNS_QUERY_TREAT_AS_FQDN);
        }

        public ArrayList Lookup(string strDomain, ushort dnstype, uint querytype)
        {
            // Public entry point. The string is passed by ref only to pick the private overload,
            // and the private method does not change it.
            return Lookup(ref strDomain, dnstype, querytype);
        }

        /// <summary>
        /// Picks the payload struct from the record type and marshals it from the address right
        /// after the header. ptr is the header's own address.
        /// </summary>
        private void GetData(long ptr, ref DNS_RECORD dnsrec, ref object Data)
        {
            // The type-specific payload starts directly after the fixed DNS_RECORD header. Any
            // field added to DNS_RECORD shifts this offset, and every payload read below would
            // then come from the wrong place.
            ptr += Marshal.SizeOf(dnsrec);

            switch (dnsrec.wType)
            {

                case DNSTypes.DNS_TYPE_A:
                    Data = (DNS_A_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_A_DATA));
                    break;

                // these structures are equal
                case DNSTypes.DNS_TYPE_HINFO:
                // HINFO, ISDN and X25 payloads use the same count-plus-strings layout as TXT, so
                // they share DNS_TXT_DATA.
                case DNSTypes.DNS_TYPE_ISDN:
                case DNSTypes.DNS_TYPE_X25:
                    Data = (DNS_TXT_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_TXT_DATA));
                    break;

                case DNSTypes.DNS_TYPE_MD:
                case DNSTypes.DNS_TYPE_MF:
                case DNSTypes.DNS_TYPE_MB:
                case DNSTypes.DNS_TYPE_MG:
                // These types carry a single domain name, so they all read as DNS_PTR_DATA.
                case DNSTypes.DNS_TYPE_CNAME:
                case DNSTypes.DNS_TYPE_NS:
                case DNSTypes.DNS_TYPE_PTR:
                case DNSTypes.DNS_TYPE_MR:
                    Data = (DNS_PTR_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_PTR_DATA));
                    break;

                case DNSTypes.DNS_TYPE_WINSR:
                    Data = (DNS_WINSR_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_WINSR_DATA));
                    break;

                case DNSTypes.DNS_TYPE_MINFO:
                // RP has two names like MINFO, so it shares that layout.
                case DNSTypes.DNS_TYPE_RP:
                    Data = (DNS_MINFO_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_MINFO_DATA));
                    break;

                case DNSTypes.DNS_TYPE_MX:
                // AFSDB and RT pair a 16-bit value with a host name, as MX does, so they reuse
                // DNS_MX_DATA.
                case DNSTypes.DNS_TYPE_AFSDB:
                case DNSTypes.DNS_TYPE_RT:
                    Data = (DNS_MX_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_MX_DATA));
                    break;

                case DNSTypes.DNS_TYPE_NULL:
                    Data = (DNS_NULL_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_NULL_DATA));
                    break;

                case DNSTypes.DNS_TYPE_SOA:
                    Data = (DNS_SOA_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_SOA_DATA));
                    break;

                case DNSTypes.DNS_TYPE_WKS:
                    Data = (DNS_WKS_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_WKS_DATA));
                    break;

                case DNSTypes.DNS_TYPE_AAAA:
                    Data = (DNS_AAAA_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_AAAA_DATA));
                    break;

                case DNSTypes.DNS_TYPE_ATMA:
                    Data = (DNS_ATMA_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_ATMA_DATA));
                    break;

                case DNSTypes.DNS_TYPE_SRV:
                    Data = (DNS_SRV_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_SRV_DATA));
                    break;

                case DNSTypes.DNS_TYPE_TKEY:
                    Data = (DNS_TKEY_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_TKEY_DATA));
                    break;

                case DNSTypes.DNS_TYPE_TSIG:
                    Data = (DNS_TSIG_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_TSIG_DATA));
                    break;

                case DNSTypes.DNS_TYPE_LOC:
                    Data = (DNS_LOC_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_LOC_DATA));
                    break;

                case DNSTypes.DNS_TYPE_WINS:
                    Data = (DNS_WINS_DATA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(DNS_WINS_DATA));
                    break;

                default:
                    // Types with no case here, TEXT among them, keep their type in the wrapper but
                    // have null data.
                    Data = null;
                    break;
            }
        }
    }
}

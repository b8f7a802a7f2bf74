using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// Static wrappers over the IP Helper owner-PID tables, giving IPv4 endpoints only because
    /// every call passes AF_INET. Each read returns a fresh snapshot, and failures yield an empty
    /// array rather than an exception.
    /// </summary>
    public static class ATIPConnections
    {
        /// <summary>
        /// Exposes the netstat command in C#: gets a table of the current TCP connections, available in C#. 
        /// Users must make sure to inspect any return value.
        /// </summary>
        public static TcpConnection[] TcpConnections
        {
            // Uses the two-call pattern: the first call asks for the needed size, the second fills
            // a buffer of that size. If the table grows between the calls, the second call does
            // not return 0 and an empty array comes back.
            get
            {
                // Array what will get returned by this property
                TcpConnection[] tcpConnections = new TcpConnection[0];

                // Pointer to a dynamically allocated chunk of memory, we don't know its size yet.
                IntPtr structPointer = IntPtr.Zero;

                // Any exception is swallowed, so callers cannot tell "no connections" from "query
                // failed"; both give a zero-length array.
                try
                {
                    // Initial call to API to get the size needed for our array, so temporarily get no array.
                    int bufferSize = 0;

                    // With a null buffer and size 0, the API writes the required byte count into
                    // bufferSize and returns ERROR_INSUFFICIENT_BUFFER. Any other code skips
                    // allocation entirely.
                    uint actualSize = GetExtendedTcpTable(IntPtr.Zero, ref bufferSize, false,
                        AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL);

                    // ERROR_INSUFFICIENT_BUFFER, we have our expected error.
                    if (actualSize == ERROR_INSUFFICIENT_BUFFER)
                    {
                        // Allocate some unmanaged memory to take in our array
                        structPointer = Marshal.AllocHGlobal(bufferSize);

                        // Proper call to get the API output
                        actualSize = GetExtendedTcpTable(structPointer, ref bufferSize, false,
                            AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL);

                        // No error (0), we got the TCP_TABLE_OWNER_PID_ALL info successfully.
                        if (actualSize == 0)
                        {
                            // Get entire structure out
                            MIB_TCPTABLE_OWNER_PID tableStruct
                                = (MIB_TCPTABLE_OWNER_PID)Marshal.PtrToStructure(structPointer,
                                typeof(MIB_TCPTABLE_OWNER_PID));


                            // Rows start right after the 4-byte dwNumEntries count, so the first
                            // row sits at structPointer + 4.
                            IntPtr rowPtr = (IntPtr)((long)structPointer
                                + Marshal.SizeOf(tableStruct.dwNumEntries));
                            // dwNumEntries is uint, so zero entries yields an empty array and the
                            // loop body never runs.
                            tcpConnections = new TcpConnection[tableStruct.dwNumEntries];

                            // The int counter is compared against a uint count, which widens both
                            // to long, so the comparison cannot overflow for any real table size.
                            for (int i = 0; i < tableStruct.dwNumEntries; i++)
                            {
                                TcpConnection tcpTable
                                    = (TcpConnection)Marshal.PtrToStructure(rowPtr,
                                    typeof(TcpConnection));
                                tcpConnections[i] = tcpTable;
                                // Each row advances by the marshalled struct size: 24 bytes for
                                // TcpConnection (four uints/ints plus eight port bytes). This
                                // stride must match the native row layout exactly, or later rows
                                // are read misaligned.
                                rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(tcpTable));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // No memory leaks here.
                    try
                    {
                        // structPointer stays zero when the first call did not ask for a larger
                        // buffer, so only an actual allocation is freed.
                        if (!structPointer.Equals(IntPtr.Zero))
                        {
                            Marshal.FreeHGlobal(structPointer);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // The TCP connections
                return tcpConnections;
            }
        }

        /// <summary>
        /// Exposes the netstat command in C#: gets a table of the current UDP connections, available in C#. 
        /// Users must make sure to inspect any return value.
        /// </summary>
        public static UdpConnection[] UdpConnections
        {
            // Mirrors the TCP getter with the UDP owner-PID table; the same two-call sizing and
            // the same empty-on-failure rule apply.
            get
            {
                // Array what will get returned by this property
                UdpConnection[] udpConnections = new UdpConnection[0];

                // Pointer to a dynamically allocated chunk of memory, we don't know its size yet.
                IntPtr structPointer = IntPtr.Zero;

                try
                {
                    // Initial call to API to get the size needed for our array, so temporarily get no array.
                    int bufferSize = 0;

                    uint actualSize = GetExtendedUdpTable(IntPtr.Zero, ref bufferSize, false,
                        AF_INET, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID);

                    // ERROR_INSUFFICIENT_BUFFER, we have our expected error.
                    if (actualSize == ERROR_INSUFFICIENT_BUFFER)
                    {
                        // bufferSize was set by the sizing call just above and is the byte count
                        // the API asked for.
                        structPointer = Marshal.AllocHGlobal(bufferSize);

                        actualSize = GetExtendedUdpTable(structPointer, ref bufferSize, false,
                            AF_INET, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID);

                        // No error (0), we got the UDP_TABLE_OWNER_PID info successfully.
                        if (actualSize == 0)
                        {
                            // Get entire structure out
                            MIB_UDPTABLE_OWNER_PID tableStruct
                                = (MIB_UDPTABLE_OWNER_PID)Marshal.PtrToStructure(structPointer,
                                typeof(MIB_UDPTABLE_OWNER_PID));

                            // Skip the 4-byte entry count to reach the first UDP row.
                            IntPtr rowPtr = (IntPtr)((long)structPointer
                                + Marshal.SizeOf(tableStruct.dwNumEntries));
                            udpConnections = new UdpConnection[tableStruct.dwNumEntries];

                            for (int i = 0; i < tableStruct.dwNumEntries; i++)
                            {
                                UdpConnection udpTable
                                    = (UdpConnection)Marshal.PtrToStructure(rowPtr,
                                    typeof(UdpConnection));
                                udpConnections[i] = udpTable;
                                // UdpConnection marshals to 12 bytes (uint address, four port
                                // bytes, int pid), which is the row stride.
                                rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(udpTable));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // No memory leaks here.
                    try
                    {
                        if (!structPointer.Equals(IntPtr.Zero))
                        {
                            Marshal.FreeHGlobal(structPointer);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // The UDP connections
                return udpConnections;
            }
        }

        #region Pinvoke Visibles
        /// <summary>
        /// Field order and sizes must match the native owner-PID TCP row, because
        /// Marshal.PtrToStructure copies it field by field. Reordering or retyping any field
        /// corrupts every value.
        /// </summary>
        public struct TcpConnection
        {
            uint state;
            uint localAddr;
            byte localPort1; // port number is 16-bits (short)
            byte localPort2; // but btye order is reversed so we
            byte localPort3; // can only copy in 8-bit chuncks
            byte localPort4;
            uint remoteAddr;
            byte remotePort1;
            byte remotePort2;
            byte remotePort3;
            byte remotePort4;
            int owningPid;

            /// <summary>
            /// Gets the local address.
            /// </summary>
            public IPAddress LocalAddr
            {
                get
                {
                    // The IPAddress(long) constructor treats the uint as the in-memory IPv4 bytes,
                    // and the table stores the address in network order, so no byte swap is
                    // needed.
                    return new IPAddress(localAddr);
                }
            }

            /// <summary>
            /// Gets the local port.
            /// </summary>
            public int LocalPort
            {
                get
                {
                    // The port's high byte comes first in network order, so it is swapped into
                    // little-endian. For example, bytes 0x01,0xBB give 0xBB01 → 443.
                    return BitConverter.ToInt32(new byte[4] {
                        localPort2,
                        localPort1,
                        0,
                        0
                    }, 0);
                }
            }

            /// <summary>
            /// Gets the process identifier.
            /// </summary>
            public int ProcessId
            {
                get
                {
                    return owningPid;
                }
            }

            /// <summary>
            /// Gets the name of the process.
            /// </summary>
            public string ProcessName
            {
                get
                {
                    try
                    {
                        // Zero-PID and negative-PID entries skip the lookup and return an empty
                        // name.
                        if (owningPid > 0)
                        {
                            // Name lookup can throw for exited or inaccessible processes, and it
                            // is redone on every access.
                            return Process.GetProcessById(owningPid).ProcessName.ToLower();
                        }
                    }
                    catch (Exception) // not crucial not to get this
                    {
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Gets the remote address.
            /// </summary>
            public IPAddress RemoteAddr
            {
                get
                {
                    return new IPAddress(remoteAddr);
                }
            }

            /// <summary>
            /// Gets the remote port.
            /// </summary>
            public int RemotePort
            {
                get
                {
                    return BitConverter.ToInt32(new byte[4] {
                        remotePort2,
                        remotePort1,
                        0,
                        0
                    }, 0);
                }
            }

            /// <summary>
            /// The state of the TCP connection.
            /// </summary>
            public TcpConnectionState State
            {
                get { return (TcpConnectionState)state; }
            }
        }

        /// <summary>
        /// Layout must match the native owner-PID UDP row; unlike TCP, it carries no remote
        /// endpoint and no state.
        /// </summary>
        public struct UdpConnection
        {
            uint localAddr;
            byte localPort1; // port number is 16-bits (short)
            byte localPort2; // but btye order is reversed so we
            byte localPort3; // can only copy in 8-bit chuncks
            byte localPort4;
            int owningPid;

            /// <summary>
            /// Gets the local address.
            /// </summary>
            public IPAddress LocalAddr
            {
                get
                {
                    return new IPAddress(localAddr);
                }
            }

            /// <summary>
            /// Gets the local port.
            /// </summary>
            public int LocalPort
            {
                // Same network-to-host byte swap as the TCP port.
                get { return BitConverter.ToInt32(new byte[4] { localPort2, localPort1, 0, 0 }, 0); }
            }

            /// <summary>
            /// Gets the process identifier.
            /// </summary>
            public int ProcessId
            {
                get
                {
                    return owningPid;
                }
            }

            /// <summary>
            /// Gets the name of the process.
            /// </summary>
            public string ProcessName
            {
                get
                {
                    try
                    {
                        // No PID check here, so PID 0 also goes through GetProcessById, and its
                        // failure is swallowed.
                        return Process.GetProcessById(owningPid).ProcessName.ToLower();
                    }
                    catch (Exception) // not crucial not to get this
                    {
                    }

                    return string.Empty;
                }
            }
        }

        /// Visible part but used exclusively by ATIPConnections class
        [StructLayout(LayoutKind.Sequential)]
        struct MIB_TCPTABLE_OWNER_PID
        {
            public uint dwNumEntries;
            /// <summary>
            /// Only the first row is declared here; the remaining rows follow it in memory and are
            /// read by manual pointer stepping.
            /// </summary>
            public TcpConnection table;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MIB_UDPTABLE_OWNER_PID
        {
            public uint dwNumEntries;
            public UdpConnection table;
        }

        /// <summary>
        /// Values follow the native TCP state numbering starting at 1. The cast in State does not
        /// check range, so an unknown value passes through unchanged.
        /// </summary>
        public enum TcpConnectionState
        {
            Closed = 1,
            Listen = 2,
            SynSent = 3,
            SynReceived = 4,
            Established = 5,
            FinWait1 = 6,
            FinWait2 = 7,
            CloseWait = 8,
            Closing = 9,
            LastAck = 10,
            TimeWait = 11,
            DeleteTCB = 12
        }
        #endregion

        #region Pinvoke Internals
        [DllImport("IPHLPAPI.DLL", SetLastError = true)]
        static extern uint GetExtendedTcpTable(IntPtr pTcpTable,
            ref int dwOutBufLen, bool sort, int ipVersion, TCP_TABLE_CLASS tblClass, int reserved = 0);

        [DllImport("IPHLPAPI.DLL", SetLastError = true)]
        static extern uint GetExtendedUdpTable(IntPtr pTcpTable,
            ref int dwOutBufLen, bool sort, int ipVersion, UDP_TABLE_CLASS tblClass, int reserved = 0);


        const int AF_INET = 2;
        /// <summary>
        /// ERROR_INSUFFICIENT_BUFFER is 122 and fits in a byte; it is widened when compared against
        /// the uint return code.
        /// </summary>
        const byte ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Defies Netstat command parameters, for e.g. /n /o etc.
        /// </summary>
        enum TCP_TABLE_CLASS
        {
            /// <summary>
            /// Order matters: the implicit values 0..8 must match the native enum, so
            /// TCP_TABLE_OWNER_PID_ALL is 5.
            /// </summary>
            TCP_TABLE_BASIC_LISTENER,
            TCP_TABLE_BASIC_CONNECTIONS,
            TCP_TABLE_BASIC_ALL,
            TCP_TABLE_OWNER_PID_LISTENER,
            TCP_TABLE_OWNER_PID_CONNECTIONS,
            TCP_TABLE_OWNER_PID_ALL,
            TCP_TABLE_OWNER_MODULE_LISTENER,
            TCP_TABLE_OWNER_MODULE_CONNECTIONS,
            TCP_TABLE_OWNER_MODULE_ALL
        }
        // https://learn.microsoft.com/en-us/windows/win32/api/iprtrmib/ne-iprtrmib-udp_table_class
        enum UDP_TABLE_CLASS
        {
            UDP_TABLE_BASIC = 0,
            UDP_TABLE_OWNER_PID = 1,
            UDP_TABLE_OWNER_MODULE = 2
        }

        #endregion
    }
}

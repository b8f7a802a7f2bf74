using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.OS
{
	/// <summary>Provides a method to get <see cref="WTSessionInfo.WTSSessionType" /> of current session.</summary>
	/// <remarks>Not tested for all platform. Support from Windows Vista.</remarks>
	public static class WTSessionInfo
	{
		/// <summary>Specifies the type of Remote Desktop Services session.</summary>
		public enum WTSSessionType
		{
			/// <summary>The user is logged on to the physical console of the server.</summary>
			Console,

			/// <summary>The user is logged on to the server using Citrix ICA.</summary>
			ICA,

			/// <summary>The user is logged on to the server using the Remote Desktop Protocol.</summary>
			RDP,
		}

		/// <summary>Specifies the information being requested by <see cref="WTSQuerySessionInformation" />.</summary>
		private enum WTS_INFO_CLASS
		{
			/// <summary>A null-terminated string that contains the name of the initial program that Remote Desktop Services runs when the user logs on.</summary>
			WTSInitialProgram,

			/// <summary>A null-terminated string that contains the published name of the application the session is running. (For terminal server sessions, this is an application running on a terminal server that a user logged on to using RDC.) </summary>
			WTSApplicationName,

			/// <summary>A null-terminated string that contains the default directory used when launching the initial program. </summary>
			WTSWorkingDirectory,

			/// <summary>A null-terminated string that contains the OEM ID of the Windows Terminal Services program that created the session. </summary>
			WTSOEMId,

			/// <summary>A ULONG value containing the Remote Desktop Services session identifier. </summary>
			WTSSessionId,

			/// <summary>A null-terminated string that contains the name of the user associated with the session. </summary>
			WTSUserName,

			/// <summary>A null-terminated string that contains the name of the window station associated with the session.For terminal server sessions, the window station is named WinStation0. When a user connects to computer using Remote Desktop Connection, the window station characterizes the display and keyboard as a session. This allows the remote user to display one desktop while the local user's display and keyboard are inactive.</summary>
			WTSWinStationName,

			/// <summary>A null-terminated string that contains the name of the domain associated with the user of the session.</summary>
			WTSDomainName,

			/// <summary>A USHORT value containing the connection state. </summary>
			WTSConnectState,

			/// <summary>A ULONG value containing the build number of the client.</summary>
			WTSClientBuildNumber,

			/// <summary>A null-terminated string that contains the name of the client.</summary>
			WTSClientName,

			/// <summary>A null-terminated string that contains the directory in which the client is installed.</summary>
			WTSClientDirectory,

			/// <summary>A USHORT client-specific product ID.</summary>
			WTSClientProductId,

			/// <summary>A ULONG value that contains a client-specific hardware ID.</summary>
			WTSClientHardwareId,

			/// <summary>The network type and network address of the client specified by Address Family value. </summary>
			/// <remarks>
			/// The byte[] structure contains values specific to the address family:
			/// AF_INET {
			/// uint16,   // AF_INET (2)
			/// uint16,   // socket's local port number
			/// uint32,   // socket's local IP address
			/// byte[8]   // reserved
			/// }
			/// AF_INET6 {
			/// uint16,   // AF_INET6 (23)
			/// uint16,   // socket's local port number
			/// uint32,   // socket's flow information
			/// byte[16], // socket's local IPv6 address
			/// uint16    // socket's local scope id
			/// }
			/// AF_IPX {
			/// uint32,   // socket's local IPX network number
			/// byte[6],  // socket's local IPX node number
			/// byte[2]   // socket's local IPX port number
			/// }
			/// </remarks>
			WTSClientAddress,

			/// <summary>The display resolution for the client.</summary>
			/// <remarks>
			/// The WTS_CLIENT_DISPLAY structure contains the following members:
			/// HorizontalResolution       // horizontal dimensions, in pixels
			/// VerticalResolution	       // vertical dimensions, in pixels
			/// ColorDepth                 // ignored for WTSQuerySessionInformation
			/// </remarks>
			WTSClientDisplay,

			/// <summary>A USHORT structure that specifies the protocol type for this session.</summary>
			WTSClientProtocolType,

			/// <summary>How long, in milliseconds, before the server establishes a connection to the client.</summary>
			WTSIdleTime,

			/// <summary>A LARGE_INTEGER structure that contains the time the client logged on.</summary>
			WTSLogonTime,

			/// <summary>The number of bytes received at the client.</summary>
			WTSIncomingBytes,

			/// <summary>The number of bytes transmitted by the client.</summary>
			WTSOutgoingBytes,

			/// <summary>The number of frames received at the client.</summary>
			WTSIncomingFrames,
			
			/// <summary>The number of frames transmitted by the client.</summary>
			WTSOutgoingFrames,

			/// <summary>The <see cref="WTSINFO"/> structure that contains information about a session.</summary>
			WTSClientInfo,

			/// <summary>The <see cref="WTSINFOEX"/> structure that contains information about a session. </summary>
			WTSSessionInfo,
		}


		/// <summary>The indentifier of the server to be queried.</summary>
		private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero; // Current server.
		
		/// <summary>The indentifier of the current session.</summary>
		private const int WTS_CURRENT_SESSION = -1; // -1 for current session.


		/// <summary>Retrieves session information for the specified session on a Remote Desktop Session Host (RD Session Host) server.</summary>
		[DllImport("Wtsapi32.dll")]
		private static extern bool WTSQuerySessionInformation(IntPtr hServer, // A handle to an RD Session Host server.
		                                                      Int32 sessionId, // A Remote Desktop Services session identifier.
		                                                      WTS_INFO_CLASS wtsInfoClass, // The WTS_INFO_CLASS value that indicates the type of session information to retrieve.
		                                                      out IntPtr ppBuffer, // A variable that receives a pointer to the requested information.
		                                                      out UInt32 pBytesReturned // A variable that receives the number of bytes returned in the ppBuffer parameter.
			);

		/// <summary>Frees memory allocated by a Remote Desktop Services function.</summary>
		[DllImport("wtsapi32.dll")]
		private static extern void WTSFreeMemory(IntPtr pMemory);


		/// <summary>Gets the <see cref="WTSessionInfo.WTSSessionType"/> of the current session.</summary>
		/// <returns>The <see cref="WTSessionInfo.WTSSessionType"/> of the current session.</returns>
		public static WTSSessionType? GetCurrentSessionType()
		{
			// Any failure, including a missing Wtsapi32.dll, yields null rather than an exception.
			try
			{
				IntPtr buffer;
				uint len;

				// Server handle zero and session -1 ask about the current session on the local
				// server.
				if (false == WTSQuerySessionInformation(WTS_CURRENT_SERVER_HANDLE, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSClientProtocolType, out buffer, out len))
				{
					return null;
				}

				WTSSessionType? result = null;

				// The protocol type is a USHORT, so only a two-byte answer is read; any other
				// length leaves the result null.
				if (sizeof(Int16) == len)
				{
					// The enum order Console, ICA, RDP maps the values 0, 1, 2 directly.
					result = (WTSSessionType) Marshal.ReadInt16(buffer);
				}

				// The buffer was allocated by the WTS API and must be released with WTSFreeMemory,
				// not the managed allocator.
				if (IntPtr.Zero != buffer)
				{
					WTSFreeMemory(buffer);
				}

				return result;
			}
			catch {  /* Actions on exceptions are taken by the using classes. */ }

			return null;
		}
	}
}

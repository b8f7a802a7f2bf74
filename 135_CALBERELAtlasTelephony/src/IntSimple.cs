/*
 * Exposes a simple telephony facade in two modes, chosen by the constructor's events flag. With
 * events enabled, every IATTSimple call is routed back into this object's own ITelephonySimple
 * implementation: it resolves a line through an IATTConnection, picks calls by state and flags,
 * runs the operation, and returns results as ArrayList packets that begin with a data version.
 * Without events, the same IATTSimple calls go to a remote ITelephonySimple contract wrapper built
 * from the Unity container, and the license key is pushed to it once per connection. The
 * connection is guarded by m_muxConnection and the cached line by m_muxLine, and a line is cached
 * only in events mode. Connection and line event handlers close or reopen that cached line and
 * republish line, call and forwarding changes as the ATTS events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using Unity;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// ITelephonySimple members take the line ID on every call, while IATTSimple members always use
	/// the fixed m_lineID given at construction and reach the ITelephonySimple side through
	/// GetTelephonySimple.
	/// </summary>
	public class IntSimple : ITelephonySimple, IATTSimple
	{
		// public object client API --------------------------------------------

		public IntSimple(IUnityContainer a_unity, ATTLicense a_lic)
		{
			// This constructor leaves events off, so every IATTSimple call goes through the remote
			// service wrapper, and the null line ID makes a local FindLine fall back to the user's
			// parent line.
			m_unity = a_unity;
			m_lineID = null;
			m_enableEvents = false;
			m_sharedConnection = false;
			m_lic = a_lic;
		}

		/// <summary>
		/// A non-null a_connection is marked shared. Shutdown then leaves it connected, and no
		/// EvtOnConnect or EvtOnDisconnect handlers are ever attached to it here, because only
		/// VerifyConnection hooks those, and only on connections it creates itself.
		/// </summary>
		public IntSimple(IUnityContainer a_unity, string a_lineID, bool a_enableEvents, IATTConnection a_connection, ATTLicense a_lic)
		{
			m_unity = a_unity;
			m_lineID = a_lineID;
			m_enableEvents = a_enableEvents;
			m_connection = a_connection;
			m_sharedConnection = m_connection != null;			
			m_lic = a_lic;
		}

		/// <summary>
		/// Raised by the service wrapper when it connects. It sets the flag so the next
		/// GetTelephonySimple resends the license key to the newly connected remote side.
		/// </summary>
		void m_service_OnConnected(object sender, ATEventArg<bool> e)
		{
			m_updateLic = true;
		}

		/// <summary>
		/// Returns the exception unchanged. Every ITelephonySimple member passes caught exceptions
		/// through this before rethrowing them.
		/// </summary>
		private Exception ConvertToClientException(Exception ex)
		{
			return ex;
		}

		/// <summary>
		/// Creates the connection lazily under m_muxConnection, or reconnects an existing one that
		/// has dropped. Callers read m_connection right after this returns, outside the lock.
		/// </summary>
		protected virtual void VerifyConnection()
		{
			lock ( m_muxConnection )
			{
				if ( m_connection == null )
				{
					IATTConnection conn = ATTCltRoot.NewConnection( m_unity, (IATLog)null );
					conn.OnDisconnect += new ATTOnDisconnectEventHandler( EvtOnDisconnect );
					conn.OnConnect += new ATTOnConnectEventHandler( EvtOnConnect );
					conn.License = m_lic;
					conn.Connect( null );
					// The field is assigned only after Connect returns. If Connect throws,
					// m_connection stays null and the next call builds a fresh connection.
					m_connection = conn;
				}
				else if ( !m_connection.IsConnected ) m_connection.Connect( null );
			}
		}

		/// <summary>
		/// Only a connection this object created is unhooked, disconnected and dropped, while a
		/// shared one is left as it is. The remote service wrapper, if any, is disposed outside the
		/// connection lock.
		/// </summary>
		protected virtual void Shutdown()
		{
			lock ( m_muxConnection )
			{
				if ( m_connection != null && !m_sharedConnection )
				{
					m_connection.OnDisconnect -= new ATTOnDisconnectEventHandler( EvtOnDisconnect );
					m_connection.OnConnect -= new ATTOnConnectEventHandler( EvtOnConnect );					
					if ( m_connection.IsConnected ) m_connection.Disconnect( null );
					m_connection = null;
				}
			}
			if ( m_service != null )
			{
				m_service.OnConnected -= m_service_OnConnected;
				m_service.Dispose();
				m_service = null;
			}
		}

		/// <summary>
		/// With an address, queries lines for that address. Without one, queries the same
		/// categories that ATTSFindLines uses for parent and owner lines, then takes the first
		/// result, initialising it with its own owner right if it is not yet initialized.
		/// </summary>
		protected virtual IATTVirtualLine FindVirtualLine( string a_sLineAddress )
		{			
			VerifyConnection();
			List<IATTVirtualLine> lines;
			if ( a_sLineAddress != null ) lines = m_connection.QueryEx( a_sLineAddress, ATTQueryFilter.CTI | ATTQueryFilter.AnyDeviceStandalone );
			else lines = m_connection.QueryEx( true, false, ATTQueryFilter.CTI | ATTQueryFilter.CTI_Dynamic | ATTQueryFilter.AnyDeviceStandalone );
			if ( lines.Count == 0 )
			{
				if ( a_sLineAddress != null ) throw new ATTCallException( ResX.Ids_Ex_call_NoLineForAddressObj( a_sLineAddress ) );
				throw new ATTCallException( ResX.Ids_Ex_call_NoLineForUserObj );
			}
			IATTVirtualLine line = lines[0];
			if ( !line.ParentUser && ( a_sLineAddress == null ) ) throw new ATTCallException( ResX.Ids_Ex_call_NoLineForUserObj );	// empty line ID is only valid for parent user
			if ( !line.IsInitialized ) line.Init( line.RightInitOwner, true, false );
			return line;
		}

		/// <summary>
		/// Closing and deinit are each wrapped in a swallowing try, so a failure there cannot stop
		/// the handlers from being unhooked and the cached line and line info from being cleared.
		/// Clearing m_lineInfo makes the next IATTSimple.GetLineInfo fetch fresh data.
		/// </summary>
		private void CloseLine()
		{
			lock ( m_muxLine )
			{
				if ( m_line != null )
				{
					try
					{
						m_line.Close();
					}
					catch
					{
					}
					try
					{
						m_line.VirtualLine.Deinit( null );
					}
					catch
					{
					}
					m_line.VirtualLine.OnLineAdd -= new ATTOnLineAddEventHandler( EvtOnLineAdd );
					m_line.VirtualLine.OnLineRemove -= new ATTOnLineRemoveEventHandler( EvtOnLineRemove );
					m_line.VirtualLine.OnVirtualLineDeinit -= new ATTOnVirtualLineDeinitEventHandler( EvtOnVirtualLineDeinit );
					m_line.OnCallNew -= new ATTOnCallNewEventHandler( EvtOnCallNew );
					m_line.OnCallNewFailed -= new ATTOnCallNewFailedEventHandler( EvtOnCallNewFailed );
					m_line.OnLineClose -= new ATTOnLineCloseEventHandler( EvtOnLineClose );
					m_line.OnPBXLineChange -= new ATTOnPBXLineChangeEventHandler( EvtOnPBXLineChange );
					m_line.OnLineChange -= new ATTOnLineChangeEventHandler( EvtOnLineChange );
					m_line.OnLineError -= new ATTOnLineErrorEventHandler( EvtOnLineError );
					m_line = null;
					m_lineInfo = null;
				}
			}
		}

		/// <summary>
		/// Acts only when a line is cached and a_line is null or is that cached line. This lets
		/// line-level events for other lines pass without effect. The lock is still held while
		/// OnLineError runs, and Monitor locks are reentrant, so a handler on the same thread can
		/// call back into FindLine.
		/// </summary>
		private void CloseLine( IATTLine a_line, string a_msg )
		{
			lock ( m_muxLine )
			{
				if ( ( m_line != null ) && ( ( a_line == null ) || ( a_line == m_line ) ) )
				{
					CloseLine();
					try
					{
						if ( m_enableEvents && ( OnLineError != null ) ) OnLineError( this, a_msg );
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Appends exactly three entries: address, an ownership code, and the parent's string. The
		/// codes are 1 for a parent-user line with child index 0, 2 for a parent-user line with a
		/// higher index, 4 for a line the user may init as owner, and 8 otherwise.
		/// </summary>
		internal static void ATTSAppendLineInfoData( IATTVirtualLine a_vline, ATTLineInfo a_info, ArrayList a_data )
		{
			a_data.Add( a_info.Address );
			if ( a_vline.ParentUser )
			{
				if ( a_vline.ChildIndex == 0 ) a_data.Add( 1 );	// ownership: parent user
				else a_data.Add( 2 );	// ownership: parent user
			}			
			else if ( a_vline.RightInitOwner ) a_data.Add( 4 ); // ownership: owner
			else a_data.Add( 8 ); // ownership: other
			a_data.Add( a_vline.Parent.ToString() );
		}

		/// <summary>
		/// Line IDs have the form "virtualLineGuid|lineGuid", which ParseLineID splits back apart.
		/// Any failure reading the GUIDs yields a pair of ATGuid.EmptyGuid strings in the same
		/// format instead of an exception.
		/// </summary>
		internal static string ATTSBuildLineID( IATTLine a_line )
		{
			try
			{
				return a_line.VirtualLine.Guid.ToString() + "|" + a_line.Guid.ToString();
			}
			catch
			{
				string g = ATGuid.EmptyGuid().ToString();
				return g + "|" + g;
			}
		}

		/// <summary>
		/// Same format as the overload above, but built from a virtual line and one of its
		/// line-info entries, as GetLines does before any line is opened.
		/// </summary>
		internal static string ATTSBuildLineID( IATTVirtualLine a_vline, ATTLineInfo a_info )
		{
			try
			{
				return a_vline.Guid.ToString() + "|" + a_info.Guid.ToString();
			}
			catch
			{
				string g = ATGuid.EmptyGuid().ToString();
				return g + "|" + g;
			}
		}

		/// <summary>
		/// Collects virtual lines that have at least one active line. When every Mask_All bit is
		/// set, a single query covers all lines. Otherwise one query gathers the parent and owner
		/// categories and a second gathers monitored lines. For example, ParentMain|MonitorOther
		/// keeps only parent-user lines with child index 0 from the first query, then adds
		/// monitored lines not already present.
		/// </summary>
		internal static List<IATTVirtualLine> ATTSFindLines( IATTConnection a_connection, ATTSLineType a_mask )
		{
			List<IATTVirtualLine> lines = new List<IATTVirtualLine>();
			List<IATTVirtualLine> alines;
			if ( ( a_mask & ATTSLineType.Mask_All ) == ATTSLineType.Mask_All )
			{
				alines = a_connection.QueryEx( true, true, ATTQueryFilter.CTI | ATTQueryFilter.CTI_Dynamic | ATTQueryFilter.AnyDeviceStandalone );
				foreach ( IATTVirtualLine vline in alines ) if ( vline.ActiveLines.Count != 0 ) lines.Add( vline );
			}
			else
			{
				// The three category tests below are mutually exclusive (parent with index 0,
				// parent with index above 0, not parent), so each virtual line is added at most
				// once here.
				if ( ( a_mask & ( ATTSLineType.ParentMain | ATTSLineType.ParentAdditional | ATTSLineType.OwnerOther ) ) != 0 )
				{
					alines = a_connection.QueryEx( true, false, ATTQueryFilter.CTI | ATTQueryFilter.CTI_Dynamic | ATTQueryFilter.AnyDeviceStandalone );
					foreach ( IATTVirtualLine vline in alines ) if ( ( !lines.Contains( vline ) ) && ( vline.ActiveLines.Count != 0 ) )
						{
							if ( ( a_mask & ATTSLineType.ParentMain ) != 0 )
							{
								if ( vline.ParentUser && ( vline.ChildIndex == 0 ) ) lines.Add( vline );
							}
							if ( ( a_mask & ATTSLineType.ParentAdditional ) != 0 )
							{
								if ( vline.ParentUser && ( vline.ChildIndex > 0 ) ) lines.Add( vline );
							}
							if ( ( a_mask & ATTSLineType.OwnerOther ) != 0 )
							{
								if ( !vline.ParentUser ) lines.Add( vline );
							}
						}
				}
				if ( ( a_mask & ATTSLineType.MonitorOther ) != 0 )
				{
					alines = a_connection.QueryEx( false, true, ATTQueryFilter.CTI | ATTQueryFilter.CTI_Dynamic | ATTQueryFilter.AnyDeviceStandalone );
					// The Contains check keeps a line that both queries return from being listed
					// twice.
					foreach ( IATTVirtualLine vline in alines ) if ( ( !lines.Contains( vline ) ) && ( vline.ActiveLines.Count != 0 ) ) lines.Add( vline );
				}
			}
			return lines;
		}

		/// <summary>
		/// Returns false only for null or empty input, which tells FindLine to fall back to address
		/// lookup. Anything else must split into at least two GUIDs, or an ATTCallException with
		/// the invalid-line message is thrown, so a malformed ID never falls back. For example,
		/// "A|B" gives guids[0]=A (virtual line) and guids[1]=B (line), and any third part is
		/// ignored.
		/// </summary>
		protected bool ParseLineID( string a_lineID, out ATGuid[] a_guids )
		{
			a_guids = null;
			if ( string.IsNullOrEmpty( a_lineID ) ) // empty string is not a valid Line ID
			{
				return false;
			}
			try
			{
				string[] split = a_lineID.Split( new char[]{ '|' } );
				if ( split.Length < 2 ) throw new ArgumentOutOfRangeException();
				a_guids = new ATGuid[2];
				a_guids[0] = ATGuid.Parse( split[0] );
				a_guids[1] = ATGuid.Parse( split[1] );
			}
			catch ( Exception ex )
			{
				throw new ATTCallException( ResX.Ids_Ex_LineInvalidObj, ex );
			}
			return true;
		}

		/// <summary>
		/// Returns the cached line if there is one. Otherwise it finds the line by parsed ID, or by
		/// address/default line, caches and subscribes to it in events mode, and optionally opens
		/// it and waits until it is in service.
		/// </summary>
		protected virtual IATTLine FindLine( string a_lineID, string a_sLineAddress, bool a_bOpenLine )
		{
			lock ( m_muxLine )
			{
				// An early return from the cache ignores all arguments and skips the open and
				// in-service checks below, so an event-enabled instance stays bound to its first
				// line.
				if ( m_line != null ) return m_line;
			}

			IATTVirtualLine vline = null;
			IATTLine line = null;
			ATGuid[] guids;
			if ( ParseLineID( a_lineID, out guids ) )
			{
				VerifyConnection();
				vline = m_connection.Find( guids[0] );
				if ( vline == null ) throw new ATTCallException( ResX.Ids_Ex_LineInvalidObj );
				// The virtual line must be initialized before its lines can be looked up by GUID.
				if ( !vline.IsInitialized ) vline.Init( vline.RightInitOwner, true, false );
				line = vline.Find( guids[1] );
				if ( line == null ) throw new ATTCallException( ResX.Ids_Ex_LineInvalidObj );
			}
			else
			{
				vline = FindVirtualLine( a_sLineAddress );
				// A virtual line with no lines cannot serve a call, so this reports the same error
				// as finding no virtual line at all.
				if ( vline.Count == 0 )
				{
					if ( a_sLineAddress != null ) throw new ATTCallException( ResX.Ids_Ex_call_NoLineForAddressObj( a_sLineAddress ) );
					throw new ATTCallException( ResX.Ids_Ex_call_NoLineForUserObj );
				}
				line = vline[0];
			}
			// Subscriptions happen only in events mode. Each one here is matched by an
			// unsubscription in the parameterless CloseLine.
			if ( m_enableEvents )
			{
				lock ( m_muxLine )
				{
					m_line = line;
					m_line.VirtualLine.OnLineAdd += new ATTOnLineAddEventHandler( EvtOnLineAdd );
					m_line.VirtualLine.OnLineRemove += new ATTOnLineRemoveEventHandler( EvtOnLineRemove );
					m_line.VirtualLine.OnVirtualLineDeinit += new ATTOnVirtualLineDeinitEventHandler( EvtOnVirtualLineDeinit );
					m_line.OnCallNew += new ATTOnCallNewEventHandler( EvtOnCallNew );
					m_line.OnCallNewFailed += new ATTOnCallNewFailedEventHandler( EvtOnCallNewFailed );
					m_line.OnLineClose += new ATTOnLineCloseEventHandler( EvtOnLineClose );
					m_line.OnPBXLineChange += new ATTOnPBXLineChangeEventHandler( EvtOnPBXLineChange );
					m_line.OnLineChange += new ATTOnLineChangeEventHandler( EvtOnLineChange );
					m_line.OnLineError += new ATTOnLineErrorEventHandler( EvtOnLineError );
				}
			}
			// A closed line is opened and must come into service. An already open line must report
			// a service status and be in service. Either failure throws with the
			// line-out-of-service message.
			if ( !line.IsOpen & a_bOpenLine )
			{
				try
				{
					line.Open();
					if ( !line.WaitInService() ) throw new ATTCallException( ResX.Ids_Ex_call_LineOutOfServiceObj( line.Address ) );
				}
				catch
				{
					// Releases the cached line, so the next call starts discovery again instead of
					// reusing a line that failed to open.
					CloseLine();
					throw;
				}
			}
			else if ( a_bOpenLine )
			{
				if ( !line.WaitServiceStatus( null ) || ( !line.IsInService ) ) throw new ATTCallException( ResX.Ids_Ex_call_LineOutOfServiceObj( line.Address ) );
			}
			return line;
		}

		/// <summary>
		/// A null or empty call ID returns null, which tells callers to pick a call themselves. An
		/// ID that is not on the line throws the invalid-handle error, and a badly formed one fails
		/// inside ATGuid.Parse.
		/// </summary>
		protected IATTCall FindCallID( IATTLine a_line, string a_callID )
		{
			if ( a_callID == null || a_callID.Length == 0 ) return null;
			ATGuid guid = ATGuid.Parse( a_callID );
			IATTCall call = a_line.Find( guid );
			if ( call == null ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidHandleObj );
			return call;
		}

		/// <summary>
		/// Builds the capability mask. An out-of-service line yields Empty. With a null call, it
		/// merges line-level Dial/AssistedDial with the capabilities of every call. With a specific
		/// call, only that call contributes. The sections below show the per-state rules.
		/// </summary>
		protected ATTSCap FindATTSCaps( IATTLine a_line, IATTCall a_call )
		{
			ATTSCap caps = ATTSCap.Empty;
			if ( a_line.IsInService )
			{
				if ( ( a_call == null ) && ( ( a_line.State & enumLineStates.LSC_MAKECALL ) != 0 ) ) caps |= ATTSCap.Dial;
				ATTCallList calls = a_line.Calls( enumSortMode.SORTEMODE_TIME, true );
				int nConferenceCount = 0;
				// Counted only when the line has LSA_CONFERENCE. For example, with
				// MaxConferenceCalls 3 and two matching calls, the count 2 is below 3, so a
				// connected consulted call still gets Dial to add a participant.
				if ( ( a_line.Flags & enumLineStates.LSA_CONFERENCE ) != 0 ) nConferenceCount = calls.Filter( enumCallStateFlags.CSA_CONSULTED | (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true ).Count;
				// AssistedDial needs an empty line, the make-call state and the assisted-call line
				// flag, whether or not a_call is given.
				if ( ( calls.Count == 0 ) && ( ( a_line.State & enumLineStates.LSC_MAKECALL ) != 0 ) && ( ( a_line.LineFlags & enumLineFlags.FLAG_ASSISTEDCALL ) != 0 ) ) caps |= ATTSCap.AssistedDial;

				foreach ( IATTCall call in calls ) if ( ( a_call == null ) || ( a_call == call ) )
				{
					enumTransferModes fsT = call.TransferModes;
					enumCallStateFlags fs = call.Flags;
					switch ( call.State )
					{
						case enumCallStates.CS_CONNECTED:
							// Drop is offered for outgoing calls, conference members whose
							// transfer modes allow conferencing, and incoming calls.
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Drop;
							else if ( ( fs & (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD) ) != 0 && ( ( fsT & enumTransferModes.TRANSFER_CONFERENCE ) != 0 ) ) caps |= ATTSCap.Drop;
							else if ( ( fs & enumCallStateFlags.CSA_INCALL ) != 0 ) caps |= ATTSCap.Drop;
							// Dial on a connected call means starting a consultation, or for a
							// consulted call, adding another conference party while the count is
							// below the line maximum.
							if ( ( ( fs & enumCallStateFlags.CSA_CONSULTED ) == 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONSULTATION ) != 0 ) ) caps |= ATTSCap.Dial;
							else if ( ( ( fs & enumCallStateFlags.CSA_CONSULTED ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONFERENCE ) != 0 ) && ( nConferenceCount < a_line.MaxConferenceCalls ) ) caps |= ATTSCap.Dial;
							if ( ( fsT & enumTransferModes.TRANSFER_HOLD ) != 0 ) caps |= ATTSCap.Hold;
							if ( ( fsT & enumTransferModes.TRANSFER_BLIND ) != 0 ) caps |= ATTSCap.BlindTransfer;
							if ( ( ( fs & enumCallStateFlags.CSA_INCALL ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONFERENCE ) != 0 ) ) caps |= ATTSCap.Conference;
							if ( ( ( fs & enumCallStateFlags.CSA_INCALL ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONSULTATION ) != 0 ) ) caps |= ATTSCap.Transfer;
							break;
						case enumCallStates.CS_ONHOLD:
							// A held call can be picked up if the call itself carries the pickup
							// flag or its transfer modes include hold.
							if ( ( fs & enumCallStateFlags.CSC_PICKUP ) != 0 ) caps |= ATTSCap.Pickup;
							else if ( ( fsT & enumTransferModes.TRANSFER_HOLD ) != 0 ) caps |= ATTSCap.Pickup;
							if ( ( ( fs & ( enumCallStateFlags.CSA_CONSULTATION | enumCallStateFlags.CSA_CONSULTED ) ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONFERENCE ) != 0 ) ) caps |= ATTSCap.Conference;
							if ( ( ( fs & enumCallStateFlags.CSA_CONSULTATION ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONSULTATION ) != 0 ) ) caps |= ATTSCap.Transfer;
							break;
						case enumCallStates.CS_SIGNALLING:
							if ( ( fs & enumCallStateFlags.CSC_PICKUP ) != 0 ) caps |= ATTSCap.Pickup;
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Reject;
							if ( ( fsT & enumTransferModes.TRANSFER_REDIRECT ) != 0 ) caps |= ATTSCap.Redirect;
							break;
						case enumCallStates.QueueActive:
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Drop;
							if ( ( call.CompleteModes & enumCompleteModes.COMPLETE_BUSY_CALLBACK ) != 0 ) caps |= ATTSCap.RequestCallbackOnBusy;
							break;
						case enumCallStates.CS_DIALTONE:
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Drop;
							if ( ( fs & enumCallStateFlags.CSC_COMPLETE ) != 0 ) caps |= ATTSCap.Dial;
							break;
						case enumCallStates.CS_IDLED:
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Drop;
							if ( ( ( fs & enumCallStateFlags.CSA_INCALL ) != 0 ) && ( ( fsT & enumTransferModes.TRANSFER_CONSULTATION ) != 0 ) ) caps |= ATTSCap.Transfer;
							break;
						default:
							if ( ( fs & enumCallStateFlags.CSA_OUTCALL ) != 0 ) caps |= ATTSCap.Drop;
							break;
					}
				}
			}
			return caps;
		}

		#region ITelephonySimple Members

		void ITelephonySimple.SetLicenseKey( string a_key, string a_interface, bool a_internal )
		{
			// not supported here
		}

		/// <summary>
		/// Packet layout: [version, count, 4, then id, address, ownership, parent per line]. For
		/// example, two lines give [2, 2, 4, id1, addr1, 1, parent1, id2, addr2, 8, parent2]. The
		/// count is written again after the loop, because only lines with an active entry are
		/// emitted.
		/// </summary>
		ArrayList ITelephonySimple.GetLines( int a_mask )
		{
			try
			{
				VerifyConnection();
				List<IATTVirtualLine> lines = ATTSFindLines( m_connection, (ATTSLineType)a_mask );
				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				alist.Add( lines.Count );
				alist.Add( 1 + 3 ); // size of entry
				int n = 0;
				foreach ( IATTVirtualLine vline in lines )
				{
					ATTLineInfoList infos = vline.ActiveLines;
					if ( infos.Count != 0 )
					{
						++n;
						alist.Add( ATTSBuildLineID( vline, infos[0] ) );
						ATTSAppendLineInfoData( vline, infos[0], alist );
					}
				}
				alist[1] = n;
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Opens the line as a side effect, because FindLine is asked to open it. Any failure
		/// reports false.
		/// </summary>
		bool ITelephonySimple.IsOpen( string a_lineID )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, true );
				return line.IsOpen;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// If there is a connected, unconferenced call, it adds a conference party when that call
		/// is consulted and starts a consultation otherwise. Failing that, it dials into a call
		/// sitting at dial tone and returns that call's ID. Otherwise it places a new call under a
		/// freshly generated GUID.
		/// </summary>
		string ITelephonySimple.Dial( string a_lineID, string a_dialNumber, string a_options )
		{
			try
			{
				ATGuid guid = ATGuid.NewGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true );
				if ( calls.Count > 0 )
				{
					if ( ( calls[0].Flags & enumCallStateFlags.CSA_CONSULTED ) != 0 ) calls[0].TransferConferenceAddNew( guid, new ATTCallNumber( a_dialNumber ), null, false );
					else calls[0].TransferConsultationSetup( guid, new ATTCallNumber( a_dialNumber ), null );
				}
				else
				{
					calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_DIALTONE );
					if ( calls.Count > 0 )
					{
						calls[0].Dial( new ATTCallNumber( a_dialNumber ) );
						guid = calls[0].Guid;
					}
					else line.MakeCall( guid, new ATTCallNumber( a_dialNumber ), null );
				}
				return guid.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.PredictiveDial( string a_lineID, string a_dialNumberA, string a_dialNumberB, string a_options )
		{
			try
			{
				ATGuid guid = ATGuid.NewGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// Refused with the invalid-state message when line.Count is above zero.
				if ( line.Count > 0 ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );
				line.MakePredictiveCall( guid, new ATTCallNumber( a_dialNumberA ), new ATTCallNumber( a_dialNumberB ), null );
				return guid.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.AssistedDial( string a_lineID, string a_dialNumberA, string a_dialNumberB, string a_options )
		{
			try
			{
				ATGuid guid = ATGuid.NewGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// The same precondition as PredictiveDial applies before the assisted call is
				// placed.
				if ( line.Count > 0 ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );
				line.MakeAssistedCall( guid, new ATTCallNumber( a_dialNumberA ), new ATTCallNumber( a_dialNumberB ), null );
				return guid.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Returns the ID of the call chosen for the drop. That is the chosen call's ID even when a
		/// held call is picked up instead of the chosen call being dropped.
		/// </summary>
		string ITelephonySimple.Drop( string a_lineID, string a_callID, string a_options )
		{
			try
			{
				ATGuid callDropped = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				IATTCall call = FindCallID( line, a_callID );
				ATTCallList calls;
				if ( call == null ) // when no call ID is given we drop the newest dialing, active, queued or disconnected call
				{
					calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_DIALTONE | enumCallStates.CS_IDLED | enumCallStates.CS_CONNECTED | enumCallStates.QueueActive );
					if ( calls.Count > 0 ) call = calls[0];
				}
				if ( call != null )
				{
					// Applies to an explicit call ID as well, so a held or ringing call named by
					// ID is refused with the invalid-state message.
					if ( 0 == ( call.State & ( enumCallStates.CS_DIALTONE | enumCallStates.CS_IDLED | enumCallStates.CS_CONNECTED | enumCallStates.QueueActive | enumCallStates.CS_CONNECTED ) ) ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );
					callDropped = call.Guid;
					if ( ( call.Flags & ( enumCallStateFlags.CSA_CONSULTED | (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD) ) ) != 0 ) call.Drop();
					else if ( ( ( call.Flags & enumCallStateFlags.CSA_INCALL ) != 0 ) || ( call.State == enumCallStates.CS_DIALTONE ) ) // when inbound call is active and a held call is available: pickup this
					{
						calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_ONHOLD );
						// With several held calls, the choice narrows to consultation or consulted
						// ones before the first is picked up.
						if ( calls.Count > 1 ) calls = calls.Filter( enumCallStateFlags.CSA_CONSULTATION | enumCallStateFlags.CSA_CONSULTED, true );
						if ( calls.Count > 0 ) calls[0].Pickup();
						else call.Drop();
					}
					else call.Drop();
				}
				else
				{
					// Reached only when no call matched the first filter. It drops the first call
					// of a second filter over the same sorted list, or reports that no call was
					// found.
					calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( 0, enumCallStates.CS_IDLE | enumCallStates.CS_SIGNALLING | enumCallStates.CS_ONHOLD | enumCallStates.CS_CONNECTED );
					if ( calls.Count > 0 )
					{
						callDropped = calls[0].Guid;
						calls[0].Drop();
					}
					else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				}
				return callDropped.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.Hold( string a_lineID, string a_options )
		{
			try
			{
				ATGuid callHeld = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// The call put on hold is the first of these, and its ID is returned.
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true ); // all unconferenced active calls in decreasing chronological order
				if ( calls.Count > 0 )
				{
					callHeld = calls[0].Guid;
					calls[0].TransferHold();
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callHeld.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.Reject( string a_lineID, string a_options )
		{
			try
			{
				ATGuid callRejected = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// Rejecting drops the first signalling call in this sort order.
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_SIGNALLING );
				if ( calls.Count > 0 )
				{
					callRejected = calls[0].Guid;
					calls[0].Drop();
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callRejected.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.RequestCallbackOnBusy( string a_lineID, string a_options )
		{
			try
			{
				ATGuid callHeld = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// A busy callback is requested on the first queued call, and that call's ID is
				// returned.
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.QueueActive );
				if ( calls.Count > 0 )
				{
					callHeld = calls[0].Guid;
					calls[0].Complete( enumCompleteModes.COMPLETE_BUSY_CALLBACK );
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callHeld.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// For example, with held consultation call A and exactly one connected call B, a fresh
		/// GUID is generated and A sets up a conference with B, and that GUID is returned. If A is
		/// consulted, it is connected into the existing conference instead and A's ID is returned.
		/// </summary>
		string ITelephonySimple.Conference( string a_lineID, string a_callIDHeld, string a_options )
		{
			try
			{
				ATGuid callID = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );

				IATTCall call1 = FindCallID( line, a_callIDHeld );
				ATTCallList calls;
				if ( call1 == null )
				{
					calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_ONHOLD ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true ); // all unconferenced held calls in decreasing chronological order
					if ( calls.Count > 0 ) call1 = calls[0];
				}
				if ( call1 == null ) throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				if ( call1.State != enumCallStates.CS_ONHOLD ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );

				// When the held call belongs to a conference, the first call of that conference is
				// used in its place.
				if ( ( call1.Flags & (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD) ) != 0 )
				{
					calls = call1.ConferenceCalls();
					if ( calls.Count == 0 ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );
					call1 = calls[0];
				}

				calls = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED );
				if ( calls.Count == 1 ) // when only one active call is available: conference with this
				{
					if ( ( call1.Flags & enumCallStateFlags.CSA_CONSULTED ) != 0 )
					{
						callID = call1.Guid;
						call1.TransferConferenceConnect( calls[0] );
					}
					else
					{
						callID = ATGuid.NewGuid();
						call1.TransferConferenceSetup( callID, calls[0] );
					}
				}
				else if ( ( call1.Flags & enumCallStateFlags.CSA_CONSULTED ) != 0 )
				{
					callID = call1.Guid;
					call1.Pickup();
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callID.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.Pickup( string a_lineID, string a_callID, string a_options )
		{
			try
			{
				ATGuid callPicked = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				IATTCall call = FindCallID( line, a_callID );
				ATTCallList calls;
				// An existing comment notes the ringing call chosen here. If there is none, the
				// next block looks for a held call.
				if ( call == null ) // when no call ID is given we pickup the call with the longest time in pickup state
				{
					calls = line.Calls( enumSortMode.SORTEMODE_TIME, true ).Filter( enumCallStates.CS_SIGNALLING );
					if ( calls.Count > 0 ) call = calls[0];
				}
				if ( call == null ) // when no call ID is given we pickup the call with the most recent transfer request, which has not been conferenced
				{
					calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_ONHOLD ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true );
					if ( calls.Count > 0 ) call = calls[0];
				}
				if ( call == null ) throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				if ( 0 == ( call.State & ( enumCallStates.CS_ONHOLD | enumCallStates.CS_SIGNALLING ) ) ) throw new ATTCallException( ResX.Ids_Ex_call_InvalidStateObj );

				callPicked = call.Guid;
				if ( call.State == enumCallStates.CS_SIGNALLING ) call.Pickup();
				else
				{
					// If an unconferenced call is active, it and the held call swap, so the active
					// one goes on hold. Otherwise the held call is picked up directly.
					calls = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true );
					if ( calls.Count > 0 ) calls[0].TransferSwapHold( call );
					else call.Pickup();
				}
				return callPicked.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Needs a held, unconferenced consultation call and a connected incoming call. It returns
		/// [incoming call ID, held call ID] and completes the consultation transfer from the held
		/// call. If either call is missing, it throws before returning.
		/// </summary>
		string[] ITelephonySimple.Transfer( string a_lineID, string a_options )
		{
			try
			{
				string[] callIDs = { "", "" };
				IATTLine line = FindLine( a_lineID, null, true );
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_TIME | enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_ONHOLD ).Filter( enumCallStateFlags.CSA_CONSULTATION, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true );
				ATTCallList calls2 = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED ).Filter( enumCallStateFlags.CSA_INCALL, true );
				if ( ( calls.Count > 0 ) && ( calls2.Count > 0 ) )
				{
					callIDs[0] = calls2[0].Guid.ToString();
					callIDs[1] = calls[0].Guid.ToString();
					calls[0].TransferConsultationComplete( calls2[0] );
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callIDs;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.BlindTransfer( string a_lineID, string a_dialNumber, string a_options )
		{
			try
			{
				ATGuid callBlindTransfer = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// The first of these calls is transferred blindly to a_dialNumber, and its ID is
				// returned.
				ATTCallList calls = line.Calls( (enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED), true ).Filter( enumCallStates.CS_CONNECTED ).Filter( 0, (enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD), true ); // all unconferenced active calls in decreasing chronological order
				if ( calls.Count > 0 )
				{
					callBlindTransfer = calls[0].Guid;
					calls[0].TransferBlind( new ATTCallNumber( a_dialNumber ), null );
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callBlindTransfer.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.Redirect( string a_lineID, string a_dialNumber, string a_options )
		{
			try
			{
				ATGuid callRedirect = ATGuid.EmptyGuid();
				IATTLine line = FindLine( a_lineID, null, true );
				// The first signalling call in time order is redirected, and its ID is returned.
				ATTCallList calls = line.Calls( enumSortMode.SORTEMODE_TIME, true ).Filter( enumCallStates.CS_SIGNALLING );
				if ( calls.Count > 0 )
				{
					callRedirect = calls[0].Guid;
					calls[0].TransferRedirect( new ATTCallNumber( a_dialNumber ), (ATTMakeCallParams)null );
				}
				else throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );
				return callRedirect.ToString();
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Reads the packet [version, ATTSForward flags, number or null]. Note that FindLine opens
		/// the line before the version check runs.
		/// </summary>
		void ITelephonySimple.SetForwardStatus( string a_lineID, ArrayList a_data, string a_options )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, true );
				ATTSVerifyDataVersion( a_data );
				ATTSForward attsFwdType = (ATTSForward)a_data[1];
				string attsNumber = "";
				if ( a_data[2] != null ) attsNumber = (string)a_data[2];

				// For example, if Forward and Busy are both present but Busy is read-only, this
				// mask is Forward alone, and a request containing Busy throws below.
				enumFeatures features = line.Features & ~line.FeaturesReadonly & ( enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY ); // only editable features

				ATTForwardDataList attfwdl = new ATTForwardDataList();

				if ( ( attsFwdType & ATTSForward.Busy ) != 0 )
				{
					if ( ( features & enumFeatures.FEATURE_BUSY ) == 0 ) throw new ATTCltException(); // not editable
					ATTForwardData attfwd = new ATTForwardData( enumFeatures.FEATURE_BUSY, enumFeatureStates.FEATURESTATE_ON );
					attfwdl.Add( attfwd );
				}
				if ( ( attsFwdType & ( ATTSForward.FwdExt | ATTSForward.FwdInt | ATTSForward.FwdBoth ) ) != 0 )
				{
					if ( ( features & enumFeatures.FEATURE_FORWARD ) == 0 ) throw new ATTCltException(); // not editable
					ATTForwardData attfwd = new ATTForwardData( enumFeatures.FEATURE_FORWARD, enumFeatureStates.FEATURESTATE_ON );
					attfwd.ForwardNumber = new ATTCallNumber( attsNumber );
					attfwd.Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
					attfwd.Flags = 0;
					// FwdBoth, or FwdExt together with FwdInt, sets both flags. For example,
					// FwdExt alone gives only the external flag. The line must support the
					// unconditional mode or the chosen flags.
					if ( ( ( attsFwdType & ATTSForward.FwdBoth ) != 0 ) || ( ( attsFwdType & ( ATTSForward.FwdExt | ATTSForward.FwdInt ) ) == ( ATTSForward.FwdExt | ATTSForward.FwdInt ) ) ) attfwd.Flags = enumFeatureForwardFlags.FWDFLAG_EXTERNAL | enumFeatureForwardFlags.FWDFLAG_INTERNAL;
					else if ( ( attsFwdType & ATTSForward.FwdExt ) != 0 ) attfwd.Flags = enumFeatureForwardFlags.FWDFLAG_EXTERNAL;
					else if ( ( attsFwdType & ATTSForward.FwdInt ) != 0 ) attfwd.Flags = enumFeatureForwardFlags.FWDFLAG_INTERNAL;
					if ( ( line.FeatureForwardFlags & ( attfwd.Mode | attfwd.Flags ) ) == 0 ) throw new ATTCltException(); // combination not supported
					attfwdl.Add( attfwd );
				}
				// The full editable mask is sent together with only the requested entries.
				line.SetFeatureForwardAsync( features, attfwdl, 0 );
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Reply layout: [version, ATTSForward flags as int, number or null]. Only the first active
		/// forward entry sets the number and direction, and an active forward with neither flag is
		/// reported as FwdBoth.
		/// </summary>
		ArrayList ITelephonySimple.GetForwardStatus( string a_lineID )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, true );
				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				enumFeatures features = line.Features & ( enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY ); // only possible and active features
				ATTForwardDataList attfwdl = line.GetFeatureForward( enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY );
				ATTSForward attsFwd = ATTSForward.Off;
				string attsNumber = null;
				foreach ( ATTForwardData attfwd in attfwdl ) switch ( attfwd.Type )
					{
						case enumFeatures.FEATURE_FORWARD:
							if ( ( attsNumber == null ) && ( attfwd.State == enumFeatureStates.FEATURESTATE_ON ) )
							{
								attsNumber = attfwd.ForwardNumber.GetCallNumber();
								if ( ( attfwd.Flags & enumFeatureForwardFlags.FWDFLAG_EXTERNAL ) != 0 && ( attfwd.Flags & enumFeatureForwardFlags.FWDFLAG_INTERNAL ) != 0 ) attsFwd |= ATTSForward.FwdBoth;
								else if ( ( attfwd.Flags & enumFeatureForwardFlags.FWDFLAG_EXTERNAL ) != 0 ) attsFwd |= ATTSForward.FwdExt;
								else if ( ( attfwd.Flags & enumFeatureForwardFlags.FWDFLAG_INTERNAL ) != 0 ) attsFwd |= ATTSForward.FwdInt;
								else attsFwd |= ATTSForward.FwdBoth;
							}
							break;
						case enumFeatures.FEATURE_BUSY:
							if ( ( attfwd.State == enumFeatureStates.FEATURESTATE_ON ) ) attsFwd |= ATTSForward.Busy;
							break;
					}
				alist.Add( (int)attsFwd );
				alist.Add( attsNumber );
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Looks up the line without opening it. If it is not open afterwards, any cached line and
		/// its subscriptions are released again, so asking for info alone leaves nothing hooked.
		/// Reply layout: [version, address, ownership, parent].
		/// </summary>
		ArrayList ITelephonySimple.GetLineInfo( string a_lineID )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, false );
				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				ATTSAppendLineInfoData( line.VirtualLine, line.Info, alist );
				try
				{
					if ( !line.IsOpen ) CloseLine();
				}
				catch
				{
				}
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Opens the line if needed, but ignores the result of waiting for service status. Reply
		/// layout: [version, address, state|flags, caps, forward capabilities].
		/// </summary>
		ArrayList ITelephonySimple.GetLineStatus( string a_lineID )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, false );
				if ( !line.IsOpen )
				{
					line.Open();
					line.WaitServiceStatus( null );
				}
				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				alist.Add( line.Address );
				// Only bits 4 to 19 of Flags are merged into State. For example, Flags 0x00100013
				// contributes 0x10.
				alist.Add( (int)line.State | ( (int)line.Flags & 0x000FFFF0 ) );
				ATTSForward attsFwdSigs = ATTSForward.Off;
				if ( line.IsInService )
				{
					enumFeatures editableFeatures = line.Features & ~line.FeaturesReadonly;
					if ( ( editableFeatures & enumFeatures.FEATURE_BUSY ) != 0 ) attsFwdSigs |= ATTSForward.Busy;
					// FwdBoth is reported whenever forwarding is editable, and FwdInt or FwdExt
					// are added according to the forward flags the line supports.
					if ( ( editableFeatures & enumFeatures.FEATURE_FORWARD ) != 0 )
					{
						attsFwdSigs |= ATTSForward.FwdBoth;
						if ( ( line.FeatureForwardFlags & enumFeatureForwardFlags.FWDFLAG_INTERNAL ) != 0 ) attsFwdSigs |= ATTSForward.FwdInt;
						if ( ( line.FeatureForwardFlags & enumFeatureForwardFlags.FWDFLAG_EXTERNAL ) != 0 ) attsFwdSigs |= ATTSForward.FwdExt;
					}
				}
				alist.Add( (int)FindATTSCaps( line, null ) );
				alist.Add( (int)attsFwdSigs );
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		/// <summary>
		/// Reply layout: [version, call ID, state, flags masked to their low 20 bits, caps, line
		/// number, partner number, partner name, Flags2]. That is eight fields after the version.
		/// </summary>
		ArrayList ITelephonySimple.GetCallStatus( string a_lineID, string a_callID )
		{
			try
			{
				IATTLine line = FindLine( a_lineID, null, true );
				IATTCall call = FindCallID( line, a_callID );

				ATTCallList calls;
				if ( call == null ) // take the newest call
				{
					calls = line.Calls( enumSortMode.SORTEMODE_TIME, true );
					if ( calls.Count > 0 ) call = calls[0];
				}
				if ( call == null ) throw new ATTCallException( ResX.Ids_Ex_call_NoCallFoundObj );

				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				alist.Add( call.Guid.ToString() );
				alist.Add( (int)call.State );
				alist.Add( (int)call.Flags & 0x000FFFFF );
				alist.Add( (int)FindATTSCaps( line, call ) );
				alist.Add( call.CallNumber( enumCallNumbers.CN_LINE ).GetCallNumber() );
				ATTCallParty party = call.CallParty( enumCallNumbers.CN_PARTNER );
				alist.Add( party.Number.GetCallNumber() );
				alist.Add( party.Name );
				alist.Add( (int)call.Flags2 );
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		ArrayList ITelephonySimple.GetCallStatusList( string a_lineID )
		{
			try
			{
				const int numFixedEntries = 3;
				IATTLine line = FindLine( a_lineID, null, true );
				ATTCallList calls = line.Calls( enumSortMode.SORTEMODE_TIME, true );

				ArrayList alist = new ArrayList();
				alist.Add( m_dataVersion );
				alist.Add( calls.Count );
				// Entry size is 8, matching the eight fields GetCallStatus puts after its version.
				alist.Add( numFixedEntries + 5 );
				foreach ( IATTCall call in calls )
				{
					alist.Add( call.Guid.ToString() );
					alist.Add( (int)call.State );
					alist.Add( (int)call.Flags & 0x000FFFFF );
					alist.Add( (int)FindATTSCaps( line, call ) );
					alist.Add( call.CallNumber( enumCallNumbers.CN_LINE ).GetCallNumber() );
					ATTCallParty party = call.CallParty( enumCallNumbers.CN_PARTNER );
					alist.Add( party.Number.GetCallNumber() );
					alist.Add( party.Name );
					alist.Add( (int)call.Flags2 );
				}
				return alist;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}

		string ITelephonySimple.GetDialParam( string a_lineID )
		{
			try
			{
				// Expects the line to be an IntLine, and returns its dial parameters in their
				// string-stream form for remote callers.
				IntLine line = FindLine( a_lineID, null, true ) as IntLine;
				return line.CnoService.StringStream;
			}
			catch ( Exception ex )
			{
				throw ConvertToClientException( ex );
			}
		}
		#endregion

		// protected object client API -----------------------------------------

		private ITelephonySimple GetTelephonySimple( bool a_bThrow )
		{
			// In events mode this object serves itself. Otherwise the wrapper is created once and
			// reused until Shutdown disposes it.
			if ( m_enableEvents ) return this;
			if ( m_service == null )
			{
				try
				{
					// Set before creation, so the first connected use of a new wrapper sends the
					// license key.
					m_updateLic = true;
					m_service = ATContractWrapper<ITelephonySimple>.Create( m_unity );
					m_service.OnConnected += m_service_OnConnected;
				}
				catch
				{
					if ( a_bThrow ) throw;
				}
			}
			// Every caller in this class passes true, so a missing or disconnected service throws
			// the remoting-failed error here.
			if ( a_bThrow )
			{
				if ( m_service == null || !m_service.IsConnected )
					throw new ATTCltException( ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj( "ITelephonySimple" ) );
			}
			if ( m_service == null ) return null;
			// The key is sent at most once per connection. A failure leaves the flag set, so the
			// next call tries again.
			if ( m_updateLic && m_service.IsConnected )
			{
				try
				{
					m_service.Interface.SetLicenseKey( ATTLicense.GetKey( m_lic ), ATTLicense.GetInterface( m_lic ), ATTLicense.GetInternal( m_lic ) );
					m_updateLic = false;
				}
				catch
				{
					if ( a_bThrow ) throw;
				}
			}
			return m_service.Interface;
		}

		/// <summary>
		/// Every packet carries version 2 in slot 0. A mismatch throws InvalidOperationException,
		/// and a slot 0 that is not a boxed int fails the cast.
		/// </summary>
		public static int ATTSVerifyDataVersion( ArrayList a_data )
		{
			if ( (int)a_data[0] != m_dataVersion ) throw new InvalidOperationException( "IATTSimple receives invalid data" );
			return m_dataVersion;
		}

		/// <summary>
		/// These events are raised only in events mode, from the Evt handlers below, and each raise
		/// swallows exceptions from subscribers.
		/// </summary>
		public event ATTSOnForwardStatusChangeEventHandler OnForwardStatusChange;
		public event ATTSOnLineStatusChangeEventHandler OnLineStatusChange;
		public event ATTSOnCallStatusNewEventHandler OnCallStatusNew;
		public event ATTSOnCallStatusChangeEventHandler OnCallStatusChange;
		public event ATTSOnCallNewFailedEventHandler OnCallNewFailed;
		public event ATTSOnCallErrorEventHandler OnCallError;
		public event ATTSOnLineErrorEventHandler OnLineError;

		#region IATTSimple Members

		bool IATTSimple.EventsEnabled
		{
			get
			{
				return m_enableEvents;
			}
		}

		/// <summary>
		/// Each step has its own swallowing try, so Shutdown still runs when closing the line
		/// fails.
		/// </summary>
		void IATTSimple.Close()
		{
			try
			{
				CloseLine();
			}
			catch
			{
			}
			try
			{
				Shutdown();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Any failure, including a missing remote service, reads as false.
		/// </summary>
		bool IATTSimple.IsOpen
		{
			get
			{
				try
				{
					return GetTelephonySimple( true ).IsOpen( m_lineID );
				}
				catch
				{
				}
				return false;
			}
		}

		string IATTSimple.Dial( string a_dialNumber )
		{
			return GetTelephonySimple( true ).Dial( m_lineID, a_dialNumber, null );
		}

		string IATTSimple.PredictiveDial( string a_dialNumberA, string a_dialNumberB )
		{
			return GetTelephonySimple( true ).PredictiveDial( m_lineID, a_dialNumberA, a_dialNumberB, null );
		}

		string IATTSimple.AssistedDial( string a_dialNumberA, string a_dialNumberB )
		{
			return GetTelephonySimple( true ).AssistedDial( m_lineID, a_dialNumberA, a_dialNumberB, null );
		}

		string IATTSimple.Drop( string a_callID )
		{
			return GetTelephonySimple( true ).Drop( m_lineID, a_callID, null );
		}

		string IATTSimple.Hold()
		{
			return GetTelephonySimple( true ).Hold( m_lineID, null );
		}

		string IATTSimple.Reject()
		{
			return GetTelephonySimple( true ).Reject( m_lineID, null );
		}

		string IATTSimple.RequestCallbackOnBusy()
		{
			return GetTelephonySimple( true ).RequestCallbackOnBusy( m_lineID, null );
		}

		string IATTSimple.Conference( string a_callIDHeld )
		{
			return GetTelephonySimple( true ).Conference( m_lineID, a_callIDHeld, null );
		}

		string IATTSimple.Pickup( string a_callID )
		{
			return GetTelephonySimple( true ).Pickup( m_lineID, a_callID, null );
		}

		string[] IATTSimple.Transfer()
		{
			return GetTelephonySimple( true ).Transfer( m_lineID, null );
		}

		string IATTSimple.BlindTransfer( string a_dialNumber )
		{
			return GetTelephonySimple( true ).BlindTransfer( m_lineID, a_dialNumber, null );
		}

		string IATTSimple.Redirect( string a_dialNumber )
		{
			return GetTelephonySimple( true ).Redirect( m_lineID, a_dialNumber, null );
		}

		/// <summary>
		/// Builds the same three-slot packet that ITelephonySimple.SetForwardStatus reads back.
		/// </summary>
		void IATTSimple.SetForwardStatus( ATTSForward a_fwdType, string a_dialNumber )
		{
			ArrayList alist = new ArrayList();
			alist.Add( m_dataVersion );
			alist.Add( (int)a_fwdType );
			alist.Add( a_dialNumber );
			GetTelephonySimple( true ).SetForwardStatus( m_lineID, alist, null );
		}

		ATTSForwardStatus IATTSimple.GetForwardStatus()
		{
			return new ATTSForwardStatus( GetTelephonySimple( true ).GetForwardStatus( m_lineID ) );
		}

		/// <summary>
		/// Holds the cached line info. CloseLine clears it.
		/// </summary>
		internal ATTSLineInfo LineInfo
		{
			get
			{
				return m_lineInfo;
			}
			set
			{
				m_lineInfo = value;
			}
		}

		ATTSLineInfo IATTSimple.GetLineInfo()
		{
			// A local copy is read once, so a concurrent CloseLine clearing the field cannot turn
			// the checked value into null.
			ATTSLineInfo info = m_lineInfo;
			if ( info != null )
				return info;
			info = new ATTSLineInfo( GetTelephonySimple( true ).GetLineInfo( m_lineID ), 0 );
			m_lineInfo = info;
			return info;
		}

		ATTSLineStatus IATTSimple.GetLineStatus()
		{
			return new ATTSLineStatus( GetTelephonySimple( true ).GetLineStatus( m_lineID ) );
		}

		ATTSCallStatus IATTSimple.GetCallStatus( string a_callID )
		{
			return new ATTSCallStatus( GetTelephonySimple( true ).GetCallStatus( m_lineID, a_callID ), 0 );
		}

		ArrayList IATTSimple.GetCallStatusList()
		{
			ArrayList alist = GetTelephonySimple( true ).GetCallStatusList( m_lineID );
			ATTSVerifyDataVersion( alist );
			ArrayList calls = new ArrayList();
			// Entries start at index 3 and are eight slots wide, and each offset passed is the
			// slot just before an entry. For example, n=0 passes 2 and n=1 passes 10, one before
			// index 11, matching offset 0 for the single-call packet.
			for ( int n = 0; n < (int)alist[1]; n++ ) calls.Add( new ATTSCallStatus( alist, 2 + n * (int)alist[2] ) );
			return calls;
		}

		ATTSNumberConverter IATTSimple.GetNumberConverter()
		{
			// The remote path instead rebuilds the converter from the string GetDialParam returns.
			if ( m_enableEvents ) // local instance => we can create a NumberConverter here locally
			{
				IntLine line = FindLine( m_lineID, null, false ) as IntLine;
				return new ATTSNumberConverter( line.CnoService );
			}
			return new ATTSNumberConverter( GetTelephonySimple( true ).GetDialParam( m_lineID ) );
		}

		object IATTSimple.Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				m_tag = value;
			}
		}
		#endregion

		#region ITelephony object Events
		private void EvtOnDisconnect( IATTConnection a_connection, enumServiceChangeReason a_nServiceChangeReason )
		{
			CloseLine( null, "OnDisconnect" ); // to force gain of the line once the connection is reestablished
		}

		private void EvtOnConnect( IATTConnection a_connection )
		{
			// The returned line is not used, and an exception from FindLine is not caught here.
			IATTLine line = FindLine( m_lineID, null, true ); // reestablish any automatic line reopens
		}

		private  void EvtOnLineAdd( IATTVirtualLine a_virtualLine, IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason )
		{
			// Any line addition triggers a lookup. When a line is already cached, that lookup just
			// returns it.
			IATTLine line = FindLine( m_lineID, null, true ); // reestablish any reopens
		}

		private void EvtOnLineRemove( IATTVirtualLine a_virtualLine, IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason )
		{
			// Only the removal of the cached line closes it and raises OnLineError.
			CloseLine( a_line, "OnLineRemove" );
		}

		private void EvtOnVirtualLineDeinit( IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason )
		{
			CloseLine( null, "OnVirtualLineDeinit" );
		}

		/// <summary>
		/// Call-change and call-error handlers are attached per call and removed again in
		/// EvtOnCallChange once the call is idle.
		/// </summary>
		private void EvtOnCallNew( IATTLine a_line, IATTCall a_call )
		{
			if ( m_enableEvents )
			{
				a_call.OnCallChange += new ATTOnCallChangeEventHandler( EvtOnCallChange );
				a_call.OnCallError += new ATTOnCallErrorEventHandler( EvtOnCallError );
				try
				{
					if ( OnCallStatusNew != null ) OnCallStatusNew( this, ( this as IATTSimple ).GetCallStatus( a_call.Guid.ToString() ) );
				}
				catch
				{
				}
			}
		}

		private void EvtOnCallNewFailed( IATTLine a_line, System.Collections.ArrayList a_guids, enumTelErrors a_nError, string a_sText )
		{
			if ( m_enableEvents )
			{
				// One OnCallNewFailed is raised for each GUID. A throwing subscriber is swallowed,
				// so the remaining GUIDs are still reported.
				foreach ( ATGuid g in a_guids )
				{
					try
					{
						if ( OnCallNewFailed != null ) OnCallNewFailed( this, g.ToString(), a_sText );
					}
					catch
					{
					}
				}
			}
		}

		private void EvtOnLineClose( IATTLine a_line, enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nServiceChangeReason )
		{
			CloseLine( a_line, "OnLineClose" );
		}

		private void EvtOnPBXLineChange( IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason, ref bool a_bAutoReopen )
		{
			// Automatic reopening after a PBX line change is allowed only for event-enabled
			// instances.
			a_bAutoReopen = m_enableEvents;
		}

		private void EvtOnLineChange( IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures )
		{
			if ( m_enableEvents )
			{
				// Line status is republished on state, activity or attribute changes. Forward
				// status is republished when the forward or busy features change.
				if ( ( a_nLineChange & ( enumLineChange.LC_STATE | enumLineChange.ActivityFlag | enumLineChange.LC_ATTRIBUTES ) ) != 0 )
				{
					try
					{
						if ( OnLineStatusChange != null ) OnLineStatusChange( this, ( this as IATTSimple ).GetLineStatus() );
					}
					catch
					{
					}
				}
				if ( ( a_nChangedFeatures & ( enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY ) ) != 0 )
				{
					try
					{
						if ( OnForwardStatusChange != null ) OnForwardStatusChange( this, ( this as IATTSimple ).GetForwardStatus() );
					}
					catch
					{
					}
				}
			}
		}

		private void EvtOnCallChange( IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos )
		{
			if ( m_enableEvents )
			{
				if ( ( a_nCallChange & ( enumCallChange.CC_STATE | enumCallChange.CC_ATTRIBUTES | enumCallChange.CC_CN_LINE | enumCallChange.CC_CN_PARTNER | enumCallChange.NewRedirectingPartyFlag | enumCallChange.NewOriginalCalledPartyFlag | enumCallChange.NewRedirectionPartyFlag ) ) != 0
				     || ( ( a_nChangedInfos & ( enumCallInfo.CALLINFO_LINE_NAME | enumCallInfo.CALLINFO_LINE_NAME | enumCallInfo.CALLINFO_LINE_NAME | enumCallInfo.CALLINFO_LINE_NAME | enumCallInfo.CALLINFO_LINE_NAME | enumCallInfo.CALLINFO_PARTNER_NAME | enumCallInfo.CALLINFO_PARTNER_NAME | enumCallInfo.CALLINFO_PARTNER_NAME | enumCallInfo.CALLINFO_PARTNER_NAME | enumCallInfo.CALLINFO_PARTNER_NAME ) ) != 0 ) )
				{
					try
					{
						if ( OnCallStatusChange != null ) OnCallStatusChange( this, ( this as IATTSimple ).GetCallStatus( a_call.Guid.ToString() ) );
					}
					catch
					{
					}
				}
				// Handlers are removed only after the status report above, so the final idle
				// status is still published.
				if ( ( a_call != null ) && ( a_call.State == enumCallStates.CS_IDLE ) )
				{
					a_call.OnCallChange -= new ATTOnCallChangeEventHandler( EvtOnCallChange );
					a_call.OnCallError -= new ATTOnCallErrorEventHandler( EvtOnCallError );
				}
			}
		}

		private void EvtOnLineError( IATTLine a_line, enumTelErrors a_nError, string a_sText )
		{
			if ( m_enableEvents )
			{
				try
				{
					// Line errors are passed on with their text only, while the error code is
					// dropped.
					if ( OnLineError != null ) OnLineError( this, a_sText );
				}
				catch
				{
				}
			}
		}

		private void EvtOnCallError( IATTCall a_call, enumTelErrors a_nError, string a_sText )
		{
			if ( m_enableEvents )
			{
				try
				{
					// Call errors are reported with the call's ID and text.
					if ( OnCallError != null ) OnCallError( this, a_call.Guid.ToString(), a_sText );
				}
				catch
				{
				}
			}
		}
		#endregion

		// private members -----------------------------------------------------
		private static readonly int m_dataVersion = 2;
		/// <summary>
		/// A null ID makes a local FindLine use the user's parent line.
		/// </summary>
		private readonly string m_lineID;
		private readonly bool m_enableEvents;
		private readonly bool m_sharedConnection;
		private readonly ATTLicense m_lic;
		private ATContractWrapper<ITelephonySimple> m_service;
		private readonly IUnityContainer m_unity;
		/// <summary>
		/// When true, the next GetTelephonySimple on a connected wrapper sends the license key.
		/// </summary>
		private bool m_updateLic = true;
		protected IATTConnection m_connection;
		/// <summary>
		/// Each field initializer boxes its own integer, so the two lock objects are distinct
		/// instances, and each instance gets its own.
		/// </summary>
		protected readonly object m_muxConnection = 1;

		/// <summary>
		/// The line is cached only in events mode. In the other mode it stays null and FindLine
		/// looks the line up on each call.
		/// </summary>
		private IATTLine m_line;
		private readonly object m_muxLine = 1;
		private ATTSLineInfo m_lineInfo;

		private object m_tag;
	}
}

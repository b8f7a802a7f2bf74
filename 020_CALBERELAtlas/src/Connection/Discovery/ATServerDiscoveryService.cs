using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.Discovery
{
	using Log;

	///<summary>
	///	Wrapper für die Server-Suche, aktuelle UDP und AD.
	///</summary>
	public class ATServerDiscoveryService : IATServerDiscoveryUiSupport
	{
		#region Constants

		// Warten auf den Server
		static readonly TimeSpan s_udpWaitTime = TimeSpan.FromSeconds( 30.0 );

		/// <summary>
		/// The values are insert indexes into the task list. The setup task is at 0 and the AD task
		/// is added after it. First gives [udp, setup, ad] and Second gives [setup, udp, ad].
		/// </summary>
		private enum FindUdpServerTaskPosition // Einfügen der UDP-Suche in die Liste der Tasks
		{
			DoNotInclude = -1,
			First = 0,
			Second = 1 // Standard-Position
		}

		#endregion

		#region Private members

		// Lock Objekt
		static readonly object s_sync = new object();

		// UDP Task, einer für alle Aufrufe
		Task<IEnumerable<ATServerDiscoveryResultItem>> m_udpSearchTask;

		/// <summary>
		/// Für den Zugriff auf die VerbindungInformationen
		/// </summary>
		private readonly ATConnectionInformationServiceClientCache m_connectionInfo;

		/// <summary>
		/// Die Contract InterfaceServiceConnection fur die m_connectionInfo
		/// </summary>
		private readonly Type m_contractType;

		#endregion

		#region Constructor

		///<summary>
		///	Standard-Konstruktor.
		///</summary>
		public ATServerDiscoveryService()
			: this( typeof( IATConnectionInformationService ), new ATConnectionInformationServiceClientCache() )
		{
		}

		///<summary>
		///	Konstruktor.
		///</summary>
		public ATServerDiscoveryService( Type a_contractType, ATConnectionInformationServiceClientCache a_connectionInfo )
		{
			m_contractType = a_contractType;
			m_connectionInfo = a_connectionInfo;
		}

		#endregion

		#region Public interface

		///<summary>
		///	Startet die Tasks, um nach Servern zu suchen.
		///	Der Aufrufer muss dann selber warten. Z.B. Task.WaitAll oder kombiniert mit ContinueWith.
		///</summary>
		///<param name="a_mailAddress">E-Mail Adresse die zur Ermittlung gegebenfalls verwendet werden (It's a DUMMY parameter)</param>
		public List<Task<IEnumerable<ATServerDiscoveryResultItem>>> GetFindServerTasks( string a_mailAddress="" )
		{
			// This overload always includes UDP, and a_mailAddress is not used.
			var tasks = this.GetFindServerTasks( FindUdpServerTaskPosition.First );

			return tasks;
		}

		///<summary>
		///	Sucht nach Server Ergebnisse (async).
		///	Find ist als Einzelaufruf und innerhalb von ATAction gedacht.
		///</summary>
		///<param name="a_includeUdpDiscovery">Flag ob UDP (Server Discovery für LAN) berücksichtigt wird</param>
		public async Task<List<string>> FindServerListAsync( bool a_includeUdpDiscovery = true )
		{
			var response = await this.FindServerAsync( a_includeUdpDiscovery ).ContinueWithThreadPool( false );

			// Converts ATServerDiscoveryResultItem[] to List<string>
			var list = response.Select( a_result => ( a_result.OriginalAddress.Host.ToString() ) ).ToList();

			return list;
		}

		///<summary>
		///	Sucht nach Server Ergebnisse (async).
		///	Find ist als Einzelaufruf und innerhalb von ATAction gedacht.
		///</summary>
		///<param name="a_includeUdpDiscovery">Flag ob UDP (Server Discovery für LAN) berücksichtigt wird</param>
		///<param name="a_mailAddress">E-mail Adresse des SW - Anwenders für den die Server gesucht werden sollen</param>
		public Task<ATServerDiscoveryResultItem[]> FindServerAsync( bool a_includeUdpDiscovery = true, string a_mailAddress="" )
		{
			return Task.Run(() => this.FindServer( a_mailAddress, a_includeUdpDiscovery ));
		}

		///<summary>
		///	Sucht nach Server Ergebnisse (sync).
		///	Find ist als Einzelaufruf und innerhalb von ATAction gedacht.
		///</summary>
		///<param name="a_mailAddress">E-Mail Adresse die zur Ermittlung verwendet werden</param>
		///<param name="a_includeUdpDiscovery">Flag ob UDP (Server Discovery für LAN) berücksichtigt wird</param>
		public ATServerDiscoveryResultItem[] FindServer( string a_mailAddress, bool a_includeUdpDiscovery = true )
		{
			var servers = new List<ATServerDiscoveryResultItem>();

			try
			{
				// Without the flag, the UDP search is neither started nor waited for.
				var udpTask = FindUdpServerTaskPosition.DoNotInclude;

				if( a_includeUdpDiscovery )
				{
					udpTask = FindUdpServerTaskPosition.Second;
				}

				var tasks = this.GetFindServerTasks( udpTask ).ToArray();
				var allTasks = (Task[])tasks;

				// If any task faults, WaitAll throws and the outer catch is reached before any
				// result is collected, so the returned array is empty.
				Task.WaitAll( allTasks );

				foreach( var task in tasks )
				{
					try
					{
						// Result rethrows only this task's fault. It is logged, and the results of
						// the other tasks are still collected.
						var result = task.Result;
						servers.AddRange(result);
					}
					catch (Exception a_e)
					{
						AtlasCltLog.Connection.WARNING(a_e);
					}
				}
			}
			catch (Exception a_e)
			{
				AtlasCltLog.Connection.WARNING(a_e);
			}

			// Task order decides which duplicate is kept, because the first item with a given
			// address wins.
			return this.CreateListWithoutDoubleEntries( servers );
		}

		///<summary>
		///	Server Verbindung.
		///</summary>
		public bool CheckServer( string a_servername )
		{
			// Every failure, such as an unparsable name or an unreachable server, is reported as
			// false instead of being thrown.
			try
			{
				var uri = ATServerAddressHelper.CreateUri( a_servername );

				var serverInfo = m_connectionInfo.GetServerData( uri );

				return serverInfo != null;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		private ATServerDiscoveryResultItem[] CreateListWithoutDoubleEntries( IEnumerable<ATServerDiscoveryResultItem> a_servers )
		{
			var dict = new Dictionary<string, ATServerDiscoveryResultItem>();

			foreach( var item in a_servers )
			{
				var key = item.Address.ToLower();

				if( !dict.ContainsKey( key ) )
				{
					dict.Add( key, item );
				}
			}

			return dict.Select( a_pair => a_pair.Value ).ToArray();
		}

		#endregion

		private List<Task<IEnumerable<ATServerDiscoveryResultItem>>> GetFindServerTasks( FindUdpServerTaskPosition a_findUdpServerTaskPosition )
		{
			var taskList = new List<Task<IEnumerable<ATServerDiscoveryResultItem>>>();

			taskList.Add( ATServerDiscoveryServiceBySetup.FindAndGetServersAsync(m_connectionInfo) );

			// When setup restricts discovery to its configured URIs, the AD and UDP searches are
			// skipped entirely, whatever the UDP position says.
			if( ATServerDiscoveryServiceBySetup.UseServerUrIsOnly() )
			{
				return taskList;
			}

			taskList.Add( ATServerDiscoveryServiceByAd.FindAndGetServersAsync(m_connectionInfo) );

			if( a_findUdpServerTaskPosition != FindUdpServerTaskPosition.DoNotInclude )
			{
				// This must run before the Insert below, because it assigns m_udpSearchTask.
				this.StartUdpSearchInTaskIfRequired();

				taskList.Insert((int)a_findUdpServerTaskPosition, m_udpSearchTask );
			}

			return taskList;
		}

		private void StartUdpSearchInTaskIfRequired()
		{
			// The lock lets concurrent callers share one started task. Once the task is set, this
			// instance reuses it for every later call, so later calls get the results of the first
			// UDP search.
			lock( s_sync )
			{
				if( m_udpSearchTask != null )
				{
					return;
				}

				m_udpSearchTask = new Task< IEnumerable< ATServerDiscoveryResultItem > >( () =>
				{
					try
					{
						return ATServerDiscoveryServiceByUdp.FindAndGetUris(m_contractType, m_connectionInfo, s_udpWaitTime);
					}
					catch ( Exception a_e )
					{
						AtlasCltLog.Connection.TRACE( a_e );
						// A failure yields an empty sequence, so the UDP task never faults, and
						// waiting on it never throws because of UDP.
						return new ATServerDiscoveryResultItem[ 0 ];
					}
				} );

				m_udpSearchTask.Start();
			}
		}

	}
}

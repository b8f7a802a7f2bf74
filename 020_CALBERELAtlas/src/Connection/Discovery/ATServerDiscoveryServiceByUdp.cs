using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.Discovery
{
	/// <summary>
	/// Wrapper für den Zugriff auf das Server Discovery Feature (UDP)
	/// </summary>
	public static class ATServerDiscoveryServiceByUdp
	{
		///<summary>Ähnlich wie die Find-Methode, nur mit Task</summary>		
		public static Task<IEnumerable<ATServerDiscoveryResultItem>> FindAndGetUrisAsync(
			Type a_contract, ATConnectionInformationServiceClientCache a_connectionInfo, TimeSpan a_waitTime
			)
		{
			return Task.Run(() => FindAndGetUris(a_contract, a_connectionInfo, a_waitTime));
		}

		///<summary>
		///Findet die Endpunkte der Server über UDP
		///</summary>
		public static IEnumerable<ATServerDiscoveryResultItem> FindAndGetUris(
			Type a_contract, ATConnectionInformationServiceClientCache a_connectionInfo, TimeSpan a_waitTime
			)
		{
			// Es wird nach allen Server gesucht
			try
			{
				// The steps run in this order: discover, reduce to scheme and authority, wrap,
				// then filter. As a result the published-server check runs once per distinct
				// server rather than once per endpoint.
				var addresses = Find( a_contract, a_waitTime );

				var uris = GetUris( addresses );

				var resultItems = GetResultItems( uris );

				resultItems = ATServerDiscoveryFilterHelper.GetOnlyPublishedServers( resultItems, a_connectionInfo );

				return resultItems;
			}
			catch ( Exception a_e )
			{
				AtlasCltLog.Connection.WARNING( a_e );
				// This method never throws. Any failure gives an empty result.
				return new ATServerDiscoveryResultItem[ 0 ];
			}
		}

		/// <summary>
		/// UDP search for servers async
		/// </summary>
		/// <param name="a_contract">contract type</param>
		/// <param name="a_waitTime">Timeout for waiting for server</param>
		public static Task< IEnumerable< EndpointAddress > > FindAsync( Type a_contract, TimeSpan a_waitTime )
		{
			return Task.Run(() => Find(a_contract, a_waitTime));
		}

		/// <summary>
		/// UDP search for servers
		/// </summary>
		/// <param name="a_contract">contract type</param>
		/// <param name="a_waitTime">Timeout for waiting for server</param>
		public static IEnumerable< EndpointAddress > Find( Type a_contract, TimeSpan a_waitTime )
		{
			IEnumerable<EndpointAddress> result;

			try
			{
				var discoveryEndpoint = new UdpDiscoveryEndpoint();

				using( var discoveryClient = new DiscoveryClient( discoveryEndpoint ) )
				{
					// Mit diesem Objekt wird nach dem UDP Server gelauscht.
					var findCriteria = new FindCriteria( a_contract )
					{
						Duration = a_waitTime // Wartezeit, bis das Server Discovery reagiert. Ist der Server schnell, so wird diese Methode direkt verlassen
					};

					// The call blocks for up to Duration while it collects answers, which is 30
					// seconds when called from ATServerDiscoveryService.
					var findResponse = discoveryClient.Find( findCriteria );

					// ToList materialises the addresses before the client is disposed.
					result = findResponse.Endpoints.Select( a_endpoint => a_endpoint.Address ).ToList();
				}
			}
			catch ( Exception a_e )
			{
				AtlasCltLog.Connection.WARNING( a_e );

				result = new List<EndpointAddress>();
			}

			return result;
		}

		private static IEnumerable<Uri> GetUris( IEnumerable<EndpointAddress> a_addresses )
		{
			// BugLog 10579 - Endpoints mit gleichem Schema und gleicher Authority werden durch diese Funktion zusammengeführt
			var dict = new Dictionary<int, Uri>();

			foreach( var address in a_addresses )
			{
				Uri reducedEndpointUri;
				var endpointAddressHashCode = GetEndpointAddressHashCode( address, out reducedEndpointUri );

				if( !dict.ContainsKey( endpointAddressHashCode ) )
				{
					dict.Add( endpointAddressHashCode, reducedEndpointUri );
				}
			}

			return dict.Values;
		}

		private static int GetEndpointAddressHashCode( EndpointAddress a_address, out Uri a_reducedEndpointUri )
		{
			// New approach because of BugLog 10579
			var endpointAddressHashCode = ( a_address.Uri.Scheme + a_address.Uri.Authority ).GetHashCode();

			// Reduce Endpoint to only Scheme and authority
			a_reducedEndpointUri = new Uri( String.Format( "{0}://{1}", a_address.Uri.Scheme, a_address.Uri.Authority ) );

			return endpointAddressHashCode;
		}

		/// <summary>
		/// Parameter: net.tcp://SERVER.MYDOMAIN.EXT
		/// </summary>
		private static IEnumerable<ATServerDiscoveryResultItem> GetResultItems( IEnumerable<Uri> a_uris )
		{
			// ToList gives the published-server filter a fixed list instead of a lazy query.
			return a_uris.Select( a_uri => new ATServerDiscoveryResultItem
			{
				AccessType = ATServerDiscoveryAccessType.Internal,
				OriginalAddress = a_uri,
				Source = ATServerDiscoverySource.Udp,
			} ).ToList();
		}
	}
}

using System;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Contains the configuration for the indexing of the private address books.
	/// </summary>
	[Serializable]
	public class VDPrivateAddressbookIndexConfig
	{
		/// <summary>
		/// Creates a new <seealso cref="VDPrivateAddressbookIndexConfig"/>.
		/// </summary>
		public VDPrivateAddressbookIndexConfig()
		{
			// Each config gets its own schedule with the all-day, every-day, hourly defaults.
			Schedule = new VDIndexSchedule();
			ExpirationPeriod = TimeSpan.FromDays( 30 );	// 30 day default
		}

		/// <summary>
		/// Indicates when the indexing service shall update the local address book cache of VDir.
		/// </summary>
		public VDIndexSchedule Schedule { get; set; }

		/// <summary>
		/// Defines after how much time a private address book entry of VDir shall be removed from
		/// the local address book cache.
		/// </summary>
		public TimeSpan ExpirationPeriod { get; set; }

		/// <summary>
		///  Creates the XML element containing the config values.
		/// </summary>
		/// <returns>XML element.</returns>
		public XElement CreateConfigXml()
		{
			// Returns null when Schedule is null, so callers have to handle a missing element.
			XElement configXml = null;
			if ( Schedule != null )
			{
				configXml = Schedule.CreateConfigXml();
				// The expiration period is appended inside the schedule's own IndexSchedule
				// element, not in a separate wrapper element.
				configXml.Add( new XElement( "ExpirationInterval", ExpirationPeriod.ToString() ) );
			}
			return configXml;
		}

		/// <summary>
		/// Loads the values from the XML element.
		/// </summary>
		/// <param name="a_configXml">Config XML.</param>
		/// <returns>A class of type <see cref="VDPrivateAddressbookIndexConfig"/></returns>
		public static VDPrivateAddressbookIndexConfig CreateFromXml( XElement a_configXml )
		{
			// Looks for IndexSchedule as a child of a_configXml, and for ExpirationInterval as a
			// child of a_configXml or of IndexSchedule.
			// CreateConfigXml puts ExpirationInterval inside IndexSchedule, so the element it
			// returns has to be wrapped in a parent before being passed here.
			VDPrivateAddressbookIndexConfig paIndexConfig = new VDPrivateAddressbookIndexConfig();

			// Schedule
			XElement schedule = a_configXml.Element( "IndexSchedule" );
			if ( schedule != null )
			{
				paIndexConfig.Schedule = VDIndexSchedule.CreateFromXml( schedule );
			}

			// ExpirationPeriod
			XElement expirationInterval = a_configXml.Element( "ExpirationInterval" )
				?? ( schedule != null ? schedule.Element( "ExpirationInterval" ) : null );
			if ( expirationInterval != null )
			{
				// TimeSpan.Parse throws on malformed text; a missing element leaves the 30-day
				// default in place.
				paIndexConfig.ExpirationPeriod = TimeSpan.Parse( expirationInterval.Value );
			}

			return paIndexConfig;
		}
	}
}

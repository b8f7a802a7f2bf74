/*
 * Groups the Graph events of one recurring series under a master id: the series master, its
 * occurrences and its exceptions, which Add sorts into instance state. GetComplexAppointment and
 * CreateComplexAppointment then turn the master into a CalendarSourceAppointment. They attach the
 * converted exceptions and let an IO365GraphDataConverter fill appointment and pattern data. The
 * Graph-backed variants load the master by id through a GraphServiceClient when Add has not
 * supplied one. Conversion of the master also copies conference GUIDs from the first stored
 * occurrence, so Add should run for all series events before any conversion.
 */
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
	public class GraphCalendarSeries
		: O365CalendarDefines
	{
		#region Construction
		/// <summary>
		/// The id is stored as given, with no validation. The logger argument goes through
		/// ATLogVerifier.Verify, and Logger returns whatever that produced.
		/// </summary>
		public GraphCalendarSeries( string itemId, IATLog a_log = null )
			: base( )
		{
			m_logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			m_masterId = itemId;
		}
		#endregion Construction

		#region Properties
		public string MasterId
		{
			get { return m_masterId; }
			protected set { m_masterId = value; }
		}
		public Microsoft.Graph.Event SeriesMaster
		{
			get { return m_seriesMaster; }
			protected set { m_seriesMaster = value; }
		}
		/// <summary>
		/// The list is created on first read, so callers never see null here. GetOccurrence reads
		/// the field directly and does not trigger this creation.
		/// </summary>
		public List<Microsoft.Graph.Event> Occurrences
		{
			get
			{
				if( this.m_ocurrences == null )
				{
					this.m_ocurrences = new List<Microsoft.Graph.Event>();
				}
				return this.m_ocurrences;
			}
			protected set { this.m_ocurrences = value; }
		}
		public List<Microsoft.Graph.Event> Exceptions
		{
			get
			{
				if( this.m_exceptions == null )
				{
					this.m_exceptions = new List<Microsoft.Graph.Event>();
				}
				return this.m_exceptions;
			}
			protected set { this.m_exceptions = value; }
		}
		protected IATLog Logger
		{
			get { return m_logger; }
		}
		#endregion Properties
		#region Operation
		/// <summary>
		/// Returns false and stores nothing for a null event, a blank id, a missing Type, a failed
		/// id check, a single instance, or any thrown exception. Passing doIdCheck as false skips
		/// both id comparisons. Duplicates are appended without checks, and a second master
		/// replaces the first.
		/// </summary>
		public bool Add( Microsoft.Graph.Event appointment, bool doIdCheck = true )
		{
			if( null == appointment )
			{
				Logger.WARNING( "InvalidParameter: appointment == null." );
				return false;
			}
			if( string.IsNullOrWhiteSpace( appointment.GetIdSafe( ) ) == true )
			{
				Logger.WARNING( "InvalidParameter: appointment.Id == null." );
				return false;
			}
			try
			{
				EventType? eventType = appointment.Type;
				if( false == eventType.HasValue )
				{
					return false;
				}

				EventType appType = eventType.Value;
				// A master is matched against its own id with IsIdValid. Occurrences and
				// exceptions are matched through IsMasterIdValid below.
				if( EventType.SeriesMaster == appType )
				{
					// Special: SeriesMaster is it's own 'id'.
					if( doIdCheck && false == appointment.IsIdValid( MasterId ) == true )
					{
						return false;
					}
					SeriesMaster = appointment;
					return true;
				}

				// check for SingleInstance and Occurrence - id must match SingleId/SerieMasterId
				if( doIdCheck && false == appointment.IsMasterIdValid( MasterId ) )
				{
					return false;
				}

				// Only Exception and Occurrence events reach the lists. A single instance is
				// logged at INFO level and rejected.
				switch( appType )
				{
					case EventType.SingleInstance:
						Logger.INFO( "Invalid appointment type(single). Appoinment(" + appointment.Subject + ") not added." );
						return false;
					case EventType.SeriesMaster:
						SeriesMaster = appointment;
						break;
					case EventType.Exception:
						Exceptions.Add( appointment );
						break;
					case EventType.Occurrence:
						Occurrences.Add( appointment );
						break;
				}
				return true;
			}
			catch( Exception ex )
			{
				Logger.WARNING( ex );
			}
			return false;
		}
		#endregion Operation

		#region Get Converted Values From MS-O365
		/// <summary>
		/// Works only from events already held by this object and never calls Graph, so it returns
		/// null until Add has stored a master.
		/// </summary>
		public CalendarSourceAppointment GetComplexAppointment( IO365GraphDataConverter dataConverter )
		{
			CalendarSourceAppointment appointment = GetSeriesMaster( );
			if( null == appointment )
			{
				Logger.WARNING( "SeriesMaster not available for MasterId(" + MasterId + ")." );
				return null;
			}

			// The organizer email comes from the converted master and is used when converting
			// every exception.
			string organizerEmail = appointment.OrganizerEmail;
			List<RecurrenceException> exceptions = ConvertExceptions( Exceptions, SeriesMaster, organizerEmail, Logger );
			appointment.RecurrenceExceptions = exceptions;

			// Converter failures are only logged. The partly converted appointment is still
			// returned.
			if( false == dataConverter.ConvertAppointmentSafe( appointment, SeriesMaster, (object)null ) )
			{
				Logger.INFO( "IO365GraphDataConverter.ConvertAppointmentSave failed." );
			}
			// Unlike CreateComplexAppointment, this passes the series object itself as the third
			// argument to ConvertPatternSafe.
			if( false == dataConverter.ConvertPatternSafe( appointment, SeriesMaster, this ) )
			{
				Logger.INFO( "IO365GraphDataConverter.ConvertPatternSave failed." );
			}

			return appointment;
		}
		#endregion Get Converted Values From MS-O365

		#region Graph Access
		/// <summary>
		/// Same steps as GetComplexAppointment, except that a missing master is fetched from Graph
		/// first. Null is returned only when no master can be obtained or converted.
		/// </summary>
		public CalendarSourceAppointment CreateComplexAppointment( GraphServiceClient exchangeService, IO365GraphDataConverter dataConverter, CancellationToken a_cancelToken, string a_email )
		{
			CalendarSourceAppointment appointment = GetSeriesMaster( exchangeService, a_cancelToken, a_email );
			if( null == appointment )
			{
				Logger.WARNING( "Unable to retrieve SeriesMaster for MasterId(" + MasterId + ")." );
				return null;
			}

			string organizerEmail = appointment.OrganizerEmail;
			List<RecurrenceException> exceptions = ConvertExceptions( Exceptions, SeriesMaster, organizerEmail, Logger );
			appointment.RecurrenceExceptions = exceptions;

			if( false == dataConverter.ConvertAppointmentSafe( appointment, SeriesMaster, (object)null ) )
			{
				Logger.INFO( "IO365GraphDataConverter.ConvertAppointmentSave failed." );
			}

			if( false == dataConverter.ConvertPatternSafe( appointment, SeriesMaster, (object)null ) )
			{
				Logger.INFO( "IO365GraphDataConverter.ConvertPatternSave failed." );
			}
			return appointment;
		}

		/// <summary>
		/// A cached master wins. Otherwise the loaded result is stored in SeriesMaster even when it
		/// is null, and ConvertEx then returns null.
		/// </summary>
		public CalendarSourceAppointment GetSeriesMaster( GraphServiceClient service, CancellationToken a_cancelToken, string a_email )
		{
			Microsoft.Graph.Event occurrence = GetOccurrence( 0 );
			Microsoft.Graph.Event masterEvent = SeriesMaster;
			if( null != masterEvent )
			{
				return ConvertEx( masterEvent, occurrence, Logger );
			}

			SeriesMaster = LoadSeriesMaster( service, a_cancelToken, a_email );
			return ConvertEx( SeriesMaster, occurrence, Logger );
		}

		/// <summary>
		/// Offline counterpart of the overload above. With no cached master it returns null instead
		/// of loading.
		/// </summary>
		public CalendarSourceAppointment GetSeriesMaster( )
		{
			Microsoft.Graph.Event occurrence = GetOccurrence( 0 );
			Microsoft.Graph.Event masterEvent = SeriesMaster;
			if( null != masterEvent )
			{
				return ConvertEx( masterEvent, occurrence, Logger );
			}

			return null;
		}

		/// <summary>
		/// Ensures SeriesMaster is present without converting anything. It loads at most once while
		/// a master is held, and returns whether one is now available.
		/// </summary>
		public bool ResolveSeriesMaster( GraphServiceClient service, CancellationToken a_cancelToken, string a_email )
		{
			Microsoft.Graph.Event masterEvent = SeriesMaster;
			if( null != masterEvent )
			{
				return (true);
			}

			SeriesMaster = LoadSeriesMaster( service, a_cancelToken, a_email );
			return (null != SeriesMaster);
		}

		/// <summary>
		/// Returns null, not an empty list, when no occurrences are stored, because the list
		/// Convert treats a count below one that way.
		/// </summary>
		public List<CalendarSourceAppointment> GetOccurences( )
		{
			return Convert( Occurrences, Logger );
		}

		public List<CalendarSourceAppointment> GetExceptions( )
		{
			return Convert( Exceptions, Logger );
		}
		#endregion Graph Access

		#region Internal Staff Graph Access staff
		protected Event LoadSeriesMaster( GraphServiceClient exchangeService, CancellationToken a_token, string a_email )
		{
			return GraphCalendarLoaderFunctions.GetEventEx( exchangeService, a_token, a_email, MasterId, Logger );
		}
		#endregion Internal Staff

		#region Internal staff
		/// <summary>
		/// Any index outside the list yields null. For example, with two stored occurrences, index
		/// 2 or index -1 both return null.
		/// </summary>
		protected Event GetOccurrence( int nOccurrence )
		{
			if( nOccurrence < 0 )
			{
				return null;
			}

			List<Event> ocurrences = this.m_ocurrences;
			if( null == ocurrences )
			{
				return null;
			}

			int nCount = ocurrences.Count;
			if( nCount < 1 )
			{
				return null;
			}
			if( nOccurrence >= nCount )
			{
				return null;
			}
			return ocurrences [ nOccurrence ];
		}
		/// <summary>
		/// Replaces the target's start and end with the source's Start and End converted through
		/// ConvertUTCSafe. Any exception is swallowed, and false is returned.
		/// </summary>
		protected static bool CorrectTimestamps( Atlas.UserPresence.CalendarSync.CalendarSourceAppointment a_target, Event a_source )
		{
			if( null == a_target )
			{
				return false;
			}
			if( null == a_source )
			{
				return false;
			}
			try
			{
				DateTime start = a_source.Start.ConvertUTCSafe( );
				DateTime end = a_source.End.ConvertUTCSafe( );

				a_target.StartTime = start;
				a_target.EndTime = end;
				return (true);
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Resolves the logger through ATLogVerifier.Verify, then hands all conversion work to
		/// GraphRecurrenceExceptionConverter.
		/// </summary>
		protected static List<RecurrenceException> ConvertExceptions( List<Microsoft.Graph.Event> appExeptions, Microsoft.Graph.Event appMaster, string organizerEmail, IATLog a_log = null )
		{
			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			return GraphRecurrenceExceptionConverter.ConvertExceptions( appExeptions, appMaster, organizerEmail, logger );
		}
		protected static RecurrenceException ConvertException( Microsoft.Graph.Event appEx, Microsoft.Graph.Event appMaster, string organizerEmail, IATLog a_log )
		{
			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			return GraphRecurrenceExceptionConverter.ConvertException( appEx, appMaster, organizerEmail, logger );
		}

		/// <summary>
		/// A null event gives null, before the logger is resolved or the converter is called.
		/// </summary>
		protected static CalendarSourceAppointment Convert( Microsoft.Graph.Event appointment, IATLog a_log = null )
		{
			if( null == appointment )
			{
				return null;
			}

			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			return GraphAppointmentConverter.ConvertAppointment( appointment, logger );
		}

		/// <summary>
		/// Only a series master receives the occurrence's conference data. For other event types
		/// the plain conversion is returned. The result of LoadOccurrenceData is ignored, so a null
		/// occurrence still yields the converted master.
		/// </summary>
		protected static CalendarSourceAppointment ConvertEx( Microsoft.Graph.Event appointment, Microsoft.Graph.Event occurrence, IATLog a_log = null )
		{
			if( null == appointment )
			{
				return null;
			}
			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );

			CalendarSourceAppointment appt = GraphAppointmentConverter.ConvertAppointment( appointment, logger );
			if( null == appt )
			{
				return null;
			}

			EventType type = appointment.GetEventTypeSafe();
			if( EventType.SeriesMaster != type )
			{
				return appt;
			}

			LoadOccurrenceData( appt, occurrence, logger );
			return appt;
		}

		/// <summary>
		/// Events that convert to null are dropped. For example, three events with one failing
		/// conversion give a list of two. A null or empty input, or a thrown exception, gives null.
		/// </summary>
		protected static List<CalendarSourceAppointment> Convert( System.Collections.Generic.List<Microsoft.Graph.Event> appointments, IATLog a_log = null )
		{
			if( null == appointments )
			{
				return null;
			}
			int nCount = appointments.Count;
			if( nCount < 1 )
			{
				return null;
			}

			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			try
			{
				List<CalendarSourceAppointment> converted = new List<CalendarSourceAppointment>();
				foreach( Microsoft.Graph.Event item in appointments )
				{
					CalendarSourceAppointment csaItem = Convert(item, logger);
					if (csaItem != null)
						converted.Add(csaItem);
				}
				return (converted);
			}
			catch( Exception ex )
			{
				logger.WARNING( ex );
			}
			return null;
		}

		/// <summary>
		/// Reads the conference GUID and the conference owner GUID from the occurrence's
		/// single-value properties. The second string in each call is the fallback property name
		/// passed to the safe getter. An exception leaves any already assigned GUID in place and
		/// returns false.
		/// </summary>
		protected static bool LoadOccurrenceData( CalendarSourceAppointment calendarAppointment, Event msAppointment, IATLog a_log = null )
		{
			IATLog logger = (IATLog)ATLogVerifier.Verify<IATLog>( a_log );
			if( null == calendarAppointment )
			{
				return (false);
			}
			if( null == msAppointment )
			{
				return (false);
			}

			try
			{
				calendarAppointment.ConferenceGuid = msAppointment.GetSingleValueGuidPropertySafeWithWebAddinFallback( GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceId, "x-c4bconferenceguid" );
				calendarAppointment.ConferenceOwnerGuid = msAppointment.GetSingleValueGuidPropertySafeWithWebAddinFallback( GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceOwnerGuid, "x-c4bconferenceownerguid" );

				return true;
			}
			catch( Exception ex )
			{
				logger.WARNING( ex );
			}
			return false;
		}
		#endregion Internal staff

		#region Members
		private readonly Atlas.Log.IATLog m_logger;
		private string m_masterId = null;
		private List<Microsoft.Graph.Event> m_ocurrences = null;
		private List<Microsoft.Graph.Event> m_exceptions = null;
		/// <summary>
		/// Stays null until Add accepts a master or LoadSeriesMaster returns one.
		/// </summary>
		private Microsoft.Graph.Event m_seriesMaster = null;

		protected readonly object m_lock = new object( );
		#endregion Members

		/// <summary>
		/// Adds nothing to GraphCalendarLoaderFunctions beyond a public parameterless constructor.
		/// </summary>
		public class Loader : GraphCalendarLoaderFunctions
		{
			public Loader( )
			{
			}
		}
	}
}

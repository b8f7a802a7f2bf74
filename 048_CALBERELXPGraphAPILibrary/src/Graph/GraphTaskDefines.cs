/*
 * Builds Graph query strings for single-value extended properties and reads such properties back
 * from events. Property ids take the form "Type {guid} Name name" or "Type {guid} Id 0xhex", and
 * several of them are joined with " or " inside a $filter or $expand clause. Methods that take an
 * IATLog fall back to Log.GraphAPI when it is null, and they log exceptions instead of throwing,
 * returning null or "" in their place.
 */
using System;
using System.Linq;
using System.Text;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Graph;


namespace CALBEREL.XPGraphAPILibrary.Graph
{
    public class GraphTaskDefines
    {
		#region Named Property
		public static readonly Guid NamedTagsStandardGuid = new Guid( "{00062002-0000-0000-C000-000000000046}" );
		public static readonly Guid NamedTagsCustomGuid   = new Guid( "{00020329-0000-0000-C000-000000000046}" );

		public static readonly Guid NamedTagsCategoryGuid          = new Guid( "{00020329-0000-0000-C000-000000000046}" );
		public static readonly Guid NamedTagsCALBERELConferenceGuid     = new Guid( "{00020329-0000-0000-C000-000000000046}" );
		public static readonly Guid NamedTagsCALBERELOriginalEntryID    = new Guid( "{00020329-0000-0000-C000-000000000046}" );

		public static class NamedTagsIDs
		{
			public const string CALBERELConferenceGuid      = "x-c4bconferenceguid";
			public const string CALBERELConferenceOwnerGuid = "x-c4bconferenceownerguid";
		}
		#endregion

		#region Filters
		/// <summary>
		/// Builds "id eq 'a' or id eq 'b'" for the values ("a", "b"). Null or empty input gives ""
		/// rather than null, unlike CreateSingleValueNameIdFilter. Values are joined as given,
		/// without quoting or escaping.
		/// </summary>
		public static string BuildSingleValuePropertyExpansionFilter(IATLog a_log, params string[] a_values )
		{
			IATLog log = getLogger( a_log );

			string filter = "";
			if ( null == a_values )
            {
				return filter;
            }

			if ( a_values.Length < 1 )
            {
				return filter;
			}

			try
            {
                for ( int i = 0; i < a_values.Length; ++i )
                {
					string id = a_values[i];

					filter += "id eq '" + id + "'";

					if ( i < a_values.Length - 1 )
					{
						filter += " or ";
					}
				}

				return filter;
            }
			catch ( Exception ex )
            {
				log.ERROR( ex );
            }

			return "";
		}

		public static string BuildSingleValuePropertyExpansionFilter( params string[] a_values )
        {
			return BuildSingleValuePropertyExpansionFilter( Log.GraphAPI, a_values );
		}

		/// <summary>
		/// Wraps a filter such as "id eq 'a'" as "singleValueExtendedProperties($filter=id eq
		/// 'a')", and gives "" for an empty filter.
		/// </summary>
		public static string BuildSingleValuePropertyExpansionQuery( string a_expansionFilter )
        {
			if ( string.IsNullOrEmpty( a_expansionFilter ))
            {
				return "";
            }

			return "singleValueExtendedProperties($filter=" + a_expansionFilter + ")";
		}

		/// <summary>
		/// Guid.ToString() gives the hyphenated form without braces, so the braces are added here.
		/// For example ("String", g, "Name", "x") gives "String {g} Name x".
		/// </summary>
		public static string GenerateSingleValuePropertyFilterId( string a_propertyType, Guid a_guid, string a_nameType, string a_name, IATLog a_log = null )
        {
			IATLog log = getLogger( a_log );

			try
            {
				return a_propertyType + " {" + a_guid.ToString() + "} " + a_nameType + " " + a_name;
            }
			catch ( Exception ex )
            {
				log.ERROR( ex );
            }

			return null;
        }


		/// <summary>
		/// Returns the Value of the first property whose Id equals a_id exactly, or "" when the
		/// event has none. A null event raises an exception, which is logged and also gives "".
		/// </summary>
		public static string GetEventSingleValueProperty( Microsoft.Graph.Event a_appointment, string a_id, IATLog a_log = null )
		{
			IATLog log = getLogger( a_log );

			try
			{
				if ( null != a_appointment.SingleValueExtendedProperties )
				{
					int childs = a_appointment.SingleValueExtendedProperties.Count;
					if ( childs > 0 )
					{
						for ( int n = 0; n < childs; n++ )
						{
							if ( a_appointment.SingleValueExtendedProperties[n].Id == a_id )
                            {
								return a_appointment.SingleValueExtendedProperties[n].Value;
                            }
						}
					}
				}

				return "";
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}

			return "";
		}

		public static string CreateBinaryPropertyNameId( int a_id, IATLog a_log = null )
		{
			return CreateSingleValueBinaryNameId( a_id, a_log );
		}


		/// <summary>
		/// A null or empty name gives null instead of an id with a blank name.
		/// </summary>
		public static string CreateSingleValueNameId( string a_propertyType, Guid a_guid, string a_name, IATLog a_log = null )
		{
			IATLog log = getLogger( a_log );

			if ( string.IsNullOrEmpty( a_name ))
			{
				return null;
			}

			try
			{
				return a_propertyType + " {" + a_guid.ToString() + "} Name " + a_name;
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}

			return null;
		}

		public static string CreateSingleValueCustomNameId( string a_name, IATLog a_log = null )
		{
			return CreateSingleValueNameId( "String", NamedTagsCustomGuid, a_name, a_log );
		}

		/// <summary>
		/// The id is written in lowercase hex without leading zeros: 26 gives "Binary {g} Id 0x1a".
		/// </summary>
		public static string CreateSingleValueNameId( string a_propertyType, Guid a_guid, int a_id, IATLog a_log = null )
		{
			IATLog log = getLogger( a_log );

			try
			{
				return a_propertyType + " {" + a_guid.ToString() + "} Id 0x" + a_id.ToString( "x" );
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}

			return null;
		}

		public static string CreateSingleValueBinaryNameId( int a_id, IATLog a_log = null )
		{
			return CreateSingleValueNameId( "Binary", NamedTagsStandardGuid, a_id, a_log );
		}

		public static string CreateSingleValueSysTimeNameId( int a_id, IATLog a_log = null)
		{
			return CreateSingleValueNameId( "SystemTime", NamedTagsStandardGuid, a_id, a_log );
		}

		public static string CreateSingleValueBinaryNameIdFilter( params int[] ids )
		{
			return CreateSingleValueBinaryNameIdFilter( null, ids );
		}


		/// <summary>
		/// Null or empty ids give null. Otherwise each id becomes a Binary id under
		/// NamedTagsStandardGuid, and the whole filter is wrapped for expansion. For example, ids 1
		/// and 26 give "singleValueExtendedProperties($filter=id eq 'Binary {g} Id 0x1' or id eq
		/// 'Binary {g} Id 0x1a')".
		/// </summary>
		public static string CreateSingleValueBinaryNameIdFilter( IATLog a_log, params int[] ids )
        {
			IATLog log = getLogger( a_log );
			if ( null == ids )
			{
				return null;
			}

			int numberOfFilters = ids.Length;
			if ( numberOfFilters < 1 )
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			try
			{
				string filter = "id eq '" + CreateSingleValueBinaryNameId( ids[0], a_log ) + "'";
				sb.Append( filter );

				for ( int n = 1; n < numberOfFilters; n++ )
				{
					filter = " or id eq '" + CreateSingleValueBinaryNameId( ids[n], a_log ) + "'";
					sb.Append( filter );
				}

				string s = sb.ToString();
				return "singleValueExtendedProperties($filter=" + s + ")";
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}
			return null;
		}

		/// <summary>
		/// Takes finished property ids and joins them the same way as the binary variant; a null or
		/// empty list gives null.
		/// </summary>
		public static string CreateSingleValueNameIdFilter( IATLog a_log, params string[] filters )
        {
			IATLog log = getLogger( a_log );
			if ( null == filters )
			{
				return null;
			}

			int numberOfFilters = filters.Length;
			if ( numberOfFilters < 1)
            {
				return null;
            }

			StringBuilder sb = new StringBuilder();
			try
            {
				string filter = "id eq '" + filters[0] + "'";
				sb.Append( filter );

				for ( int n = 1; n < numberOfFilters; n++ )
                {
					filter = " or id eq '" + filters[n] + "'";
					sb.Append( filter );
				}

				string s = sb.ToString();
				return "singleValueExtendedProperties($filter=" + s + ")";
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}
			return null;
		}

		public static string CreateSingleValueNameIdFilter( params string[] filters )
		{
			return CreateSingleValueNameIdFilter( null, filters );
		}


		/// <summary>
		/// Builds the form without a property-set GUID: ("Integer", 26) gives "Integer 0x1a".
		/// </summary>
		public static string CreateSingleValueProperty( string a_propertyType, int a_id, IATLog a_log = null  )
		{
			IATLog log = getLogger( a_log );
			try
			{
                return a_propertyType + " 0x" + a_id.ToString( "x" );
			}
			catch ( Exception ex )
			{
				log.ERROR( ex );
			}
			return null;
		}

		public static string CreateSingleValueLongProperty( int a_id, IATLog a_log = null )
		{
            return CreateSingleValueProperty( "Integer", a_id, a_log );
        }



		#endregion

		/// <summary>
		/// Lets every public method accept a null log and still report errors, to Log.GraphAPI.
		/// </summary>
		private static IATLog getLogger( IATLog a_log )
        {
			return a_log ?? Log.GraphAPI;
        }

	}
}

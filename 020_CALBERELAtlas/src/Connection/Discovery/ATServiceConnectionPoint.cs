using System.Linq;
using System;
using System.DirectoryServices;
using System.Text;

namespace CALBEREL.Atlas.Connection.Discovery
{
	/// <summary>
	/// Enthält die Informationen, welche einer Connection Point enthält.<br/>
	/// Wird von ATServerDiscoveryServiceByAd und ATServerDiscoveryServiceByAdHelper genutzt.<br/>
	/// Darf nur in DnPath readonly gemacht werden, da der Wert in ATServerDiscoveryServiceByAdHelper noch gesetzt wird.
	/// </summary>
	public class ATServiceConnectionPoint : IEquatable< ATServiceConnectionPoint >
	{
		/// <summary>
		/// Directory Entry Path, des servers, brauch man, um ggf. den Server aus dem AD zu löschen.
		/// </summary>
		public string DnPath{ get; private set; }

		/// <summary>
		/// DNS-Name des Servers
		/// </summary>
		public string DnsName{ get; set; }

		/// <summary>
		/// Bindungen des Servers, z.B. http, https, s2stcp und net.tcp mit Host und Port
		/// </summary>
		public string[] SvcBindings { get; set; }

		/// <summary>
		/// Example: [0]: Atlas Services, [1]: s2stcp, [2]: net.tcp
		/// </summary>
		public string[] SvcKeywords { get; set; }

		/// <summary>
		/// Objekt id des AD Objekts
		/// </summary>
		public Guid ObjectGuid{ get; private set; }

		/// <summary>
		/// Private so that instances come only from CreateFromDirectoryEntry, which is the one
		/// place that sets DnPath and ObjectGuid.
		/// </summary>
		private ATServiceConnectionPoint()
		{
		}

		/// <summary>
		/// Debug
		/// </summary>
		public override string ToString()
		{
			return string.Format( "DnPath: {0}, DnsName: {1}, Binding: {2}, Keyword: {3}, ObjectGuid: {4}", this.DnPath, this.DnsName, this.StringArrayToString( this.SvcBindings ), this.StringArrayToString( this.SvcKeywords ), this.ObjectGuid );
		}

		private string StringArrayToString( string[] a_array )
		{
			if( a_array == null )
			{
				return string.Empty;
			}

			var sb = new StringBuilder();

			// Each entry gets a trailing space, so {"a", "b"} prints as "a b ".
			foreach( var entry in a_array )
			{
				sb.Append( entry );
				sb.Append( " " );
			}

			return sb.ToString();
		}

		/// <summary>
		/// Equal-Methode
		/// </summary>
		public bool Equals( ATServiceConnectionPoint a_other )
		{
			return this.Equals( a_other, false );
		}

		/// <summary>
		/// Equal-Methode. Mit Optionalen Parameter a_ignoreDnPath.
		/// </summary>
		public bool Equals( ATServiceConnectionPoint a_other, bool a_ignoreDnPath )
		{
			// The same instance is equal whatever a_ignoreDnPath says.
			if( ReferenceEquals( this, a_other ) )
			{
				return true;
			}

			// With a_ignoreDnPath set, two entries at different directory paths but with identical
			// content count as equal.
			if( a_ignoreDnPath == false &&
				string.CompareOrdinal( this.DnPath, a_other.DnPath ) != 0 )
			{
				return false;
			}

			// All fields use case-sensitive ordinal comparison, so "Srv" and "srv" are different
			// DNS names.
			return
				string.CompareOrdinal( this.DnsName, a_other.DnsName ) == 0 &&
				this.StringArraysEqual( this.SvcBindings, a_other.SvcBindings ) &&
				this.StringArraysEqual( this.SvcKeywords, a_other.SvcKeywords ) &&
				this.ObjectGuid.Equals( a_other.ObjectGuid );
		}

		/// <summary>
		/// Gibt zurück ob zwei StringArrays identisch sind.
		/// </summary>
		private bool StringArraysEqual( string[] a_array1, string[] a_array2 )
		{
			// Handles both arrays being null and both references pointing to the same array.
			if( ReferenceEquals( a_array1, a_array2 ) )
			{
				return true;
			}

			if( a_array1 == null || a_array2 == null )
			{
				return false;
			}

			if( a_array1.Length != a_array2.Length )
			{
				return false;
			}

			// Order matters here, so the same strings in a different order are not equal.
			for( int i = 0; i < a_array1.Length; ++i )
			{
				if( string.CompareOrdinal( a_array1[ i ], a_array2[ i ] ) != 0 )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Erzeugt ein Objekt anhand eines Directory Entries.
		/// </summary>
		public static ATServiceConnectionPoint CreateFromDirectoryEntry( DirectoryEntry a_entry )
		{
			// serviceDNSName must hold a value, because its Value is dereferenced without a check.
			// The other attributes may be missing.
			var scp = new ATServiceConnectionPoint
			{
				DnsName = a_entry.Properties[ "serviceDNSName" ].Value.ToString(),
				SvcBindings = GetStringArray( a_entry.Properties[ "serviceBindingInformation" ].Value ),
				SvcKeywords = GetStringArray( a_entry.Properties[ "keywords" ].Value ),
				DnPath = a_entry.Path,
				ObjectGuid = a_entry.Guid
			};

			return scp;
		}

		private static string[] GetStringArray( object a_value )
		{
			string[] result = null;

			// A directory attribute comes back as null, a single value or an array, depending on
			// how many values it has. Every case is turned into a non-null string array: null
			// gives {} and "x" gives {"x"}.
			if( a_value is string[] )
			{
				result = a_value as string[];
			}
			else
			{
				if( a_value is object[] )
				{
					result = ( a_value as object[] ).Select( v => v.ToString() ).ToArray();
				}
				else if( a_value == null )
				{
					result = new string[0];
				}
				else
				{
					result = new string[] { a_value.ToString() };
				}
			}

			return result;
		}
	}
}

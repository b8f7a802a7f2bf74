using System;
using System.Collections;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
  // ReSharper disable UseObjectOrCollectionInitializer
  /// <summary>
  /// Class for storing IP bindings for vdir LDAP enpoint.
  /// </summary>
  [Serializable]
  public class LDAPIPBindingConfig : ISerializable , ICloneable
  {
    /// <summary>
    /// These are serialization keys. Renaming one breaks reading data that was already stored under
    /// the old name.
    /// </summary>
    private const string KeyVersion					 = "KeyVersion";
    private const string KeyBindingList			 = "KeyBindingList";
    public const  string XML_CONFIG_ROOT     = "IPBindings";

    #region IPBindingConfig
    /// <summary>
    /// Class version.
    /// </summary>
    public Version ClassVersion { get; private set; }

    /// <summary>
    /// List with IP bindings.
    /// </summary>
		public ArrayList BindingList { get; set; }
    #endregion IPBindingConfig

    #region Constructor and standard functions

    /// <summary>
    /// Constructor.
    /// </summary>
    public LDAPIPBindingConfig()
    {
      InitDefaults();
    }

    private void InitDefaults()
    {
      // The version is saved with the data but is never checked when the data is loaded.
      ClassVersion	 = new Version( 1, 0, 0 );
      BindingList		 = new ArrayList();
    }

    /// <summary>
    /// Check if current object matches in IP bindings with the passed one.
    /// </summary>
		/// <param name="obj">LDAPIPBindingConfig to compare.</param>
		/// <returns>True if current object matches with the passed one.</returns>
    public override bool Equals( object obj )
    {
			// Order matters: the same entries in a different order compare as unequal.
			var cValue = obj as LDAPIPBindingConfig;
			if ( cValue == null )
				return false;

			if( cValue.BindingList == null && BindingList == null)
			{
				return true;
			}
			else if( cValue.BindingList != null && BindingList != null)
			{
				if ( BindingList.Count != cValue.BindingList.Count )
					return false;
				for ( int i = 0 ; i < BindingList.Count ; i++ )
				{
					// Each entry's Equals is used. A null element throws here.
					if( ! BindingList[i].Equals( cValue.BindingList[i] ) )
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}

			return true;
		}

    /// <summary>
    /// GetHashCode.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      var hashBuilder = new StringBuilder();

      // Follows the order used by Equals, so equal lists give equal hashes. A null BindingList
      // throws here, although Equals allows it.
      foreach(BindingEntry entry in BindingList )
      {
        hashBuilder.Append(entry.IPAddress);
        hashBuilder.Append(entry.Port);
        hashBuilder.Append(entry.Typ);
      }

      return hashBuilder.ToString().GetHashCode();
    }

    /// <summary>
    /// Get the object data.
		/// </summary>
    /// <param name="info">Serialization object data.</param>
    /// <param name="context">Serialization stream context.</param>
    public LDAPIPBindingConfig(SerializationInfo info, StreamingContext context)
    {
      // Any read failure resets the object to an empty list and version 1.0.0, so corrupt data
      // loads silently as no bindings.
      try
      {
        ClassVersion = ( Version) info.GetValue( KeyVersion, typeof( Version ) );
        BindingList	 = ( ArrayList ) info.GetValue( KeyBindingList, typeof( ArrayList ) );
      }
      catch ( Exception )
      {
        InitDefaults();
      }
    }

    /// <summary>
    /// Set the object data.
    /// </summary>
    /// <param name="info">Serialization object data.</param>
    /// <param name="context">Serialization stream context.</param>
    public void GetObjectData( SerializationInfo info, StreamingContext context )
    {
      // Errors while writing are swallowed, so a failure leaves the stream partly written without
      // reporting it.
      try
      {
        info.AddValue( KeyVersion, ClassVersion );
        info.AddValue( KeyBindingList, BindingList );
      }
      catch ( Exception )
      {
      }
    }

    /// <summary>
    /// Creates a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
    public object Clone()
    {
      var cValue = new LDAPIPBindingConfig();
      // Makes a deep copy. It throws if BindingList is null, and the ClassVersion of the copy
      // resets to 1.0.0.
      foreach( BindingEntry cEntry in BindingList )
      {
        cValue.BindingList.Add( cEntry.Clone() );
      }

      return cValue;
    }

    /// <summary>
    /// Creates an xml element filled with the IP binding config.
    /// </summary>
    /// <returns>The filled xml element.</returns>
    public XElement CreateConfigXml()
    {
      XElement eRoot = new XElement( XML_CONFIG_ROOT );
      eRoot.Add( new XElement( @"ClassVersion", ClassVersion ) );
      if ( BindingList != null )
      {
        foreach( BindingEntry cEntry in BindingList )
        {
          eRoot.Add( cEntry.CreateConfigXml() );
        }
      }

      return eRoot;
    }

    /// <summary>
    /// Creates an LDAP endpoint ip bindings object
    /// from an xml element.
    /// </summary>
    /// <param name="a_xmlConfig">An xml element with the ip bindings.</param>
    /// <returns>A LDAP endpoint ip bindings object.</returns>
    public static LDAPIPBindingConfig CreateFromXml( XElement a_xmlConfig )
    {
      // Returns null for any other root name.
      if ( a_xmlConfig.Name != XML_CONFIG_ROOT )
      {
        return null;
      }

      var cConfig	= new LDAPIPBindingConfig();
      XElement ce = a_xmlConfig.Element( "ClassVersion" );
      if ( ce != null )
        cConfig.ClassVersion = new Version( ce.Value );

      // Descendants finds IPBinding elements at any depth, not only direct children.
      foreach( XElement eIPBinding in a_xmlConfig.Descendants( "IPBinding" ) )
      {
        // Entries are added in document order, and that order is what Equals compares.
        cConfig.BindingList.Add( BindingEntry.CreateFromXml( eIPBinding ) );
      }

      return cConfig;
    }
    #endregion Constructor and standard functions

    #region IP Binding entry
    /// <summary>
    /// Class for single entries in IP bindings.
    /// </summary>
		[Serializable]
		public class BindingEntry : ISerializable, ICloneable
		{
      private const string KeyVersion		          = "KeyVersion";
			private const string KeyTyp			            = "KeyTyp";
			private const string KeyPort		            = "KeyPort";
			private const string KeyIPAddress	          = "KeyIPAddress";
      public  const string XML_CONFIG_ROOT          = "IPBinding";

			#region IPBinding
      /// <summary>
      /// Class version.
      /// </summary>
      public Version ClassVersion { get; private set; }

      /// <summary>
      /// Type.
      /// </summary>
      public string Typ { get; set; }

      /// <summary>
      /// Port.
      /// </summary>
      public int Port { get; set; }

      /// <summary>
      /// IP address.
      /// </summary>
      public IPAddress IPAddress { get; set; }
			#endregion IPBinding

      #region Constructor and standard functions

      /// <summary>
      /// Constructor.
      /// </summary>
      public BindingEntry()
      {
        InitDefaults();
      }

			/// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="a_typ">Type.</param>
      /// <param name="a_port">Port.</param>
      /// <param name="a_ipaddress">IP address.</param>
      public BindingEntry( string a_typ, int a_port, IPAddress a_ipaddress )
			{
        InitDefaults();
        Typ       = a_typ;
        Port      = a_port;
        IPAddress = a_ipaddress;
			}

      private void InitDefaults()
      {
        ClassVersion  = new Version( 1, 0, 0 );
        // The default address is IPAddress.None, not a null reference, so Equals and GetHashCode
        // do not fail on a fresh entry.
        IPAddress     = IPAddress.None;
        Port          = 0;
        // The default type is "LDAP".
        Typ           = "LDAP";
      }

      /// <summary>
      /// Read the object data.
      /// </summary>
      /// <param name="info">Serialization object data.</param>
      /// <param name="context">Serialization stream context.</param>
      public BindingEntry(SerializationInfo info, StreamingContext context)
      {
        // A failure on any field resets all fields to their defaults, including the ones already
        // read.
        try
        {
          ClassVersion = ( Version ) info.GetValue(KeyVersion, typeof( Version ) );
          Typ       = info.GetString(KeyTyp);
          Port      = info.GetInt32(KeyPort);
          IPAddress = (IPAddress)info.GetValue(KeyIPAddress, typeof(IPAddress));
        }
        catch ( Exception )
        {
          InitDefaults();
        }
      }

      /// <summary>
      /// Check if passed object matches with current object list.
      /// </summary>
      /// <param name="obj">Value.</param>
			/// <returns>True if entry matches</returns>
      public override bool Equals(object obj)
      {
        BindingEntry cWork = obj as BindingEntry;
        if ( cWork == null )
          return false;

        // This throws if IPAddress was set to null.
        if ( !IPAddress.Equals( cWork.IPAddress ) ) return false;
        if ( Port != cWork.Port ) return false;
        // Typ is compared with the string equality operator, which is case-sensitive.
        if ( Typ != cWork.Typ ) return false;

        return true;
      }

      /// <summary>
      /// GetHashCode.
      /// </summary>
      /// <returns></returns>
      public override int GetHashCode()
      {
        return (Typ + Port.ToString() + IPAddress.ToString()).GetHashCode();
      }

      /// <summary>
      /// Set the object data.
      /// </summary>
      /// <param name="info">Serialization object data.</param>
      /// <param name="context">Serialization stream context.</param>
			public void GetObjectData( SerializationInfo info, StreamingContext context )
			{
        try
        {
          info.AddValue( KeyVersion, ClassVersion );
          info.AddValue( KeyTyp, Typ );
          info.AddValue( KeyPort, Port );
          info.AddValue( KeyIPAddress, IPAddress );
        }
        catch ( Exception )
        {
        }
      }

			/// <summary>
      /// Creates a copy of this object.
			/// </summary>
			/// <returns>A copy of this object.</returns>
			public object Clone()
			{
				// Rebuilding the address from its bytes creates a separate IPAddress object, which
				// is not shared with the original. For IPv6 this does not carry over a scope id.
				return new BindingEntry( Typ , Port , new IPAddress( IPAddress.GetAddressBytes() ) );
			}

			/// <summary>
			/// Creates an xml element filled with the IP binding config entry.
			/// </summary>
			/// <returns>The filled xml element.</returns>
			public XElement CreateConfigXml()
			{
				XElement eRoot = new XElement( XML_CONFIG_ROOT );
				eRoot.Add( new XElement( @"ClassVersion" , ClassVersion ) );
        eRoot.Add( new XElement( @"Typ" , Typ ) );
        eRoot.Add( new XElement( @"Port" , Port ) );
        // The address is written in its text form, which IPAddress.Parse reads back on load.
        eRoot.Add( new XElement( @"IPAddress" , IPAddress ) );

				return eRoot;
			}

			/// <summary>
			/// Creates an LDAP endpoint ip binding entry object
			/// from an xml element.
			/// </summary>
			/// <param name="a_xmlConfig">An xml element with the ip binding entry.</param>
			/// <returns>A LDAP endpoint ip binding entry object.</returns>
			public static BindingEntry CreateFromXml( XElement a_xmlConfig )
			{
				if ( a_xmlConfig.Name != LDAPIPBindingConfig.BindingEntry.XML_CONFIG_ROOT )
				{
					return null;
				}
				
				var cConfig	= new BindingEntry();
				XElement ce = a_xmlConfig.Element( "ClassVersion" );
				if ( ce != null )
					cConfig.ClassVersion = new Version( ce.Value );
				ce = a_xmlConfig.Element( "Typ" );
				if ( ce != null )
					cConfig.Typ = ce.Value;
				ce = a_xmlConfig.Element( "Port" );
				// Text that is not a number throws. No range check is made on the port here.
				if ( ce != null )
					cConfig.Port	= Convert.ToInt32( ce.Value );
				ce = a_xmlConfig.Element( "IPAddress" );
				if ( ce != null )
					cConfig.IPAddress = IPAddress.Parse(ce.Value);

				return cConfig;
			}
			#endregion Constructor and standard functions
		}
    #endregion IP Binding entry
  }
}

namespace CALBEREL.Atlas.Visualization.Config
{
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält ein einzelnes Suchergebnis der Teilnehmersuche
  /// </summary>
  [DataContract]
  public class CFGExtendedSearchUsersSearchHit : IExtensibleDataObject
  {
    /// <summary>
    /// Der Konstruktor
    /// </summary>
    public CFGExtendedSearchUsersSearchHit()
    {
      // These setters store "" for null and an empty guid for Guid, so the fields are never null
      // after construction.
      ConfigGroup = null;
      FirstName = null;
      Guid = null;
      LastName = null;
    }

    /// <summary>
    /// The parameter order is firstName, guid, lastName, configGroup, which differs from the order
    /// of the assignments. The arguments are all strings, so a swapped order still compiles.
    /// </summary>
    public CFGExtendedSearchUsersSearchHit(string firstName, string guid, string lastName, string configGroup)
    {
      // Each assignment goes through its normalizing setter: names are trimmed, and a blank guid
      // becomes the empty guid.
      ConfigGroup = configGroup;
      FirstName = firstName;
      Guid = guid;
      LastName = lastName;
    }

    /// <summary>
    /// Die Konfigurationsgruppe des Kontos
    /// </summary>
    [DataMember]
    private String configGroup;
    /// <summary>
    /// Der Vorname des Kontos
    /// </summary>
    [DataMember]
    private String firstName;
    /// <summary>
    /// Die Guid des Kontos
    /// </summary>
    [DataMember]
    private String guid;
    /// <summary>
    /// Der Nachname des Kontos
    /// </summary>
    [DataMember]
    private String lastName;

    /// <summary>
    /// Die Konfigurationsgruppe des Kontos
    /// </summary>
    public String ConfigGroup
    {
      // Deserialization writes the private fields directly, so the value may be null or untrimmed
      // when it arrives from the wire.
      get
      {
        return configGroup;
      }
      set
      {
        // Null becomes "" and surrounding whitespace is removed. "  Sales " is stored as "Sales".
        configGroup = (value == null) ? "" : value.Trim();
      }
    }

    /// <summary>
    /// Keeps members that this contract version does not know, so they survive a round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData 
    { 
      get; 
      set; 
    }

    /// <summary>
    /// Der Vorname des Kontos
    /// </summary>
    public String FirstName
    {
      get
      {
        return firstName;
      }
      set
      {
        // Null becomes "" and surrounding whitespace is removed.
        firstName = (value == null) ? "" : value.Trim();
      }
    }

    /// <summary>
    /// Die Guid des Kontos
    /// </summary>
    public String Guid
    {
      get
      {
        return guid;
      }
      set
      {
        // Null, "" or whitespace only all map to the string form of the empty guid. Any other
        // value is stored untrimmed and without a format check.
        if ((value == null) || value.Trim().Equals(String.Empty))
        {
          guid = ATGuid.EmptyGuid().ToString();
        }
        else
        {
          guid = value;
        }
      }
    }

    /// <summary>
    /// Der Nachname des Kontos
    /// </summary>
    public String LastName
    {
      get
      {
        return lastName;
      }
      set
      {
        // Null becomes "" and surrounding whitespace is removed.
        lastName = ((value == null) ? "" : value.Trim());
      }
    }

    /// <summary>
    /// Der Name des Kontos, ergibt sich aus LastName FirstName
    /// </summary>
    public String Name
    {
      get
      {
        // Built as last name, a space, then first name, trimmed. Last "Meier" and first "" give
        // "Meier". Both empty give "".
        return ( LastName + " " + FirstName ).Trim();
      }
      // Name is derived from the other fields, so assigned values are ignored.
      set
      {
      }
    }
  }
}

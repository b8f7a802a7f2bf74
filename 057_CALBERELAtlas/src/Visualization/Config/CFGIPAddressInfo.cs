namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält Informationen zu einer IP-Adresse
  /// </summary>
  [DataContract]
  public class CFGIPAddressInfo : ATVisualParamObject
  {
    /// <summary>
    /// Konstruktor
    /// </summary>
    public CFGIPAddressInfo(string hostNameOrAddress, bool isLocal, bool isLoopback)
    {
      // The properties have private setters, so instances cannot be changed after construction.
      // Deserialization still sets them.
      HostNameOrAddress = hostNameOrAddress;
      IsLocal = isLocal;
      IsLoopback = isLoopback;
    }

    /// <summary>
    /// Der Hostname oder die Adresse, die ermittelt werden soll
    /// </summary>
    [DataMember]
    public string HostNameOrAddress { get; private set; }
    
    /// <summary>
    /// Enthält die Information, ob diese IP-Adresse lokal verwendet wird
    /// </summary>
    [DataMember]
    public bool IsLocal { get; private set; }

    /// <summary>
    /// Enthält die Information, ob diese IP-Adresse auf die Loopback-Schnittstelle verweist.
    /// </summary>
    [DataMember]
    public bool IsLoopback { get; private set; }

    /// <summary>
    /// Returns a fixed type name, not the address.
    /// </summary>
    public override string ToString()
    {
      return "CFGIPAddressInfo";
    }
  }
}

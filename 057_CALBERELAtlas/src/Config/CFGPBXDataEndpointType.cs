using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config {
  /// <summary>
  /// Members carry explicit numbers because the value is persisted and exchanged; Default is 0, so
  /// an unset field restores default settings.
  /// </summary>
  [DataContractAttribute]
  public enum CFGPBXDataEndpointType {
    /// <summary>
    /// Restores default configuration settings 
    /// </summary>
    [EnumMember]
    Default = 0,
    /// <summary>
    /// Uses the TSP Interface of the PBX-connected Gateway on the User-PC. Set-Via IP-Clt configmenu.
    /// </summary>
    [EnumMember]
    Gateway = 1,
    /// <summary>
    /// Connects DataClt directly to the Phone-Server of a SIP Connection X (OpenScape-Voice)
    /// </summary>
    [EnumMember]
    SipConnectionXPhoneServer = 2,
    /// <summary>
    /// Connects DataClt directly to the CSTA-Services (discovery.xml) of a SIP Connection X (OpenScape Contact Center)
    /// </summary>
    [EnumMember]
    SipConnectionXcc = 3,

  }
}

using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Information about this client.
  /// </summary>
  [DataContract]
  public class ATClientInfo: IExtensibleDataObject
  {
    /// <summary>
    /// CTOR 
    /// </summary>
    public ATClientInfo(ATClientType a_clientType, string a_clientVersionDisplayInfo)
    {
      ClientType = a_clientType;
      ClientVersionDisplayInfo = a_clientVersionDisplayInfo;

      // A missing or whitespace-only display string falls back to the assembly's informational
      // version.
      if (String.IsNullOrWhiteSpace(ClientVersionDisplayInfo))
      {
        ClientVersionDisplayInfo = ATAssemblyInfo.InformationalVersion;
      }
    }

    /// <summary>
    /// Gets/Sets the clienttype.
    /// </summary>
    [DataMember]
    public ATClientType ClientType { get; set; }

    /// <summary>
    /// Gets/Sets a client version info.
    /// </summary>
    [DataMember]
    public string ClientVersionDisplayInfo { get; set; }

    /// <summary>
    /// <see langword="true"/> if the client is inactive (not visibilized)
    /// <para /><see langword="false"/> if the client is still active 
    /// </summary>
    [DataMember]
    public bool? IsClientInactive { get; set; }

    #region IExtensibleDataObject
    /// <summary>
    /// Keeps members unknown to this contract version, so round-tripping through a newer peer does
    /// not lose them.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; } 
    #endregion
  }
}

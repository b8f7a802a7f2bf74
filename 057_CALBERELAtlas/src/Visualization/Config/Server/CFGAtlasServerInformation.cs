/*
 * Serializable set of server state flags and identifiers with public setters: admin password
 * state, computer identifier, control mode, feature flags, health warnings, agent validity flags
 * and the service account name. Both string properties turn null or whitespace into an empty
 * string. Because the DataMember sits on the properties, this also happens during deserialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.HealthManagement;


namespace CALBEREL.Atlas.Visualization.Config.Server
{
  [DataContract]
  public class CFGAtlasServerInformation : ATVisualParamObject
  {
    #region constructors
    public CFGAtlasServerInformation()
    {
      // Defaults: the admin password counts as default, control mode is Uc and the two feature
      // flags are off. ComputerIdentifier's null is stored as empty by its setter, and
      // HealthManagerWarnings is left null.
      AdminPasswortIsDefault = true;
      ComputerIdentifier = null;
      ControlMode = ATInstallationControlModes.Uc;
      HasFeatureAnalytics = false;
      HasFeatureConference_AnyDevice = false;
      SuperadminWithEMailExists = false;
    }
    #endregion

    #region properties
    [DataMember]
    public bool AdminPasswortIsDefault { get; set; }

    private string computerIdentifier = string.Empty;
    [DataMember]
    public string ComputerIdentifier
    {
      get
      {
        return computerIdentifier;
      }
      set
      {
        computerIdentifier = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
      }
    }

    [DataMember]
    public ATInstallationControlModes ControlMode { get;set;}

    [DataMember]
    public bool HasFeatureAnalytics { get; set; }

    [DataMember]
    public bool HasFeatureConference_AnyDevice { get; set; }

    [DataMember]
    public List<ATHealthWarning> HealthManagerWarnings { get; set; }

    [DataMember]
    public bool SuperadminWithEMailExists { get; set; }

    [DataMember]
    public bool VoiceMailTemplatesWithInvalidAgentExist { get; set; }

    [DataMember]
    public bool HotlinesWithInvalidAgentExist { get; set; }

    private string serviceAccountName = string.Empty;
    [DataMember]
    public string ServiceAccountName
    {
      get
      {
        return serviceAccountName;
      }
      set
      {
        serviceAccountName = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
      }
    }
    #endregion

    #region methods
    public override string ToString()
    {
      return "CFGAtlasServerInformation";
    }
    #endregion
  }
}

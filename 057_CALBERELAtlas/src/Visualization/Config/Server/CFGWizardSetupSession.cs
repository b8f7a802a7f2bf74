/*
 * Holds the state of a setup wizard: product and feature flags, a hardware id, and five
 * sub-setting objects. The constructor first stores the branch values and XMPP domain in private
 * fields, then calls Clear. Clear builds fresh sub-settings from those stored values, so calling
 * it later resets the wizard to its starting input.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;


namespace CALBEREL.Atlas.Visualization.Config.Server
{
  [DataContract]
  public class CFGWizardSetupSession : ATVisualParamObject
  {
    #region variable
    /// <summary>
    /// Starting values kept so Clear can rebuild BranchSettings and ADSettings. As DataMembers they
    /// survive serialization, so Clear on a deserialized session rebuilds from the same values.
    /// </summary>
    [DataMember] private int? branchSettingsAreaCode;
    [DataMember] private int? branchSettingsCountryCode;
    [DataMember] private int? branchSettingsHomeNumber;
    [DataMember] private int? branchSettingsInternalCnoLength;
    [DataMember] private int? branchSettingsInternalCnoLengthFaxVoicemail;
    [DataMember] private int? branchSettingsTrkAccessCode;
    [DataMember] private string xmppDomain;
    /// <summary>
    /// Not a DataMember itself; it is serialized through the HardwareId property, whose setter
    /// replaces null or whitespace with an empty string.
    /// </summary>
    private string hardwareId;
    #endregion
    
    #region constructors
    public CFGWizardSetupSession(bool isEssentialsProduct, string hardwareId, bool hasFeatureFax, bool hasFeatureSMS, bool hasFeatureVoice, int? branchSettingsAreaCode, int? branchSettingsCountryCode, int? branchSettingsHomeNumber, int? branchSettingsInternalCnoLength, int? branchSettingsInternalCnoLengthFaxVoicemail, int? branchSettingsTrkAccessCode, string xmppDomain)
    {
      this.branchSettingsAreaCode = branchSettingsAreaCode;
      this.branchSettingsCountryCode = branchSettingsCountryCode;
      this.branchSettingsHomeNumber = branchSettingsHomeNumber;
      this.branchSettingsInternalCnoLength = branchSettingsInternalCnoLength;
      this.branchSettingsInternalCnoLengthFaxVoicemail = branchSettingsInternalCnoLengthFaxVoicemail;
      this.branchSettingsTrkAccessCode = branchSettingsTrkAccessCode;
      this.xmppDomain = xmppDomain;

      HardwareId = hardwareId;
      HasFeatureFax = hasFeatureFax;
      HasFeatureSMS = hasFeatureSMS;
      HasFeatureVoice = hasFeatureVoice;
      // Must be set before Clear, because ServerSettings is built from IsEssentialsProduct.
      IsEssentialsProduct = isEssentialsProduct;

      Clear();
    }
    #endregion

    #region properties
    [DataMember]
    public CFGWizardSetupSession_ADSettings ADSettings { get; private set; }

    [DataMember]
    public CFGWizardSetupSession_BranchSettings BranchSettings { get; private set; }
    
    [DataMember]
    public CFGWizardSetupSession_EMailServerSettings EMailServerSettings { get; private set; }

    [DataMember]
    public CFGWizardSetupSession_FixNetPBXSettings FixNetPBXSettings { get; private set; }

    /// <summary>
    /// Eindeutiges System gebundes Schlüsselmaterial.
    /// </summary>
    [DataMember]
    public string HardwareId
    {
      get
      {
        return hardwareId;
      }
      private set
      {
        if (string.IsNullOrWhiteSpace(value))
        {
          hardwareId = string.Empty;
          return;
        }

        hardwareId = value;
      }
    }

    [DataMember]
    public bool HasFeatureFax { get; private set; }

    [DataMember]
    public bool HasFeatureSMS { get; private set; }

    [DataMember]
    public bool HasFeatureVoice { get; private set; }

    [DataMember]
    public bool IsEssentialsProduct { get; private set; }

    [DataMember]
    public CFGWizardSetupSession_ServerSettings ServerSettings { get; private set; }
    #endregion

    #region methods
    /// <summary>
    /// Replaces all five sub-setting objects with new ones, so any edits made through the old
    /// objects are lost. HardwareId and the feature flags are kept.
    /// </summary>
    public void Clear()
    {
      ADSettings = new CFGWizardSetupSession_ADSettings(xmppDomain);

      BranchSettings = new CFGWizardSetupSession_BranchSettings(branchSettingsAreaCode, branchSettingsCountryCode, branchSettingsHomeNumber, branchSettingsInternalCnoLength, branchSettingsInternalCnoLengthFaxVoicemail, branchSettingsTrkAccessCode);

      EMailServerSettings = new CFGWizardSetupSession_EMailServerSettings();

      FixNetPBXSettings = new CFGWizardSetupSession_FixNetPBXSettings();

      ServerSettings = new CFGWizardSetupSession_ServerSettings(IsEssentialsProduct);
    }

    public override string ToString()
    {
      return "CFGWizardSetupSession";
    }
    #endregion
  }
}

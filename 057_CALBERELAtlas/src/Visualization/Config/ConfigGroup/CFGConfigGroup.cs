namespace CALBEREL.Atlas.Visualization.Config.ConfigGroup
{
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält die Einstellungen für eine Konfigurationsgruppe
  /// </summary>
  [DataContract]
  public class CFGConfigGroup : CFGBranchConfigGroupBase
  {
    /// <summary>
    /// Der Standard-Konstruktor
    /// </summary>
    public CFGConfigGroup()
    {
      // Every settings reference starts as the empty guid instead of null. GuidFederation is not
      // set and stays null.
      GuidAnnouncement = ATGuid.EmptyGuid();
      GuidClient = ATGuid.EmptyGuid();
      GuidCollaboration = ATGuid.EmptyGuid();
      GuidContactList = ATGuid.EmptyGuid();
      GuidFax = ATGuid.EmptyGuid();
      GuidInstantMessaging = ATGuid.EmptyGuid();
      GuidLanguage = ATGuid.EmptyGuid();
      GuidMobileControl = ATGuid.EmptyGuid();
      GuidPasswordComplexity = ATGuid.EmptyGuid();
      GuidPresence = ATGuid.EmptyGuid();
      GuidSms = ATGuid.EmptyGuid();
      GuidTelephony = ATGuid.EmptyGuid();
      GuidTemplateContainer = ATGuid.EmptyGuid();
      GuidVoicemail = ATGuid.EmptyGuid();
      IsDefault = false;
    }
    /// <summary>
    /// Der Konstruktor mit allen benötigten Parametern 
    /// </summary>
    public CFGConfigGroup(string id, string name, string description)
      : base(id, name, description)
    {
    }

    /// <summary>
    /// Das Verzeichnis, in dem diese Konfigurationsgruppe liegt
    /// </summary>
    [DataMember]
    private String branchName;

    /// <summary>
    /// Das Verzeichnis, in dem diese Konfigurationsgruppe liegt.
    /// </summary>
    public String BranchName
    {
      // Deserialization writes branchName directly, so the getter can return null or untrimmed
      // text.
      get { return branchName; }
      // Null becomes "" and surrounding whitespace is removed.
      set { branchName = (value == null) ? "" : value.Trim(); }
    }

    /// <summary>
    /// Die Guid der zugeordneten Announcement-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidAnnouncement { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Atlas-Client-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidClient { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Kollaborationseinstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidCollaboration { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Kontaktliesteneinstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidContactList { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Fax-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidFax { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Instand-Messaging-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidInstantMessaging { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Language-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidLanguage { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Mobility-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidMobileControl { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Passwort-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidPasswordComplexity { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Presence-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidPresence { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten SMS-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidSms { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Telephonie-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidTelephony { get; set; }

    /// <summary>
    /// Die Guid des zugeordneten Template-Containers
    /// </summary>
    [DataMember]
    public ATGuid GuidTemplateContainer { get; set; }

    /// <summary>
    /// Die Guid der zugeordneten Voicemail-Einstellungen
    /// </summary>
    [DataMember]
    public ATGuid GuidVoicemail { get; set; }

    /// <summary>
    /// The federation settings guid. The parameterless constructor does not set it.
    /// </summary>
    [DataMember]
    public ATGuid GuidFederation{ get; set; }

    /// <summary>
    /// Gibt an, ob diese Konfigurationgsgruppe als Standard-Konfigurationsgruppe verwendet werden soll
    /// </summary>
    [DataMember]
    public bool IsDefault { get; set; }
  }
}

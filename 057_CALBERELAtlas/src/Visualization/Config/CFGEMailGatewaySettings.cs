namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Runtime.Serialization;
  using CALBEREL.Atlas.Config;
  using CALBEREL.Atlas.MessageStore;

  /// <summary>
  /// Klasse, die E-Mail-Gateway-Einstellungen beinhaltet
  /// </summary>
  [DataContract]
  public class CFGEMailGatewaySettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
  {
    /// <summary>
    /// Parameter names used by the change listener. Each value equals its property name.
    /// </summary>
    public const string ParamExternalMailServerAddress = "ExternalMailServerAddress";
    public const string ParamExternalMailServerPort = "ExternalMailServerPort";
    public const string ParamExternalMailServerType = "ExternalMailServerType";
    public const string ParamIMAPPort = "IMAPPort";
    public const string ParamSenderId = "SenderId";
    public const string ParamMeetingSenderEmail = "MeetingSenderEmail";
    public const string ParamMeetingSenderDisplayName = "MeetingSenderDisplayName";
    public const string ParamSMTPEncryptionMode = "SMTPEncryptionMode";
    public const string ParamSMTPPassword = "SMTPPassword";
    public const string ParamSMTPPort = "SMTPPort";
    public const string ParamSMTPUserName = "SMTPUserName";
    public const string ParamTestEmail_EmailAddress = "TestEmail_EmailAddress";
    public const string ParamTestEmail_Send = "TestEmail_Send";
    public const string ParamUseExternalMailServer = "UseExternalMailServer";
    public const string ParamUseIntegratedMailServer = "UseIntegratedMailServer";
    public const string ParamUsesSMTPAuthentication = "UsesSMTPAuthentication";
    public const string ParamUsesSMTPEncryption = "UsesSMTPEncryption";

    /// <summary>
    /// Erzeugt einen neuen CFGEMailGatewaySettings-Typ
    /// </summary>
    /// <param name="externalMailServers">Liste externer E-Mail-Server</param>
    /// <param name="smtpEncryptionModes">Liste der SMTP-Verschlüsselungsoptionen</param>
    /// <param name="smtpEncryptionMode">Die aktuell gewählte SMTP-Verschlüsselungsoption</param>
    /// <param name="senderIdDefault">Die interne WinERT-E-Mail-Adresse für ausgehende E-Mails</param>
    public CFGEMailGatewaySettings(List<DictionaryEntry> externalMailServers, List<DictionaryEntry> smtpEncryptionModes, MessageStoreCltDefines.SMTPEncryptionModes smtpEncryptionMode, string senderIdDefault)
    {
      // Text fields start as "". The two option lists and SenderIdDefault are stored as passed,
      // with no null check.
      ExternalMailServerAddress = "";
      ExternalMailServerPort = "";
      ExternalMailServers = externalMailServers;
      ExternalMailServerType = MessageStoreCltDefines.ExternalMailserverTypes.None;
      ExtendedSettings = null;
      SenderId = "";
      MeetingSenderEmail = "";
      MeetingSenderDisplayName = "";
      SenderIdDefault = senderIdDefault;
      SMTPEncryptionMode = smtpEncryptionMode;
      SMTPEncryptionModes = smtpEncryptionModes;
      SMTPPassword = "";
      SMTPUserName = "";
      TestEmail_EmailAddress = "";
      TestEmail_Send = false;
      UseExternalMailServer = false;
      UsesSMTPAuthentication = false;
      // The encryption flag is derived from the chosen mode. Any mode other than None makes it
      // true. The two values can drift apart when either is set later.
      UsesSMTPEncryption = smtpEncryptionMode != MessageStoreCltDefines.SMTPEncryptionModes.None;
    }

    /// <summary>
    /// Gibt oder setzt die Serveradresse eines externen E-Mail-Servers
    /// </summary>
    [DataMember]
    public string ExternalMailServerAddress { get; set; }

    /// <summary>
    /// Gibt oder setzt den Port eines externen E-Mail-Servers
    /// </summary>
    [DataMember]
    public string ExternalMailServerPort { get; set; }

    /// <summary>
    /// Gibt die Liste der verfügbaren externen E-Mail-Server zurück
    /// </summary>
    [DataMember]
    public List<DictionaryEntry> ExternalMailServers { get; private set; }

    /// <summary>
    /// Gibt oder setzt den Typ des externen E-Mail-Servers
    /// </summary>
    [DataMember]
    public MessageStoreCltDefines.ExternalMailserverTypes ExternalMailServerType { get; set; }

    /// <summary>
    /// Gibt oder setzt die gewählte Absenderadresse für ausgehende E-Mails
    /// </summary>
    [DataMember]
    public string SenderId { get; set; }

    /// <summary>
    /// Gibt oder setzt die gewählte Absenderadresse für Meeting-Einladungen
    /// </summary>
    [DataMember]
    public string MeetingSenderEmail { get; set; }

    /// <summary>
    /// Gibt oder setzt den Anzeigenamen zu der gewählten Hinweis-E-Mail-Absenderadresse
    /// </summary>
    [DataMember]
    public string MeetingSenderDisplayName { get; set; }

    /// <summary>
    /// Gibt die interne WinERT-E-Mail-Adresse für ausgehende E-Mails zurück
    /// </summary>
    [DataMember]
    public string SenderIdDefault { get; private set; }

    /// <summary>
    /// Gibt oder setzt die ausgewählte SMTP-Verschlüsselungsoption
    /// </summary>
    [DataMember]
    public MessageStoreCltDefines.SMTPEncryptionModes SMTPEncryptionMode { get; set; }

    /// <summary>
    /// Gibt die Liste der verfügbaren SMTP-Verschlüsselungsoptionen zurück
    /// </summary>
    [DataMember]
    public List<DictionaryEntry> SMTPEncryptionModes { get; private set; }

    /// <summary>
    /// Gibt oder setzt das SMTP-Passwort
    /// </summary>
    [DataMember]
    public string SMTPPassword { get; set; }

    /// <summary>
    /// Gibt oder setzt den SMTP-Benutzernamen
    /// </summary>
    [DataMember]
    public string SMTPUserName { get; set; }

    /// <summary>
    /// Gibt oder setzt die Testmail-E-Mail-Adresse
    /// </summary>
    [DataMember]
    public string TestEmail_EmailAddress { get; set; }

    /// <summary>
    /// Gibt oder setzt das Senden-Flag der Testemail
    /// </summary>
    [DataMember]
    public bool TestEmail_Send { get; set; }

    /// <summary>
    /// Gibt oder setzt das Flag, ob ein externer E-Mail-Server verwendet werden soll
    /// </summary>
    [DataMember]
    public bool UseExternalMailServer { get; set; }

    /// <summary>
    /// Gibt oder setzt das Flag, ob sich WinERT am SMTP-Server authentifiziert
    /// </summary>
    [DataMember]
    public bool UsesSMTPAuthentication { get; set; }

    /// <summary>
    /// Gibt oder setzt das Flag, ob SMTP-Verschlüsselung verwendet wird
    /// </summary>
    [DataMember]
    public bool UsesSMTPEncryption { get; set; }

    /// <summary>
    /// Changes to the DataSet are reported in table form instead of as a single value.
    /// </summary>
    [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.DataSet)]
    [DataMember]
    public DataSet ExtendedSettings { get; set; }

    /// <summary>
    /// Marks whether ExtendedSettings was edited. The constructor leaves it false.
    /// </summary>
    [DataMember]
    public bool ExtendedSettingsModified { get; set; }

    /// <summary>
    /// The registered names use the listener key "CFGEMailGatewaySettings". "ExtendedSettings" is
    /// given as a literal, because there is no Param constant for it.
    /// </summary>
    public void AddChangeListener()
    {
      AddChangeListener(new ATVisualParamChangeListener("CFGEMailGatewaySettings",
        new[] {ParamExternalMailServerAddress, 
        ParamExternalMailServerPort, 
        ParamSenderId,
        ParamMeetingSenderEmail,
        ParamMeetingSenderDisplayName,
        ParamSMTPEncryptionMode, 
        ParamSMTPPassword, 
        ParamSMTPUserName,
        ParamUseExternalMailServer, 
        ParamUsesSMTPAuthentication, 
        ParamUsesSMTPEncryption,
        "ExtendedSettings"
         }));
    }

    /// <summary>
    /// Returns a localized display text from the resources, not the settings values.
    /// </summary>
    public override string ToString()
    {
      return ResX.Ids_Settings;
    }
  }
}

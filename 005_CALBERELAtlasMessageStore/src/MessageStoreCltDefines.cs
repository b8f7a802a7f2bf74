using System.Runtime.Serialization;

namespace CALBEREL.Atlas.MessageStore
{
  /// <summary>
  /// Defines
  /// </summary>
  public static class MessageStoreCltDefines
  {
    /// <summary>
    /// Client-seitige Methode zum Senden von Mails
    /// </summary>
    [DataContract]
    public enum ClientSendMailMethods
    {
      /// <summary>
      /// Das Senden von E-Mails erfolgt via MessageStoreModule
      /// </summary>
      [EnumMember]
      Email,
      /// <summary>
      /// Das Senden von E-Mails erfolgt intern mittels speziellen Callback Interface
      /// </summary>
      [EnumMember]
      InternalInterface,
      /// <summary>
      /// Das Senden von E-Mails erfolgt über den zentralen SMTP-Server (von anderen
      /// Client-Versionen benannt)
      /// </summary>
      [EnumMember]
      CentralSmtp
    }

    /// <summary>
    /// Bekannte Typen von Exchange-Servern oder Other
    /// </summary>
    [DataContract]
    public enum ExternalMailserverTypes
    {
      /// <summary>
      /// Domino server
      /// </summary>
      [EnumMember]
      Domino,
      /// <summary>
      /// Exchange Server
      /// </summary>
      [EnumMember]
      Exchange,
      /// <summary>
      /// Internet
      /// </summary>
      [EnumMember]
      Internet,
      /// <summary>
      /// Sonderfall: Kein externer Mailserver. Die Mails werden vom Server mit der
      /// Mailqueue versandt. Der Mailqueue Server darf keine Credentials benötigen.
      /// Diese Option gilt nur für SMTP-Queues (Outbox).
      /// </summary>
      [EnumMember]
      None,
      /// <summary>
      /// Andere Mailserver wie zum Beispiel IBM Lotus Notes.
      /// WebMessage holt sich damit den ExternalMailserver.
      /// </summary>
      [EnumMember]
      Other,
      /// <summary>
      /// Office 365 (von anderen Client-Versionen benannt)
      /// </summary>
      [EnumMember]
      Office365
    }

    /// <summary>
    /// SMTP-Verschlüsselungsmethode
    /// </summary>
    [DataContract]
    public enum SMTPEncryptionModes
    {
      /// <summary>
      /// keine Verschlüsselung
      /// </summary>
      [EnumMember]
      None,
      /// <summary>
      /// Verschlüsselung via SSL/TLS ab Verbindungsaufbau
      /// </summary>
      [EnumMember]
      SSL,
      /// <summary>
      /// Verschlüsselung via STARTTLS
      /// </summary>
      [EnumMember]
      TLS
    }
  }
}

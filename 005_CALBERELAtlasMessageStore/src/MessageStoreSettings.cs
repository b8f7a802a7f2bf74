using System;
using CALBEREL.Atlas.MessageStore;

namespace CALBEREL.Atlas.MessageStore
{
  /// <summary>
  /// Repräsentiert die Settings für Nachrichten.
  /// </summary>
  [Serializable]
  public class MessageStoreSettings : IEquatable<MessageStoreSettings>
  {
    #region Member

    private ATStringCollection m_incomingMailServers;
    private ATStringCollection m_dynamicIncomingMailServers;

    #endregion Member

    /// <summary>
    /// Standard-Mailserver Settings erstellen
    /// </summary>
    public MessageStoreSettings()
    {
      // Of all the checks, only the internal mail server check is on by default.
      CheckExternalMailserver = false;
      CheckExternalMailserverSMTPAuthenticate = false;
      CheckIncomingMailservers = false;
      CheckInternalMailboxes = false;
      CheckInternalMailserver = true;
      ClientSendMailMethod = MessageStoreCltDefines.ClientSendMailMethods.Email;
      // Null through the setter stores an empty collection, so the getter never returns null.
      DynamicIncomingMailservers = null;
      ExternalMailserver = string.Empty;
      ExternalMailserverPortSmtp = 0;
      ExternalMailserverSMTPEncryptionMode = MessageStoreCltDefines.SMTPEncryptionModes.None;
      ExternalMailserverSMTPPassword = null;
      ExternalMailserverSMTPUsername = null;
      ExternalMailserverType = MessageStoreCltDefines.ExternalMailserverTypes.Other;
      IncomingMailservers = null;
      InternalMailserver = null;
      // The default IMAP port 2511 is not the IMAP standard port, while SMTP uses the standard 25.
      InternalMailserverPortImap = 2511;
      InternalMailserverPortSmtp = 25;
      InternalMailserverSenderEmail = null;
      MeetingSenderEmail = null;
      MeetingSenderDisplayName = null;
    }

    /// <summary>
    /// prüft, ob der ExternalMailserver erreichbar ist.
    /// </summary>
    public bool CheckExternalMailserver { get; set; }

    /// <summary>
    /// prüft, ob externer Mailserver-Benutzer und Passwort korrekt sind.
    /// </summary>
    public bool CheckExternalMailserverSMTPAuthenticate { get; set; }

    /// <summary>
    /// prüft, ob IncomingMailservers erreichbar sind
    /// </summary>
    public bool CheckIncomingMailservers { get; set; }

    /// <summary>
    /// prüft, ob internal mail boxes erreichbar sind
    /// </summary>
    public bool CheckInternalMailboxes { get; set; }

    /// <summary>
    /// prüft, ob der interne Mailserver erreichbar ist und die Credentials korrekt sind
    /// </summary>
    public bool CheckInternalMailserver { get; set; }

    /// <summary>
    /// Client-seitige Methode zum Senden von Mails
    /// </summary>
    public MessageStoreCltDefines.ClientSendMailMethods ClientSendMailMethod { get; set; }

    /// <summary>
    /// Dynamische Liste von IMAP-Servern, die auf dem MessageStoreModule selbst ermittelt werden
    /// </summary>
    public ATStringCollection DynamicIncomingMailservers
    {
      get
      {
        return m_dynamicIncomingMailServers;
      }
      set
      {
        m_dynamicIncomingMailServers = value == null ? new ATStringCollection() : value;
      }
    }

    /// <summary>
    /// Externer AtlasSMTP-Server (inkl. eventuell neuer Portnummer)
    /// </summary>
    public string ExternalMailserver { get; set; }

    /// <summary>
    /// Portnummer des SMTP-Servers
    /// </summary>
    public int ExternalMailserverPortSmtp { get; set; }

    /// <summary>
    /// Protokoll für Verbindungsaufbau zum SMTP-Server
    /// </summary>
    public MessageStoreCltDefines.SMTPEncryptionModes ExternalMailserverSMTPEncryptionMode { get; set; }

    /// <summary>
    /// SMTP-Serverpasswort falls der SMTP-Server Authentifizierung benötigt
    /// </summary>
    public string ExternalMailserverSMTPPassword { get; set; }

    /// <summary>
    /// SMTP-Servername falls der SMTP-Server Authentifizierung benötigt
    /// </summary>
    public string ExternalMailserverSMTPUsername { get; set; }

    /// <summary>
    /// Typ des externen Mailservers
    /// </summary>
    public MessageStoreCltDefines.ExternalMailserverTypes ExternalMailserverType { get; set; }

    /// <summary>
    /// Liste der IMAP-Server Namen (inkl. Portnummer)
    /// </summary>
    public ATStringCollection IncomingMailservers
    {
      get
      {
        // The getter returns a new merged copy each time: the static servers, followed by any
        // dynamic servers not already present. Adding to the result does not change the settings.
        ATStringCollection result = m_incomingMailServers.Clone();

        foreach (string item in DynamicIncomingMailservers)
        {
          if (!result.Contains(item))
            result.Add(item);
        }

        return result;
      }
      set
      {
        m_incomingMailServers = value == null ? new ATStringCollection() : value;
      }
    }

    /// <summary>
    /// interner AtlasSMTP-Server (inkl. eventuell neuer Portnummer)
    /// </summary>
    public string InternalMailserver { get; set; }

    /// <summary>
    /// Portnummer des internen IMAP-Servers
    /// </summary>
    public int InternalMailserverPortImap { get; set; }

    /// <summary>
    /// Portnummer des internen SMTP-Servers
    /// </summary>
    public int InternalMailserverPortSmtp { get; set; }

    /// <summary>
    /// Absender Emailadresse für Server (Server E-Mails und Benutzer-E-Mails)
    /// </summary>
    public string InternalMailserverSenderEmail { get; set; }

    /// <summary>
    /// Absender Emailadresse für Meeting Einladungen und Absagen.
    /// </summary>
    public string MeetingSenderEmail { get; set; }

    /// <summary>
    /// Anzeigename im Email-Header für Meeting Einladungen und Absagen.
    /// </summary>
    public string MeetingSenderDisplayName { get; set; }

    /// <summary>
    ///  Gibt an, ob das Objekt mit einem anderen Objekt gleichen Typs übereinstimmt.
    /// </summary>
    /// <param name="a_other">ein Objekt, das mit diesem Objekt verglichen werden soll.</param>
    /// <returns>true, wenn das angegebene Objekt gleich diesem Objekt ist, andernfalls false.</returns>
    public bool Equals(MessageStoreSettings a_other)
    {
      // a_other must not be null. IncomingMailservers builds a new collection on every read, so
      // its == compares two fresh references (unless ATStringCollection overloads ==), and this
      // line then never matches; DynamicIncomingMailservers is not compared.
      return CheckExternalMailserver == a_other.CheckExternalMailserver &&
              CheckExternalMailserverSMTPAuthenticate == a_other.CheckExternalMailserverSMTPAuthenticate &&
              CheckIncomingMailservers == a_other.CheckIncomingMailservers &&
              CheckInternalMailboxes == a_other.CheckInternalMailboxes &&
              CheckInternalMailserver == a_other.CheckInternalMailserver &&
              ClientSendMailMethod == a_other.ClientSendMailMethod &&
              ExternalMailserver == a_other.ExternalMailserver &&
              ExternalMailserverPortSmtp == a_other.ExternalMailserverPortSmtp &&
              ExternalMailserverSMTPEncryptionMode == a_other.ExternalMailserverSMTPEncryptionMode &&
              ExternalMailserverSMTPPassword == a_other.ExternalMailserverSMTPPassword &&
              ExternalMailserverSMTPUsername == a_other.ExternalMailserverSMTPUsername &&
              ExternalMailserverType == a_other.ExternalMailserverType &&
              IncomingMailservers == a_other.IncomingMailservers &&
              InternalMailserver == a_other.InternalMailserver &&
              InternalMailserverPortImap == a_other.InternalMailserverPortImap &&
              InternalMailserverPortSmtp == a_other.InternalMailserverPortSmtp &&
              MeetingSenderEmail == a_other.MeetingSenderEmail &&
              MeetingSenderDisplayName == a_other.MeetingSenderDisplayName &&
              InternalMailserverSenderEmail == a_other.InternalMailserverSenderEmail;
    }
  }
}

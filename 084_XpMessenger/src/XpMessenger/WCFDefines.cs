namespace XpMessenger
{
  /// <summary>
  /// Kind of a contact handed between the native contact handler and the Commander API client.
  /// Free and Preliminary are placeholders; the "Changed" kinds answer an earlier asynchronous add.
  /// </summary>
  public enum WCFContactType
  {
    Unknown = 0,
    Free,
    Preliminary,
    ctLocal,
    ctAdhoc,
    CommanderContactForContactId,
    CommanderContactForContactIdChanged,
    CommanderContactForSELF,
    CommanderContactForSELFChanged,
  }

  /// <summary>
  /// Kinds of the messages queued for the session's worker thread.
  /// </summary>
  public enum WCFMessageType
  {
    Unknown = 0,
    NOP,
    Contact,
    ContactList,
    PropertiesChanged,
    Shutdown,
    WCFRestartRequired,
  }

  /// <summary>
  /// Client property whose change is reported to the session.
  /// </summary>
  public enum WCFClientPropertyType
  {
    Unknown = 0,
    FeatureFlags,
  }

  /// <summary>
  /// Same values as the host's XpDotNet.Diagnostics.LogLevel, which WCFLogger casts to by number.
  /// </summary>
  public enum WCFLogLevel
  {
    Warning = 1,
    Error = 2,
    Critical = 3,
  }
}

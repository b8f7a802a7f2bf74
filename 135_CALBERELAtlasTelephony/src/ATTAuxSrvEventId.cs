namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// Some global constants for standard auxiliar services server events
  /// </summary>
  public class ATTAuxSrvEventId
  {
    /// <summary>
    /// Instances carry no state; only the static ids are used. A client must pass the same id that
    /// the providing server was created with. Ids 7 to 9 are not defined here.
    /// </summary>
    public ATTAuxSrvEventId()
    {
    }

    /// <summary>
    /// Event Id for the XCUserStatus auxiliar service server.
    /// </summary>
    public static readonly int XCUserStatus = 1;
    
    /// <summary>
    /// Event Id for the XCUserStatusText auxiliar service server.
    /// </summary>
    public static readonly int XCUserStatusText = 2;
    
    /// <summary>
    /// Event Id for the Journal auxiliar service server.
    /// </summary>
    public static readonly int XCTelephonyJournalEntry = 3;
    
    /// <summary>
    /// Event Id for the Presence auxiliar service server.
    /// </summary>
    public static readonly int XCPresenceStatus = 4;
    
    /// <summary>
    /// Event Id for the SpecialDevice auxiliar service server.
    /// </summary>
    public static readonly int UMSEvents = 5;
    
    /// <summary>
    /// Event Id for the IM Device auxiliar service server.
    /// </summary>
    public static readonly int XCInstantMessaging = 6;    
    
    /// <summary>
    /// Event Id for the ConfigUMSWorkflowEvent device auxiliar service server.
    /// </summary>
    public static readonly int ConfigUMSWorkflowEvent = 10;
    
    /// <summary>
    /// Event Id for the XCUserServices auxiliar service server.
    /// </summary>
    public static readonly int XCUserServices = 11;

    /// <summary>
    /// Event Id for the IATSecUserManager auxiliar service server.
    /// </summary>
    public static readonly int IATSecUserManager = 12;
  }
}

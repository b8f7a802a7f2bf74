namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Values are single bits but not in ascending order; keep each value unchanged when editing.
   /// </summary>
   public enum enumConferenceMemberStates
   {
      CFMS_UNKNOWN = 0x00000000,
      CFMS_IDLE = 0x00000040,
      CFMS_SIGNALLING = 0x00000002,
      CFMS_CONNECTED = 0x00000010,
      CFMS_DELETED = 0x00000001,
      CFMS_KICKED = 0x00000100,
      /// <summary>
      /// The member's call is being dialed and rings at the member (named by other client
      /// versions). Member states are the member call's raw call states, so this takes the bit of
      /// enumCallStates.CS_DIALING.
      /// </summary>
      Alerting = 0x00000008,
   }
}

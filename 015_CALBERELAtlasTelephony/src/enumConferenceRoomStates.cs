namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Values are single bits, deliberately not in ascending order.
   /// </summary>
   public enum enumConferenceRoomStates
   {
      CFRS_UNKNOWN = 0x00000000,
      CFRS_ACTIVE = 0x00000010,
      CFRS_IDLE = 0x00000100,
      CFRS_HIDDEN = 0x00000040,
      CFRS_CLOSING = 0x00000020,
      CFRS_CLOSED = 0x00000001,
      /// <summary>
      /// Scheduled but not yet in service (named by other client versions; a free bit above
      /// CFRS_IDLE).
      /// </summary>
      Scheduled = 0x00000200,
   }
}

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
   }
}

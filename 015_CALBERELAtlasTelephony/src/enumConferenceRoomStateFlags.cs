/*
 * Room attribute bits over a zero CFRA_EMPTY; bits 0x1 and 0x8 have no member.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceRoomStateFlags
   {
      CFRA_EMPTY = 0x00000000,
      CFRA_MUTED = 0x00000002,
      CFRA_LOCKED = 0x00000004,
      CFRA_RECORDING = 0x00000010,
      CFRA_RECORDING_PAUSE = 0x00000020,
      CFRA_ADHOC = 0x00000040,
      CFRA_MODERATOR_CONNECTED = 0x00000080,
      CFRA_NO_CONFERENCE = 0x00000100,
   }
}

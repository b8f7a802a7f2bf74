/*
 * Mute actions for moderator and member, each a distinct bit over a zero CFMT_ACTION_NONE, so
 * several can be combined.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceMuteActions
   {
      CFMT_ACTION_NONE = 0x00000000,
      CFMT_ACTION_MODERATOR_MUTE = 0x00000001,
      CFMT_ACTION_MODERATOR_MUTE_LOCK = 0x00000002,
      CFMT_ACTION_MODERATOR_UNLOCK = 0x00000004,
      CFMT_ACTION_MEMBER_MUTE = 0x00000008,
      CFMT_ACTION_MEMBER_UNMUTE = 0x00000010,
      CFMT_ACTION_MEMBER_UNMUTE_LOCKED = 0x00000020,
   }
}

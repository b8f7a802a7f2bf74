/*
 * Room capability bits, all at 0x10000 or above; the low 16 bits carry none, and CFRC_UNKNOWN is
 * zero.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceRoomCaps
   {
      CFRC_UNKNOWN = 0x00000000,
      CFRC_TOGGLE_MUTE_ALL = 0x00010000,
      CFRC_TOGGLE_DEAF_ALL = 0x00020000,
      CFRC_CHANGE_VOLUME_ALL = 0x00040000,
      CFRC_CHANGE_ENERGY_ALL = 0x00080000,
      CFRC_CHANGE_RECORD = 0x00100000,
      CFRC_TOGGLE_LOCK = 0x00200000,
      CFRC_CLOSE = 0x00400000,
      CFRC_ADD_MEMBER = 0x00800000,
      CFRC_UNHIDE = 0x01000000,
      CFRC_MUTE_V10 = 0x02000000,
   }
}

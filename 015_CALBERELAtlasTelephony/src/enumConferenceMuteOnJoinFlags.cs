/*
 * Mute-on-join flags in pairs by party kind: each lock bit is its mute bit shifted left by one,
 * for example internal mute 0x4 and its lock 0x8.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceMuteOnJoinFlags
   {
      CFMT_ONJOIN_NONE = 0x00000000,
      CFMT_ONJOIN_MODERATOR_MUTE = 0x00000001,
      CFMT_ONJOIN_MODERATOR_MUTE_LOCK = 0x00000002,
      CFMT_ONJOIN_INTERNAL_MUTE = 0x00000004,
      CFMT_ONJOIN_INTERNAL_MUTE_LOCK = 0x00000008,
      CFMT_ONJOIN_EXTERNAL_MUTE = 0x00000010,
      CFMT_ONJOIN_EXTERNAL_MUTE_LOCK = 0x00000020,
      CFMT_ONJOIN_UNKNOWN_MUTE = 0x00000040,
      CFMT_ONJOIN_UNKNOWN_MUTE_LOCK = 0x00000080,
   }
}

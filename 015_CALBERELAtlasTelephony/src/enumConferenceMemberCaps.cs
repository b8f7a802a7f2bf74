/*
 * Member capability bits; only CFMC_UNKNOWN is zero, and the bits 0x2000 through 0x8000 have no
 * member.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceMemberCaps
   {
      CFMC_UNKNOWN = 0x00000000,
      /// <summary>
      /// Sits alone below the run of capability bits that starts at 0x10000.
      /// </summary>
      CFMC_SET_MUTE_ONJOIN = 0x00001000,
      CFMC_TOGGLE_MUTE = 0x00010000,
      CFMC_TOGGLE_DEAF = 0x00020000,
      CFMC_CHANGE_VOLUME = 0x00040000,
      CFMC_CHANGE_ENERGY = 0x00080000,
      CFMC_SPEAK = 0x00100000,
      CFMC_HANGUP = 0x00200000,
      CFMC_KICK = 0x00400000,
      CFMC_OUTCALL = 0x00800000,
      CFMC_CHANGE_ROLE = 0x01000000,
      CFMC_DROP_CHANNEL = 0x02000000,
      CFMC_TOGGLE_HIDE = 0x04000000,
      CFMC_ACCEPT = 0x08000000,
      CFMC_NOTICE = 0x10000000,
      CFMC_SET_CLIENT_TAG = 0x20000000,
      CFMC_MUTE_V10 = 0x40000000,
   }
}

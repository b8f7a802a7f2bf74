/*
 * Member attribute bits from 0x1 to 0x2000 over a zero CFMA_EMPTY; each is distinct, so several
 * can hold at once.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumConferenceMemberStateFlags
   {
      CFMA_EMPTY = 0x00000000,
      CFMA_MODERATOR = 0x00000001,
      CFMA_MUTED = 0x00000002,
      CFMA_DEAF = 0x00000004,
      CFMA_SPEAKING = 0x00000008,
      CFMA_HIDDEN = 0x00000010,
      CFMA_ACCEPTED = 0x00000020,
      CFMA_NOTICED = 0x00000040,
      CFMA_ORGANIZER = 0x00000080,
      CFMA_CREATOR = 0x00000100,
      CFMA_ACTIVATOR = 0x00000200,
      /// <summary>
      /// These mute bits are distinct from CFMA_MUTED, so testing one does not test the other.
      /// </summary>
      CFMA_MUTED_BY_SYSTEM = 0x00000400,
      CFMA_MUTED_BY_MODERATOR = 0x00000800,
      CFMA_MUTED_LOCKED_BY_MODERATOR = 0x00001000,
      CFMA_MUTE_ONJOIN_ACTIVE = 0x00002000,
   }
}

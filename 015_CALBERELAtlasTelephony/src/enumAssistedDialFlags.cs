/*
 * Flags for an assisted dial: single bits for options, a four-bit transfer-method field, and two
 * cancel bits.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumAssistedDialFlags
   {
      ADFLAG_EMPTY = 0x00000000,
      ADFLAG_IGNORE_PICKUP = 0x00000001,
      ADFLAG_IGNORE_FORWARD = 0x00000002,
      ADFLAG_TRANSFER_TO_BUSY_DESTINATION = 0x00000004,
      ADFLAG_ENABLE_MICROPHONEMUTE = 0x00000008,
      ADFLAG_DISABLE_VERIFY_ASSISTED_NUMBER = 0x00000010,
      ADFLAG_TRANSFERMETHOD_BLIND = 0x00000100,
      ADFLAG_TRANSFERMETHOD_CONSULTATION = 0x00000200,
      /// <summary>
      /// 0x300 equals BLIND|CONSULTATION, so read the method as flags &amp;
      /// ADFLAG_TRANSFERMETHOD_MASK compared for equality; 0x0310 gives 0x300.
      /// </summary>
      ADFLAG_TRANSFERMETHOD_TO_EXT_WITH_CONSULTATION = 0x00000300,
      ADFLAG_TRANSFERMETHOD_MASK = 0x00000F00,
      ADFLAG_CANCEL_UNHOLD_DROP = 0x00001000,
      ADFLAG_CANCEL_PICKUP_DROP = 0x00002000,
   }
}

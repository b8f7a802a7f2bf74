namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Only unknown is defined.
   /// </summary>
   public enum enumConfigChangeReason
   {
      CCR_UNKNOWN = 0x00000000,
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Why a line's configuration is asked for.
   /// </summary>
   public enum enumConfigChangeReason
   {
      CCR_UNKNOWN = 0x00000000,
      /// <summary>
      /// The line is being initialised (named by other client versions; the next free value).
      /// </summary>
      InitLine = 0x00000001,
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// How a line's configuration change is handled.
   /// </summary>
   public enum enumConfigChangeMode
   {
      CCM_DEFAULT = 0x00000000,
      /// <summary>
      /// The user is asked how to handle the change (named by other client versions; the next free value).
      /// </summary>
      Ask = 0x00000001,
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Only a default is defined.
   /// </summary>
   public enum enumConfigChangeMode
   {
      CCM_DEFAULT = 0x00000000,
   }
}

/*
 * Flags with a zero default and one option bit.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumAutoPhoneFlags
   {
      AUTOPHONEFLAG_DEFAULT = 0x00000000,
      AUTOPHONEFLAG_EQUAL_PROVIDER = 0x00000001,
   }
}

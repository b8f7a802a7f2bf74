/*
 * Four single-bit class values; none is zero, so default(enumClasses) has no name.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumClasses
   {
      CLASS_PROPERTY = 0x00000001,
      CLASS_LINE = 0x00000002,
      CLASS_PHONE = 0x00000004,
      CLASS_SYSTEM = 0x00000008,
   }
}

/*
 * Number formats, each a distinct bit above a zero CNFMT_UNKNOWN, from dialable and display forms
 * to national, international and SIP ones.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumCallNumberFormat
   {
      CNFMT_UNKNOWN = 0x00000000,
      CNFMT_DIALABLE = 0x00000001,
      CNFMT_DISPLAY = 0x00000002,
      CNFMT_HASHCODE = 0x00000004,
      CNFMT_CANONICAL = 0x00000008,
      CNFMT_NATIONAL = 0x00000010,
      CNFMT_INTERNATIONAL = 0x00000020,
      CNFMT_INTERNATIONAL_FLAT = 0x00000040,
      CNFMT_SIP = 0x00000080,
   }
}

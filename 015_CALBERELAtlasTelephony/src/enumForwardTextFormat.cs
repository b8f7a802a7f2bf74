/*
 * Three format bits that can be combined; no member is zero.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumForwardTextFormat
   {
      FWDTFMT_DEFAULT = 0x00000001,
      FWDTFMT_SHORT = 0x00000002,
      FWDTFMT_WITHOFF = 0x00000004,
   }
}

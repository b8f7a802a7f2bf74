/*
 * One text format, valued 1; no member names zero, the enum's default.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumCallHistoryTextFormat
   {
      CHTFMT_DEFAULT = 0x00000001,
   }
}

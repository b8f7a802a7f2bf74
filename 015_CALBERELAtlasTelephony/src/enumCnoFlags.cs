/*
 * Number-handling flags: strip bits, a dial-format field under FLAG_DIAL_MASK, and single option
 * bits above it.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumCnoFlags
   {
      FLAG_STRIP_EXTDIALPREFIX_IN = 0x00000001,
      FLAG_STRIP_EXTDIALPREFIX_OUT = 0x00000002,
      FLAG_STRIP_AUTOCONFIG_IN = 0x00000004,
      FLAG_STRIP_AUTOCONFIG_OUT = 0x00000008,
      /// <summary>
      /// The in and out autoconfig strip bits together, 0x4|0x8.
      /// </summary>
      FLAG_STRIP_AUTOCONFIG = 0x0000000C,
      FLAG_DIAL_NATIONAL = 0x00000010,
      FLAG_DIAL_INTERNATIONAL = 0x00000020,
      /// <summary>
      /// 0x30 is NATIONAL|INTERNATIONAL, so compare flags &amp; FLAG_DIAL_MASK for equality rather
      /// than testing single bits.
      /// </summary>
      FLAG_DIAL_INTERNATIONAL_FLAT = 0x00000030,
      FLAG_DIAL_NATIONAL_ON_DEMAND = 0x00000040,
      FLAG_DIAL_MASK = 0x000000F0,
      FLAG_DIAL_ALWAYS_EXTERNAL = 0x00000100,
      FLAG_SIP_MODE_DEFAULT = 0x00001000,
      FLAG_INTERNAL_FOR_TIE = 0x00002000,
   }
}

/*
 * Eighteen properties, each its own bit from 0x1 to 0x20000, so a set of them fits in one int and
 * each can be tested with a bitwise AND; for example 0x0300 holds PROP_CountryCode and
 * PROP_AreaCode.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumCnoProperties
   {
      PROP_HomeNumber = 0x00000001,
      PROP_TieLineCodes = 0x00000002,
      PROP_DefaultPickupGroupID = 0x00000004,
      PROP_Flags = 0x00000008,
      PROP_InternalCnoLength = 0x00000010,
      PROP_ExternalDialPrefix = 0x00000020,
      PROP_InternationalDialPrefix = 0x00000040,
      PROP_LongDistanceDialPrefix = 0x00000080,
      PROP_CountryCode = 0x00000100,
      PROP_AreaCode = 0x00000200,
      PROP_ShortDistanceCnoLengthMin = 0x00000400,
      PROP_SpecialData1 = 0x00000800,
      PROP_SpecialData2 = 0x00001000,
      PROP_ProviderPermanentID = 0x00002000,
      PROP_RegExp = 0x00004000,
      PROP_DefaultPhoneToDisplayFmt = 0x00008000,
      PROP_DefaultLineToDisplayFmt = 0x00010000,
      PROP_LocalSipHost = 0x00020000,
   }
}

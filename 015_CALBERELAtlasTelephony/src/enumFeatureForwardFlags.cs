/*
 * A forwarding value split by masks: option flags in the low byte, modes in 0x0000FF00 plus
 * 0x00F00000, capabilities in 0x000F0000; for example 0x00010208 masks to FWDFLAG_DEFAULT_MODE,
 * FWDMODE_BUSY and FWDCAPS_INT_AND_EXT.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumFeatureForwardFlags
   {
      FWDFLAG_UNKNOWN = 0x00000000,
      FWDFLAG_EXTERNAL = 0x00000001,
      FWDFLAG_INTERNAL = 0x00000002,
      FWDFLAG_SELECTIVE = 0x00000004,
      FWDFLAG_DEFAULT_MODE = 0x00000008,
      FWDFLAG_DEFAULT_DESTINATION = 0x00000010,
      FWDFLAG_REJECT = 0x00000020,
      FWDFLAG_CAMP_ON = 0x00000040,
      FWDFLAG_VOICEMAIL = 0x00000080,
      FWDFLAG_MASK = 0x000000FF,
      FWDMODE_UNCOND = 0x00000100,
      FWDMODE_BUSY = 0x00000200,
      FWDMODE_NOANSWER = 0x00000400,
      FWDMODE_NOANSWERBUSY = 0x00000800,
      FWDMODE_UNAVAILABLE = 0x00001000,
      FWDMODE_BUSY_2 = 0x00002000,
      FWDMODE_BUSY_3 = 0x00004000,
      FWDMODE_UNAVAILABLE_2 = 0x00008000,
      /// <summary>
      /// This mode lies above the capability nibble, which is why FWDMODE_MASK is 0x00F0FF00 rather
      /// than one contiguous run.
      /// </summary>
      FWDMODE_NOANSWER_2 = 0x00100000,
      FWDMODE_MASK = 0x00F0FF00,
      FWDCAPS_INT_AND_EXT = 0x00010000,
      FWDCAPS_MASK = 0x000F0000,
   }
}

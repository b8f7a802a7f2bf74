/*
 * Packs flags in the low 16 bits and a state in the high 16; for example 0x00010005 masks to
 * ACTIVE|KEYS_REGISTER and AUXSRVSTATE_ON.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumAuxSrvFlags
   {
      AUXSRVFLAGS_NONE = 0x00000000,
      AUXSRVFLAGS_ACTIVE = 0x00000001,
      AUXSRVFLAGS_INACTIVE = 0x00000002,
      AUXSRVFLAGS_KEYS_REGISTER = 0x00000004,
      AUXSRVFLAGS_KEYS_UNREGISTER = 0x00000008,
      AUXSRVFLAGS_KEYS_CHANGE = 0x00000010,
      AUXSRVFLAGS_KEYS_LEFTMATCH = 0x00000020,
      AUXSRVFLAGS_KEYS_EVENT = 0x00000040,
      AUXSRVFLAGS_MASK = 0x0000FFFF,
      AUXSRVSTATE_ON = 0x00010000,
      AUXSRVSTATE_OFF = 0x00020000,
      /// <summary>
      /// Needs unchecked because 0xFFFF0000 exceeds int.MaxValue; the stored value is negative.
      /// </summary>
      AUXSRVSTATE_MASK = unchecked((int)0xFFFF0000),
   }
}

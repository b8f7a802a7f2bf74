/*
 * The low byte holds the completion mode, the second byte flags such as the callback cancel.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumCompleteModes
   {
      COMPLETE_UNKNOWN = 0x00000000,
      COMPLETE_BUSY_CALLBACK = 0x00000001,
      COMPLETE_MASK = 0x000000FF,
      COMPLETEFLAG_BUSY_CALLBACK_CANCEL = 0x00000100,
      COMPLETEFLAG_MASK = 0x0000FF00,
   }
}

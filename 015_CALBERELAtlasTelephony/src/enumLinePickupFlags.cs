/*
 * Pickup kinds as bits, group or directed, over a zero PICKUPFLAG_UNKNOWN.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumLinePickupFlags
   {
      PICKUPFLAG_UNKNOWN = 0x00000000,
      PICKUPFLAG_GROUP = 0x00000001,
      PICKUPFLAG_DIRECTED = 0x00000002,
   }
}

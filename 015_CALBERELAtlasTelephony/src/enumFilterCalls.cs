/*
 * Call-filter bits over a zero FC_NONE; each is distinct, so filters combine by OR.
 */
namespace CALBEREL.Atlas.Telephony
{
   public enum enumFilterCalls
   {
      FC_NONE = 0x00000000,
      FC_NEWCALLS_OLD = 0x00000001,
      FC_NEWCALLS_CHANGE = 0x00000002,
      FC_CHANGEDCALLS_OLD = 0x00000004,
      FC_CHANGEDCALLS_CHANGE = 0x00000008,
      FC_IDLECALLS = 0x00000010,
   }
}

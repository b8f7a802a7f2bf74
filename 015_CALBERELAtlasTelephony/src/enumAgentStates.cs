namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// One 32-bit value packs state (low byte), busy flags (second byte) and capabilities (third
   /// byte); mask before comparing.
   /// </summary>
   public enum enumAgentStates
   {
      AGENTSTATE_UNKNOWN = 0x00000000,
      AGENTSTATE_LOGGEDOFF = 0x00000001,
      AGENTSTATE_READY = 0x00000002,
      AGENTSTATE_WORKINGAFTERCALL = 0x00000004,
      AGENTSTATE_BUSY = 0x00000008,
      AGENTSTATE_NOTREADY = 0x00000010,
      /// <summary>
      /// States other client versions name (in a meeting, do not disturb, a known state other
      /// than the ones above); they take the next free state bits.
      /// </summary>
      Meeting = 0x00000020,
      DoNotDisturb = 0x00000040,
      Other = 0x00000080,
      /// <summary>
      /// State values are single bits within this byte.
      /// </summary>
      AGENTSTATE_MASK = 0x000000FF,
      AGENTFLAG_BUSYACD = 0x00000100,
      AGENTFLAG_BUSYOUTBOUND = 0x00000200,
      AGENTFLAG_BUSYPRIVATE = 0x00000400,
      AGENTFLAG_MASK = 0x0000FF00,
      AGENTCAP_SETSTATE = 0x00010000,
      AGENTCAP_SETACTIVITY = 0x00020000,
      AGENTCAP_SETGROUPS = 0x00040000,
      AGENTCAP_MASK = 0x00FF0000,
   }
}

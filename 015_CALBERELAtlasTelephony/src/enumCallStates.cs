namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// States are single bits, so a mask of several states can be tested at once.
   /// </summary>
   public enum enumCallStates
   {
      CS_UNKNOWN = 0x00000000,
      CS_IDLE = 0x00000001,
      CS_SIGNALLING = 0x00000002,
      CS_DIALTONE = 0x00000004,
      CS_DIALING = 0x00000008,
      CS_CONNECTED = 0x00000010,
      CS_ONHOLD = 0x00000020,
      CS_IDLEC = 0x00000040,
      CS_BUSY = 0x00000080,
      CS_IDLED = 0x00000100,
      CS_NEW = 0x00000200,
      /// <summary>
      /// States that other client versions name and that have no bit of their own above; they take
      /// free bits. Queued and QueueActive name the same state. CALLSTATE_CONFSP_CONFERENCED lies
      /// above CS_MASK: it is the key of the conferenced row in ATTCltRoot's call-state weights
      /// (2097152), not a state the server reports.
      /// </summary>
      Queued = 0x00000400,
      QueueActive = Queued,
      ddcCallState_Empty = 0x00000800,
      /// <summary>
      /// States the DATEV call observer of the view models names (joined to a conference, an incoming
      /// call, a supervisor barging into an agent call) and the journal's talking and missed states;
      /// free bits from the top of the mask.
      /// </summary>
      JOINED = 0x00080000,
      INCOMING = 0x00040000,
      ACD_BARGEIN = 0x00020000,
      CS_Talking = 0x00010000,
      CS_Missed = 0x00008000,
      CALLSTATE_CONFSP_CONFERENCED = 0x00200000,
      CS_MASK = 0x000FFFFF,
   }
}

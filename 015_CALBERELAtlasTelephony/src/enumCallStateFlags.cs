namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Attributes take the low 20 bits, capabilities the top 12 bits.
   /// </summary>
   public enum enumCallStateFlags
   {
      CSF_EMPTY = 0x00000000,
      CSA_CAMPEDON = 0x00000001,
      CSA_CONSULTED = 0x00000002,
      CSA_CONSULTATION = 0x00000004,
      CSA_CONF_MASTER = 0x00000008,
      CSA_CONF_CHILD = 0x00000010,
      CSA_EXTERNAL = 0x00000020,
      CSA_INCALL = 0x00000040,
      CSA_OUTCALL = 0x00000080,
      CSA_PARTNERHOLD = 0x00010000,
      CSA_RINGBACK = 0x00020000,
      /// <summary>
      /// Values 0x100 to 0x800 are a counted reason field, not bits: mask with CSA_REASON_MASK and
      /// compare, e.g. 0x300 is REDIRECTED, not COMPLETION|TRANSFERRED.
      /// </summary>
      CSA_COMPLETION = 0x00000100,
      CSA_TRANSFERRED = 0x00000200,
      CSA_REDIRECTED = 0x00000300,
      CSA_PICKUPED = 0x00000400,
      CSA_REMINDER = 0x00000500,
      CSA_FORWARDED = 0x00000600,
      CSA_ASSISTED = 0x00000700,
      CSA_FAILED = 0x00000800,
      /// <summary>
      /// Second reason field in the 0xF000 nibble, read through CSA_REASON2_MASK.
      /// </summary>
      CSA_TRANSFERRED2 = 0x00001000,
      CSA_REDIRECTED2 = 0x00002000,
      CSA_PICKUPED2 = 0x00003000,
      CSA_FORWARDED2 = 0x00004000,
      CSA_DONOTDISTURB = 0x00005000,
      CSA_NETFAILURE = 0x00006000,
      CSA_NOTRUNK = 0x00007000,
      CSA_DETACHED = 0x00008000,
      /// <summary>
      /// A call party whose reason is unknown, so the call's own reason is not taken for it (named
      /// by other client versions; the next free value of the second reason field).
      /// </summary>
      CALLPARTYREASON_UNKNOWN = 0x00009000,
      CSA_REASON_MASK = 0x00000F00,
      CSA_REASON2_MASK = 0x0000F000,
      CSA_MASK = 0x000FFFFF,
      CSC_DIAL = 0x00100000,
      CSC_DROP = 0x00200000,
      CSC_COMPLETE = 0x00400000,
      CSC_PICKUP = 0x00800000,
      CSC_TRANSFER = 0x01000000,
      /// <summary>
      /// unchecked because 0xFFF00000 overflows int.
      /// </summary>
      CSC_MASK = unchecked((int)0xFFF00000),
      /// <summary>
      /// Holds only the CSC_TRANSFER bit.
      /// </summary>
      CSC_SIG_MASK = 0x01000000,
      /// <summary>
      /// Flags that other client versions name and that have no bit of their own above. They take
      /// the bits this layout leaves free: 0x00040000 and 0x00080000 among the attributes, then
      /// 0x02000000 upward above CSC_TRANSFER (CSC_MASK is used nowhere to split them off).
      /// </summary>
      ddcCallStateFlag_International = 0x00040000,
      ddcCallStateFlag_ExternalName = 0x00080000,
      ddcCallStateFlag_ExternalNameNotAvailable = 0x02000000,
      CALLSTATEFLAG_SET_CALLING_PARTY = 0x04000000,
      CALLSTATEFLAG_SET_CALLED_PARTY = 0x08000000,
      CALLSTATEFLAG_PHYSICAL = 0x10000000,
      CALLSTATEFLAG_VOICE = 0x20000000,
      CALLSTATEFLAG_ANNOUNCEMENT = 0x40000000,
      ddcCallStateFlag_Established = unchecked((int)0x80000000),
   }
}

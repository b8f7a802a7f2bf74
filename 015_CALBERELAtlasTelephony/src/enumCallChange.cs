namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Change bits; CC_ALL_MASK at -1 covers every bit.
   /// </summary>
   public enum enumCallChange
   {
      CC_EMPTY = 0x00000000,
      CC_ALL_MASK = -1,
      CC_STATE = 0x00000001,
      CC_ATTRIBUTES = 0x00000002,
      CC_CAPS = 0x00000004,
      CC_TRANSFERMODES = 0x00000008,
      CC_CN_LINE = 0x00000010,
      CC_CN_PARTNER = 0x00000020,
      CC_CN_TRANSFERS = 0x00000040,
      /// <summary>
      /// Covers exactly the three call-number change bits 0x10, 0x20, 0x40.
      /// </summary>
      CC_CN_MASK = 0x00000070,
      CC_CALLINFOS = 0x00000080,
      /// <summary>
      /// Changes of the redirecting, original called and redirection parties, which other client
      /// versions report on their own; the next free bits (not part of CC_CN_MASK).
      /// </summary>
      NewRedirectingPartyFlag = 0x00000100,
      NewOriginalCalledPartyFlag = 0x00000200,
      NewRedirectionPartyFlag = 0x00000400,
      CC_NEWCALL = 0x10000000,
   }
}

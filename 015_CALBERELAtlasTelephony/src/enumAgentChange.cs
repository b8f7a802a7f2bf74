namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Bit set of agent fields that changed; AC_ALL_MASK at -1 sets every bit.
   /// </summary>
   public enum enumAgentChange
   {
      AC_EMPTY = 0,
      AC_ALL_MASK = -1,
      AC_STATE = 1,
      AC_ACTIVITY = 2,
      AC_GROUPS = 4,
      AC_QUEUEINFO = 8,
      /// <summary>
      /// The agent's capabilities changed (named by other client versions; the next free bit).
      /// </summary>
      Capabilities = 16,
   }
}

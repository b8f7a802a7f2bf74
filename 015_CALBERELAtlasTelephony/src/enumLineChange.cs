namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Change bits; LC_ALL_MASK at -1 covers every bit.
   /// </summary>
   public enum enumLineChange
   {
      LC_EMPTY = 0x00000000,
      LC_ALL_MASK = -1,
      LC_STATE = 0x00000001,
      LC_ATTRIBUTES = 0x00000002,
      LC_CAPS = 0x00000004,
      LC_CHARGE = 0x00000008,
      LC_LINECAPS = 0x00000010,
      LC_FEATURES = 0x00000020,
      /// <summary>
      /// The line's activity changed (named by other client versions; the next free bit).
      /// </summary>
      ActivityFlag = 0x00000040,
      /// <summary>
      /// The line, or its PBX line, was opened or closed (named by other client versions; the next
      /// free bits).
      /// </summary>
      aOPEN = 0x00000080,
      aOPEN_PBX_LINE = 0x00000100,
   }
}

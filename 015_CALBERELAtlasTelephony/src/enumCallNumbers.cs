namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Low byte holds number kinds; the second byte indexes transfer entries from FIRST to LAST.
   /// </summary>
   public enum enumCallNumbers
   {
      CN_UNKNOWN = 0x00000000,
      CN_LINE = 0x00000001,
      CN_PARTNER = 0x00000002,
      CN_REDIRECTING = 0x00000004,
      CN_REDIRECTION = 0x00000008,
      /// <summary>
      /// A number whose kind is found automatically without guessing a dial format (named by other
      /// client versions; the next free kind bit). CN_UNKNOWN is the plain automatic kind.
      /// </summary>
      AUTOBLIND = 0x00000010,
      /// <summary>
      /// An internal number taken from a directory entry (named by other client versions; the next
      /// free kind bit). Being neither automatic nor a line's own number, a line's dial service
      /// turns it into its phone display format.
      /// </summary>
      AN_INTERN = 0x00000020,
      CN_MASK = 0x000000FF,
      CN_TRANSFER_FIRST = 0x00000100,
      /// <summary>
      /// 0xF000 lies inside CN_TRANSFER_MASK, which caps the transfer range.
      /// </summary>
      CN_TRANSFER_LAST = 0x0000F000,
      CN_TRANSFER_MASK = 0x0000FF00,
      CN_ALL_MASK = 0x0000FFFF,
   }
}

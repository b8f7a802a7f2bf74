namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Low nibble is a counted state value, not bits: LS_CONNECTED is 3, so mask with LS_MASK and
   /// compare.
   /// </summary>
   public enum enumLineStates
   {
      LS_UNKNOWN = 0x00000000,
      LS_ONHOOK = 0x00000001,
      LS_OFFHOOK = 0x00000002,
      LS_CONNECTED = 0x00000003,
      /// <summary>
      /// The line is worked in stimulus mode (its device's own keys control it).
      /// </summary>
      LS_STIMULUS = 0x00000004,
      LS_MASK = 0x0000000F,
      LSA_CAMPEDON = 0x00000010,
      LSA_CONSULTATION = 0x00000020,
      LSA_CONFERENCE = 0x00000040,
      LSA_INSERVICE = 0x00000080,
      LSA_SIGNALLING = 0x00000100,
      LSA_EXTERNAL = 0x00000200,
      LSA_OUTOFSERVICE = 0x00000400,
      LSA_ASSISTED = 0x00000800,
      LSA_OUTOFSERVICE_CALLCONTROL = 0x00001000,
      /// <summary>
      /// The calls of the line need no local ringback tone.
      /// </summary>
      LSA_IGNORERINGBACK = 0x00002000,
      /// <summary>
      /// The line is about to be opened again after its virtual line's states changed (named by
      /// other client versions; the next free attribute bit). Only the client sets it, on the line
      /// events it raises itself.
      /// </summary>
      ePENDING_OPEN = 0x00004000,
      /// <summary>
      /// The line is reached through feature access codes of the PBX (named by other client
      /// versions; the next free attribute bit). The model counts a line with it as online, like
      /// an in-service one.
      /// </summary>
      LSATTOUT_IOFAC = 0x00008000,
      /// <summary>
      /// The line holds a call, or a conference, on local or on remote hold (named by other client
      /// versions; the next free attribute bits).
      /// </summary>
      LocalHold = 0x00010000,
      LocalHoldConference = 0x00020000,
      RemoteHold = 0x00040000,
      RemoteHoldConference = 0x00080000,
      /// <summary>
      /// Attribute bits sit between the state nibble and the capability bits.
      /// </summary>
      LSA_MASK = 0x000FFFF0,
      LSC_MAKECALL = 0x00100000,
      LSC_TRANSFER = 0x00400000,
      LSC_UNPARK = 0x01000000,
      LSC_LINEPICKUP = 0x02000000,
      LSC_CAPSCHANGED = 0x04000000,
      LSC_USERCAPSCHANGED = 0x08000000,
      /// <summary>
      /// unchecked because 0xFFF00000 overflows int.
      /// </summary>
      LSC_MASK = unchecked((int)0xFFF00000),
      /// <summary>
      /// Covers the two caps-changed bits only.
      /// </summary>
      LSC_SIG_MASK = 0x0C000000,
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Masks split features by phone, line and MXP; each feature belongs to one mask.
   /// </summary>
   public enum enumFeatures
   {
      FEATURE_UNKNOWN = 0x00000000,
      FEATURE_HANDSET = 0x00000001,
      FEATURE_SPEAKER = 0x00000002,
      FEATURE_HEADSET = 0x00000004,
      FEATURE_HEADSETMODE = 0x00000008,
      FEATURE_FORWARD = 0x00000010,
      FEATURE_BUSY = 0x00000020,
      FEATURE_INCOGNITO = 0x00000040,
      FEATURE_INCOGNITO_NEXT = 0x00000080,
      FEATURE_CALLBACK = 0x00000100,
      FEATURE_CALLBACK_MSG = 0x00000200,
      FEATURE_PRESENCE = 0x00000400,
      FEATURE_FMC_NUMBER = 0x00000800,
      FEATURE_VOL_MIC = 0x00001000,
      FEATURE_VOL_SPEAKER = 0x00002000,
      FEATURE_MSG_WAITING = 0x00004000,
      FEATURE_DISPLAY = 0x00008000,
      /// <summary>
      /// Makes the virtual line the user's main line (named by other client versions; the first
      /// free bit of the line mask).
      /// </summary>
      SetMainLine = 0x00010000,
      FEATURE_LAMP = 0x00100000,
      FEATURE_PHONE_EVENT = 0x00200000,
      /// <summary>
      /// The audio of the phone (named by other client versions; a free bit of the phone mask). Not the
      /// microphone mute FEATURE_VOL_MIC, whose ON means muted.
      /// </summary>
      FEATURE_AUDIO = 0x00400000,
      FEATURE_MXP_POPUP = 0x01000000,
      FEATURE_MXP_FORWARD = 0x02000000,
      FEATURE_MXP_SERVICE = 0x04000000,
      /// <summary>
      /// The network connection of the MXP server.
      /// </summary>
      FEATURE_MXP_NETWORK = 0x08000000,
      /// <summary>
      /// Covers handset through headset mode, volume, waiting, display, lamp and phone event.
      /// </summary>
      FEATURE_MASK_PHONE = 0x00F0F00F,
      FEATURE_MASK_LINE = 0x0F0F0FF0,
      FEATURE_MASK_MXP = 0x0F000000,
      /// <summary>
      /// unchecked because 0xFFFFFFFF overflows int; equals -1.
      /// </summary>
      FEATURE_MASK = unchecked((int)0xFFFFFFFF),
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Line capability and status bits; 0x400000 is unassigned.
   /// </summary>
   public enum enumLineFlags
   {
      FLAG_HOOK = 0x00000001,
      FLAG_MENUKEY = 0x00000002,
      FLAG_RAWKEY = 0x00000004,
      FLAG_CONFIGDIALOG = 0x00000008,
      FLAG_CAPS_LINE = 0x00000010,
      FLAG_CAPS_PHONE = 0x00000020,
      FLAG_CAPS_CALL = 0x00000040,
      FLAG_CALLINGPARTYID = 0x00000080,
      FLAG_OUTOFSERVICE_CALLCONTROL = 0x00000100,
      FLAG_ASYNCDATA = 0x00000200,
      FLAG_CNOSERVICE = 0x00000400,
      FLAG_MAKECALL = 0x00000800,
      FLAG_CNOFMT_SIP = 0x00001000,
      FLAG_ASSISTEDCALL = 0x00002000,
      FLAG_CLEARCALL = 0x00004000,
      FLAG_SETUP_CONFERENCE = 0x00008000,
      FLAG_SOFTPHONE = 0x00010000,
      FLAG_SIPSOFTPHONE = 0x00020000,
      FLAG_AUTHENTICATION = 0x00040000,
      FLAG_AUTHENTICATION_FAILED = 0x00080000,
      FLAG_AUTHENTICATION_LOCKED = 0x00100000,
      FLAG_MAKECALL_VOICEMAIL = 0x00200000,
      FLAG_PABX = 0x00800000,
      FLAG_NO_EXTDIALPREFIX = 0x01000000,
      FLAG_CDRCENTRAL = 0x02000000,
      /// <summary>
      /// The line's authentication takes a code, or a device name (named by other client
      /// versions). They take the free bit below FLAG_PABX and the next bit above
      /// FLAG_CDRCENTRAL.
      /// </summary>
      LineSupportsAuthenticationCode = 0x00400000,
      LineSupportsAuthenticationDeviceName = 0x04000000,
      /// <summary>
      /// The line's basic forwarding overrides its calls (named by other client versions; the
      /// next free bit).
      /// </summary>
      SERV_BASIC_FORWARD_OVERRIDE = 0x08000000,
   }
}

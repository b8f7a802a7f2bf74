namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Low byte holds assisted-call progress bits; higher bits are separate flags.
   /// </summary>
   public enum enumCallStateFlags2
   {
      CSA2_EMPTY = 0x00000000,
      CSA2_ASSISTED_INITIATED = 0x00000001,
      CSA2_ASSISTED_DELIVERED = 0x00000002,
      CSA2_ASSISTED_CONNECTED = 0x00000004,
      CSA2_ASSISTED_PENDING = 0x00000008,
      CSA2_ASSISTED_RINGBACK = 0x00000010,
      CSA2_ASSISTED_INTERCONNECTED = 0x00000020,
      CSA2_ASSISTED_MASK = 0x000000FF,
      CSA2_ORIGIN_UNKNOWN = 0x00000100,
      CSA2_LOCAL_CONNECT_PENDING = 0x00000200,
      CSA2_EARLY_MEDIA = 0x00000400,
      /// <summary>
      /// The local softphone device the call is on (named by other client versions, which kept
      /// them with the call states); the next free flag bits.
      /// </summary>
      CALL_FLAG_SOFTPHONE_HANDSET = 0x00000800,
      CALL_FLAG_SOFTPHONE_HEADSET = 0x00001000,
      CALL_FLAG_SOFTPHONE_SPEAKER = 0x00002000,
   }
}

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Bits; TOGGLE asks for the opposite of the current state.
   /// </summary>
   public enum enumFeatureStates
   {
      FEATURESTATE_UNKNOWN = 0x00000000,
      FEATURESTATE_ON = 0x00000001,
      FEATURESTATE_OFF = 0x00000002,
      FEATURESTATE_TOGGLE = 0x00000004,
      FEATURESTATE_MIC = 0x00000008,
      FEATURESTATE_SPEAKER = 0x00000010,
      /// <summary>
      /// The feature may be used (named by other client versions; the next free bit). Not TOGGLE, which is a request.
      /// </summary>
      FEATURESTATE_ALLOW = 0x00000020,
   }
}



/*
 * Translates call-forwarding settings between two flag enums and tests whether a device type is
 * one of the softphone kinds. The two conversions use the same seven fixed pairings:
 * FWDMODE_BUSY/Busy, FWDMODE_BUSY_2/BusySoftphoneDesktop, FWDMODE_BUSY_3/BusySoftphoneMobile,
 * FWDMODE_NOANSWER/NoAnswer, FWDMODE_UNAVAILABLE/UnavailableSoftphoneDesktop,
 * FWDMODE_UNAVAILABLE_2/UnavailableSoftphoneMobile and FWDMODE_UNCOND/Unconditional. Any bit
 * outside these pairings is dropped in either direction. The ATTForwardData overload reads its
 * Mode and defers to the flag-based conversion.
 */
namespace CALBEREL.Atlas.Telephony.Fmc
{
    public static class ATTExtensionMethods
    {
        /// <summary>
        /// Compares for equality with each softphone value, so a combined mask such as SOFTPHONE |
        /// SOFTPHONE_MOBILE returns false.
        /// </summary>
        public static bool IsSoftphoneType(this ATTFmcDeviceTypes a_type)
        {
            return a_type == ATTFmcDeviceTypes.SOFTPHONE || a_type == ATTFmcDeviceTypes.SOFTPHONE_MOBILE; 
        }


        public static ATTFmcForwardModes ToFmcForwardModes(this enumFeatureForwardFlags a_forwardMode)
        {
            // The result starts from Unknown and each matching mode is ORed onto it, so input with
            // none of the seven flags yields Unknown; for example, FWDMODE_BUSY | FWDMODE_UNCOND
            // gives Unknown | Busy | Unconditional.
            ATTFmcForwardModes m = ATTFmcForwardModes.Unknown;
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_BUSY) != 0)
            {
                m |= ATTFmcForwardModes.Busy;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_BUSY_2) != 0)
            {
                m |= ATTFmcForwardModes.BusySoftphoneDesktop;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_BUSY_3) != 0)
            {
                m |= ATTFmcForwardModes.BusySoftphoneMobile;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_NOANSWER) != 0)
            {
                m |= ATTFmcForwardModes.NoAnswer;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_UNAVAILABLE) != 0)
            {
                m |= ATTFmcForwardModes.UnavailableSoftphoneDesktop;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_UNAVAILABLE_2) != 0)
            {
                m |= ATTFmcForwardModes.UnavailableSoftphoneMobile;
            }
            if ((a_forwardMode & enumFeatureForwardFlags.FWDMODE_UNCOND) != 0)
            {
                m |= ATTFmcForwardModes.Unconditional;
            }
            return m;
        }


        public static ATTFmcForwardModes ToFmcForwardModes(this ATTForwardData a_forwardData)
        {
            // A missing forward record is reported as Unknown rather than throwing.
            if (a_forwardData == null)
            {
                return ATTFmcForwardModes.Unknown;
            }
            return ToFmcForwardModes(a_forwardData.Mode);
        }


        /// <summary>
        /// Despite its name, this overload goes the other way and returns the feature flags.
        /// </summary>
        public static enumFeatureForwardFlags ToFmcForwardModes(this ATTFmcForwardModes a_forwardMode)
        {
            // The result starts from zero, so a mode with none of the seven mapped bits converts
            // to an empty flag set.
            enumFeatureForwardFlags enumFeatureForwardFlags = (enumFeatureForwardFlags)0;
            if ((a_forwardMode & ATTFmcForwardModes.Busy) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_BUSY;
            }
            if ((a_forwardMode & ATTFmcForwardModes.BusySoftphoneDesktop) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_BUSY_2;
            }
            if ((a_forwardMode & ATTFmcForwardModes.BusySoftphoneMobile) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_BUSY_3;
            }
            if ((a_forwardMode & ATTFmcForwardModes.NoAnswer) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_NOANSWER;
            }
            if ((a_forwardMode & ATTFmcForwardModes.UnavailableSoftphoneDesktop) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_UNAVAILABLE;
            }
            if ((a_forwardMode & ATTFmcForwardModes.UnavailableSoftphoneMobile) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_UNAVAILABLE_2;
            }
            if ((a_forwardMode & ATTFmcForwardModes.Unconditional) != 0)
            {
                enumFeatureForwardFlags |= enumFeatureForwardFlags.FWDMODE_UNCOND;
            }
            return enumFeatureForwardFlags;
        }
    }
}

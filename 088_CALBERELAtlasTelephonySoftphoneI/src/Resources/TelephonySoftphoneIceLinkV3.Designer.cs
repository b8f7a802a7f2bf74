//------------------------------------------------------------------------------
// Resource class of TelephonySoftphoneIceLinkV3: the signal tones (ringback, busy, on-hook) and the
// SoundTouch native library with its version. The .resx holds blank placeholders.
//------------------------------------------------------------------------------

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.Resources {
    using System;

    internal class TelephonySoftphoneIceLinkV3 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal TelephonySoftphoneIceLinkV3() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.Resources.TelephonySoftphoneIceLinkV3", typeof(TelephonySoftphoneIceLinkV3).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.IO.UnmanagedMemoryStream busy_clean_1 {
            get {
                return ResourceManager.GetStream("busy_clean_1", resourceCulture);
            }
        }

        internal static System.IO.UnmanagedMemoryStream onhook_clean_1 {
            get {
                return ResourceManager.GetStream("onhook_clean_1", resourceCulture);
            }
        }

        internal static System.IO.UnmanagedMemoryStream ringback_clean_1 {
            get {
                return ResourceManager.GetStream("ringback_clean_1", resourceCulture);
            }
        }

        internal static byte[] SoundTouch {
            get {
                object obj = ResourceManager.GetObject("SoundTouch", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static string SoundTouchVersion {
            get {
                return ResourceManager.GetString("SoundTouchVersion", resourceCulture);
            }
        }
    }
}

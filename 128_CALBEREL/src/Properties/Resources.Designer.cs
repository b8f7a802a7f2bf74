//------------------------------------------------------------------------------
// Resource class of TelephonyHID: the fake Teams helper (073's Teams.exe) and the vendor plug-in binaries
// embedded as fallback. The plug-ins (107, 139) reference this assembly, so they cannot be embedded here; their
// entries are empty placeholders and the plug-ins are loaded from beside TelephonyHID.dll.
//------------------------------------------------------------------------------

namespace CALBEREL.Atlas.Telephony.Softphone.Properties {
    using System;

    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.Atlas.Telephony.Softphone.Properties.Resources", typeof(Resources).Assembly);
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

        internal static byte[] Teams {
            get {
                object obj = ResourceManager.GetObject("Teams", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] TelephonyHIDPlantronics {
            get {
                object obj = ResourceManager.GetObject("TelephonyHIDPlantronics", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] TelephonyHIDJabra {
            get {
                object obj = ResourceManager.GetObject("TelephonyHIDJabra", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] JabraSDK {
            get {
                object obj = ResourceManager.GetObject("JabraSDK", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] libjabra {
            get {
                object obj = ResourceManager.GetObject("libjabra", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] TelephonyHIDYealink {
            get {
                object obj = ResourceManager.GetObject("TelephonyHIDYealink", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] YealinkUsbSDK {
            get {
                object obj = ResourceManager.GetObject("YealinkUsbSDK", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] libyealinkusbsdk {
            get {
                object obj = ResourceManager.GetObject("libyealinkusbsdk", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}

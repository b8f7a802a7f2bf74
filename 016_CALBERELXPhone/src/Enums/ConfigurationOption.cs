using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CALBEREL.XPhone.Converters;

namespace CALBEREL.XPhone.Enums
{
    /// <summary>
    /// enum used in XPhone config-screen
    /// </summary>
    [ComVisible(true)]
    [Guid("939EAE7A-5C0A-4A7E-B38A-2A852146CCEC")]
    [TypeConverter(typeof (ConfigurationOptionConverter))]
    [Flags]
    public enum ConfigurationOption : System.Int16
    {
        /// <summary>
        /// Each category is one bit so that sets can be combined. The Int16 backing type leaves
        /// room for bits 0 to 14 only.
        /// </summary>
        None = 0,
        General = 1,
        UserPresence = 2,
        DeviceManager = 4,
        Audio = 8,
        Notifications = 16,
        Fax = 32,
        Sms = 64,
        Voicemail = 128,
        AdressBooks = 256,
        InstantMessaging = 512,
        Hotkey = 1024,
        MobileClient = 2048,
        Accessibility = 4096,
        Logging = 8192,
        Info = 16384,
        /// <summary>
        /// All is 32767, which sets every defined bit. Outlook removes 4096 + 1024 + 256 + 16 + 8 =
        /// 5400, which gives 27367.
        /// </summary>
        All = Int16.MaxValue,
        Outlook = All & ~(Accessibility | Hotkey | AdressBooks | Notifications | Audio)
    }
}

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
        /// Each category is one bit so that sets can be combined. The Int16 backing type (the COM
        /// interface and the client API pass it as a 16-bit value) leaves room for bits 0 to 14 for
        /// the pages and the sign bit 15 for the interpreter extension.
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
        /// All is 32767, which sets every page bit (0 to 14). Outlook removes 4096 + 1024 + 256 + 16 + 8 =
        /// 5400, which gives 27367.
        /// </summary>
        All = Int16.MaxValue,
        Outlook = All & ~(Accessibility | Hotkey | AdressBooks | Notifications | Audio),
        /// <summary>
        /// The pages of the configuration dialog, every category page (the interpreter extension
        /// is no page of it).
        /// </summary>
        ConfigurationPages = All,
        /// <summary>
        /// The interpreter (language) extension, bit 15; All leaves it out.
        /// </summary>
        InterpreterExtension = Int16.MinValue
    }
}

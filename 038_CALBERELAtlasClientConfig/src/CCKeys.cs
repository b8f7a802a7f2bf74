namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Strongly typed look up keys for a client template. Template is one of the origin for a configuration.
    /// 
    /// Adding new keys
    /// ----------------
    /// Please, add your new key to the end of the nested class. This retains
    /// the binary layout of the class as much as possible. When you insert new
    /// keys in the middle of existing keys, you have to re-compile all classes
    /// and assemblies that use your keys.
    /// </summary>
    public abstract partial class CCKeys
    {
        /// <summary>
        /// Keys in this class are stored relative to Prefix, so the full lookup key is the prefix
        /// joined with the key text, for example "tt/" plus "SoftphoneEnabled".
        /// </summary>
        public abstract class TelephonyTemplate
        {
            /// <summary>Common key prefix for all template settings</summary>
            public const string Prefix = "tt/";

            /// <summary>
            /// The four AnyDeviceAllow keys each gate one kind of number. They take effect together
            /// with AnyDeviceEnabled.
            /// </summary>
            public const string AnyDeviceAllowHomeOfficeNumber = "AnyDeviceAllowHomeOfficeNumber";
            public const string AnyDeviceAllowMobileTelephoneNumber = "AnyDeviceAllowMobileTelephoneNumber";
            public const string AnyDeviceAllowTelephoneNumber = "AnyDeviceAllowTelephoneNumber";
            public const string AnyDeviceAllowUserDefinedNumber = "AnyDeviceAllowUserDefinedNumber";
            public const string AnyDeviceEnabled = "AnyDeviceEnabled";
            public const string SoftphoneEnabled = "SoftphoneEnabled";
            public const string SoftphoneMobileEnabled = "SoftphoneMobileEnabled";
            /// <summary>
            /// The key text is the stored identifier. Renaming the string orphans existing values,
            /// but renaming only the constant does not.
            /// </summary>
            public const string ArchiveJournalInterval = "ArchiveJournalInterval";
            public const string ConferencingEnabled = "ConferencingEnabled";
            public const string ConferencingSIPGateway = "ConferencingSIPGateway";
            public const string NotificationEMail = "NotificationEMail";
            public const string NotificationDeactivatedForInternalCalls = "NotificationDeactivatedForInternalCalls";
            public const string NotificationDeactivatedForPickedUpCalls = "NotificationDeactivatedForPickedUpCalls";
        }
    }
}

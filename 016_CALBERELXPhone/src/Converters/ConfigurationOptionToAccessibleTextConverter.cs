/*
 * Builds the screen-reader text for a configuration option button from the option's localized name
 * followed by a help sentence. Convert maps the option to a name and to a help text through two
 * switch expressions. It joins them as "Name. Help", or returns the name alone when there is no
 * help text. Values that are not options become their string form, and null becomes an empty
 * string. ConvertBack throws, so the converter only works one way.
 */
using CALBEREL.XPhone.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter for text of configuration option buttons
    /// </summary>
    public sealed class ConfigurationOptionToAccessibleTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern match both tests the type and binds option. A null value fails the match
            // and gives string.Empty.
            if (!(value is ConfigurationOption option))
                return value?.ToString() ?? string.Empty;

            // Get display name
            var displayName = GetLocalizedName(option);

            // Get help text from resource if available
            var helpText = GetHelpText(option);

            // Example: name N and help H give "N. H". An empty or null help text gives just "N",
            // with no trailing period.
            return string.IsNullOrEmpty(helpText)
                ? displayName
                : $"{displayName}. {helpText}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The accessible text is display-only, so writing back is rejected with
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get localized name for configuration option
        /// </summary>
        private static string GetLocalizedName(ConfigurationOption option)
        {
            // An option without a case falls back to its enum member name, so the button still has
            // readable text.
            return option switch
            {
                ConfigurationOption.General => Properties.Resource.ConfigurationGeneral_General,
                ConfigurationOption.UserPresence => Properties.Resource.ConfigurationGeneral_UserPresence,
                ConfigurationOption.DeviceManager => Properties.Resource.ConfigurationGeneral_DeviceManager,
                ConfigurationOption.Audio => Properties.Resource.ConfigurationGeneral_Audio,
                ConfigurationOption.Notifications => Properties.Resource.ConfigurationGeneral_Notification,
                ConfigurationOption.Fax => Properties.Resource.ConfigurationGeneral_Fax,
                ConfigurationOption.Sms => Properties.Resource.ConfigurationGeneral_Sms,
                ConfigurationOption.Voicemail => Properties.Resource.ConfigurationGeneral_Voicemail,
                ConfigurationOption.AdressBooks => Properties.Resource.ConfigurationGeneral_Adressbooks,
                ConfigurationOption.InstantMessaging => Properties.Resource.ConfigurationGeneral_InstantMessaging,
                ConfigurationOption.Hotkey => Properties.Resource.ConfigurationGeneral_Hotkey,
                ConfigurationOption.Logging => Properties.Resource.ConfigurationGeneral_Logging,
                ConfigurationOption.Accessibility => Properties.Resource.ConfigurationGeneral_Accessibility,
                ConfigurationOption.MobileClient => Properties.Resource.ConfigurationGeneral_MobileClient,
                ConfigurationOption.Info => Properties.Resource.ConfigurationGeneral_Info,
                _ => option.ToString()
            };
        }

        /// <summary>
        /// Get help text for configuration option
        /// </summary>
        private static string GetHelpText(ConfigurationOption option)
        {
            // Accessibility has a name case but no help case here, so it maps to null, like any
            // unlisted option, and its button text is the name alone.
            return option switch
            {
                ConfigurationOption.General => Properties.Resource.ScreenReader_GeneralConfigurationControlHelp,
                ConfigurationOption.UserPresence => Properties.Resource.ScreenReader_PresenceProfilesConfigurationControlHelp,
                ConfigurationOption.DeviceManager => Properties.Resource.ScreenReader_DeviceManagerConfigurationControlHelp,
                ConfigurationOption.Audio => Properties.Resource.ScreenReader_AudioConfigurationControlHelp,
                ConfigurationOption.Notifications => Properties.Resource.ScreenReader_NotificationsConfigurationControlHelp,
                ConfigurationOption.Fax => Properties.Resource.ScreenReader_FaxConfigurationControlHelp,
                ConfigurationOption.Sms => Properties.Resource.ScreenReader_SmsConfigurationControlHelp,
                ConfigurationOption.Voicemail => Properties.Resource.ScreenReader_VoicemailConfigurationControlHelp,
                ConfigurationOption.AdressBooks => Properties.Resource.ScreenReader_AddressBooksConfigurationControlHelp,
                ConfigurationOption.InstantMessaging => Properties.Resource.ScreenReader_InstantMessagingConfigurationControlHelp,
                ConfigurationOption.Hotkey => Properties.Resource.ScreenReader_HotkeyConfigurationControlHelp,
                ConfigurationOption.Logging => Properties.Resource.ScreenReader_LoggingConfigurationControlHelp,
                ConfigurationOption.MobileClient => Properties.Resource.ScreenReader_MobileClientConfigurationControlHelp,
                ConfigurationOption.Info => Properties.Resource.ScreenReader_InfoConfigurationControlHelp,
                _ => null
            };
        }
    }
}

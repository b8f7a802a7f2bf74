/*
 * Converts ConfigurationOption values to the page titles held in the Resource strings, and
 * converts those titles back, so the configuration categories can be shown by name. ConvertFrom
 * tests a string against each title in turn, and ConvertTo maps a single category through
 * ProcessConfigurationOption; anything unmatched falls through to the TypeConverter base
 * behaviour. Both directions read the same Resource properties, so a title converts back only
 * while those properties still return the text it came from.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ConfigurationOptionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted here; other source types are left to the base.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string option = value as string;

            // The == comparison is exact and case-sensitive; if two resources had the same text,
            // the first test listed wins.
            if (option != null)
            {
                if (option == Resource.ConfigurationGeneral_General)
                    return ConfigurationOption.General;

                if (option == Resource.ConfigurationGeneral_UserPresence)
                    return ConfigurationOption.UserPresence;

                if (option == Resource.ConfigurationGeneral_DeviceManager)
                    return ConfigurationOption.DeviceManager;

                if (option == Resource.ConfigurationGeneral_Logging)
                    return ConfigurationOption.Logging;

                if (option == Resource.ConfigurationGeneral_Accessibility)
                    return ConfigurationOption.Accessibility;

                if (option == Resource.ConfigurationGeneral_Fax)
                    return ConfigurationOption.Fax;

                if (option == Resource.ConfigurationGeneral_Sms)
                    return ConfigurationOption.Sms;

                if (option == Resource.ConfigurationGeneral_Voicemail)
                    return ConfigurationOption.Voicemail;

                if (option == Resource.ConfigurationGeneral_InstantMessaging)
                    return ConfigurationOption.InstantMessaging;

                if (option == Resource.ConfigurationGeneral_Hotkey)
                    return ConfigurationOption.Hotkey;

                if (option == Resource.ConfigurationGeneral_Info)
                    return ConfigurationOption.Info;
                
                if (option == Resource.ConfigurationGeneral_MobileClient)
                    return ConfigurationOption.MobileClient;

                if (option == Resource.ConfigurationGeneral_Notification)
                    return ConfigurationOption.Notifications;

                if (option == Resource.ConfigurationGeneral_Audio)
                    return ConfigurationOption.Audio;

                if (option == Resource.ConfigurationGeneral_Adressbooks)
                    return ConfigurationOption.AdressBooks;
            }

            // Non-string values and unmatched strings go to the base, which throws
            // NotSupportedException for them.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // In the designer every value converts to a fixed sample text, before any type check.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Presence profiles";
            }

            // Only a ConfigurationOption converted to string is handled here; other requests go to
            // the base.
            if (destinationType == typeof(string) && value is ConfigurationOption)
            {
                return ProcessConfigurationOption((ConfigurationOption)value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Maps each single category to its title. None, All, Outlook, ConfigurationPages,
        /// InterpreterExtension and combined flags reach the default and use the enum's own
        /// ToString text. For example, General | Fax (33) gives "General, Fax", which ConvertFrom
        /// does not map back.
        /// </summary>
        private static string ProcessConfigurationOption(ConfigurationOption option)
        {
            switch (option)
            {
                case ConfigurationOption.General:
                    return Resource.ConfigurationGeneral_General;

                case ConfigurationOption.UserPresence:
                    return Resource.ConfigurationGeneral_UserPresence;

                case ConfigurationOption.DeviceManager:
                    return Resource.ConfigurationGeneral_DeviceManager;

                case ConfigurationOption.Logging:
                    return Resource.ConfigurationGeneral_Logging;

                case ConfigurationOption.Accessibility:
                    return Resource.ConfigurationGeneral_Accessibility;

                case ConfigurationOption.Fax:
                    return Resource.ConfigurationGeneral_Fax;

                case ConfigurationOption.Sms:
                    return Resource.ConfigurationGeneral_Sms;

                case ConfigurationOption.Voicemail:
                    return Resource.ConfigurationGeneral_Voicemail;

                case ConfigurationOption.InstantMessaging:
                    return Resource.ConfigurationGeneral_InstantMessaging;

                case ConfigurationOption.Hotkey:
                    return Resource.ConfigurationGeneral_Hotkey;

                case ConfigurationOption.Info:
                    return Resource.ConfigurationGeneral_Info;
                
                case ConfigurationOption.MobileClient:
                    return Resource.ConfigurationGeneral_MobileClient;

                case ConfigurationOption.Audio:
                    return Resource.ConfigurationGeneral_Audio;

                case ConfigurationOption.Notifications:
                    return Resource.ConfigurationGeneral_Notification;

                case ConfigurationOption.AdressBooks:
                    return Resource.ConfigurationGeneral_Adressbooks;

                default:
                    return option.ToString();
            }
        }
    }
}

namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.Atlas.User;
    using CALBEREL.XPhone.Properties;
    using GalaSoft.MvvmLight;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// Represents MailForwardingSourceToStringConverter
    /// </summary>
    public sealed class MailForwardingSourceToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The designer gets a fixed sample text instead of resources and live values.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Other e-mail address";
            }

            if (a_value is ATUserUmsMailForwardingSource)
            {
                var convertValue = (ATUserUmsMailForwardingSource)a_value;

                return ProcessCallingNumberSource(convertValue);
            }

            // Values that are not ATUserUmsMailForwardingSource pass through unchanged.
            return a_value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Matches the exact localized strings produced by Convert, so a round trip works only
            // with the same resource culture.
            var convertValue = a_value as String;

            if (convertValue != null)
            {
                if (convertValue == Resource.ConfigurationFax_NoneForwardingSource)
                {
                    return ATUserUmsMailForwardingSource.None;
                }

                if (convertValue == Resource.ConfigurationFax_UserMasterDataForwardingSource)
                {
                    return ATUserUmsMailForwardingSource.UserMasterData;
                }

                if (convertValue == Resource.ConfigurationFax_OtherForwardingSource)
                {
                    return ATUserUmsMailForwardingSource.Other;
                }
            }

            // Text that matches no label, or a non-string value, leaves the source unchanged.
            return DependencyProperty.UnsetValue;
        }

        private static object ProcessCallingNumberSource(ATUserUmsMailForwardingSource a_value)
        {
            switch (a_value)
            {
                case ATUserUmsMailForwardingSource.None:
                    return Resource.ConfigurationFax_NoneForwardingSource;
                case ATUserUmsMailForwardingSource.UserMasterData:
                    return Resource.ConfigurationFax_UserMasterDataForwardingSource;
                case ATUserUmsMailForwardingSource.Other:
                    return Resource.ConfigurationFax_OtherForwardingSource;
                // Values outside the three known sources show as empty text.
                default:
                    return string.Empty;
            }
        }
    }
}

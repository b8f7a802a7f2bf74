using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Hides forwarding details for Off and DoNotDisturb and for any value that is not a forward mode;
    /// every other mode is visible.
    /// </summary>
    public sealed class ForwardingModeToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is ATTSimpleForwardMode mode)
            {
                switch (mode)
                {
                    case ATTSimpleForwardMode.Off:
                    case ATTSimpleForwardMode.DoNotDisturb:
                        {
                            return Visibility.Collapsed;
                        }
                }

                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}

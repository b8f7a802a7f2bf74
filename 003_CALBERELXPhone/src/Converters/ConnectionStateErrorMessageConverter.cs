using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to select the error message for the connection state of the XPhone server and the UMS.
    /// </summary>
    public sealed class ConnectionStateErrorMessageConverter : IMultiValueConverter
    {
        /// <summary>
        /// Checks the connection state of the XPhone server and the UMS
        /// and selects the appropriate error message to display.
        /// </summary>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Exactly four values are required, in this order: server connected, UMS connected,
            // connecting message, disconnected message.
            if (a_values == null || a_values.Length != 4)
            {
                return DependencyProperty.UnsetValue;
            }

            bool isXPhoneServerConnected;
            bool isUmsConnected;
            var connectingMessage = a_values[2] as string;
            var disconnectedMessage = a_values[3] as string;

            var o = a_values[0];
            if (o is bool)
            {
                isXPhoneServerConnected = (bool)o;
            }
            else
            {
                // A missing or non-bool state suppresses the output instead of guessing a state.
                return DependencyProperty.UnsetValue;
            }

            o = a_values[1];
            if (o is bool)
            { 
                isUmsConnected = (bool)o;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            // Server disconnection takes priority, so its message shows even when the UMS is also
            // down.
            if (!isXPhoneServerConnected)
            {
                return disconnectedMessage;
            }

            if (!isUmsConnected)
            {
                return connectingMessage;
            }

            // Null means both are connected and no message is shown.
            return null;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            // We need a value.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}

/*
 * Turns exceptions into ones fit for display, both as a WPF value converter and through a static
 * Convert method. Telephony exceptions are wrapped in an XPException marked as error, with a
 * default message chosen by exception kind. Other exceptions are wrapped only when an override
 * type is given, and otherwise returned unchanged. Every conversion is logged.
 */
namespace CALBEREL.XPhone.Model.Converter
{
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Softphone;
    using System;
    using System.ComponentModel.Design;
    using System.Globalization;
    using System.Windows.Data;

    public sealed class XPExceptionToDisplayConverter : IValueConverter
    {
        #region static

        public static readonly XPExceptionToDisplayConverter Instance = new XPExceptionToDisplayConverter();

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string and Exception targets are served; any other target gets UnsetValue, so
            // the binding uses its fallback.
            if(targetType != typeof(string) && targetType != typeof(Exception))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            Exception ex = value as Exception;
            // A non-exception value becomes an XPException with the value's text as message, so
            // bound strings display too.
            if(ex is null && value != null)
            {
                ex = new XPException(value.ToString());
            }

            if(ex is null)
            {
                return null;
            }

            // No override type is passed here, so non-telephony exceptions keep their own message.
            ex = Convert(ex, null);

            if(targetType == typeof(string))
            {
                return ex.Message;
            }
            else
            {
                return ex;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Returns null for null input. Example: an ATTCommonException whose MessageData is the
        /// full type name of ATTAudioDeviceException gets the audio device default message; one
        /// with empty or other MessageData gets the general telephony default message.
        /// </summary>
        public static Exception Convert(Exception a_exception, Type a_overideType = null)
        {
            if(a_exception is null)
            {
                return a_exception;
            }

            Exception ret = null;

            // ATTExceptions
            if(a_exception is ATTException)
            {
                // These two kinds are wrapped without a chosen message.
                if(a_exception is ATTSoftphoneException || a_exception is ATTAudioDeviceException)
                {
                    ret = new XPException(a_exception, XPException.UXFeatureFlags.IsError);
                }
                else if(a_exception is ATTCommonException)
                {
                    var exception = (ATTCommonException)a_exception;
                    if(!string.IsNullOrWhiteSpace(exception.MessageData))
                    {
                        if(exception.MessageData == typeof(ATTSoftphoneException).FullName)
                        {
                            ret = new XPException(ATTSoftphoneException.DefaultErrorMessage.Value, a_exception,
                                XPException.UXFeatureFlags.IsError);
                        }
                        else if(exception.MessageData == typeof(ATTAudioDeviceException).FullName)
                        {
                            ret = new XPException(ATTAudioDeviceException.DefaultErrorMessage.Value, a_exception,
                                XPException.UXFeatureFlags.IsError);
                        }
                    }
                }
                // Any telephony exception not matched above still gets the general default
                // message, so every one of them is converted.
                if(ret is null)
                {
                    ret = new XPException(ATTException.DefaultErrorMessage.Value, a_exception,
                        XPException.UXFeatureFlags.IsError);
                }
            }

            // Override type
            if(ret is null && a_overideType != null)
            {
                // Reached only for exceptions not converted above, i.e. non-telephony ones.
                // Example: a plain exception with override ATTSoftphoneException gets the
                // softphone default message; any other override type leaves it unchanged.
                if(a_overideType == typeof(ATTAudioDeviceException))
                {
                    ret = new XPException(ATTAudioDeviceException.DefaultErrorMessage.Value, a_exception,
                        XPException.UXFeatureFlags.IsError);
                }
                else if(a_overideType == typeof(ATTSoftphoneException))
                {
                    ret = new XPException(ATTSoftphoneException.DefaultErrorMessage.Value, a_exception,
                        XPException.UXFeatureFlags.IsError);
                }
                else if(a_overideType == typeof(ATTException))
                {
                    ret = new XPException(ATTException.DefaultErrorMessage.Value, a_exception,
                        XPException.UXFeatureFlags.IsError);
                }
            }

            if(!(ret is null))
            {
                XPLog.Main.INFO(() => string.Format("Exception converted: {0} original: {1}", ret.Message,
                    a_exception));
                return ret;
            }

            return a_exception;
        }

        #endregion
    }
}

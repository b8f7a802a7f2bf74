using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XP media device to string converter.
    /// converts a device instance to a display string: with parameter DisplayNumber the
    /// display number of the device (for the primary CTI device together with the agent OND number),
    /// otherwise a forwarding description with the device name and line address.
    /// if the value is a string type, the value is returned without conversion.
    /// if the value cannot be evaluated, DependencyProperty.UnsetValue is returned.
    /// </summary>
    public sealed class XPDeviceToDisplayConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance for callers that use the typed overload.
        /// </summary>
        public static readonly XPDeviceToDisplayConverter Instance = new XPDeviceToDisplayConverter();

        public enum Parameter
        {
            Default = 0,
            DisplayNumber = 1, // alternative string representation, e.g. DID or call number displayed for a device
        }

        /// <summary>converts a device to its display string.</summary>
        /// <param name="value">IXPDevice or string</param>
        /// <param name="p">conversion parameter</param>
        /// <returns>string from device</returns>
        public object Convert(object value, Parameter p = Parameter.Default)
        {
            // Strings pass through unchanged so a binding can also supply ready-made text.
            if (value is string) { return value; }
            if (value is XPDevice device)
            {
                if (p == Parameter.DisplayNumber)
                {
                    // Only the primary CTI device gets the OND suffix; other devices show just
                    // their display number.
                    if (device.IsPrimaryCTIDevice())
                    {
                        XPComponentTelephony telephony = device.Component;
                        var agentONDNumber = telephony?.AgentONDNumber;
                        if (!ATTCallNumber.IsNullOrEmpty(agentONDNumber))
                        {
                            // The suffix starts as "OND" with the internal number and becomes
                            // "OND-FM" when the OND number is the follow-me forwarding target,
                            // e.g. "1234, OND-FM: Desk phone".
                            string part = "OND";
                            string description = agentONDNumber.DisplayNumberInternal;
                            try
                            {
                                var activeDevice = telephony.ActiveDevice;
                                // Failures while reading the active device are logged and the
                                // number-only description is kept, so display still works.
                                if (activeDevice.IsAnyDevice())
                                {
                                    // A non-softphone active device whose number matches the OND
                                    // number is shown by its name.
                                    if (!activeDevice.IsSoftphoneDevice() &&
                                        activeDevice.DisplayNumber.NumberEquals(agentONDNumber, null))
                                    {
                                        description = activeDevice.DisplayName;
                                    }
                                    else
                                    {
                                        var fmcData = (activeDevice.Line as IATTLine)?.GetFeatureFmc();
                                        if (agentONDNumber.Equals((object)fmcData?.FollowMeFwdNr))
                                        {
                                            part += "-FM";
                                            description = activeDevice.DisplayName;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                XPLog.Telephony.ERROR(e);
                            }

                            return device.DisplayNumber.DisplayNumber + ", " + part + ": " + description;
                        }
                    }

                    return device.DisplayNumber.DisplayNumber;
                }

                // FMC devices that are not softphones show only the line number; all others show
                // the CTI text with device name and line number.
                if (device.Type == XPDeviceType.FMC && !device.IsSoftphoneDevice())
                {
                    return string.Format("{0} {1}", ResX.Ids_ForwardingConfiguration_CallsForPhoneNumber, device.LineAddress.DisplayNumber);
                }

                return string.Format("{0} {1} | {2}", ResX.Ids_ForwardingConfiguration_CtiCallsForPhoneNumber, device.DisplayName, device.LineAddress.DisplayNumber);
            }

            return DependencyProperty.UnsetValue;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Parameter p = XPConverterHelpers.ConvertParameter(parameter, Parameter.Default);
            return Convert(value, p);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

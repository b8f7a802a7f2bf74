using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Multi value converter which generates a string representation of a follow me <see cref="XPForwarding"/> instance.
    /// </summary>
    public sealed class XPForwardingToStringMultiConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.</summary>
        /// <param name="a_values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Expects three binding values: the forwarding with a string as a tuple, the current
            // transfer device, and the consolidated device. Indexing assumes at least three values
            // are present.
            var forwardingArgs = a_values[0] as Tuple<XPForwarding, string>;

            var currentTransferDevice = a_values[1] as IXPDevice;
            var consolidatedDevice = a_values[2] as ConsolidatedDevice;

            var parameter = a_parameter as string;

            if (forwardingArgs?.Item1 != null)
            {
                // Follow me
                if (forwardingArgs.Item1.IsFollowMe)
                {
                    // The follow-me target device; its display name is shown when no custom
                    // forwarding applies.
                    var primaryDevice = forwardingArgs?.Item1?.FollowMeCTIDevice;

                    // Looks up the first active forwarding from the telephony component of the
                    // model, or null if there is none.
                    var activeForward = GetCustomForwarding(primaryDevice);

                    // Only when follow-me itself is Off is an active custom forwarding described;
                    // any other follow-me mode shows an empty string.
                    if (forwardingArgs.Item1.ForwardMode == ATTSimpleForwardMode.Off)
                    {
                        if (activeForward != null)
                        {
                            // Item2 is the compact single-line text; Item1 holds a two-line
                            // variant that is not used here.
                            var outputTuple = GetActiveCustomForwardStringForFollowMe(activeForward, primaryDevice);

                            // Something went wrong on the server side
                            if (outputTuple == null)
                            {
                                // A null result means the active forwarding's mode has no text.
                                // When it can be activated, the follow-me forwarding is reset and
                                // reactivated without waiting, and the method falls through to the
                                // generic forwarding text.
                                if (forwardingArgs.Item1.CanSetActive)
                                {
                                    // Calling deregister synchronously sets IsActive to false from anywhere else and fires a PropertyChanged-Event    
                                    Messenger.Default.Send(forwardingArgs.Item1, ApplicationControllerState.ResetActiveForwarding);

                                    ATCSServices.Forget(forwardingArgs.Item1.SetActiveAsync());
                                }
                                else
                                {
                                    return primaryDevice?.DisplayName ?? null;
                                }
                            }
                            else
                            {
                                return outputTuple.Item2;
                            }
                        }
                        else
                        {
                            return primaryDevice?.DisplayName ?? null;
                        }
                    }
                    return "";
                }
                else
                {
                    // A non-follow-me forwarding whose transfer device differs from the
                    // consolidated telephony device is described from that device's own active
                    // forwarding.
                    if (consolidatedDevice != null && currentTransferDevice != null && !consolidatedDevice.TelephonyDevice.Equals(currentTransferDevice))
                    {
                        // The tuple below is dereferenced without a null check.
                        var activeForward = GetCustomForwarding(currentTransferDevice);

                        // A BC that has not it's primary device as i.e. call deflection in place
                        if (activeForward == null || activeForward.ForwardMode == ATTSimpleForwardMode.Off)
                        {
                            return currentTransferDevice.DisplayName;
                        }

                        return GetActiveCustomForwardStringForFollowMe(activeForward, currentTransferDevice).Item2;
                    }
                }

                // Also reached after the follow-me reset above, so the text reflects the state
                // before the asynchronous activation finishes.
                return GetForwardingString(forwardingArgs.Item1, parameter);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the forward mode to a localized text; voicemail targets use dedicated texts without
        /// a number, and unhandled modes return null.
        /// </summary>
        private static string GetForwardingString(XPForwarding a_forwarding, string a_parameter)
        {
            switch (a_forwarding.ForwardMode)
            {
                case ATTSimpleForwardMode.Off:
                    return Resource.ForwardingSelector_ForwardingOff;

                case ATTSimpleForwardMode.DoNotDisturb:
                    return Resource.ForwardingSelector_DoNotDisturb;

                case ATTSimpleForwardMode.Unconditional:
                    // Voicemail forwarding
                    if (a_forwarding.ForwardNumber.IsVoicemail)
                    {
                        return Resource.ForwardingSelector_Voicemail;
                    }

                    return string.Format(Resource.ForwardingSelector_AllCallsTo, GetForwardingNumber(a_forwarding.ForwardNumber, a_parameter));

                case ATTSimpleForwardMode.UnconditionalInternal:
                    // Voicemail forwarding
                    if (a_forwarding.ForwardNumber.IsVoicemail)
                    {
                        return string.Format(Resource.ForwardingSelector_InternalToVoicemail);
                    }

                    return string.Format(Resource.ForwardingSelector_InternalTo, GetForwardingNumber(a_forwarding.ForwardNumber, a_parameter));

                case ATTSimpleForwardMode.UnconditionalExternal:
                    // Voicemail forwarding
                    if (a_forwarding.ForwardNumber.IsVoicemail)
                    {
                        return string.Format(Resource.ForwardingSelector_ExternalToVoicemail);
                    }

                    return string.Format(Resource.ForwardingSelector_ExternalTo, GetForwardingNumber(a_forwarding.ForwardNumber, a_parameter));
            }

            return null;
        }

        /// <summary>
        /// Fetches the model synchronously through a messenger callback; model stays null if no
        /// recipient answers, giving a null result. The device argument is not used in the lookup.
        /// </summary>
        private static XPForwarding GetCustomForwarding(IXPDevice a_device)
        {
            XPhoneClient model = null;

            Messenger.Default.Send(GetModelCallbackMessage.GetModel(a_res =>
            {
                model = a_res;
            }));

            var telephonyComponent = model?.GetComponent<XPComponentTelephony>();

            return telephonyComponent?.Forwarding?.FirstOrDefault(a_f => a_f.IsActive);
        }

        private static Tuple<string, string> GetActiveCustomForwardStringForFollowMe(XPForwarding a_activeForwarding, IXPDevice a_primaryDevice)
        {
            switch (a_activeForwarding.ForwardMode)
            {
                case ATTSimpleForwardMode.Unconditional:
                    return Tuple.Create(string.Format(Resource.ForwardingSelector_AllCallsTo, GetForwardingNumber(a_activeForwarding.ForwardNumber, "short")), string.Format(Resource.ForwardingSelector_AllCallsTo, GetForwardingNumber(a_activeForwarding.ForwardNumber, "short")));

                case ATTSimpleForwardMode.DoNotDisturb:
                    return Tuple.Create(Resource.ForwardingSelector_DoNotDisturb, Resource.ForwardingSelector_DoNotDisturb);

                case ATTSimpleForwardMode.UnconditionalInternal:
                    return Tuple.Create(
                        $"{string.Format(Resource.ForwardingSelector_InboundInternal, GetForwardingNumber(a_activeForwarding.ForwardNumber, "short"))}\n{string.Format(Resource.ForwardingSelector_InboundExternal, a_primaryDevice.DisplayName)}",
                        $"{Resource.ForwardingSelector_InternalShort} {GetForwardingNumber(a_activeForwarding.ForwardNumber, "short")} / {Resource.ForwardingSelector_ExternalShort} {a_primaryDevice.DisplayName}");

                case ATTSimpleForwardMode.UnconditionalExternal:
                    return Tuple.Create(
                        $"{string.Format(Resource.ForwardingSelector_InboundInternal, a_primaryDevice.DisplayName)}\n{string.Format(Resource.ForwardingSelector_InboundExternal, GetForwardingNumber(a_activeForwarding.ForwardNumber, "short"))}",
                        $"{Resource.ForwardingSelector_InternalShort} {a_primaryDevice.DisplayName} / {Resource.ForwardingSelector_ExternalShort} {GetForwardingNumber(a_activeForwarding.ForwardNumber, "short")}");
            }

            return null;
        }

        /// <summary>
        /// With the "short" parameter only a non-blank description is shown; otherwise a
        /// description gives "Description | DisplayNumber", for example "Reception | 200". Without
        /// a description the display number alone is used; a null number gives an empty string.
        /// </summary>
        private static string GetForwardingNumber(XPCallNumber number, string parameter)
        {
            if (number != null)
            {
                if (!string.IsNullOrWhiteSpace(number.Description))
                {
                    if (parameter == "short")
                    {
                        return number.Description;
                    }

                    return string.Format("{0} | {1}", number.Description, number.DisplayNumber);
                }

                return number.DisplayNumber;
            }

            return string.Empty;
        }

        /// <summary>Converts a binding target value to the source binding values.</summary>
        /// <param name="a_value">The value that the binding target produces.</param>
        /// <param name="a_targetTypes">The array of types that the source should convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new [] { DependencyProperty.UnsetValue};
        }

        #endregion
    }
}

/*
 * Converts between a nullable fax transmission time and the name of a delivery type, using
 * sentinel values: null stands for Retain, DateTime.MaxValue for LowCost, DateTime.MinValue for
 * Directly, and any other time for DateTime. Each method reverses the other's mapping for these
 * cases.
 */
using System;

namespace AddInOutlookApp.UM.MailItems.Fax.Settings
{
    internal static class FaxTransmissionDateTimeConverter
    {
        public static string To_FAXSettingsDeliveryTypes(DateTime? a_dateTime)
        {
            // Null is checked first so that the later reads of Value cannot throw.
            if (a_dateTime == null)
                return nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.Retain);

            if (a_dateTime.Value == DateTime.MaxValue)
                return nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.LowCost);

            if (a_dateTime.Value == DateTime.MinValue)
                return nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.Directly);

            return nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.DateTime);
        }
        public static DateTime? To_FaxTransmissionDateTime(string a_faxSettingsDeliveryType, DateTime a_dateTime)
        {

            switch (a_faxSettingsDeliveryType)
            {
                case nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.Retain):
                    return null;
                case nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.LowCost):
                    return DateTime.MaxValue;
                case nameof(UMClientSettings.FAXSettingsDelivery.DeliveryTypes.Directly):
                    return DateTime.MinValue;
                // Covers the DateTime type and any unrecognized or null name, which all yield the
                // supplied time.
                default:
                    return a_dateTime;
            }
        }
    }
}

/*
 * Holds the delivery settings for a fax: a delivery type kept as a string, a delivery time, and a
 * cover page guid that starts empty.
 */
using CALBEREL.Atlas;
using System;

namespace AddInOutlookApp.UM.UMClientSettings
{
    internal class FAXSettingsDelivery
    {
        /// <summary>
        /// Names that DeliveryType holds.
        /// </summary>
        public enum DeliveryTypes
        {
            Directly,
            LowCost,
            DateTime,
            Retain,
        }

        public string DeliveryType  { get; set; }
        public DateTime Time2Deliver { get; set; }
        public ATGuid CoverPageGuid { get; set; }
        
        public FAXSettingsDelivery()
        {
            // The string matches the name of the Directly enum member; Time2Deliver is left at
            // default(DateTime).
            DeliveryType = "Directly";
            CoverPageGuid = ATGuid.EmptyGuid();
        }

    }
}

using System;
using CALBEREL.Atlas.Log;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Shared limits and item loaders of the calendar searches: items are bound again with the
    /// extended properties (recurrence, time zones, whole start/end, conference ids) the converters read.
    /// </summary>
    public class EWSLoaderFunctions
    {
        /// <summary>
        /// Largest sync window in days (the command line accepts the same range).
        /// </summary>
        public const int MaxSyncDays = 10000;

        /// <summary>
        /// Items requested by one view or search.
        /// </summary>
        public const int NUM_APPTS = 1000;

        protected EWSLoaderFunctions()
        {
        }

        public static PropertySet GetExtendedTagsForOpenEntry(IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                return new PropertySet(BasePropertySet.FirstClassProperties,
                    EWSExtendedPropertyConverter.CreatePidLidRecurDefinition(),
                    EWSExtendedPropertyConverter.CreatePidLidTimeZoneRecurDefinition(),
                    EWSExtendedPropertyConverter.CreatePidLidTimeZoneDefinitionStartDisplayDefinition(),
                    EWSExtendedPropertyConverter.CreatePidLidStartWholeDefinition(),
                    EWSExtendedPropertyConverter.CreatePidLidEndWholeDefinition(),
                    EWSExtendedPropertyConverter.PropertyNameConferenceId,
                    EWSExtendedPropertyConverter.PropertyNameConferenceOwnerGuid);
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Binds the item with the extended properties; null on failure.
        /// </summary>
        public static Appointment GetSingleInstance(ExchangeService a_service, string a_itemId, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (a_service == null || string.IsNullOrWhiteSpace(a_itemId))
            {
                logger.WARNING("InvalidParameter: ExchangeService or itemId == null.");
                return null;
            }
            try
            {
                return Appointment.Bind(a_service, new ItemId(a_itemId), GetExtendedTagsForOpenEntry(logger));
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Binds the recurring master of the occurrence or exception with the extended properties; null on failure.
        /// </summary>
        public static Appointment GetRecurringMaster(ExchangeService a_service, string a_itemId, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (a_service == null || string.IsNullOrWhiteSpace(a_itemId))
            {
                logger.WARNING("InvalidParameter: ExchangeService or itemId == null.");
                return null;
            }
            try
            {
                return Appointment.BindToRecurringMaster(a_service, new ItemId(a_itemId), GetExtendedTagsForOpenEntry(logger));
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }
    }

    public static class EWSLoaderExtensions
    {
        public static Appointment GetRecurringMaster(this ExchangeService a_service, string a_itemId, IATLog a_log = null)
        {
            return EWSLoaderFunctions.GetRecurringMaster(a_service, a_itemId, a_log);
        }
    }
}

/*
 * Builds the appointment loader for a chosen load method and hands it the output target and the
 * two flags. Table gives an AppointmentTableLoader, while Filter, Default and any other enum value
 * give an AppointmentFilterLoader.
 */
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook
{
    public class AppointmentLoaderFactory
    {
        public static IAppointmentLoader Create(
            AppointmentLoadMethod a_loadMethod,
            IAppointmentDataOutput output,
            bool convert2Simple = false,
            bool debugLog = false
            )
        {
            switch (a_loadMethod)
            {
                case AppointmentLoadMethod.Filter:
                    return new AppointmentFilterLoader(output)
                    {
                        DebugLog = debugLog,
                        Convert2Simple = convert2Simple
                    };
                case AppointmentLoadMethod.Table:
                    return new AppointmentTableLoader(output)
                    {
                        DebugLog = debugLog,
                        Convert2Simple = convert2Simple
                    };
                // Default shares the fallback branch, so an unlisted or cast-in value never throws
                // and still yields the filter loader with the same flags.
                case AppointmentLoadMethod.Default:
                default:
                    return new AppointmentFilterLoader(output)
                    {
                        DebugLog = debugLog,
                        Convert2Simple = convert2Simple
                    };
            }
        }
    }
}

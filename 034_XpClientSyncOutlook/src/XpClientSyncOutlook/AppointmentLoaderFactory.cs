/*
 * Picks the appointment loader for a load method and hands it the output target and the debug-log
 * flag. Program calls Create once and then runs LoadAppointments on the result.
 */
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook
{
    public class AppointmentLoaderFactory
    {
        public static IAppointmentLoader Create(AppointmentLoadMethod a_loadMethod, IAppointmentDataOutput output, bool debugLog = false)
        {
            AppointmentLoaderBase loader;

            switch (a_loadMethod)
            {
                case AppointmentLoadMethod.Filter:
                    loader = new AppointmentFilterLoader(output);
                    loader.DebugLog = debugLog;
                    break;
                case AppointmentLoadMethod.Table:
                    loader = new AppointmentTableLoader(output);
                    loader.DebugLog = debugLog;
                    break;
                // Any method other than Filter or Table, including Default, falls back to the
                // filter loader.
                default:
                    loader = new AppointmentFilterLoader(output);
                    loader.DebugLog = debugLog;
                    break;
            }

            return loader;
        }
    }
}

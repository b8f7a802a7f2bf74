/*
 * Builds the appointment loader that reads the user's calendar and passes results to the given
 * output. Create checks the output and reads the debug and convert-to-simple flags from the parsed
 * options. It then obtains the EWS user data through AppointmentLoaderBase.TryGetUserData and
 * configures a new AppointmentLoader. Every failure path returns null instead of throwing, so
 * callers must check the result.
 */
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.Log;
using CALBEREL.ClientSync.EWS;
using CALBEREL.ClientSync.EWS.Output;
using CALBEREL.XpSyncOutlookEWS.CalendarSync;
using System;

namespace CALBEREL.XpSyncOutlookEWS
{
    internal class AppointmentLoaderFactory
    {
        public static AppointmentLoaderBase Create(IEWSCalendarDataOutput output, XpSyncOptions syncOptions, int nSyncDays, IATLog a_logger)
        {
            bool debugTestMode = false;
            bool convert2Simple = false;

            IATLog logger = (a_logger != null) ? a_logger : Log.EWSOutlookSync;
            {
                // Without an output the loader would have nowhere to send results, so creation
                // stops with a warning and null.
                if (output == null)
                {
                    logger.WARNING("InvalidParameter: output == null.");
                    return null;
                }
            }

            try
            {
                if (syncOptions != null)
                {
                    debugTestMode = syncOptions.DebugTestMode;
                    // Debug attach implies debug test mode, matching what Program does for the
                    // same switch.
                    if (syncOptions.DebugAttach)
                    {
                        debugTestMode = true;
                    }
                    convert2Simple = syncOptions.Convert2Simple;
                }

                // Null syncOptions is passed through; whether user data can still be found then
                // depends on TryGetUserData.
                EWSCalendarUserData userData = AppointmentLoaderBase.TryGetUserData(syncOptions, logger);
                if (userData == null)
                {
                    logger.WARNING("Cannot retrieve EWSCalendarUserData. Unable to continue...");
                    return null;
                }

                // The flags are copied onto the loader after construction, so they are in place
                // before the caller runs Initialize and Execute.
                AppointmentLoaderBase appointmentLoader = new AppointmentLoader(output, userData, logger);
                {
                    appointmentLoader.DebugLog = debugTestMode;
                    appointmentLoader.Convert2Simple = convert2Simple;

                    return appointmentLoader;
                }
            }
            catch (Exception e)
            {
                // Unexpected errors go to the module log rather than to the logger that was passed
                // in, and the method returns null.
                Log.EWSOutlookSync.ERROR(e);
            }

            return null;
        }

        private struct LoadAppointmentsResult
        {
            public string Mailbox { get; }
            public System.Collections.Generic.List<CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment> Appointments { get; }

            public LoadAppointmentsResult(string a_mailbox, System.Collections.Generic.List<CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment> a_appointments)
            {
                Mailbox = a_mailbox;
                Appointments = a_appointments;
            }
        }
    }
}

/*
 * Base class for Outlook calendar readers. It holds MAPI named-property paths and helpers that
 * hand a loaded appointment list to an IAppointmentDataOutput and release COM objects. The
 * protected constructor means only subclasses create instances.
 */
using System; 
using System.Diagnostics;
using Outlook = Microsoft.Office.Interop.Outlook; 

namespace CALBEREL.XpSyncOutlookOM.CalendarListing
{
    public class OutlookFunctions
    {
        public const string DefaultNameIdGuid = "{00062002-0000-0000-C000-000000000046}";
        /// <summary>
        /// These paths embed the set GUID from DefaultNameIdGuid followed by a property id, so
        /// changing that constant does not update them.
        /// </summary>
        public const string PatternSchema = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82160102";
        public const string p2 = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8232001F";
        public const string p4 = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/825E0102";
        public const string TagRecipientFlags = "http://schemas.microsoft.com/mapi/proptag/0x5FFD0003";

        protected OutlookFunctions() { }

        /// <summary>
        /// Sends the list, then logs the complex-appointment count and the stopwatch time, which is
        /// 0 when sw is null. A null list returns false. So does any exception raised while sending
        /// or logging, which is logged as a warning.
        /// </summary>
        protected static bool SendAppointments(
            IAppointmentDataOutput sender, CALBEREL.Atlas.UserPresence.CalendarSync.CalendarAppointmentListData calendarAppointmentListData, Stopwatch sw)
        {
            try
            {
                if (calendarAppointmentListData != null)
                {
                    var b1 = sender.SendAppointments(calendarAppointmentListData);
                    var ms = sw == null ? 0 : sw.ElapsedMilliseconds;

                    Logger.INFO($"Loaded {calendarAppointmentListData.ComplexAppointments.Count} appointments in {ms}ms");

                    return b1; 
                }                
            }
            catch (Exception exc)
            {
                Logger.WARNING(exc);
            }

            return false;
        }

        public static void ReleaseComObjectSafe(params object[] a_comObjects)
        {
            CALBEREL.Atlas.ATMarshalHelper.ReleaseComObjectSafe(a_comObjects);
        }

        #region Logger

        protected static CALBEREL.Atlas.Log.IATLog Logger
        {
            get { return Log.Write; }
        }

        #endregion
    }
}

/*
 * Writes an appointment list as a text file into an output directory, falling back to a default
 * trace directory when none is given. SendAppointments hands the data to the instance Write, which
 * calls the static Write with the stored directory and logger. That method renders the data once
 * and tries up to MaxRetries file names, each with a fresh timestamp and counter, until one write
 * succeeds.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.XpSyncOutlookOM.Output
{
    public class XpSyncOutputXml : XpMailboxFileHelper, IAppointmentDataOutput
    {
        /// <summary>
        /// Number of file names tried per write; the counter in the name runs from 0 to 4.
        /// </summary>
        public const int MaxRetries = 5;
        private readonly IATLog m_logger;

        /// <summary>
        /// Set once the directory check succeeds, so later calls to CreateOutdirIfNecessary return
        /// at once.
        /// </summary>
        private bool m_existsOutputDir;
        private string m_ouputDir;

        public XpSyncOutputXml(string a_outputDir, IATLog a_log = null)
        {
            m_logger = a_log;
            if (m_logger == null)
                m_logger = Log.Write;

            m_ouputDir = a_outputDir;
            // A blank directory is replaced here by the default trace directory before any write
            // happens.
            CreateOutdirIfNecessary();
        }

        /// <summary>
        /// A null list is logged and still reported as success, so a combined output does not fail
        /// because of it. A failed write returns false.
        /// </summary>
        public bool SendAppointments(CalendarAppointmentListData a_appointmentData)
        {
            try
            {
                if (a_appointmentData == null)
                {
                    Logger.WARNING("InvalidParamter: AppointmentData == null.");
                    return true;
                }
                return Write(a_appointmentData);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        protected bool Write(CalendarAppointmentListData a_mailboxData)
        {
            return Write(m_ouputDir, a_mailboxData, Logger);
        }

        protected static bool Write(string a_dir, CalendarAppointmentListData a_mailboxData, IATLog a_log = null)
        {
            var logger = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_dir))
                return false;
            if (a_mailboxData == null)
                return false;

            try
            {
                var data = a_mailboxData.ToDisplayString(true);
                if (string.IsNullOrEmpty(data))
                    return false;

                for (var i = 0; i < MaxRetries; i++)
                {
                    var filename = CreateFilename(a_mailboxData, i);
                    var fullpath = CreateFullpath(a_dir, filename, logger);
                    // An attempt whose full path cannot be built is skipped without counting as
                    // success, and the loop moves on to the next counter.
                    if (string.IsNullOrEmpty(fullpath)) continue;
                    // The first successful write ends the loop; if all five attempts fail, false
                    // is returned.
                    if (WriteText(fullpath, data))
                        return true;
                }
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }
            return false;
        }

        protected bool CreateOutdirIfNecessary()
        {
            // Initialization - evaluate dir only one time.
            if (m_existsOutputDir)
                return true;

            // Set new output dir.
            if (!string.IsNullOrWhiteSpace(m_ouputDir))
            {
                m_existsOutputDir = ExistsDirectory(m_ouputDir);
                return m_existsOutputDir;
            }

            // Set default output dir.
            m_ouputDir = GetDefaultTraceDirectory(false);
            m_existsOutputDir = ExistsDirectory(m_ouputDir);
            return m_existsOutputDir;
        }

        protected static string CreateFilename(CalendarAppointmentListData a_mailboxData, int a_counter)
        {
            if (a_mailboxData == null) return null;
            try
            {
                var user = a_mailboxData.UserMailbox;

                // A blank mailbox name falls back to the full type name, so the file name still
                // has a user part.
                if (String.IsNullOrWhiteSpace(user))
                    user = typeof(CalendarAppointmentListData).FullName;

                var t = DateTime.UtcNow;
                // Milliseconds are appended without padding right after the seconds, and the
                // counter keeps names apart between retries in the same millisecond. For example,
                // user a at 5 ms with counter 2 gives a name that ends in the seconds, then 5,
                // then .count2.
                return $"client.usr.{user}.ts{t.ToString("yyyy-MM-dd-HH-mm-ss")}{t.Millisecond}.count{a_counter}";
            }
            catch
            {
                // ignored
            }
            return null;
        }

        protected IATLog Logger => m_logger;
    }
}

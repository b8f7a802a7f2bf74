/*
 * Writes each received appointment list as text into its own file in an output directory. The
 * constructor fixes the directory, either the given one or the default trace directory, and tries
 * to create it once. SendAppointments then renders the list with ToDisplayString and writes it
 * under a timestamped name, trying up to MaxRetries names before giving up. Failures are logged
 * and returned as false rather than thrown.
 */
using System;
using System.Net.Mail;
using System.Security.Policy;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.ClientSync.EWS.Output
{
    /// <summary>
    /// EWS Output to files.
    /// </summary>
    public class EWSOutputXml : EWSOutputFileHelper, IEWSCalendarDataOutput
    {
        /// <summary>
        /// Number of filename attempts in Write, with counters 0 through 4.
        /// </summary>
        public const int MaxRetries = 5;

        #region Constructor/Destructors

        /// <summary>
        /// Constructor with params.
        /// </summary>
        public EWSOutputXml(string a_outputDir, bool verbose, IATLog a_log = null)
        {
            m_logger = a_log;

            if (m_logger == null)
                m_logger = Log.EWSLibrary;

            _verbose = verbose;
            m_ouputDir = a_outputDir;
            // A given directory is created when it is missing; a blank one is resolved to the
            // default trace directory.
            CreateOutdirIfNecessary();
        }

        #endregion // Constructor/Destructors

        #region Send appointments

        /// <summary>
        /// Send appointment data to external system.
        /// </summary>
        /// <param name="appointmentData"></param>
        /// <returns>@c FALSE in case of error; otherwise @c TRUE</returns>
        public bool SendAppointments(CalendarAppointmentListData a_appointmentData)
        {
            try
            {
                // A null list is only warned about and is reported as success, not as an error.
                if (a_appointmentData == null)
                {
                    Logger.WARNING("InvalidParamter: AppointmentData == null.");
                    return true;
                }

                return Write(a_appointmentData);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        protected bool Write(CalendarAppointmentListData a_mailboxData)
        {
            return Write(m_ouputDir, a_mailboxData, _verbose, Logger);
        }

        #endregion // Send appointments

        #region Static methdods
        protected static bool Write(string a_dir, CalendarAppointmentListData a_mailboxData, bool verbose, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
                return false;
            if (a_mailboxData == null)
                return false;

            try
            {
                // The verbose flag is passed negated to ToDisplayString; an empty rendering writes
                // no file and returns false.
                var info = a_mailboxData.ToDisplayString(!verbose);
                if (string.IsNullOrEmpty(info))
                    return false;
                // Each attempt builds a new name from the counter and the current time. A name
                // that cannot be created, or a write that fails, moves on to the next counter, and
                // after five failures the method returns false.
                for (int i = 0; i < MaxRetries; i++)
                {
                    var filename = CreateFilename(a_mailboxData, i);
                    // CreateFullpath also returns an existing file, which WriteText then
                    // overwrites.
                    var fullpath = CreateFullpath(a_dir, filename, log);
                    if (string.IsNullOrEmpty(fullpath))
                        continue;

                    if (WriteText(fullpath, info))
                        return true;
                }
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        #endregion // Static methdods

        #region Helper methods

        /// <summary>
        /// The outcome is cached in m_existsOutputDir so a successful check is not repeated; a
        /// failure is retried on the next call.
        /// </summary>
        protected bool CreateOutdirIfNecessary()
        {
            if (m_existsOutputDir)
                return true;

            if (!string.IsNullOrWhiteSpace(m_ouputDir))
            {
                this.m_existsOutputDir = ExistsDirectory(m_ouputDir);
                return this.m_existsOutputDir;
            }

            // Passing false only resolves the path; ExistsDirectory on the next line does the
            // creating.
            m_ouputDir = GetDefaultTraceDirectory(false);
            this.m_existsOutputDir = ExistsDirectory(m_ouputDir);
            return this.m_existsOutputDir;
        }

        /// <summary>
        /// Create a valid file name to store a given calendar for a process 
        /// user (org nore different users).
        /// </summary>
        /// <param name="a_mailboxData">Calendar data of the process
        /// with some calendar data of the items</param>
        /// <param name="a_counter"></param>
        /// <returns></returns>
        protected static string CreateFilename(CalendarAppointmentListData a_mailboxData, int a_counter)
        {
            if (a_mailboxData == null)
                return null;

            try
            {
                var processUser = a_mailboxData.UserMailbox;
                // A blank mailbox falls back to the full type name of CalendarAppointmentListData.
                if (string.IsNullOrWhiteSpace(processUser))
                    processUser = typeof(CalendarAppointmentListData).FullName;

                var ts = DateTime.UtcNow;
                // Milliseconds are appended unpadded right after the seconds, so 7 ms gives a
                // trailing 7 and 70 ms gives 70. The name then ends with the counter, such as
                // ".count2" for the third attempt.
                return string.Format("client.ews.usr.{0}.ts{1}{2}.count{3}", processUser, ts.ToString("yyyy-MM-dd-HH-mm-ss"), ts.Millisecond, a_counter);
            }
            catch
            {
                // EMPTY.
            }

            return null;
        }

        #endregion // Helper methods

        #region Accessors

        /// <summary>
        /// Logger.
        /// </summary>
        protected IATLog Logger { get { return m_logger; } }
        private readonly IATLog m_logger;

        protected readonly bool _verbose;
        protected bool m_existsOutputDir;
        /// <summary>
        /// Output directory, replaced by the default trace path when blank at construction.
        /// </summary>
        protected string m_ouputDir;

        #endregion // Accessors
    }
}

/*
 * Writes an appointment list as a text file into an output directory. The constructor settles the
 * directory once, using the default trace folder under local application data when none is given.
 * It keeps an optional converter that turns the list into text; without one, the list's
 * ToDisplayString(true) is used. SendAppointments passes through Write to the static Write, which
 * serializes the data and then tries up to MaxRetries timestamped file names, stopping at the
 * first successful write.
 */
using System;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.ClientSync.Calendar.Output
{
    public class XpSyncOutputXml : O365MailboxFileHelper, IAppointmentDataOutput
    {
        /// <summary>
        /// Number of file name attempts per write; the counter runs from 0 to 4 and is part of each
        /// name.
        /// </summary>
        public const int MaxRetries = 5;

        private readonly IATLog m_logger;

        /// <summary>
        /// Caches a successful directory check so that CreateOutdirIfNecessary performs it only
        /// once.
        /// </summary>
        private bool m_existsOutputDir;
        private string m_ouputDir;

        private Func<CalendarAppointmentListData, string> _fnConvertAppointmentList;

        /// <summary>
        /// A failed directory check does not stop construction; writes into a missing directory
        /// then come back false.
        /// </summary>
        public XpSyncOutputXml(string a_outputDir, Func<CalendarAppointmentListData, string> a_fnConvertAppointmentList, IATLog a_log = null)
        {
            m_logger = a_log;
            if (m_logger == null)
            {
                m_logger = Log.Write;
            }

            m_ouputDir = a_outputDir;
            // A given directory is created when it is missing; the default trace folder is used
            // when none was given.
            CreateOutdirIfNecessary();

            _fnConvertAppointmentList = a_fnConvertAppointmentList;
        }

        #region Implementation of IAppointmentDataOutput

        /// <summary>
        /// A null list is logged but answered with true, so a caller does not count it as a failed
        /// output.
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

        #endregion
        

        protected bool Write(CalendarAppointmentListData a_mailboxData)
        {
            return Write(
                m_ouputDir,
                a_mailboxData,
                _fnConvertAppointmentList,
                Logger);
        }

        /// <summary>
        /// Returns false for an empty directory, null data or empty serialized text, or when all
        /// MaxRetries attempts fail.
        /// </summary>
        protected static bool Write(string a_dir, CalendarAppointmentListData a_mailboxData, Func<CalendarAppointmentListData, string> fnConvertAppointmentList, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
            {
                return false;
            }

            if (a_mailboxData == null)
            {
                return false;
            }

            try
            {
                string data;
                if (fnConvertAppointmentList != null)
                {
                    data = fnConvertAppointmentList(a_mailboxData);
                }
                else
                {
                    data = a_mailboxData.ToDisplayString(true);
                }

                if (string.IsNullOrEmpty(data))
                {
                    return false;
                }

                string fullpath;
                for (var i = 0; i < MaxRetries; i++)
                {
                    // Each attempt gets a new name from the current time and counter i.
                    // CreateFullpath also returns a path that already exists, and WriteText then
                    // overwrites that file.
                    var filename = CreateFilename(a_mailboxData, i);
                    fullpath = CreateFullpath(a_dir, filename, log);
                    if (string.IsNullOrEmpty(fullpath))
                    {
                        continue;
                    }

                    if (WriteText(fullpath, data))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return false;
        }

        protected bool CreateOutdirIfNecessary()
        {
            if (m_existsOutputDir)
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(m_ouputDir))
            {
                m_existsOutputDir = ExistsDirectory(m_ouputDir);
                return m_existsOutputDir;
            }

            // The default trace path is requested without creation; ExistsDirectory on the next
            // line creates it.
            m_ouputDir = GetDefaultTraceDirectory(false);
            m_existsOutputDir = ExistsDirectory(m_ouputDir);
            return m_existsOutputDir;
        }

        /// <summary>
        /// Builds 'client.usr.&lt;mailbox&gt;.ts&lt;UTC time to the
        /// second&gt;&lt;milliseconds&gt;.count&lt;counter&gt;' with no extension, the milliseconds
        /// following the seconds with no separator. A blank mailbox is replaced by the full name of
        /// the CalendarAppointmentListData type.
        /// </summary>
        protected static string CreateFilename(CalendarAppointmentListData a_mailboxData, int a_counter)
        {
            if (a_mailboxData == null)
            {
                return null;
            }

            // Create unique filename.
            try
            {
                var usermail = a_mailboxData.UserMailbox;

                if (string.IsNullOrWhiteSpace(usermail))
                {
                    usermail = typeof(CalendarAppointmentListData).FullName;
                }

                var now = DateTime.UtcNow;
                var filename = String.Format("client.usr.{0}.ts{1}{2}.count{3}", usermail, now.ToString("yyyy-MM-dd-HH-mm-ss"), now.Millisecond, a_counter);

                return filename;
            }
            catch
            {
                // Ignore
            }

            return null;
        }

        protected IATLog Logger
        {
            get { return m_logger; }
        }
    }
}

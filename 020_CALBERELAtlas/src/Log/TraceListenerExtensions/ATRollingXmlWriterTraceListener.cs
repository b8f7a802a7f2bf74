/*
 * Extends the XML trace listener with file rolling. Each data or transfer entry first increments
 * an entry counter under a lock and compares the current time period key with the stored one. A
 * period change, or a counter past the limit, opens a new file and trims the old ones by last
 * write time. The file name is built from a date text and an index. The period key is built
 * separately from the roll interval, so the file name's pattern and the interval can differ.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// XML trace listener that writes to "BaseFilename_date.svclog" and starts a new file when the
    /// roll interval begins anew or MaxEntriesPerFile entries are written; only the newest
    /// MaxArchivedFiles old files are kept. Each new file starts with the InitialLogAction's entries.
    /// </summary>
    public class ATRollingXmlWriterTraceListener : ATXmlWriterTraceListener
    {
        public const string FileExtension = ".svclog";

        /// <summary>
        /// The config is held for the listener's lifetime and read on every roll. It supplies the
        /// limits, the names and the initial-entries callback.
        /// </summary>
        private readonly ATRollingFileTraceListenerConfig m_config;
        /// <summary>
        /// Guards the counter, the period and index fields, and the swap of Writer in RollIfNeeded.
        /// </summary>
        private readonly object m_sync = new object();
        private string m_periodKey;
        private int m_entryCount;
        /// <summary>
        /// Zero for the first file of a period. Each roll caused by the entry limit within the same
        /// period adds one.
        /// </summary>
        private int m_fileIndex;

        /// <summary>
        /// The base class opens the index 0 file for the current time before the period key is
        /// stored.
        /// </summary>
        public ATRollingXmlWriterTraceListener(ATRollingFileTraceListenerConfig a_config)
            : base(CreateFileName(a_config, DateTime.Now, 0))
        {
            m_config = a_config;
            m_periodKey = PeriodKey(DateTime.Now);
            IsAutoFlush = a_config.IsAutoFlush;
            TraceOutputOptions = a_config.TraceOutputOptions;
        }

        /// <summary>
        /// Built from the time now, not the time the file was opened. After a period boundary and
        /// before the next entry arrives, it names the file the next roll will open.
        /// </summary>
        public string CurrentFileName => CreateFileName(m_config, DateTime.Now, m_fileIndex);

        /// <summary>
        /// Writes the initial entries again after logging was switched off and on.
        /// </summary>
        public void LoggingWasActivatedAgain()
        {
            m_config.InitialLogAction?.Invoke();
        }

        public override void TraceData(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, object a_data)
        {
            // When a roll happens, the triggering entry is written into the new file first.
            // InitialLogAction runs only after that entry.
            bool rolled = RollIfNeeded();
            base.TraceData(a_eventCache, a_source, a_eventType, a_id, a_data);
            if (rolled)
                m_config.InitialLogAction?.Invoke();
        }

        public override void TraceTransfer(TraceEventCache a_eventCache, string a_source, int a_id, string a_message, Guid a_relatedActivityId)
        {
            // A transfer entry can roll the file too, but it never triggers InitialLogAction.
            RollIfNeeded();
            base.TraceTransfer(a_eventCache, a_source, a_id, a_message, a_relatedActivityId);
        }

        private bool RollIfNeeded()
        {
            lock (m_sync)
            {
                m_entryCount++;
                string periodKey = PeriodKey(DateTime.Now);
                bool newPeriod = periodKey != m_periodKey;
                // A limit of zero or less turns off rolling by count. With a limit of 1000, the
                // 1001st entry causes the roll.
                bool full = m_config.MaxEntriesPerFile > 0 && m_entryCount > m_config.MaxEntriesPerFile;
                if (!newPeriod && !full)
                    return false;
                m_fileIndex = newPeriod ? 0 : m_fileIndex + 1;
                m_periodKey = periodKey;
                // The counter is reset to 1 and not 0, because the entry that caused the roll
                // counts toward the new file.
                m_entryCount = 1;
                string fileName = CreateFileName(m_config, DateTime.Now, m_fileIndex);
                TextWriter old = Writer;
                // The new writer is opened before the old one is disposed. With Append behaviour
                // an existing file of the same name is extended; with any other behaviour it is
                // overwritten.
                Writer = new StreamWriter(fileName, m_config.RollFileExistsBehavior == ATRollFileExistsBehavior.Append);
                old?.Dispose();
                DeleteOldArchives();
                return true;
            }
        }

        private string PeriodKey(DateTime a_now)
        {
            switch (m_config.RollInterval)
            {
                // None always yields the same empty key, so only the entry limit can roll the
                // file.
                case Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.None: return string.Empty;
                case Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Minute: return a_now.ToString("yyyyMMddHHmm");
                case Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Hour: return a_now.ToString("yyyyMMddHH");
                case Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Month: return a_now.ToString("yyyyMM");
                case Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Year: return a_now.ToString("yyyy");
                // Day and every interval not listed above use a per-day key.
                default: return a_now.ToString("yyyyMMdd");
            }
        }

        private void DeleteOldArchives()
        {
            try
            {
                string directory = Path.GetDirectoryName(Path.GetFullPath(m_config.BaseFilename));
                string pattern = Path.GetFileName(m_config.BaseFilename) + "_*" + FileExtension;
                // The pattern matches every BaseFilename_*.svclog file in the folder, and the list
                // is ordered newest first by last write time.
                var files = new DirectoryInfo(directory).GetFiles(pattern).OrderByDescending(f => f.LastWriteTimeUtc).ToList();
                // The first MaxArchivedFiles + 1 files are kept: the current file plus the
                // archives. For example, with 5 archives the 7th-newest file and every older one
                // are deleted.
                foreach (FileInfo file in files.Skip(m_config.MaxArchivedFiles + 1))
                    file.Delete();
            }
            catch (Exception)
            {
            }
        }

        private static string CreateFileName(ATRollingFileTraceListenerConfig a_config, DateTime a_now, int a_index)
        {
            // For example, base "App" at index 2 gives "App_<date text>_2.svclog". Index 0 adds no
            // suffix.
            string name = a_config.BaseFilename + "_" + a_now.ToString(a_config.FilenameDateTimePatten);
            if (a_index > 0)
                name += "_" + a_index;
            return name + FileExtension;
        }
    }
}

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    using System;
    using System.Diagnostics;
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    /// <summary>
    /// Configuration for ATRollingFileTraceListener.
    /// </summary>
    public class ATRollingFileTraceListenerConfig
    {
        private string m_fileNameDateTimePattern;

        /// <summary>
        /// Gets or sets the name of the the base filename for logging.
        /// <para>The extension is added automatically.</para>
        /// </summary>
        public string BaseFilename { get; set; }

        /// <summary>
        /// What kind of behavior is supported if a log file already exists.
        /// </summary>
        public ATRollFileExistsBehavior RollFileExistsBehavior { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of archived log files to keep. When the
        /// number of files in a given directory exceeds this number, the oldest files
        /// are deleted.
        /// </summary>
        public int MaxArchivedFiles { get; set; }

        /// <summary>
        /// Gets or sets the roll interval.
        /// </summary>
        public Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval RollInterval { get; set; }

        /// <summary>
        /// Gets or sets the filename datetime pattern.
        /// </summary>
        public string FilenameDateTimePatten
        {
            get
            {
                return m_fileNameDateTimePattern;
            }

            set
            {
                m_fileNameDateTimePattern = value;
            }
        }

        /// <summary>
        /// Gets or sets the trace output options.
        /// </summary>
        /// <value>
        /// The trace output options.
        /// </value>
        public TraceOptions TraceOutputOptions { get; set; }

        /// <summary>
        /// Gets or sets the type of the activity.
        /// </summary>
        /// <value>
        /// The type of the activity.
        /// </value>
        public ATLogActivityType ActivityType { get; set; }

        /// <summary>
        /// Gets or sets the initial log action. 
        /// </summary>
        /// <value>
        /// The initial log action.
        /// </value>
        public Action InitialLogAction { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance if is auto flush.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is auto flush; otherwise, <c>false</c>.
        /// </value>
        public bool IsAutoFlush { get; set; }

        /// <summary>
        /// Gets or sets a maximum count of log entries per file (FilterKey: 'LogEntryCount').
        /// Depends on <see cref="RollInterval"/>. The count decides when to create new file, if the specified count
        /// is reached within the time span.
        /// </summary>
        public int MaxEntriesPerFile { get; set; }

        /// <remarks>
        ///   <para lang="de">
        /// Default: false (synchronous)
        ///   </para>
        /// </remarks>
        public bool WriteAsync { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the size of the internal buffer that is used to make serialization in
        /// a separate thread.
        ///   <para lang="de">
        /// Default: 30000
        ///   </para>
        /// </summary>
        public int? AsyncBufferSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the maximum degree of parallelism when using the async write feature.
        /// Default: default TaskScheduler is used
        /// </summary>
        public int? AsyncMaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ATRollingFileTraceListenerConfig"/> class.
        /// </summary>
        public ATRollingFileTraceListenerConfig()
        {
            // Defaults: midnight roll, 5 archives, 200000 entries per file, synchronous writing.
            RollFileExistsBehavior = ATRollFileExistsBehavior.Append;
            MaxArchivedFiles = 5;
            RollInterval = Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Midnight;
            FilenameDateTimePatten = "yyyy_MM_dd";
            MaxEntriesPerFile = 200000;
            WriteAsync = false;
            AsyncBufferSize = 30000;
            AsyncMaxDegreeOfParallelism = null;
        }

        /// <summary>
        /// initData is "baseFilename[,datePattern]", e.g. "client.log,yyyy_MM" sets both. A null
        /// value keeps all defaults.
        /// </summary>
        public static ATRollingFileTraceListenerConfig Parse(string a_initData)
        {
            var config = new ATRollingFileTraceListenerConfig();
            if (a_initData != null)
            {
                string[] configEntries = a_initData.Split(',');
                if (configEntries.Length > 0)
                {
                    config.BaseFilename = configEntries[0];
                }

                if (configEntries.Length > 1)
                {
                    config.FilenameDateTimePatten = configEntries[1];
                }
            }

            return config;
        }
    }
}

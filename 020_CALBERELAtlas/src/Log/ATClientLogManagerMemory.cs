/*
 * Log manager configured entirely from the "ClientLog/Settings" configuration section, so there is
 * nothing to save. CreateTraceListener loads the settings lazily, applies the configured trace
 * levels to CategoryInfos, and returns one rolling XML file listener, or none when no file name
 * can be built. GetLogFilename and GetLogFolder both return empty strings unless the settings are
 * Enabled. The reload and save hooks do nothing, so levels change only through the configuration
 * file.
 */
namespace CALBEREL.Atlas.Log
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using CALBEREL.Atlas.Log.TraceListenerExtensions;

    public class ATClientLogManagerMemory : ATLogManagerBase
    {
        /// <summary>
        /// Filled once by InitSettings and then reused; every method that reads it calls
        /// InitSettings first.
        /// </summary>
        private ATClientLogManagerMemorySettings settings;

        /// <summary>
        /// A missing section yields default settings, and a section that fails to load is replaced
        /// by defaults as well, so settings is non-null after the call.
        /// </summary>
        private void InitSettings()
        {
            try
            {
                if (settings == null)
                {
                    settings = (ATClientLogManagerMemorySettings)ConfigurationManager.GetSection("ClientLog/Settings") ?? new ATClientLogManagerMemorySettings();
                }
            }
            catch
            {
                settings = new ATClientLogManagerMemorySettings();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>No need to save because log levels are read from App.config</remarks>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the trace listener.
        /// </summary>
        /// <returns>An instance of TraceListener. </returns>
        protected override List<TraceListener> CreateTraceListener()
        {
            this.InitSettings();
            string logfilename = this.GetLogFilename();
            // No file name means logging is disabled or incompletely configured; an empty list is
            // returned before any levels are applied.
            if (string.IsNullOrEmpty(logfilename))
            {
                return new List<TraceListener>();
            }

            ATClientLogManagerMemorySettingsLogCategory logCategoryAll = null;
            // An "All" entry first sets every category to its level, and entries for named
            // categories then override it, whatever their order in the section. For example,
            // All=Warning plus Common=Verbose leaves Common at Verbose and the rest at Warning.
            logCategoryAll = this.settings.LogCategories.Where(l => l.Category.Equals("All")).FirstOrDefault();
            if (logCategoryAll != null)
            {
                this.CategoryInfos.ForEach(c => c.Value.LogLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), logCategoryAll.TraceLevel));
            }

            this.settings.LogCategories.Where(l => !l.Category.Equals("All")).ForEach(l =>
            {
                // Category and level names go through Enum.Parse without ignoring case, so an
                // unknown name throws. A valid category that is missing from CategoryInfos is
                // skipped.
                var level = (ATLogLevelCategory)Enum.Parse(typeof(ATLogLevelCategory), l.Category);
                if (CategoryInfos.ContainsKey(level))
                {
                    CategoryInfos[level].LogLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), l.TraceLevel);
                }
            });

            // Files roll daily, keep at most three archives, use the date pattern in their names,
            // and append when the file exists; LogDefaultInfos is passed as the initial log
            // action.
            return new List<TraceListener>
            {
                new ATRollingXmlWriterTraceListener(new ATRollingFileTraceListenerConfig {
                    BaseFilename = logfilename,
                    RollFileExistsBehavior = TraceListenerExtensions.ATRollFileExistsBehavior.Append,
                    MaxArchivedFiles = 3,
                    RollInterval = Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.RollInterval.Day,
                    FilenameDateTimePatten = "yyyy_MM_dd",
                    ActivityType = ATLogActivityType.Custom,
                    InitialLogAction = LogDefaultInfos
                })
            };
        }

        /// <summary>
        /// Get the logfile name.
        /// </summary>
        public override string GetLogFilename()
        {
            // Needs both a file name in the settings and a usable log folder. For example, folder
            // C:\Logs and name client.log give C:\Logs\client.log; otherwise the result is an
            // empty string.
            this.InitSettings();
            if (settings.Enabled)
            {
                var fileName = settings.LogFilename;
                var logFolder = this.GetLogFolder();
                if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(logFolder))
                {
                    return Path.Combine(logFolder, fileName);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the log folder.
        /// </summary>
        public override string GetLogFolder()
        {
            this.InitSettings();
            if (settings.Enabled)
            {
                try
                {
                    // Creates the folder on demand; if creation fails, the catch falls through to
                    // an empty result.
                    if (!string.IsNullOrEmpty(settings.LogFolder) && !Directory.Exists(settings.LogFolder))
                    {
                        Directory.CreateDirectory(settings.LogFolder);
                    }

                    return settings.LogFolder;
                }
                catch
                {
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Left empty to match IsReadOnly: levels come only from the configuration section.
        /// </summary>
        protected override void ReloadCategories(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos)
        {
        }

        protected override void SaveConfigurationToStore(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos)
        {
        }
    }
}

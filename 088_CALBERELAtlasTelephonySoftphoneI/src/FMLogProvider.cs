/*
 * Routes the media library's log events into the application log. DoLog queues every event for an
 * optional debug file and drops empty messages. It throttles a small set of noisy messages through
 * per-key LogInfo counters and writes the rest at the mapped level, as errors when an exception is
 * attached. The DebugLogging setting picks the level and the debug file at construction;
 * UpdateLevel reapplies the level later. GetLogFilterCount and TraceLogFilter read and reset the
 * throttle counters.
 */
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    internal class FMLogProvider : LogProvider
    {
        private readonly CALBEREL.Atlas.Log.IATLog m_log;

        /// <summary>
        /// Pairs a pattern with a counter key. The first matching pattern picks the key; a message
        /// that matches none is never throttled.
        /// </summary>
        private static readonly Tuple<Regex, string>[] FilterMatch = new[]{
            new Tuple<Regex, string>( new Regex("AudioUnitSink buffer overrun"), "AudioUnitSink/BufferOverrun" ),
            new Tuple<Regex, string>( new Regex(@"SoundReframerContext.*Audio gap detected"), "SoundReframer/AudioGap" ),
        };

        /// <summary>
        /// Holds one LogInfo per key, created by GetOrAdd on the first matching message.
        /// </summary>
        private readonly ConcurrentDictionary<String, LogInfo> m_filterInfo = new ConcurrentDictionary<String, LogInfo>();

        private readonly String m_debugLogFile;
        private readonly ATTaskQueueEx m_debugLogQueue;

        public FMLogProvider(CALBEREL.Atlas.Log.IATLog a_log)
        {
            if (a_log == null)
                throw new ArgumentNullException(nameof(a_log));

            m_log = new CALBEREL.Atlas.Log.ATLogSourceHelper(a_log, () => ".FM");
            Level = ConfigInternal.DebugLogging ? VALMEBEX.IceLink.LogLevel.Verbose : VALMEBEX.IceLink.LogLevel.Debug;
            // The debug file and its queue exist only if debug logging is on at construction.
            // UpdateLevel can raise the level later but creates no file.
            if (ConfigInternal.DebugLogging)
            {
                m_debugLogFile = GetDebugLogFile();
                m_debugLogQueue = new ATTaskQueueEx();
            }
        }

        /// <summary>
        /// Creates the folder if needed. A timestamp down to milliseconds names each file. Any
        /// failure returns null.
        /// </summary>
        private String GetDebugLogFile()
        {
            try
            {
                var dest = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                    , "CALBEREL", "Log", "Softphone");

                if (!System.IO.Directory.Exists(dest))
                    System.IO.Directory.CreateDirectory(dest);

                dest = System.IO.Path.Combine(dest, $"FM_{DateTime.Now:yyyy_MM_dd_HH_mm_ss_fff}.log");

                return dest;

            }
            catch { }

            return null;
        }

        /// <summary>
        /// Appends one line per event, followed by the exception when there is one. Every error is
        /// swallowed, including a null file path.
        /// </summary>
        private void DoDebugLog(VALMEBEX.IceLink.LogEvent a_logItem)
        {
            try
            {
                var logMessage = $@"{a_logItem.Timestamp.ToLocalTime().ToString("HH:mm:ss.fff")} {GetLogLevelString(a_logItem.LogLevel).Trim()} [{a_logItem.ThreadId}] {a_logItem.Message}{Environment.NewLine}";
                if (a_logItem.Exception != null)
                    logMessage += $" ->{a_logItem.Exception}{Environment.NewLine}";

                System.IO.File.AppendAllText(m_debugLogFile, logMessage);
            }
            catch
            { }
        }

        /// <summary>
        /// With no argument, the global provider is used only if it is an FMLogProvider. The level
        /// is set only when it differs.
        /// </summary>
        public static void UpdateLevel(LogProvider a_provider = null)
        {
            var provider = a_provider ?? VALMEBEX.IceLink.Log.Provider as FMLogProvider;
            if (provider == null)
                return;

            try
            {
                var level = ConfigInternal.DebugLogging ? VALMEBEX.IceLink.LogLevel.Verbose : VALMEBEX.IceLink.LogLevel.Debug;
                if (provider.Level == level)
                    return;
                
                provider.Level = level;
            }
            catch
            { }
        }

        /// <summary>
        /// Fatal maps to Alert, None to Information, and any unlisted value to Debug.
        /// </summary>
        private CALBEREL.Atlas.Log.ATLogLevel ConvertLevel(VALMEBEX.IceLink.LogLevel a_level)
        {
            switch (a_level)
            {
                case VALMEBEX.IceLink.LogLevel.Debug:
                    return CALBEREL.Atlas.Log.ATLogLevel.Debug;
                case VALMEBEX.IceLink.LogLevel.Error:
                    return CALBEREL.Atlas.Log.ATLogLevel.Error;
                case VALMEBEX.IceLink.LogLevel.Fatal:
                    return CALBEREL.Atlas.Log.ATLogLevel.Alert;
                case VALMEBEX.IceLink.LogLevel.Info:
                case VALMEBEX.IceLink.LogLevel.None:
                    return CALBEREL.Atlas.Log.ATLogLevel.Information;
                case VALMEBEX.IceLink.LogLevel.Warn:
                    return CALBEREL.Atlas.Log.ATLogLevel.Warning;
                default:
                    return CALBEREL.Atlas.Log.ATLogLevel.Debug;
            }
        }

        protected override void DoLog(LogEvent a_logItem)
        {
            if (a_logItem == null)
                return;

            // Queued before filtering, so the debug file also receives throttled and empty-message
            // events.
            m_debugLogQueue?.EnqueueAction(() => DoDebugLog(a_logItem));

            // True means drop: an empty message, or a throttled repeat.
            if (FilterMessage(a_logItem))
                return;

            if (a_logItem.Exception != null)
            {
                m_log.ERROR(
                    () => $"{a_logItem.Scope ?? a_logItem.Tag}[{GetLogLevelString(a_logItem.LogLevel).Trim()},{a_logItem.ThreadId}]: {a_logItem.Message}, exception: {a_logItem.Exception}"
                    , ConvertLevel(a_logItem.LogLevel)
                    , "IceLinkLog");
            }
            else
            {
                m_log.INFO(
                    () => $"{a_logItem.Scope ?? a_logItem.Tag}[{GetLogLevelString(a_logItem.LogLevel).Trim()},{a_logItem.ThreadId}]: {a_logItem.Message}"
                    , ConvertLevel(a_logItem.LogLevel)
                    , "IceLinkLog");
            }
        }

        private bool FilterMessage(LogEvent a_logItem)
        {
            if (string.IsNullOrWhiteSpace(a_logItem?.Message))
                return true;

            var match = FilterMatch.FirstOrDefault(r => r.Item1.IsMatch(a_logItem.Message));
            if (match != null)
            {
                var logInfo = m_filterInfo.GetOrAdd(match.Item2, r => new LogInfo(match.Item2));

                var message = a_logItem.Message;
                // Filter may append a summary of suppressed repeats; it is written back so the
                // logged text carries it.
                var ret = logInfo.Filter(a_logItem.Timestamp, ref message);
                a_logItem.Message = message;
                return ret;
            }

            return false;
        }

        /// <summary>
        /// Returns -1 for a foreign provider or an empty key, 0 for a key never matched, and
        /// otherwise the count without resetting it.
        /// </summary>
        public static int GetLogFilterCount(LogProvider a_provider, String a_key)
        {
            var provider = a_provider as FMLogProvider;
            if (provider != null && !string.IsNullOrEmpty(a_key))
            {
                LogInfo logInfo;
                if (provider.m_filterInfo.TryGetValue(a_key, out logInfo))
                    return logInfo.GetCount(false);

                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Lists each key with a count above zero, resetting counts by default. Returns null when
        /// nothing was counted.
        /// </summary>
        public static String TraceLogFilter(LogProvider a_provider, bool a_reset = true)
        {
            var provider = a_provider as FMLogProvider;
            if (provider != null)
            {
                StringBuilder ret = null;
                foreach(var info in provider.m_filterInfo.Values)
                {
                    var count = info.GetCount(a_reset);
                    if (count > 0)
                    {
                        if (ret == null)
                            ret = new StringBuilder();

                        ret.AppendLine($"{info.Key}: {count}");
                    }
                }

                if (ret == null)
                    return null;

                return ret.ToString();
            }

            return null;
        }
    }
}

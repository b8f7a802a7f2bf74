// Stand-in for Enterprise Library Logging (not served): log sources, log entries and a writer that hands
// each entry on to the System.Diagnostics trace listeners of the sources named by the entry's categories.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.XPath;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>One log message with its categories, severity and activity ids.</summary>
    public class LogEntry
    {
        /// <summary>
        /// Severity stays at the enum's zero value, which names no TraceEventType member, and
        /// Priority stays at 0, whereas Enterprise Library's LogEntry starts them at Information
        /// and -1.
        /// </summary>
        public LogEntry()
        {
            TimeStamp = DateTime.UtcNow;
            Categories = new List<string>();
            ActivityId = Trace.CorrelationManager.ActivityId;
        }

        public string Message { get; set; }
        public ICollection<string> Categories { get; set; }
        public int Priority { get; set; }
        public int EventId { get; set; }
        public TraceEventType Severity { get; set; }
        public string Title { get; set; }
        public DateTime TimeStamp { get; set; }
        public Guid ActivityId { get; set; }
        public Guid? RelatedActivityId { get; set; }

        public string LoggedSeverity => Severity.ToString();
        public string[] CategoriesStrings => Categories?.ToArray() ?? new string[0];

        /// <summary>
        /// ToString gives a single line of time stamp, severity and message, whereas Enterprise
        /// Library's LogEntry formats the whole entry with its default text formatter.
        /// </summary>
        public override string ToString() => string.Format("{0} {1}: {2}", TimeStamp.ToString("o"), LoggedSeverity, Message);
    }

    /// <summary>A log entry that carries its XML form.</summary>
    public class XmlLogEntry : LogEntry
    {
        public XPathNavigator Xml { get; set; }
    }

    /// <summary>Writes log entries to the trace listeners of the sources named by their categories.</summary>
    public class LogWriter : IDisposable
    {
        private readonly LoggingConfiguration m_config;

        public LogWriter(LoggingConfiguration a_config)
        {
            m_config = a_config ?? new LoggingConfiguration();
        }

        public bool IsTracingEnabled() => m_config.IsTracingEnabled;

        public void Write(object a_message, IEnumerable<string> a_categories, int a_priority, int a_eventId, TraceEventType a_severity)
        {
            Write(new LogEntry { Message = Convert.ToString(a_message), Categories = a_categories.ToList(), Priority = a_priority, EventId = a_eventId, Severity = a_severity });
        }

        /// <summary>
        /// No filters are applied and there are no special sources for all events, unmatched
        /// categories or logging errors, unlike Enterprise Library's LogWriter.
        /// </summary>
        public void Write(LogEntry a_entry)
        {
            // An entry without categories goes to every source; each listener gets it once.
            var sources = a_entry.Categories == null || a_entry.Categories.Count == 0
                ? m_config.LogSources.ToList()
                : m_config.LogSources.Where(s => a_entry.Categories.Contains(s.Name)).ToList();
            var done = new HashSet<TraceListener>();
            foreach (LogSourceData source in sources)
            {
                if ((source.Level & SourceLevelOf(a_entry.Severity)) == 0)
                    continue;
                foreach (TraceListener listener in source.TraceListeners)
                {
                    if (!done.Add(listener))
                        continue;
                    var cache = new TraceEventCache();
                    lock (listener)
                    {
                        if (a_entry.Severity == TraceEventType.Transfer && a_entry.RelatedActivityId.HasValue)
                            listener.TraceTransfer(cache, source.Name, a_entry.EventId, Convert.ToString(a_entry.Message), a_entry.RelatedActivityId.Value);
                        else
                            listener.TraceData(cache, source.Name, a_entry.Severity, a_entry.EventId, a_entry);
                        if (source.AutoFlush)
                            listener.Flush();
                    }
                }
            }
        }

        /// <summary>Flushes the listeners of all sources.</summary>
        public void FlushContextItems()
        {
            foreach (TraceListener listener in m_config.LogSources.SelectMany(s => s.TraceListeners).Distinct())
                listener.Flush();
        }

        public void Dispose()
        {
            FlushContextItems();
        }

        private static SourceLevels SourceLevelOf(TraceEventType a_type)
        {
            switch (a_type)
            {
                case TraceEventType.Critical: return SourceLevels.Critical;
                case TraceEventType.Error: return SourceLevels.Error;
                case TraceEventType.Warning: return SourceLevels.Warning;
                case TraceEventType.Information: return SourceLevels.Information;
                case TraceEventType.Verbose: return SourceLevels.Verbose;
                default: return SourceLevels.ActivityTracing;
            }
        }
    }

    /// <summary>Marks an activity: it sets the correlation activity id while it lives.</summary>
    public class Tracer : IDisposable
    {
        private readonly LogWriter m_writer;
        private readonly Guid m_previousActivityId;
        private bool m_disposed;

        /// <summary>
        /// The operation name is ignored and no start or end entry is written, whereas Enterprise
        /// Library's Tracer starts a logical operation under that name and logs an entry on
        /// creation and another on disposal.
        /// </summary>
        public Tracer(string a_operation, Guid a_activityId, LogWriter a_writer)
        {
            m_writer = a_writer;
            m_previousActivityId = Trace.CorrelationManager.ActivityId;
            Trace.CorrelationManager.ActivityId = a_activityId;
        }

        protected bool IsTracingEnabled() => m_writer != null && m_writer.IsTracingEnabled();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool a_disposing)
        {
            if (a_disposing && !m_disposed)
            {
                m_disposed = true;
                Trace.CorrelationManager.ActivityId = m_previousActivityId;
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>The log sources of a LogWriter.</summary>
    public class LoggingConfiguration
    {
        private readonly List<LogSourceData> m_sources = new List<LogSourceData>();

        public bool IsTracingEnabled { get; set; } = true;

        public IEnumerable<LogSourceData> LogSources => m_sources;

        public LogSourceData AddLogSource(string a_name, SourceLevels a_level, bool a_autoFlush)
        {
            var source = new LogSourceData(a_name, a_level, a_autoFlush);
            m_sources.Add(source);
            return source;
        }
    }

    /// <summary>A named log source with its listeners.</summary>
    public class LogSourceData
    {
        private readonly List<TraceListener> m_listeners = new List<TraceListener>();

        public LogSourceData(string a_name, SourceLevels a_level, bool a_autoFlush)
        {
            Name = a_name;
            Level = a_level;
            AutoFlush = a_autoFlush;
        }

        public string Name { get; }
        public SourceLevels Level { get; }
        public bool AutoFlush { get; }
        public IEnumerable<TraceListener> TraceListeners => m_listeners;

        public void AddTraceListener(TraceListener a_listener)
        {
            m_listeners.Add(a_listener);
        }
    }

    /// <summary>Configuration data of an XML trace listener.</summary>
    public class XmlTraceListenerData
    {
        public string FileName { get; set; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    /// <summary>Turns a log entry into text.</summary>
    public abstract class LogFormatter
    {
        public abstract string Format(LogEntry a_log);
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    /// <summary>When a rolling log file starts a new file.</summary>
    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight,
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>Names the configuration type of the element it marks.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type a_configurationType)
        {
            ConfigurationType = a_configurationType;
        }

        public Type ConfigurationType { get; }
    }
}

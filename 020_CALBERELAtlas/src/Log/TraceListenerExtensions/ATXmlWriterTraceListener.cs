using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// Lets Enterprise Library create this listener from XmlTraceListenerData configuration.
    /// </summary>
    [ConfigurationElementType(typeof(XmlTraceListenerData))]
    public class ATXmlWriterTraceListener : ATXmlWriterTraceListenerBase
    {
        private readonly bool m_writeTraceRecordEntry;

        /// <summary>
        /// Das ist die Methode zum Anlegen des TraceListenerObjektes
        /// </summary>
        public ATXmlWriterTraceListener(string a_filename, bool a_writeTraceRecordEntry = true)
            : base(a_filename)
        {
            m_writeTraceRecordEntry = a_writeTraceRecordEntry;
        }

        /// <summary>
        /// Writes trace information, a data object and event information to a specific XML format.
        /// </summary>
        /// <param name="a_eventCache">
        /// A <see cref="T:System.Diagnostics.TraceEventCache"/> object containing the current process ID,
        /// thread ID, and stack trace information.
        /// </param>
        /// <param name="a_source">
        /// A name used to identify the output, typically the name of the application that generated the trace event.
        /// </param>
        /// <param name="a_eventType">
        /// One of the <see cref="T:System.Diagnostics.TraceEventType"/> values specifying the type of event that has caused the trace.
        /// </param>
        /// <param name="a_id">A numeric identifier for the event.</param>
        /// <param name="a_data">The trace data to emit.</param>
        public override void TraceData(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, object a_data)
        {
            try
            {

                var dataToTrace = a_data;

                // A ready-made XPathNavigator in an XmlLogEntry is kept; without one the entry is
                // rendered to a navigator.
                if (a_data is XmlLogEntry)
                {
                    var logEntry = a_data as XmlLogEntry;
                    dataToTrace = logEntry.Xml ?? GetXml(logEntry);
                }

                else if (a_data is XPathNavigator)
                {
                    dataToTrace = a_data;
                }
                else if (a_data is LogEntry)
                {
                    dataToTrace = GetXmlString(a_data as LogEntry);
                }

                base.TraceData(a_eventCache, a_source, a_eventType, a_id, dataToTrace);
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal virtual string GetXmlString(LogEntry a_logEntry)
        {
            // The formatter output is already a string, so reading it back through StringReader
            // returns the same text.
            var stringReader = new StringReader(new ATXmlLogFormatter(m_writeTraceRecordEntry).Format(a_logEntry));
            return stringReader.ReadToEnd();
        }

        internal virtual XPathNavigator GetXml(LogEntry a_logEntry)
        {
            var stringReader = new StringReader(new ATXmlLogFormatter(m_writeTraceRecordEntry).Format(a_logEntry));
            var readerSettings = new XmlReaderSettings { CloseInput = true, ConformanceLevel = ConformanceLevel.Fragment };
            // The XPathDocument loads everything when built, so the navigator can still be used
            // after the reader is closed.
            using (var xmlReader = XmlReader.Create(stringReader, readerSettings))
            {
                XPathDocument xpathDocument = new XPathDocument(xmlReader);

                return xpathDocument.CreateNavigator();
            }
        }
    }
}

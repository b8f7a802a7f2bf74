/*
 * Writes each trace event to a text file as one E2ETraceEvent XML record, with no line breaks
 * between its parts. Every record is built in the same order. WriteHeader emits the System block
 * with event id, type, level, time, source, correlation ids, and process and machine data. The
 * payload then goes into ApplicationData, and WriteFooter adds optional stack data, closes the
 * record and flushes when IsAutoFlush is set. Plain Write and WriteLine calls become Information
 * events and Fail becomes an Error event, so no unframed text reaches the file. All actual output
 * goes through WriteToFile to the base writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// A class is xml trace listener, but does not have a reference to
    /// the Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.
    /// Thus, it is perfect to be used as a base for our own ATXmlWriterTraceListener.
    /// The class is not marked as such in order to avoid confusione by acident.
    /// </summary>
    public class ATXmlWriterTraceListenerBase : TextWriterTraceListener
    {
        /// <summary>
        /// Read once in the constructor and repeated in the header of each record.
        /// </summary>
        private readonly string m_machineName;
        private readonly string m_processName;

        /// <summary>
        /// When true, each finished record is flushed at once; otherwise output waits for an
        /// explicit flush or the writer's own buffering.
        /// </summary>
        public bool IsAutoFlush { get; set; }

        /// <summary>
        /// Opening tags of each record; WriteHeaderEnd closes System and WriteFooter closes the
        /// E2ETraceEvent element.
        /// </summary>
        private const string HeaderStart = "<E2ETraceEvent xmlns=\"http://schemas.microsoft.com/2004/06/E2ETraceEvent\"><System xmlns=\"http://schemas.microsoft.com/2004/06/windows/eventlog/system\">";
        /// <summary>
        /// Replacements applied by GetEscaped to messages and sources. The ampersand has to be
        /// replaced before the others, or the ampersand of a freshly made &amp;lt; would be turned
        /// into &amp;amp;lt;.
        /// </summary>
        private readonly Dictionary<string, string> m_badXmlCharacters = new Dictionary<string, string>
			{
				{"&", "&amp;"},
				{"<", "&lt;"},
				{">", "&gt;"},
				{"\"", "&quot;"},
			};

        public ATXmlWriterTraceListenerBase(string a_filename)
            : base(a_filename)
        {
            m_machineName = Environment.MachineName;
            m_processName = GetProcessName();
        }

        /// <summary>
        /// Gets the current process name by the current process id.
        /// In case of an error, "unknown" is returned.
        /// Based on Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.XmlWriterTraceListener.
        /// </summary>
        /// <returns>Current process name.</returns>
        private string GetProcessName()
        {
            string name = null;
            try
            {
                using (var process = Process.GetCurrentProcess())
                {
                    name = process.ProcessName;
                }
            }
            catch (Exception)
            {
                name = null;
            }

            // Covers both a failed lookup and a process with no name, so the header never gets an
            // empty ProcessName.
            if (string.IsNullOrEmpty(name))
            {
                name = "unknown";
            }

            return name;
        }

        public override void Write(string a_message)
        {
            // Each call produces its own complete record rather than text appended to the previous
            // one.
            WriteLine(a_message);
        }

        public override void WriteLine(string a_message)
        {
            // Binds to the single-message overload, with the message used as both the source name
            // and the text.
            TraceEvent(null, a_message, TraceEventType.Information, 0, a_message);
        }

        public override void Fail(string a_message, string a_detailMessage)
        {
            // Example: Fail("Save failed", "disk full") writes "Save failed disk full" as the text
            // with "Save failed" as the source; an empty detail adds no trailing space.
            var failMessage = new StringBuilder(a_message);
            if (!string.IsNullOrEmpty(a_detailMessage))
            {
                failMessage.Append(" ");
                failMessage.Append(a_detailMessage);
            }

            TraceEvent(null, a_message, TraceEventType.Error, 0, failMessage.ToString());
        }

        public override void TraceEvent(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, string a_format, params object[] a_args)
        {
            // A configured filter can drop the event before anything is written, so a record is
            // either written whole or not at all.
            if (Filter != null && !Filter.ShouldTrace(a_eventCache, a_source, a_eventType, a_id, a_format, a_args, null, null))
            {
                return;
            }

            var eventCache = GetATTraceEventCache(a_eventCache, a_eventType);

            // With no arguments a_format is written as it is, so literal braces in it are kept.
            var message = (a_args == null || a_args.Length == 0) ? a_format : String.Format(CultureInfo.InvariantCulture, a_format, a_args);
            WriteHeader(a_source, a_eventType, a_id, eventCache);
            WriteToFile(GetEscaped(message));
            WriteFooter(eventCache);
        }

        public override void TraceEvent(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, string a_message)
        {
            if (Filter != null && !Filter.ShouldTrace(a_eventCache, a_source, a_eventType, a_id, a_message, null, null, null))
            {
                return;
            }

            var eventCache = GetATTraceEventCache(a_eventCache, a_eventType);

            WriteHeader(a_source, a_eventType, a_id, eventCache);
            WriteToFile(GetEscaped(a_message));
            WriteFooter(eventCache);
        }

        /// <summary>
        /// Unlike the message overloads, the payload is not escaped; WriteData writes it as markup,
        /// so string data has to be well-formed XML for the file to stay readable.
        /// </summary>
        public override void TraceData(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, object a_data)
        {
            if (Filter != null && !Filter.ShouldTrace(a_eventCache, a_source, a_eventType, a_id, null, null, a_data, null))
            {
                return;
            }

            try
            {
                var eventCache = GetATTraceEventCache(a_eventCache, a_eventType);
                WriteHeader(a_source, a_eventType, a_id, eventCache);
                WriteToFile("<TraceData>");

                // A null payload still yields an empty TraceData element, so the record keeps the
                // same shape.
                if (a_data != null)
                {
                    WriteToFile("<DataItem>");
                    WriteData(a_data);
                    WriteToFile("</DataItem>");
                }

                WriteToFile("</TraceData>");
                WriteFooter(eventCache);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void TraceData(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, params object[] a_dataList)
        {
            if (Filter != null && !Filter.ShouldTrace(a_eventCache, a_source, a_eventType, a_id, null, null, null, a_dataList))
            {
                return;
            }

            var eventCache = GetATTraceEventCache(a_eventCache, a_eventType);
            WriteHeader(a_source, a_eventType, a_id, eventCache);
            WriteToFile("<TraceData>");

            // Every entry, null ones included, gets its own DataItem, so the position of each item
            // in the list is kept in the output.
            if (a_dataList != null)
            {
                foreach (var dataItem in a_dataList)
                {
                    WriteToFile("<DataItem>");

                    if (dataItem != null)
                    {
                        WriteData(dataItem);
                    }

                    WriteToFile("</DataItem>");
                }
            }

            WriteToFile("</TraceData>");
            WriteFooter(eventCache);
        }

        /// <summary>
        /// Navigators are serialized from their root using the current culture. Anything else, or a
        /// navigator that fails to serialize, is written through ToString without escaping.
        /// </summary>
        private void WriteData(object a_data)
        {
            var navigator = a_data as XPathNavigator;
            if (navigator == null)
            {
                WriteToFile(a_data.ToString());
                return;
            }

            var output = new StringBuilder();
            var innerWriter = new XmlTextWriter(new StringWriter(output, CultureInfo.CurrentCulture));
            try
            {
                // Moves the caller's navigator to its root, so its position has changed after this
                // call.
                navigator.MoveToRoot();
                innerWriter.WriteNode(navigator, false);
                WriteToFile(output.ToString());
            }
            catch
            {
                WriteToFile(a_data.ToString());
            }
            finally
            {
                innerWriter.Dispose();
            }
        }

        /// <summary>
        /// Writes a transfer event with the related activity id to a specific XML format.
        /// </summary>
        /// <param name="a_eventCache">
        /// A <see cref="T:System.Diagnostics.TraceEventCache"/> object containing the current process ID,
        /// thread ID, and stack trace information.
        /// </param>
        /// <param name="a_source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="a_id">A numeric identifier for the event.</param>
        /// <param name="a_message">A message to write.</param>
        /// <param name="a_relatedActivityId">The id of the related activity, written as related activity id.</param>
        public override void TraceTransfer(TraceEventCache a_eventCache, string a_source, int a_id, string a_message, Guid a_relatedActivityId)
        {
            // Transfers are written with the Transfer type, and the related activity id is added
            // to the Correlation element.
            var atEventCache = GetATTraceEventCache(a_eventCache, TraceEventType.Transfer);

            WriteHeader(a_source, TraceEventType.Transfer, a_id, atEventCache, a_relatedActivityId);
            WriteToFile(GetEscaped(a_message));
            WriteFooter(atEventCache);
        }

        private ATTraceEventCache GetATTraceEventCache(TraceEventCache a_eventCache, TraceEventType a_eventType)
        {
            // An ATTraceEventCache passed in is reused as it is. Otherwise the given
            // TraceEventCache, or a new one, is wrapped, taking the activity id from the
            // correlation manager and the call stack only for Warning and more severe events.
            return (a_eventCache is ATTraceEventCache) ? (a_eventCache as ATTraceEventCache) : new ATTraceEventCache(a_eventCache ?? new TraceEventCache(), a_eventType);
        }

        private void WriteHeader(string a_source, TraceEventType a_eventType, int a_id, ATTraceEventCache a_eventCache, Guid a_relatedActivityId)
        {
            WriteHeaderStart(a_source, a_eventType, a_id, a_eventCache);
            WriteHeaderCorrelationId(a_eventCache, a_relatedActivityId);
            WriteHeaderEnd(a_eventCache);
        }

        private void WriteHeader(string a_source, TraceEventType a_eventType, int a_id, ATTraceEventCache a_eventCache)
        {
            WriteHeaderStart(a_source, a_eventType, a_id, a_eventCache);
            WriteHeaderCorrelationId(a_eventCache);
            WriteHeaderEnd(a_eventCache);
        }

        private void WriteHeaderStart(string a_source, TraceEventType a_eventType, int a_id, ATTraceEventCache a_eventCache)
        {
            WriteToFile(HeaderStart);
            WriteToFile(string.Format("<EventID>{0}</EventID>", a_id));
            WriteToFile("<Type>3</Type>");
            WriteToFile(string.Format("<SubType Name=\"{0}\">0</SubType>", a_eventType));

            // Example: Warning is 4 and stays 4, while Start (256) and Transfer (4096) are both
            // written as level 255.
            var level = (int)a_eventType;
            if (level > 255) { level = 255; }
            if (level < 0) { level = 0; }
            WriteToFile(string.Format("<Level>{0}</Level>", level));

            // Written in round-trip format with the invariant culture, so the time reads the same
            // on any machine.
            WriteToFile(string.Format("<TimeCreated SystemTime=\"{0}\" />", a_eventCache != null ? a_eventCache.DateTime.ToString("o", CultureInfo.InvariantCulture) : DateTime.Now.ToString("o", CultureInfo.InvariantCulture)));
            WriteToFile(string.Format("<Source Name=\"{0}\" />", GetEscaped(a_source)));
        }

        private void WriteHeaderCorrelationId(ATTraceEventCache a_eventCache, Guid? a_relatedActivityId = null)
        {
            WriteToFile("<Correlation ActivityID=\"");
            // The "B" format writes the hyphenated id wrapped in braces.
            WriteToFile(a_eventCache.ActivityId.ToString("B"));
            WriteToFile("\"");

            // Only the TraceTransfer path passes a value; other events carry just the ActivityID.
            if (a_relatedActivityId != null)
            {
                WriteToFile(" RelatedActivityID=\"");
                WriteToFile(a_relatedActivityId.Value.ToString("B"));
                WriteToFile("\"");
            }

            WriteToFile(" />");
        }

        private void WriteHeaderEnd(ATTraceEventCache a_eventCache)
        {
            // ProcessId comes from the TraceEventCache base, while ThreadId is the value copied
            // into the wrapped cache.
            WriteToFile(string.Format("<Execution ProcessName=\"{0}\" ProcessID=\"{1}\" ThreadID=\"{2}\" />", m_processName, a_eventCache.ProcessId, a_eventCache.ThreadId));
            WriteToFile("<Channel/>");
            WriteToFile(string.Format("<Computer>{0}</Computer>", m_machineName));
            WriteToFile("</System><ApplicationData>");
        }

        private void WriteFooter(ATTraceEventCache a_eventCache)
        {
            // The System.Diagnostics block is written only when TraceOutputOptions asks for the
            // logical operation stack or the call stack. The Timestamp sits inside that block, so
            // it is left out otherwise.
            bool hasLogicalOperationStack = ((TraceOutputOptions & TraceOptions.LogicalOperationStack) != TraceOptions.None);
            bool hasCallstack = ((TraceOutputOptions & TraceOptions.Callstack) != TraceOptions.None);

            if (a_eventCache != null && (hasLogicalOperationStack || hasCallstack))
            {
                WriteToFile("<System.Diagnostics xmlns=\"http://schemas.microsoft.com/2004/08/System.Diagnostics\">");

                if (hasLogicalOperationStack)
                {
                    WriteToFile("<LogicalOperationStack>");
                    var operationStack = a_eventCache.LogicalOperationStack;
                    if (operationStack != null)
                    {
                        foreach (var o in operationStack)
                        {
                            WriteToFile("<LogicalOperation>");
                            WriteToFile(GetEscaped(o.ToString()));
                            WriteToFile("</LogicalOperation>");
                        }
                    }
                    WriteToFile("</LogicalOperationStack>");
                }

                WriteToFile("<Timestamp>");
                WriteToFile(a_eventCache.Timestamp.ToString(CultureInfo.InvariantCulture));
                WriteToFile("</Timestamp>");

                // For events milder than Warning, a cache built by GetATTraceEventCache holds no
                // call stack, so this element stays empty.
                if (hasCallstack)
                {
                    WriteToFile("<Callstack>");
                    WriteToFile(GetEscaped(a_eventCache.Callstack));
                    WriteToFile("</Callstack>");
                }

                WriteToFile("</System.Diagnostics>");
            }

            WriteToFile("</ApplicationData></E2ETraceEvent>");

            // Flushing only after the closing tags keeps a flushed file from ending in the middle
            // of a record.
            FlushIfAuto();
        }

        private string GetEscaped(string a_textToEscape)
        {
            var sb = new StringBuilder(a_textToEscape);

            foreach (var badChar in m_badXmlCharacters)
            {
                sb.Replace(badChar.Key, badChar.Value);
            }

            return sb.ToString();
        }

        private void WriteToFile(string a_message)
        {
            // Calls base.Write directly because this class overrides Write to build a whole
            // record; going through this.Write would wrap every fragment in a new event.
            base.Write(a_message);
        }

        private void FlushIfAuto()
        {
            if (IsAutoFlush)
            {
                Flush();
            }
        }
    }
}

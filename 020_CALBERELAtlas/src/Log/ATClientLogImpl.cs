/*
 * Writes log entries to a LogWriter, filtered per level by a TraceSwitch and tagged with a fixed
 * pair of categories. The ERROR, WARNING, INFO and ASSERT entry points, and their _SRC variants,
 * all forward to the TRACE or TRACE_SRC overloads. The Func overloads evaluate the message only
 * after the level check passes, then hand it to the object overload. The object overloads resolve
 * an Auto event type, build the text through ATLogHelper and FormatLog, and write it. Exceptions
 * raised while formatting or writing are caught and discarded.
 */
namespace CALBEREL.Atlas.Log
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.Log.TraceListenerExtensions;
    using CALBEREL.Atlas.Resource;
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    public class ATClientLogImpl : IATLog, IATLogSrc
    {
        /// <summary>
        /// Consulted by IsLogEnabled on every call to decide whether a level produces output.
        /// </summary>
        private TraceSwitch m_switch;

        /// <summary>
        /// Destination of every entry; when null, IsLogEnabled reports false for all levels, so
        /// nothing is written and the Write calls are never reached.
        /// </summary>
        private LogWriter m_logWriter;

        /// <summary>
        /// Instance label for the "Instance:" line; when null or empty, GetInstance looks for an
        /// identifier in the call context instead.
        /// </summary>
        private string m_instance;

        /// <summary>
        /// The two categories attached to every write: the client log-level category name first,
        /// the log category second. TRACE_SRC builds its extra sub-category from the last element,
        /// so this order matters.
        /// </summary>
        private string[] m_categories;

        /// <summary>
        /// Only code in this assembly can construct it. The category array is built once here and
        /// reused unchanged for every write.
        /// </summary>
        internal ATClientLogImpl(string a_instance, string a_logCategory, LogWriter a_logWriter, TraceSwitch a_switch, ATLogLevelCategory a_clientLogLevelCategory)
        {
            this.m_instance = a_instance;
            this.m_logWriter = a_logWriter;
            this.m_switch = a_switch;
            this.m_categories = new string[] { a_clientLogLevelCategory.ToString(), a_logCategory };
        }

        /// <summary>
        /// Maps an ATLogLevel onto the TraceSwitch thresholds: Error needs TraceError, Alert and
        /// Warning share TraceWarning, Information needs TraceInfo, Off is always disabled, and any
        /// other level, such as Debug, needs TraceVerbose. For example, with the switch at Warning,
        /// Error and Alert pass, while Information and Debug return false.
        /// </summary>
        public bool IsLogEnabled(ATLogLevel a_logLevel)
        {
            if (m_logWriter == null)
            {
                return false;
            }

            switch (a_logLevel)
            {
                case ATLogLevel.Error: return m_switch.TraceError;
                case ATLogLevel.Alert:
                case ATLogLevel.Warning: return m_switch.TraceWarning;
                case ATLogLevel.Information: return m_switch.TraceInfo;
                case ATLogLevel.Off: return false;
                default: return m_switch.TraceVerbose;
            }
        }

        /// <summary>
        /// Fixes the event type to Error. The level still defaults to Error but can be set on its
        /// own, so an Error event can be gated at Debug level.
        /// </summary>
        public void ERROR(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msg, a_params, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// Lazy variant: the message factory runs only when the level is enabled.
        /// </summary>
        public void ERROR(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msgFunc, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msg, a_params, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msgFunc, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO(object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msg, a_params, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO(Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE(a_msgFunc, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// Checks the level before invoking the factory, so an expensive message is never built
        /// when it would be discarded. If the factory throws, the full exception text becomes the
        /// message instead of the exception reaching the caller.
        /// </summary>
        public void TRACE(Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            object msg = null;
            try
            {
                msg = a_msgFunc.Invoke();
            }
            catch (Exception ex)
            {
                msg = "Error while logging: " + ex.CreateFullExceptionText();
            }

            // An empty array rather than null makes FormatMessage render a null factory result as
            // "<null>" instead of an empty string.
            this.TRACE(msg, new object[0], a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void TRACE(object a_msg, IEnumerable<object> a_params, ATLogEventType a_type, ATLogLevel a_level = ATLogLevel.Debug, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            // Auto becomes Error when the message or any parameter is an Exception, and
            // Information otherwise. For example, TRACE("failed", new object[] { ex }, Auto) is
            // written as an Error event.
            if (a_type == ATLogEventType.Auto)
            {
                a_type = ATLogHelper.HasException(a_msg, a_params) ? ATLogEventType.Error : ATLogEventType.Information;
            }

            try
            {
                // FormatSource yields "path(line) member", FormatMessage applies the parameters,
                // and FormatLog adds the member prefix plus the Source and Instance lines.
                string objLogEntry = this.FormatLog(ATLogHelper.FormatSource(a_memberName, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params), a_memberName);
                // Priority 0 and event id 100 are the same for every entry; Auto has already been
                // resolved, so the event type always maps to Error, Warning or Information.
                this.m_logWriter.Write(objLogEntry, this.m_categories, 0, 100, a_type.ConvertToTraceEventType());
            }
            catch (Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// An assertion fails only when the condition is false. With no condition, an Exception
        /// message counts as a failure and any other message as a pass. So ASSERT(ex) logs, while
        /// ASSERT("text") on its own does nothing.
        /// </summary>
        public void ASSERT(object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!a_condition.HasValue)
            {
                a_condition = !(a_msg is Exception);
            }

            if (a_condition.Value)
            {
                return;
            }

            // instead of Assert output level is alway warning
            if (IsLogEnabled(ATLogLevel.Debug))
            {
                // Only string messages get the prefix; an Exception keeps its type, so
                // FormatMessage can still expand it fully.
                if (a_msg is string)
                {
                    a_msg = "ASSERT: " + a_msg;
                }

                this.TRACE(a_msg, a_params, ATLogEventType.Warning, ATLogLevel.Debug);
            }
        }

        /// <summary>
        /// Hands the same writer to ATActivityTracer, together with a flag telling whether the
        /// switch allows at least Error output.
        /// </summary>
        public IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null)
        {
            return ATActivityTracer.StartTrace(a_activityName, a_guid, m_logWriter, IsLogEnabled(ATLogLevel.Error));
        }

        public IATActivityTracer UseTraceActivity(Guid a_guid)
        {
            return ATActivityTracer.UseTrace(a_guid, m_logWriter, IsLogEnabled(ATLogLevel.Error));
        }

        private string GetInstance()
        {
            try
            {
                if (!string.IsNullOrEmpty(m_instance))
                {
                    return this.m_instance;
                }

                var unity = ATUnityExtensions.GetFromCallContext();
                if (unity != null && unity.IsValidInstance<Guid?>("AT_UNIQUEID"))
                {
                    return unity.GetUniqueID().ToString();
                }

                Guid? uniqueID;
                System.Globalization.CultureInfo lastUsedCultureInfo;
                // The culture comes back alongside the ID but is not used here.
                if (CallContextUnityWrapper.TryGetDeserializedInfos(out uniqueID, out lastUsedCultureInfo))
                {
                    if (uniqueID.HasValue)
                    {
                        return uniqueID.Value.ToString();
                    }
                }
            }
            catch
            {
            }

            return "<none>";
        }

        /// <summary>
        /// Builds a three-line entry: the message, then a "Source: " line, then an "Instance: "
        /// line. The message is prefixed with "member: " unless it already starts with the member
        /// name (compared case-insensitively). For member "Load", message "failed" becomes "Load:
        /// failed", while "load failed" is left as it is. If an exception occurs, the text built so
        /// far is returned.
        /// </summary>
        protected virtual string FormatLog(string a_source, string a_msg, string a_memberName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            try
            {
                if (!string.IsNullOrEmpty(a_memberName))
                {
                    if (a_msg == null || !a_msg.StartsWith(a_memberName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        sb.Append(a_memberName);
                        sb.Append(": ");
                    }
                }

                sb.Append(a_msg);
                sb.AppendLine();

                sb.Append("Source: ");
                sb.AppendLine(a_source);

                sb.Append("Instance: ");
                sb.AppendLine(this.GetInstance());
            }
            catch (Exception)
            {
                // not supported
            }

            return sb.ToString();
        }

        /// <summary>
        /// The _SRC variants take a source factory whose result can rename the member or add a
        /// category; the object overload of TRACE_SRC applies it.
        /// </summary>
        public void ERROR_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void ERROR_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Error, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void WARNING_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Warning, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void INFO_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            this.TRACE_SRC(a_sourceFunc, a_msgFunc, ATLogEventType.Information, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        /// <summary>
        /// Same lazy evaluation and factory-failure handling as the Func overload of TRACE.
        /// </summary>
        public void TRACE_SRC(Func<object> a_sourceFunc, Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            object msg = null;
            try
            {
                msg = a_msgFunc.Invoke();
            }
            catch (Exception ex)
            {
                msg = "Error while logging: " + ex.CreateFullExceptionText();
            }

            this.TRACE_SRC(a_sourceFunc, msg, new object[0], a_type, a_level, a_memberName, a_filePath, a_lineNumber);
        }

        public void TRACE_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!IsLogEnabled(a_level))
            {
                return;
            }

            if (a_type == ATLogEventType.Auto)
            {
                a_type = ATLogHelper.HasException(a_msg, a_params) ? ATLogEventType.Error : ATLogEventType.Information;
            }

            try
            {
                string memberName = a_memberName;
                string appendCategory = null;

                // A null factory leaves the member name and categories unchanged.
                if (a_sourceFunc != null)
                {
                    try
                    {
                        // If the factory or ToString throws, including on a null result, the inner
                        // catch discards the error and the entry is written as if no source had
                        // been given.
                        string src = a_sourceFunc.Invoke().ToString();
                        if (!string.IsNullOrEmpty(src))
                        {
                            // A source that starts with a dot names a sub-category of the last
                            // base category. For example, "Net" plus ".Tcp" adds "Net.Tcp" as a
                            // third category, and the member name stays as it is.
                            if (src.StartsWith("."))
                            {
                                appendCategory = this.m_categories.Last() + src;
                            }
                            else if (!string.IsNullOrEmpty(a_memberName) && !src.EndsWith(a_memberName))
                            {
                                // Joins source and member with exactly one dot when neither side
                                // supplies it: "Repo" and "Load" give "Repo.Load", while "Repo."
                                // and "Load" give "Repo.Load" too.
                                if (!a_memberName.StartsWith(".") && !src.EndsWith("."))
                                {
                                    memberName = src + "." + a_memberName;
                                }
                                else
                                {
                                    memberName = src + a_memberName;
                                }
                            }
                            else
                            {
                                // Reached when the member name is empty or the source already ends
                                // with it; the source then replaces the member name entirely.
                                memberName = src;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // The composed name changes only the Source line; FormatLog still gets the
                // original member name for the message prefix.
                string objLogEntry = this.FormatLog(ATLogHelper.FormatSource(memberName, a_filePath, a_lineNumber), ATLogHelper.FormatMessage(a_msg, a_params), a_memberName);
                if (appendCategory != null)
                {
                    // Concat leaves m_categories untouched, so the extra category applies to this
                    // entry only.
                    this.m_logWriter.Write(objLogEntry, this.m_categories.Concat(new[] { appendCategory }), 0, 100, a_type.ConvertToTraceEventType());
                }
                else
                {
                    this.m_logWriter.Write(objLogEntry, this.m_categories, 0, 100, a_type.ConvertToTraceEventType());
                }
            }
            catch (Exception)
            {
                // not supported
            }
        }

        /// <summary>
        /// Follows the same assertion rules as ASSERT, but routes through TRACE_SRC so the source
        /// factory is applied.
        /// </summary>
        public void ASSERT_SRC(Func<object> a_sourceFunc, object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, string a_memberName = "", string a_filePath = "", int a_lineNumber = 0)
        {
            if (!a_condition.HasValue)
            {
                a_condition = !(a_msg is Exception);
            }

            if (a_condition.Value)
            {
                return;
            }

            // instead of Assert output level is alway warning
            if (IsLogEnabled(ATLogLevel.Debug))
            {
                if (a_msg is string)
                {
                    a_msg = "ASSERT: " + a_msg;
                }

                this.TRACE_SRC(a_sourceFunc, a_msg, a_params, ATLogEventType.Warning, ATLogLevel.Debug);
            }
        }
    }
}

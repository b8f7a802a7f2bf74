/*
 * Static helpers that turn log input into text and translate between the logging enumerations.
 * FormatMessage and FormatSource build the strings the loggers write. CreateFullExceptionText and
 * CreateFullFaultCodeText flatten nested exceptions and fault codes up to MaxExceptionDepth
 * levels. HasException decides how the Auto event type resolves, and the converters map
 * TraceLevel, ATLogLevel and ATLogEventType onto each other, falling back to Off or Verbose.
 */
namespace CALBEREL.Atlas.Log
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Serialization;
    using System.Security;
    using CALBEREL.Atlas.Resource;
    using System.Text;

    public static class ATLogHelper
    {
        /// <summary>
        /// Caps how many nested levels the exception and fault-code walkers follow, which bounds
        /// the size of the generated text.
        /// </summary>
        public const int MaxExceptionDepth = 3;
                
        /// <summary>
        /// Joins the names of the fault code and at most two nested subcodes, for example "Sender
        /// SubCode: InvalidData".
        /// </summary>
        public static string CreateFullFaultCodeText(this System.ServiceModel.FaultCode a_faultCode)
        {
            if (a_faultCode == null)
            {
                return "<no FaultCode>";
            }

            var sb = new StringBuilder();
            int depth = 0;
            var fc = a_faultCode;
            while (fc != null && depth < MaxExceptionDepth)
            {
                sb.Append(fc.Name);
                fc = fc.SubCode;
                if (fc != null) sb.Append(" SubCode: ");
                depth++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// For the exception and at most two inner exceptions, writes the message, HResult, stack
        /// trace and type, each later block introduced by "InnerException: ". An AggregateException
        /// instead expands every inner exception through a recursive call with its own depth count,
        /// and then ends the outer walk.
        /// </summary>
        public static string CreateFullExceptionText(this Exception a_exception)
        {
            if (a_exception == null)
            {
                return "<no exception>";
            }

            var sb = new StringBuilder();
            int depth = 0;
            var ex = a_exception;
            while (ex != null && depth < MaxExceptionDepth)
            {
                sb.AppendLine("Message:    " + ex.Message);
                sb.AppendLine("HResult:    " + ex.HResult);
                sb.AppendLine("StackTrace: " + ex.StackTrace);
                sb.AppendLine("Type:       " + ex.GetType().FullName);
                if (ex is AggregateException)
                {
                    var aggregateException = ex as AggregateException;
                    foreach (var innerEx in aggregateException.InnerExceptions)
                    {
                        sb.AppendLine(" ");
                        sb.AppendFormat("InnerException: {0}", CreateFullExceptionText(innerEx));
                    }

                    ex = null;
                }
                else
                {
                    ex = ex.InnerException;
                    if (ex != null) sb.AppendLine("InnerException: ");
                }

                depth++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Environment.StackTrace may throw some exceptions in WCF.
        /// </summary>
        public static string GetStackTraceSafe()
        {
            // On failure, the exception message is returned in place of the trace, so the caller
            // still gets a string.
            try
            {
                return Environment.StackTrace;
            }
            catch (Exception ex)
            {
                return "Could not get StackTrace because of: " + ex.Message;
            }
        }

        /// <summary>
        /// Verbose maps to Debug; Off and any unmatched value become ATLogLevel.Off.
        /// </summary>
        public static ATLogLevel ConvertToATLogLevel(this TraceLevel a_traceLevel)
        {
            var level = ATLogLevel.Off;
            switch (a_traceLevel)
            {
                case TraceLevel.Error: level = ATLogLevel.Error; break;
                case TraceLevel.Warning: level = ATLogLevel.Warning; break;
                case TraceLevel.Info: level = ATLogLevel.Information; break;
                case TraceLevel.Verbose: level = ATLogLevel.Debug; break;
                default: break;
            }

            return level;
        }

        /// <summary>
        /// Alert folds into Warning and DebugHigh into Verbose, so ConvertToATLogLevel cannot
        /// restore them. Off and any unmatched value give TraceLevel.Off.
        /// </summary>
        public static TraceLevel ConvertToTraceLevel(this ATLogLevel a_atlogLevel)
        {
            var level = TraceLevel.Off;
            switch (a_atlogLevel)
            {
                case ATLogLevel.Error: level = TraceLevel.Error; break;
                case ATLogLevel.Alert:
                case ATLogLevel.Warning: level = TraceLevel.Warning; break;
                case ATLogLevel.Information: level = TraceLevel.Info; break;
                case ATLogLevel.Debug:
                case ATLogLevel.DebugHigh: level = TraceLevel.Verbose; break;
                default: break;
            }

            return level;
        }

        /// <summary>
        /// Error, Warning and Information map directly; every other value, including Auto, becomes
        /// Verbose.
        /// </summary>
        public static System.Diagnostics.TraceEventType ConvertToTraceEventType(this ATLogEventType a_atlogLevel)
        {
            System.Diagnostics.TraceEventType level = System.Diagnostics.TraceEventType.Verbose;
            switch (a_atlogLevel)
            {
                case ATLogEventType.Error: level = System.Diagnostics.TraceEventType.Error; break;
                case ATLogEventType.Warning: level = System.Diagnostics.TraceEventType.Warning; break;
                case ATLogEventType.Information: level = System.Diagnostics.TraceEventType.Information; break;
                default: break;
            }

            return level;
        }

        /// <summary>
        /// Formats the source.
        /// </summary>
        public static string FormatSource(string a_memberName, string a_filePath, int a_lineNumber)
        {
            // Produces "path(line) member", for example "Repo.cs(42) Load". Without a path the
            // result starts with a space, as in " Load", and with neither value it is empty.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(a_filePath))
            {
                sb.AppendFormat("{0}({1})", a_filePath, a_lineNumber);
            }

            if (!string.IsNullOrEmpty(a_memberName))
            {
                sb.Append(" " + a_memberName);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Picks exactly one rendering. A string containing "{0" with at least one parameter is
        /// used as a composite format string. An ATFormatString goes through GetValueForLogging
        /// with the debug flag. An Exception is expanded in full. Any other object is appended,
        /// followed by each parameter on its own line. A null message with parameters gives
        /// "&lt;null&gt;".
        /// </summary>
        public static string FormatMessage(object a_msg, IEnumerable<object> a_params, bool a_debug = false)
        {
            // The result is empty only when both message and parameters are null.
            if (a_msg == null && a_params == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            try
            {
                Exception ex = null;
                string formatText = a_msg as string;
                if (a_params != null &&
                    a_params.Count() > 0 &&
                    formatText != null &&
                    formatText.IndexOf("{0") >= 0)
                {
                    // Check if message is a valid format string
                    try
                    {
                        sb.AppendFormat(formatText, a_params.ToArray());
                    }
                    catch (Exception formatEx)
                    {
                        // message is not a valid format string
                        ex = formatEx;
                    }
                }
                else if (a_msg is ATFormatString)
                {
                    sb.Append(ATFormatString.GetValueForLogging(a_msg as ATFormatString, a_debug));
                }
                else if (a_msg is Exception)
                {
                    sb.Append((a_msg as Exception).CreateFullExceptionText());
                }
                else if (a_msg != null)
                {
                    sb.Append(a_msg);
                    if (a_params != null)
                    {
                        foreach (var entry in a_params)
                        {
                            sb.AppendLine(" ");
                            sb.Append(entry);
                        }
                    }
                }
                else
                {
                    sb.Append("<null>");
                }

                // Rethrowing sends the error to the outer catch, which appends it under "LOGGING
                // EXCEPION:" after whatever text was already built. A bad format string therefore
                // still produces output instead of failing the caller.
                if (ex != null)
                {
                    throw ex;
                }
            }
            catch (Exception e)
            {
                sb.AppendLine(" ");
                sb.Append("LOGGING EXCEPION:");
                sb.Append(e);
            }

            return sb.ToString();
        }

        /// <summary>
        /// True when the message or any parameter is an Exception; the loggers use this to resolve
        /// ATLogEventType.Auto to Error.
        /// </summary>
        public static bool HasException(object a_msg, IEnumerable<object> a_params)
        {
            bool isError = a_msg is Exception;
            if (!isError && a_params != null)
            {
                isError = a_params.FirstOrDefault(x => x is Exception) != null;
            }

            return isError;
        }

        /// <summary>
        /// Returns the byte length of the object serialized into memory with
        /// DataContractSerializer. A null object, or a type that cannot be serialized, yields 0.
        /// </summary>
        public static long GetObjectSize(object a_object)
        {
            try
            {
                DataContractSerializer ser = new DataContractSerializer(a_object.GetType());
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                {
                    ser.WriteObject(memStream, a_object);
                    return memStream.Length;
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using CALBEREL.Atlas.Log.TraceListenerExtensions;


namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Interface of logger
    /// </summary>
    public interface IATLog
    {
        /// <summary>
        /// Returns true if log level is enabled
        /// </summary>
        bool IsLogEnabled(ATLogLevel a_logLevel);

        #region Logger methods
        /// <param name="a_msg">message -accepts invariant strings </param>
        /// <param name="a_params">optional collection of additional strings/s with trace information to be listed on appropriate column (e.g. id, subject, soruce etc.)</param>
        /// <param name="a_level">basic log level for critical application errors and exceptions which should show a stack trace</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void ERROR(object a_msg,
                   IEnumerable<object> a_params = null,
                   ATLogLevel a_level = ATLogLevel.Error,
                   [CallerMemberName] string a_memberName = "",
                   [CallerFilePath] string a_filePath = "",
                   [CallerLineNumber] int a_lineNumber = 0);
        /// <param name="a_msgFunc">delegate for device related logging, when a message is expensive to create and device in question is enabled if a logger does not cache a result for each message</param>
        /// <param name="a_level">basic log level for critical application errors and exceptions which should show a stack trace</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void ERROR(Func<object> a_msgFunc,
                   ATLogLevel a_level = ATLogLevel.Error,
                   [CallerMemberName] string a_memberName = "",
                   [CallerFilePath] string a_filePath = "",
                   [CallerLineNumber] int a_lineNumber = 0);

        /// <param name="a_msg">message -accepts invariant strings </param>
        /// <param name="a_params">optional collection of additional strings/s with trace information to be listed on appropriate column (e.g. id, subject, soruce etc.)</param>
        /// <param name="a_level">basic log level for warnings and import messages</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void WARNING(object a_msg,
                     IEnumerable<object> a_params = null,
                     ATLogLevel a_level = ATLogLevel.Warning,
                     [CallerMemberName] string a_memberName = "",
                     [CallerFilePath] string a_filePath = "",
                     [CallerLineNumber] int a_lineNumber = 0);
        /// <param name="a_msgFunc">delegate for device related logging, when a message is expensive to create and device in question is enabled if a logger does not cache a result for each message</param>
        /// <param name="a_level">basic log level for warnings and import messages</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void WARNING(Func<object> a_msgFunc,
                     ATLogLevel a_level = ATLogLevel.Warning,
                     [CallerMemberName] string a_memberName = "",
                     [CallerFilePath] string a_filePath = "",
                     [CallerLineNumber] int a_lineNumber = 0);

        /// <param name="a_msg">message -accepts invariant strings </param>
        /// <param name="a_params">optional collection of additional strings/s with trace information to be listed on appropriate column (e.g. id, subject, soruce etc.)</param>
        /// <param name="a_level">basic log level for basic information</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void INFO(object a_msg,
                  IEnumerable<object> a_params = null,
                  ATLogLevel a_level = ATLogLevel.Information,
                  [CallerMemberName] string a_memberName = "",
                  [CallerFilePath] string a_filePath = "",
                  [CallerLineNumber] int a_lineNumber = 0);
        /// <param name="a_msgFunc">delegate for device related logging, when a message is expensive to create and device in question is enabled if a logger does not cache a result for each message</param>
        /// <param name="a_level">basic log level for basic information</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void INFO(Func<object> a_msgFunc,
                  ATLogLevel a_level = ATLogLevel.Information,
                  [CallerMemberName] string a_memberName = "",
                  [CallerFilePath] string a_filePath = "",
                  [CallerLineNumber] int a_lineNumber = 0);

        /// <param name="a_msg">message -accepts invariant strings </param>
        /// <param name="a_params">optional collection of additional strings/s with trace information to be listed on appropriate column (e.g. id, subject, soruce etc.)</param>
        /// <param name="a_type">trace information type (see Microsoft TraceEventType class)</param>
        /// <param name="a_level">basic log level for diagnostic messages which should be hidden by default</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void TRACE(object a_msg,
                   IEnumerable<object> a_params = null,
                   ATLogEventType a_type = ATLogEventType.Auto,
                   ATLogLevel a_level = ATLogLevel.Debug,
                   [CallerMemberName] string a_memberName = "",
                   [CallerFilePath] string a_filePath = "",
                   [CallerLineNumber] int a_lineNumber = 0);
        /// <param name="a_msgFunc">delegate for device related logging, when a message is expensive to create and device in question is enabled if a logger does not cache a result for each message</param>
        /// <param name="a_type">trace information type (see Microsoft TraceEventType class)</param>
        /// <param name="a_level">basic log level for diagnostic messages which should be hidden by default</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void TRACE(Func<object> a_msgFunc,
                   ATLogEventType a_type = ATLogEventType.Auto,
                   ATLogLevel a_level = ATLogLevel.Debug,
                   [CallerMemberName] string a_memberName = "",
                   [CallerFilePath] string a_filePath = "",
                   [CallerLineNumber] int a_lineNumber = 0);

        /// <summary>
        /// Assert is for debugging purposes, don't use in release builds, and never translate!!!
        /// </summary>
        /// <param name="a_msg">message -accepts invariant strings </param>
        /// <param name="a_params">optional collection of additional strings/s with trace information to be listed on appropriate column (e.g. id, subject, soruce etc.)</param>
        /// <param name="a_condition">(optional)condition which triggers assertion</param>
        /// <param name="a_memberName">(hidden input param) auto generated member name by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callermembernameattribute(v=vs.110).aspx</param>
        /// <param name="a_filePath">(hidden input param) auto generated file path by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerfilepathattribute(v=vs.110).aspx </param>
        /// <param name="a_lineNumber">(hidden input param) auto generated line number by calling function - just for logging purposes - see https://msdn.microsoft.com/de-de/library/system.runtime.compilerservices.callerlinenumberattribute(v=vs.110).aspx </param>
        void ASSERT(object a_msg,
                    IEnumerable<object> a_params = null,
                    bool? a_condition = null,
                    [CallerMemberName] string a_memberName = "",
                    [CallerFilePath] string a_filePath = "",
                    [CallerLineNumber] int a_lineNumber = 0);
        #endregion


        #region Activity logging
        /// <summary>
        /// Starts a custom trace activity.
        /// </summary>
        /// <param name="a_activityName">Name to be logged in SrcPath field.</param>
        /// <param name="a_guid">Optional GUID.</param>
        /// <returns>Activity tracer.</returns>
        IATActivityTracer StartTraceActivity(string a_activityName, Guid? a_guid = null);

        /// <summary>
        /// Returns an activity tracer based on the given GUID.
        /// </summary>
        IATActivityTracer UseTraceActivity(Guid a_guid);
        #endregion
    }
}

using System;
using System.Diagnostics;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// This class holds informations about a trace event, such a thread and a process.
    /// It workes an in internal class for the ATXmlWriterTraceListenerBase.
    /// </summary>
    public class ATTraceEventCache : TraceEventCache
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ATTraceEventCache(TraceEventCache a_eventCache, TraceEventType a_eventType)
            : this(a_eventCache, System.Diagnostics.Trace.CorrelationManager.ActivityId, a_eventType)
        { }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ATTraceEventCache(TraceEventCache a_eventCache, Guid a_activityGuid, TraceEventType a_eventType)
        {
            // Only thread, time and timestamp are copied from the source cache; process id and the
            // logical operation stack are still read from this instance's own base properties when
            // asked for.
            ThreadId = a_eventCache.ThreadId;
            ActivityId = a_activityGuid;
            Timestamp = a_eventCache.Timestamp;
            DateTime = a_eventCache.DateTime;

            // TraceEventType values grow as severity drops (Critical 1, Error 2, Warning 4,
            // Information 8), so only Critical, Error and Warning events keep the call stack.
            if (a_eventType <= TraceEventType.Warning)
            {
                Callstack = a_eventCache.Callstack;
            }
        }

        /// <summary>
        /// Id of the thread where the trace event occured.
        /// </summary>
        public string ThreadId { get; set; }

        /// <summary>
        /// A unique identifier describing the event.
        /// </summary>
        public Int64 Timestamp { get; set; }

        /// <summary>
        /// The DateTime when the event occurred.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// The current call stack.
        /// </summary>
        public string Callstack { get; set; }

        /// <summary>
        /// Gets Guid of current activity.
        /// </summary>
        public Guid ActivityId
        {
            get;
            set;
        }
    }
}

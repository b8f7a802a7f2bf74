/*
 * Keeps a current activity id in the logical call context and hands out disposable tracers that
 * switch to a child activity and later switch back. StartTrace saves the current id as parent and
 * stores the new id. With a log writer it also logs a transfer and returns a tracer that logs
 * Start when created, and a transfer back plus Stop when disposed. Without a writer the returned
 * tracer only restores the parent. UseTrace wraps an existing id without touching the call context
 * and without a parent, so disposing it restores nothing. Nested tracers have to be disposed in
 * reverse order of starting, or a wrong parent ends up current.
 */
using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    public static class ATActivityTracer
    {
        /// <summary>
        /// Created once when the type is initialized, so every call chain in the application domain
        /// that has set no activity reports this same id.
        /// </summary>
        public static readonly Guid ActivityTracingSessionId = Guid.NewGuid();
        private const string ActivityIdSlotName = "CALBERELTrace.ActivityID";

        /// <summary>
        /// Read from a logical call context slot, which flows with the logical call into the code
        /// it calls. When the slot is empty the session id is returned instead.
        /// </summary>
        public static Guid CustomActivityGuid
        {
            get
            {
                var data = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(ActivityIdSlotName);
                return (data != null) ? (Guid)data : ActivityTracingSessionId;
            }
            private set { System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(ActivityIdSlotName, value); }
        }

        /// <summary>
        /// Example: with P current, StartTrace("Load") makes a new id G, sets the call context to G
        /// and returns a tracer holding P, and disposing that tracer sets the context back to P. If
        /// nothing was ever set, P is the session id, which is then written into the slot
        /// explicitly on disposal.
        /// </summary>
        internal static IATActivityTracer StartTrace(string a_activityName, Guid? a_activityGuid = null, LogWriter a_logwriter = null, bool a_isLogEnabled = true)
        {
            a_activityGuid = a_activityGuid == null ? Guid.NewGuid() : a_activityGuid;

            var oldCustomActivityGuid = CustomActivityGuid; // fetch top activity as parent
            CustomActivityGuid = a_activityGuid.Value; // set child activity

            if (a_logwriter != null)
            {
                // The transfer entry is written before the tracer's constructor logs Start, so the
                // log reads transfer to the child, then start of the child. With logging off, the
                // call context still switches.
                if (a_isLogEnabled)
                    ATTracerInternal.WriteTransferTo(a_activityGuid.Value, a_logwriter);

                return new ATTracerInternal(a_activityName, a_activityGuid.Value, oldCustomActivityGuid, a_logwriter, a_isLogEnabled);
            }

            // With no log writer, the parent id is still kept, so disposing this tracer puts it
            // back in the call context.
            return new ATTracerInternalCustomWriter(a_activityName, a_activityGuid.Value, oldCustomActivityGuid, a_isLogEnabled);
        }

        /// <summary>
        /// Passes null as parent, so disposing the returned tracer leaves the call context as it
        /// is. Logging is off by default here, so an ATTracerInternal built by this method writes
        /// entries only when a_isLogEnabled is set.
        /// </summary>
        internal static IATActivityTracer UseTrace(Guid a_activityGuid, LogWriter a_logWriter = null, bool a_isLogEnabled = false)
        {
            return a_logWriter == null
                       ? (IATActivityTracer)new ATTracerInternalCustomWriter(String.Empty, a_activityGuid, null, a_isLogEnabled)
                       : new ATTracerInternal(String.Empty, a_activityGuid, null, a_logWriter, a_isLogEnabled);
        }

        /// <summary>
        /// Extends the library Tracer with Start, Stop and transfer entries, and restores the
        /// parent activity id on disposal.
        /// </summary>
        internal class ATTracerInternal : Tracer, IATActivityTracer
        {
            private readonly Guid m_activityGuid;
            private readonly string m_activityName;
            private readonly LogWriter m_logWriter;
            private readonly bool m_isLogEnabled;
            /// <summary>
            /// Null means there is no parent to restore, which is what UseTrace passes.
            /// </summary>
            private readonly Guid? m_baseActivityGuid = Guid.Empty;

            public Guid ActivityGuid
            {
                get { return m_activityGuid; }
            }

            internal ATTracerInternal(string a_activityName, Guid a_activityGuid, Guid? a_baseActivityGuid, LogWriter a_logwriter, bool a_isLogEnabled = true)
                : base(a_activityName, a_activityGuid, a_logwriter)
            {
                m_activityName = a_activityName;
                m_activityGuid = a_activityGuid;
                m_baseActivityGuid = a_baseActivityGuid;
                m_logWriter = a_logwriter;
                m_isLogEnabled = a_isLogEnabled;

                // Logged from the constructor, so creating the tracer is what writes the Start
                // entry.
                WriteStart();
            }

            protected override void Dispose(bool a_disposing)
            {
                // The transfer back and Stop are written while the child id is still current in
                // the call context, and only then is the parent restored.
                if (a_disposing)
                {
                    WriteTransferFrom();
                    WriteEnd();

                    EndActivity();
                }

                base.Dispose(a_disposing);
            }

            private void WriteTransferFrom()
            {
                Write(new ATLogEntry
                {
                    RelatedActivityId = m_baseActivityGuid,
                    Severity = TraceEventType.Transfer
                });
            }

            private void WriteStart()
            {
                Write(new ATLogEntry
                {
                    Message = "Transfer.",
                    Severity = TraceEventType.Start,
                    ActivityName = m_activityName
                });
            }

            private void WriteEnd()
            {
                Write(new ATLogEntry
                {
                    Message = "Transfer.",
                    Severity = TraceEventType.Stop,
                    ActivityName = m_activityName
                });
            }

            private void EndActivity()
            {
                if (m_baseActivityGuid != null)
                {
                    CustomActivityGuid = m_baseActivityGuid.Value;
                }
            }

            /// <summary>
            /// Every entry of this tracer passes through here, so disabled tracing, a missing
            /// writer or a cleared flag each turn all of its entries into no-ops.
            /// </summary>
            private void Write(LogEntry a_logEntry)
            {
                if (!IsTracingEnabled() || m_logWriter == null || !m_isLogEnabled) return;
                m_logWriter.Write(a_logEntry);
            }

            /// <summary>
            /// Static, so StartTrace can log the transfer before the tracer object exists. It does
            /// not look at the per-tracer enabled flag; StartTrace checks that flag before calling.
            /// </summary>
            internal static void WriteTransferTo(Guid a_activityGuid, LogWriter a_logwriter)
            {
                if (a_logwriter != null && a_logwriter.IsTracingEnabled())
                {
                    a_logwriter.Write(new ATLogEntry { RelatedActivityId = a_activityGuid, Severity = TraceEventType.Transfer });
                }
            }
        }

        /// <summary>
        /// A tracer without a log writer: it logs nothing, keeps IsLogEnabled only as a value, and
        /// on disposal restores BaseActivityGuid when one was given.
        /// </summary>
        internal class ATTracerInternalCustomWriter : IATActivityTracer
        {
            public Guid ActivityGuid { get; private set; }
            public string ActivityName { get; private set; }
            public Guid? BaseActivityGuid { get; private set; }
            public bool IsLogEnabled { get; private set; }

            public ATTracerInternalCustomWriter(string a_activityName,
                                                Guid a_activityGuid,
                                                Guid? a_baseActivityGuid,
                                                bool a_isLogEnabled)
            {
                ActivityGuid = a_activityGuid;
                ActivityName = a_activityName;
                BaseActivityGuid = a_baseActivityGuid;
                IsLogEnabled = a_isLogEnabled;
            }

            public void Dispose()
            {
                EndActivity();
            }

            private void EndActivity()
            {
                if (BaseActivityGuid != null)
                {
                    CustomActivityGuid = BaseActivityGuid.Value;
                }
            }
        }
    }
}

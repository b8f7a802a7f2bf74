/*
 * Extends the registry-backed client log manager by putting one lazily created event trace
 * listener ahead of all the listeners that the base class builds.
 */
using System.Collections.Generic;

using System.Diagnostics;

namespace CALBEREL.Atlas.Log
{
    public class ATClientLogManagerDebug : ATClientLogManagerUserRegistry
    {
        private ATTraceListenerEvent m_traceListenerEvent;

        protected override List<TraceListener> CreateTraceListener()
        {
            List<TraceListener> lstListenser = base.CreateTraceListener();

            // add traceListenerEvent as first trace listener
            lstListenser.Insert(0, TraceListenerEvent);

            return lstListenser;
        }

        public ATTraceListenerEvent TraceListenerEvent
        {
            // Created on first access and then reused, so the listener inserted into the list is
            // the same instance that callers receive here.
            get { return m_traceListenerEvent ?? (m_traceListenerEvent = new ATTraceListenerEvent()); }
        }
    }
}

using System;
using System.Diagnostics;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Trace listener that hands every written message on to its MessageWritten event, so a debug
    /// view can show the log as it is written.
    /// </summary>
    public class ATTraceListenerEvent : TraceListener
    {
        public event EventHandler<ATTraceListenerEventArgs> MessageWritten;

        public override void Write(string a_message)
        {
            MessageWritten?.Invoke(this, new ATTraceListenerEventArgs(a_message));
        }

        public override void WriteLine(string a_message)
        {
            Write(a_message + Environment.NewLine);
        }

        public override void TraceData(TraceEventCache a_eventCache, string a_source, TraceEventType a_eventType, int a_id, object a_data)
        {
            Write(string.Format("{0} {1}: {2}", a_eventType, a_source, a_data));
        }
    }

    public class ATTraceListenerEventArgs : EventArgs
    {
        public ATTraceListenerEventArgs(string a_message)
        {
            Message = a_message;
        }

        public string Message { get; private set; }
    }
}

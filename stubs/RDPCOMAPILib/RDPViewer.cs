// Stand-in for the Windows Desktop Sharing COM API (RDPCOMAPILib, a host, not served): the viewer side. It
// draws nothing; Connect joins an open RDPSession of this process, StartReverseConnectListener waits for one.
using System;
using System.Collections.Generic;

namespace RDPCOMAPILib
{
    public class RDPViewer
    {
        private static readonly List<RDPViewer> s_listening = new List<RDPViewer>();
        private static int s_nextListenerId;
        private RDPSession m_session;
        private IRDPSRAPIAttendee m_self;
        private string m_reverseConnectString;

        internal string AttendeeName { get; private set; }

        /// <summary>The attendees of the session this viewer joined (itself among them).</summary>
        public IRDPSRAPIAttendeeManager Attendees => m_session?.Attendees;

        public RDPSRAPISessionProperties Properties { get; } = new RDPSRAPISessionProperties();

        public bool SmartSizing { get; set; }

        public event Action OnConnectionEstablished;
        public event Action OnConnectionFailed;
        public event Action<int, int> OnConnectionTerminated;

        public void Connect(string a_connectionString, string a_name, string a_password)
        {
            AttendeeName = a_name;
            RDPSession session = RDPSession.FindOpen(a_connectionString);
            if (session == null)
            {
                OnConnectionFailed?.Invoke();
                return;
            }
            Joined(session, session.Join(a_name));
        }

        /// <summary>Returns the connection string a sharer of this process passes to RDPSession.ConnectToClient.</summary>
        public string StartReverseConnectListener(string a_connectionString, string a_userName, string a_password)
        {
            AttendeeName = a_userName;
            m_reverseConnectString = $"rdpstandin-listener:{++s_nextListenerId}/{a_userName}";
            lock (s_listening)
                s_listening.Add(this);
            return m_reverseConnectString;
        }

        public void Disconnect()
        {
            lock (s_listening)
                s_listening.Remove(this);
            RDPSession session = m_session;
            m_session = null;
            if (session == null)
                return;
            session.RemoveAttendee(m_self, 0);
            OnConnectionTerminated?.Invoke(0, 0);
        }

        internal static RDPViewer FindListening(string a_connectionString)
        {
            lock (s_listening)
                return s_listening.Find(v => v.m_reverseConnectString == a_connectionString);
        }

        internal void Joined(RDPSession a_session, IRDPSRAPIAttendee a_self)
        {
            lock (s_listening)
                s_listening.Remove(this);
            m_session = a_session;
            m_self = a_self;
            OnConnectionEstablished?.Invoke();
        }
    }

    public class RDPViewerClass : RDPViewer
    {
    }
}

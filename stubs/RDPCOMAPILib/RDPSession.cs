// Stand-in for the Windows Desktop Sharing COM API (RDPCOMAPILib, a host, not served). No screen is captured
// or sent: a session keeps its shared rectangle, properties, invitations and attendees as data, and a viewer
// in the same process that connects with an open session's connection string joins it as an attendee.
using System;
using System.Collections;
using System.Collections.Generic;

namespace RDPCOMAPILib
{
    public enum CTRL_LEVEL { CTRL_LEVEL_INVALID, CTRL_LEVEL_NONE, CTRL_LEVEL_VIEW, CTRL_LEVEL_INTERACTIVE }

    public interface IRDPSRAPIAttendee
    {
        int Id { get; }
        string RemoteName { get; }
        CTRL_LEVEL ControlLevel { get; set; }
        int Flags { get; }
        void TerminateConnection();
    }

    public interface IRDPSRAPIAttendeeDisconnectInfo
    {
        IRDPSRAPIAttendee Attendee { get; }
        int Reason { get; }
        int Code { get; }
    }

    public interface IRDPSRAPIApplication
    {
        int Id { get; }
        string Name { get; }
        bool Shared { get; set; }
        int Flags { get; }
    }

    public interface IRDPSRAPIInvitation
    {
        string ConnectionString { get; }
    }

    public interface IRDPSRAPIAttendeeManager : IEnumerable
    {
        IRDPSRAPIAttendee this[int a_id] { get; }
    }

    public interface IRDPSRAPIInvitationManager : IEnumerable
    {
        IRDPSRAPIInvitation this[object a_item] { get; }
        int Count { get; }
        IRDPSRAPIInvitation CreateInvitation(string a_authString, string a_groupName, string a_password, int a_attendeeLimit);
    }

    /// <summary>Named session or viewer properties; the stand-in keeps what is set.</summary>
    public class RDPSRAPISessionProperties
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string a_name]
        {
            get { m_values.TryGetValue(a_name, out object value); return value; }
            set { m_values[a_name] = value; }
        }

        public object get_Property(string a_name) => this[a_name];

        public void set_Property(string a_name, object a_value) => this[a_name] = a_value;
    }

    internal sealed class Attendee : IRDPSRAPIAttendee, IRDPSRAPIAttendeeDisconnectInfo
    {
        private readonly RDPSession m_session;

        internal Attendee(RDPSession a_session, int a_id, string a_remoteName)
        {
            m_session = a_session;
            Id = a_id;
            RemoteName = a_remoteName;
        }

        public int Id { get; }
        public string RemoteName { get; }
        /// <summary>
        /// Setting the level only stores it here; in the real API it grants or withdraws a viewer's
        /// rights to see or control the shared desktop.
        /// </summary>
        public CTRL_LEVEL ControlLevel { get; set; } = CTRL_LEVEL.CTRL_LEVEL_NONE;
        // Bit 1 marks a connected attendee.
        public int Flags { get; internal set; } = 1;
        public void TerminateConnection() => m_session.RemoveAttendee(this, 0);

        IRDPSRAPIAttendee IRDPSRAPIAttendeeDisconnectInfo.Attendee => this;
        public int Reason { get; internal set; }
        int IRDPSRAPIAttendeeDisconnectInfo.Code => 0;
    }

    internal sealed class AttendeeManager : IRDPSRAPIAttendeeManager
    {
        internal readonly List<Attendee> Items = new List<Attendee>();

        public IRDPSRAPIAttendee this[int a_id]
        {
            get
            {
                lock (Items)
                    return Items.Find(a => a.Id == a_id) ?? throw new ArgumentException("No attendee with id " + a_id);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (Items)
                return Items.ToArray().GetEnumerator();
        }
    }

    internal sealed class Invitation : IRDPSRAPIInvitation
    {
        public string ConnectionString { get; internal set; }
        internal string Password;
        internal int AttendeeLimit;
    }

    internal sealed class InvitationManager : IRDPSRAPIInvitationManager
    {
        private readonly RDPSession m_session;
        internal readonly List<Invitation> Items = new List<Invitation>();

        internal InvitationManager(RDPSession a_session)
        {
            m_session = a_session;
        }

        public IRDPSRAPIInvitation this[object a_item] => a_item is int index ? Items[index] : Items.Find(i => i.ConnectionString == (string)a_item);

        public int Count => Items.Count;

        /// <summary>
        /// The password and attendee limit are stored but never checked when a viewer joins,
        /// whereas the real API turns away a wrong password and attendees beyond the limit; the
        /// connection string here only names the session, group and auth string, unlike the real
        /// one, which carries the host's connection details.
        /// </summary>
        public IRDPSRAPIInvitation CreateInvitation(string a_authString, string a_groupName, string a_password, int a_attendeeLimit)
        {
            if (!m_session.IsOpen)
                throw new InvalidOperationException("The session is not open.");
            var invitation = new Invitation
            {
                ConnectionString = $"rdpstandin:{m_session.SessionId}/{a_groupName}/{a_authString}",
                Password = a_password,
                AttendeeLimit = a_attendeeLimit,
            };
            Items.Add(invitation);
            return invitation;
        }

        public IEnumerator GetEnumerator() => Items.ToArray().GetEnumerator();
    }

    /// <summary>The sharer side: a desktop sharing session.</summary>
    public class RDPSession
    {
        private static readonly List<RDPSession> s_openSessions = new List<RDPSession>();
        private static int s_nextSessionId;
        private readonly AttendeeManager m_attendees = new AttendeeManager();
        private int m_nextAttendeeId;

        public RDPSession()
        {
            SessionId = ++s_nextSessionId;
            Invitations = new InvitationManager(this);
        }

        internal int SessionId { get; }
        internal bool IsOpen { get; private set; }
        public bool IsPaused { get; private set; }
        public int[] SharedRect { get; private set; }

        public IRDPSRAPIAttendeeManager Attendees => m_attendees;
        public IRDPSRAPIInvitationManager Invitations { get; }
        public RDPSRAPISessionProperties Properties { get; } = new RDPSRAPISessionProperties();

        public event Action<object> OnAttendeeConnected;
        public event Action<object> OnAttendeeDisconnected;
        /// <summary>
        /// This event, OnControlLevelChangeRequest and OnError are never raised by this stub; the
        /// real session raises them when an attendee changes, when a viewer asks for another
        /// control level and on errors.
        /// </summary>
        public event Action<object> OnAttendeeUpdate;
        public event Action<object, CTRL_LEVEL> OnControlLevelChangeRequest;
        public event Action<object> OnError;
        public event Action<int, int> OnConnectionTerminated;
        public event Action OnConnectionFailed;
        public event Action OnConnectionEstablished;

        public void SetDesktopSharedRect(int a_left, int a_top, int a_right, int a_bottom)
        {
            SharedRect = new[] { a_left, a_top, a_right, a_bottom };
        }

        public void Open()
        {
            IsOpen = true;
            lock (s_openSessions)
                s_openSessions.Add(this);
        }

        public void Close()
        {
            lock (s_openSessions)
                s_openSessions.Remove(this);
            IsOpen = false;
            foreach (Attendee attendee in m_attendees.Items.ToArray())
                RemoveAttendee(attendee, 0);
        }

        public void Pause() => IsPaused = true;

        public void Resume() => IsPaused = false;

        /// <summary>Reverse connect: joins the viewer in this process that listens with the given connection string.</summary>
        public void ConnectToClient(string a_connectionString)
        {
            RDPViewer viewer = RDPViewer.FindListening(a_connectionString);
            if (viewer == null)
            {
                OnConnectionFailed?.Invoke();
                return;
            }
            viewer.Joined(this, Join(viewer.AttendeeName));
        }

        internal static RDPSession FindOpen(string a_connectionString)
        {
            lock (s_openSessions)
                return s_openSessions.Find(s => s.Invitations.Count > 0 && ((InvitationManager)s.Invitations).Items.Exists(i => i.ConnectionString == a_connectionString));
        }

        internal IRDPSRAPIAttendee Join(string a_remoteName)
        {
            var attendee = new Attendee(this, m_nextAttendeeId++, a_remoteName);
            lock (m_attendees.Items)
                m_attendees.Items.Add(attendee);
            OnConnectionEstablished?.Invoke();
            OnAttendeeConnected?.Invoke(attendee);
            return attendee;
        }

        internal void RemoveAttendee(IRDPSRAPIAttendee a_attendee, int a_reason)
        {
            var attendee = (Attendee)a_attendee;
            lock (m_attendees.Items)
                if (!m_attendees.Items.Remove(attendee))
                    return;
            attendee.Flags = 0;
            attendee.Reason = a_reason;
            OnAttendeeDisconnected?.Invoke(attendee);
        }
    }

    public class RDPSessionClass : RDPSession
    {
    }
}

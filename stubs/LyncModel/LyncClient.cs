// Stand-in for the Lync client SDK (Microsoft.Lync.Model; the signed-in Lync/Skype for Business client is a host,
// not served). No client runs here: the contacts it knows are data that a caller gives it, either in code
// (LyncClient.Running = new LyncClient(contacts)) or in the file named by the environment variable
// LYNC_STANDIN_CONTACTS, one contact a line: <uri>|<display name>|<ContactEndpointType>=<number>|...
// The signed-in user (Self) publishes availability and activity onto its own contact, which raises
// ContactInformationChanged as the client does; GetClient throws ClientNotFoundException when no client runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Lync.Model
{
    /// <summary>Uninitialized comes before the states of a running client ("State > Uninitialized").</summary>
    public enum ClientState { Invalid, Uninitialized, SignedOut, SigningIn, SignedIn, ShuttingDown }

    /// <summary>The callers read the activity change as type 7.</summary>
    public enum ContactInformationType
    {
        DisplayName = 0, ContactEndpoints = 1, Availability = 2, ActivityId = 3, Company = 4, Department = 5, Description = 6,
        Activity = 7, FirstName = 8, LastName = 9, PrimaryEmailAddress = 10, Title = 11
    }

    /// <summary>The callers name DoNotDisturb, TemporarilyAway and Away by the values 9500, 12500 and 15500.</summary>
    public enum ContactAvailability { None = 0, Free = 1, FreeIdle = 2, Busy = 3, BusyIdle = 4, Offline = 5, DoNotDisturb = 9500, TemporarilyAway = 12500, Away = 15500 }

    public enum PublishableContactInformationType { Availability, Activity }

    public class ClientNotFoundException : InvalidOperationException
    {
        public ClientNotFoundException(string a_message) : base(a_message) { }
    }

    /// <summary>Connecting to a client that the user has not started.</summary>
    public class NotStartedByUserException : InvalidOperationException
    {
        public NotStartedByUserException(string a_message) : base(a_message) { }
    }

    public class ContactInformationChangedEventArgs : EventArgs
    {
        public ContactInformationChangedEventArgs(IList<ContactInformationType> a_changed) { ChangedContactInformation = a_changed; }
        public IList<ContactInformationType> ChangedContactInformation { get; }
    }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientStateChangedEventArgs(ClientState a_old, ClientState a_new) { OldState = a_old; NewState = a_new; }
        public ClientState OldState { get; }
        public ClientState NewState { get; }
        public int StatusCode { get; set; }
    }

    public class SignInDelayedEventArgs : EventArgs
    {
        public int EstimatedStartDelay { get; set; }
        public int StatusCode { get; set; }
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        public ConversationManagerEventArgs(Conversation.Conversation a_conversation) { Conversation = a_conversation; }
        public Conversation.Conversation Conversation { get; }
    }

    public class ConversationManager
    {
        private readonly List<Conversation.Conversation> m_conversations = new List<Conversation.Conversation>();

        public IList<Conversation.Conversation> Conversations { get { lock (m_conversations) return m_conversations.ToList(); } }

        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;
        public event EventHandler<ConversationManagerEventArgs> ConversationRemoved;

        /// <summary>A new conversation, as one the user or a caller starts in the client.</summary>
        public Conversation.Conversation AddConversation()
        {
            var conversation = new Conversation.Conversation();
            lock (m_conversations)
                m_conversations.Add(conversation);
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs(conversation));
            return conversation;
        }

        public void RemoveConversation(Conversation.Conversation a_conversation)
        {
            lock (m_conversations)
                m_conversations.Remove(a_conversation);
            a_conversation.State = Conversation.ConversationState.Terminated;
            ConversationRemoved?.Invoke(this, new ConversationManagerEventArgs(a_conversation));
        }
    }

    public class Self
    {
        internal Self(Contact a_contact) { Contact = a_contact; }

        public Contact Contact { get; }

        public IAsyncResult BeginPublishContactInformation(Dictionary<PublishableContactInformationType, object> a_information, AsyncCallback a_callback, object a_state)
        {
            Task publish = Task.Factory.StartNew(s =>
            {
                var changed = new List<ContactInformationType>();
                foreach (var entry in a_information)
                {
                    var type = entry.Key == PublishableContactInformationType.Availability ? ContactInformationType.Availability : ContactInformationType.Activity;
                    Contact.SetContactInformation(type, entry.Value);
                    changed.Add(type);
                }
                Contact.RaiseContactInformationChanged(changed);
            }, a_state);
            publish.ContinueWith(t => a_callback?.Invoke(t));
            return publish;
        }

        public void EndPublishContactInformation(IAsyncResult a_result) => ((Task)a_result).Wait();
    }

    public enum ContactEndpointType { WorkPhone, MobilePhone, HomePhone, OtherPhone, VoiceMail, Uri }

    public class ContactEndpoint
    {
        public ContactEndpoint(ContactEndpointType a_type, string a_displayName, string a_uri)
        {
            Type = a_type;
            DisplayName = a_displayName;
            Uri = a_uri;
        }

        public ContactEndpointType Type { get; }
        public string DisplayName { get; }
        public string Uri { get; }
    }

    public class Contact
    {
        private readonly string m_displayName;
        private readonly List<ContactEndpoint> m_endpoints;
        private readonly Dictionary<ContactInformationType, object> m_information = new Dictionary<ContactInformationType, object>();

        public Contact(string a_uri, string a_displayName, params ContactEndpoint[] a_endpoints)
        {
            Uri = a_uri;
            m_displayName = a_displayName;
            m_endpoints = a_endpoints.ToList();
        }

        public string Uri { get; }

        public event EventHandler<ContactInformationChangedEventArgs> ContactInformationChanged;

        /// <summary>The published activity is read back as ActivityId.</summary>
        public object GetContactInformation(ContactInformationType a_type)
        {
            if (a_type == ContactInformationType.DisplayName)
                return m_displayName;
            if (a_type == ContactInformationType.ContactEndpoints)
                return m_endpoints.Cast<object>().ToList();
            if (a_type == ContactInformationType.ActivityId)
                a_type = ContactInformationType.Activity;
            lock (m_information)
                return m_information.TryGetValue(a_type, out object value) ? value
                    : a_type == ContactInformationType.Availability ? ContactAvailability.None : a_type == ContactInformationType.Activity ? (object)string.Empty : null;
        }

        /// <summary>Sets what the client knows of this contact (company, title, availability, ...).</summary>
        public void SetContactInformation(ContactInformationType a_type, object a_value)
        {
            lock (m_information)
                m_information[a_type] = a_value;
        }

        internal void RaiseContactInformationChanged(IList<ContactInformationType> a_changed)
        {
            ContactInformationChanged?.Invoke(this, new ContactInformationChangedEventArgs(a_changed));
        }

        internal bool Has(string a_uri) => string.Equals(Uri, a_uri, StringComparison.OrdinalIgnoreCase)
            || m_endpoints.Any(e => string.Equals(e.Uri, a_uri, StringComparison.OrdinalIgnoreCase));
    }

    public class SearchResults
    {
        internal SearchResults(IList<Contact> a_contacts) { Contacts = a_contacts; }

        public IList<Contact> Contacts { get; }
    }

    public class ContactManager
    {
        private readonly List<Contact> m_contacts;

        internal ContactManager(IEnumerable<Contact> a_contacts) { m_contacts = a_contacts.ToList(); }

        public Contact GetContactByUri(string a_uri)
        {
            // An unknown uri throws ArgumentException in this stub. The client also returns a
            // Contact for a well-formed uri that is not among the user's contacts.
            return m_contacts.FirstOrDefault(c => string.Equals(c.Uri, a_uri, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown contact: " + a_uri);
        }

        /// <summary>Finds the contacts that have the searched uri (e.g. tel:+4930123) as their own or an endpoint's.</summary>
        public IAsyncResult BeginSearch(string a_searchString, AsyncCallback a_callback, object a_state)
        {
            // This stub matches only an exact uri, ignoring case, against the contact's own uri or
            // an endpoint's uri. The client's search also matches names and partial text.
            Task<SearchResults> search = Task.Factory.StartNew(s => new SearchResults(m_contacts.Where(c => c.Has(a_searchString)).ToList()), a_state);
            search.ContinueWith(t => a_callback?.Invoke(t));
            return search;
        }

        public SearchResults EndSearch(IAsyncResult a_result) => ((Task<SearchResults>)a_result).Result;
    }

    public class LyncClient
    {
        private ClientState m_state;

        public LyncClient(IEnumerable<Contact> a_contacts, Contact a_self = null)
        {
            ContactManager = new ContactManager(a_contacts);
            ConversationManager = new ConversationManager();
            Self = new Self(a_self ?? new Contact("sip:self@localhost", "Self"));
            m_state = ClientState.SignedIn;
        }

        /// <summary>The client that GetClient attaches to; null when none runs.</summary>
        public static LyncClient Running { get; set; }

        public ClientState State
        {
            get => m_state;
            set
            {
                var old = m_state;
                m_state = value;
                StateChanged?.Invoke(this, new ClientStateChangedEventArgs(old, value));
            }
        }

        public ContactManager ContactManager { get; }
        public ConversationManager ConversationManager { get; }
        public Self Self { get; }

        /// <summary>
        /// SignInDelayed is never raised in this stub, and ClientDisconnected comes only from
        /// Disconnect. The client raises SignInDelayed when sign-in has to wait.
        /// </summary>
        public event EventHandler<ClientStateChangedEventArgs> StateChanged;
        public event EventHandler ClientDisconnected;
        public event EventHandler<SignInDelayedEventArgs> SignInDelayed;

        /// <summary>The client quits: GetClient no longer finds it.</summary>
        public void Disconnect()
        {
            if (Running == this)
                Running = null;
            ClientDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public static Extensibility.Automation GetAutomation()
        {
            var client = GetClient(false);
            return client.m_automation ?? (client.m_automation = new Extensibility.Automation(client));
        }

        private Extensibility.Automation m_automation;

        public static LyncClient GetClient(bool a_sideBySide)
        {
            // a_sideBySide is ignored: both values return the same Running client. In the client
            // SDK, true asks for a side-by-side client rather than the one the user runs.
            if (Running == null && File.Exists(Environment.GetEnvironmentVariable("LYNC_STANDIN_CONTACTS") ?? ""))
                Running = new LyncClient(File.ReadAllLines(Environment.GetEnvironmentVariable("LYNC_STANDIN_CONTACTS"))
                    .Select(l => l.Split('|')).Where(f => f.Length >= 2)
                    .Select(f => new Contact(f[0], f[1], f.Skip(2).Select(e => e.Split('='))
                        .Select(e => new ContactEndpoint((ContactEndpointType)Enum.Parse(typeof(ContactEndpointType), e[0]), e[1], "tel:" + e[1].Replace(" ", ""))).ToArray())));
            return Running ?? throw new ClientNotFoundException("No Lync client is running.");
        }
    }
}

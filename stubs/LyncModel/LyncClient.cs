// Stand-in for the Lync client SDK (Microsoft.Lync.Model; the signed-in Lync/Skype for Business client is a host,
// not served). No client runs here: the contacts it knows are data that a caller gives it, either in code
// (LyncClient.Running = new LyncClient(contacts)) or in the file named by the environment variable
// LYNC_STANDIN_CONTACTS, one contact a line: <uri>|<display name>|<ContactEndpointType>=<number>|...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Lync.Model
{
    public enum ClientState { SignedOut, SignedIn }

    public enum ContactInformationType { DisplayName, ContactEndpoints }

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

        public Contact(string a_uri, string a_displayName, params ContactEndpoint[] a_endpoints)
        {
            Uri = a_uri;
            m_displayName = a_displayName;
            m_endpoints = a_endpoints.ToList();
        }

        public string Uri { get; }

        public object GetContactInformation(ContactInformationType a_type)
        {
            if (a_type == ContactInformationType.DisplayName)
                return m_displayName;
            return m_endpoints.Cast<object>().ToList();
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
            return m_contacts.FirstOrDefault(c => string.Equals(c.Uri, a_uri, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown contact: " + a_uri);
        }

        /// <summary>Finds the contacts that have the searched uri (e.g. tel:+4930123) as their own or an endpoint's.</summary>
        public IAsyncResult BeginSearch(string a_searchString, AsyncCallback a_callback, object a_state)
        {
            Task<SearchResults> search = Task.Factory.StartNew(s => new SearchResults(m_contacts.Where(c => c.Has(a_searchString)).ToList()), a_state);
            search.ContinueWith(t => a_callback?.Invoke(t));
            return search;
        }

        public SearchResults EndSearch(IAsyncResult a_result) => ((Task<SearchResults>)a_result).Result;
    }

    public class LyncClient
    {
        public LyncClient(IEnumerable<Contact> a_contacts)
        {
            ContactManager = new ContactManager(a_contacts);
            State = ClientState.SignedIn;
        }

        /// <summary>The client that GetClient attaches to; null when none runs.</summary>
        public static LyncClient Running { get; set; }

        public ClientState State { get; set; }

        public ContactManager ContactManager { get; }

        public static LyncClient GetClient(bool a_sideBySide)
        {
            if (Running == null && File.Exists(Environment.GetEnvironmentVariable("LYNC_STANDIN_CONTACTS") ?? ""))
                Running = new LyncClient(File.ReadAllLines(Environment.GetEnvironmentVariable("LYNC_STANDIN_CONTACTS"))
                    .Select(l => l.Split('|')).Where(f => f.Length >= 2)
                    .Select(f => new Contact(f[0], f[1], f.Skip(2).Select(e => e.Split('='))
                        .Select(e => new ContactEndpoint((ContactEndpointType)Enum.Parse(typeof(ContactEndpointType), e[0]), e[1], "tel:" + e[1].Replace(" ", ""))).ToArray())));
            return Running ?? throw new InvalidOperationException("No Lync client is running.");
        }
    }
}

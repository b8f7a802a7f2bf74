/*
 * Keeps a list of contacts to alert on, and shows a toast when one of them comes online. Entries
 * come from AddContactsAlertWhenAvailable or, once, from the InfoWhenAvailable list in the roaming
 * configuration. Watch enables presence monitoring on an entry's contact, adds it to m_observer
 * and checks it at once, but only while Initialize has marked the manager as connected. A presence
 * change reaches CheckAvailable, which drops the entry, adds a toast and writes the remaining
 * entries back. Stored entries whose contact is not yet resolved are searched in
 * LoadSavedContacsWhenAvailable and watched once found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// "Tell me when available": keeps the watched contacts (stored in the roaming configuration,
    /// InfoWhenAvailable), watches their presence while connected and shows a toast once a
    /// contact becomes available; the contact is then no longer watched.
    /// </summary>
    internal class XPInfoWhenAvailableToastManager : IATSmartDisposable
    {
        private readonly XPComponentContacts m_component;
        private readonly XPhoneClient m_root;
        /// <summary>
        /// Entries for all contacts being watched or waiting for a search; a thread-safe list,
        /// since loading runs on pool threads.
        /// </summary>
        private readonly ATThreadSafeList<XPInfoWhenAvailableData> m_entries = new ATThreadSafeList<XPInfoWhenAvailableData>();
        /// <summary>
        /// Pending toasts, exposed read-only through Toasts; a toast stays here until RemoveToast
        /// is called.
        /// </summary>
        private readonly ATObservableCollection<XPInfoWhenAvailableToast> m_toasts = new ATObservableCollection<XPInfoWhenAvailableToast>(true);
        /// <summary>
        /// Holds its sources strongly, so a watched contact stays referenced until it is removed as
        /// a source.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
        /// <summary>
        /// Watch does nothing while this is false.
        /// </summary>
        private bool m_connected;
        /// <summary>
        /// Set by the first load; until then saving is skipped so stored entries not yet read are
        /// not overwritten.
        /// </summary>
        private bool m_loaded;

        internal XPInfoWhenAvailableToastManager(XPComponentContacts a_component, XPhoneClient a_root)
        {
            m_component = a_component ?? throw new ArgumentNullException(nameof(a_component));
            m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            Toasts = new ATReadOnlyObservableCollection<XPInfoWhenAvailableToast>(m_toasts, true);
            // Every presence change of a watched contact is checked for availability.
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusProperty, (s, c) => CheckAvailable(s));
        }

        internal ATReadOnlyObservableCollection<XPInfoWhenAvailableToast> Toasts { get; }

        internal bool ContainsContactToAlertWhenAvailable(XPContact a_contact)
        {
            return a_contact != null && Find(a_contact) != null;
        }

        internal void AddContactsAlertWhenAvailable(XPContact a_contact)
        {
            // Duplicates are ignored; a contact counts as present when it is the same object or
            // has an equal URI.
            if (a_contact == null || ContainsContactToAlertWhenAvailable(a_contact))
                return;
            // Also records the contact's adapter DN, or null when it has no adapter reference.
            var entry = new XPInfoWhenAvailableData(a_contact, a_contact.BaseContact.AdapterRef?.AdapterDN);
            m_entries.Add(entry);
            // While disconnected the entry is kept but not watched until Initialize(true).
            Watch(entry);
            SaveInfoWhenAvailableSettings();
        }

        internal void RemoveContactsAlertWhenAvailable(XPContact a_contact)
        {
            var entry = Find(a_contact);
            if (entry == null)
                return;
            Remove(entry);
            SaveInfoWhenAvailableSettings();
        }

        internal void RemoveToast(XPInfoWhenAvailableToast a_toast)
        {
            m_toasts.Remove(a_toast);
        }

        /// <summary>Presence is watched only while connected to the server.</summary>
        internal void Initialize(bool a_connected)
        {
            m_connected = a_connected;
            // Iterates a copy, since the list can change on other threads while looping.
            foreach (var entry in m_entries.ToList())
            {
                // On connect each entry is watched again and checked at once; on disconnect its
                // contact is only removed from the observer.
                if (a_connected)
                    Watch(entry);
                else if (entry.Contact != null)
                    m_observer.RemoveSource(entry.Contact);
            }
        }

        /// <summary>Reads the stored entries (once) and searches the contacts not found yet.</summary>
        internal async Task LoadSavedContacsWhenAvailable()
        {
            // The stored list is read only on the first call; later calls only search again for
            // unresolved entries.
            if (!m_loaded)
            {
                m_loaded = true;
                var stored = m_root.GetComponent<XPComponentConfiguration>()?.AppDataRoaming?.InfoWhenAvailable;
                stored?.ForEach(d => m_entries.Add(new XPInfoWhenAvailableData(d)));
            }
            foreach (var entry in m_entries.ToList())
            {
                // Only entries whose search reports Found are watched; others keep waiting for a
                // later call.
                if (await entry.TrySearchContactAsync(m_component).ContinueWithThreadPool(false) == XPInfoWhenAvailableData.SearchContact.Found)
                    Watch(entry);
            }
        }

        /// <summary>Stores the entries; one whose contact is not found yet keeps its stored name.</summary>
        internal void SaveInfoWhenAvailableSettings()
        {
            try
            {
                var section = m_root.GetComponent<XPComponentConfiguration>()?.AppDataRoaming;
                // Skipped until the stored entries have been loaded, for the reason given on
                // m_loaded.
                if (section == null || !m_loaded)
                    return;
                var snapshot = section.GetSnapshot();
                snapshot.InfoWhenAvailable = m_entries.Select(e => e.GetConfigData()).ToList();
                // The commit is started and not awaited; only exceptions raised before it are
                // logged.
                snapshot.CommitChangesAsync(true).Forget();
            }
            catch (Exception e)
            {
                XPLog.Contacts.ERROR(e);
            }
        }

        private XPInfoWhenAvailableData Find(XPContact a_contact)
        {
            // Entries without a resolved contact never match.
            return m_entries.FirstOrDefault(e => e.Contact != null && (ReferenceEquals(e.Contact, a_contact) || e.Contact.UriEquals(a_contact)));
        }

        private void Watch(XPInfoWhenAvailableData a_entry)
        {
            var contact = a_entry.Contact;
            // Needs a resolved contact and a connection.
            if (contact == null || !m_connected)
                return;
            contact.EnableMonitor(true, "InfoWhenAvailable");
            m_observer.AddSource(contact);
            // Checked right away, so a contact already online gets its toast without waiting for a
            // change.
            CheckAvailable(contact);
        }

        private void Remove(XPInfoWhenAvailableData a_entry)
        {
            m_entries.Remove(a_entry);
            if (a_entry.Contact != null)
            {
                m_observer.RemoveSource(a_entry.Contact);
                a_entry.Contact.EnableMonitor(false, "InfoWhenAvailable");
            }
        }

        /// <summary>A watched contact that is online gets its toast and is no longer watched.</summary>
        private void CheckAvailable(XPContact a_contact)
        {
            // Any status other than the Online icon, or a missing status, leaves the contact
            // watched.
            if (a_contact?.PresenceStatus?.Icon != AUPStatusIcon.Online)
                return;
            var entry = Find(a_contact);
            if (entry == null)
                return;
            // The entry is removed before the toast is added, so each watch yields at most one
            // toast.
            Remove(entry);
            m_toasts.Add(new XPInfoWhenAvailableToast(this, a_contact, m_root));
            SaveInfoWhenAvailableSettings();
        }

        public void SmartDispose()
        {
            // Stops observing first, so no presence change can reach CheckAvailable while entries
            // are being disposed.
            m_observer.SafeDispose();
            m_entries.ToList().ForEach(e => e.SmartDispose());
            m_entries.Clear();
        }
    }
}

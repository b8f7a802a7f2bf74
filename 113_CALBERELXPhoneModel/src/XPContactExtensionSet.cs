using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Represents a set of contact extensions with additional monitor support.
    /// </summary>
    public sealed class XPContactExtensionSet : IDisposable
    {
        #region UpdateMonitor

        /// <summary>
        /// Describes when and how monitors shall be updated.
        /// </summary>
        public enum UpdateMonitor
        {
            /// <summary>
            /// Monitors are not updated.
            /// </summary>
            Disabled,

            /// <summary>
            /// Monitors are updated only when really required.
            /// This is also the default.
            /// </summary>
            Optimized,

            /// <summary>
            /// Monitors are always updated.
            /// </summary>
            Enabled
        }

        #endregion


        /// <summary>
        /// Gets the used base <see cref="ContactExtensionSet"/> instance.
        /// </summary>
        public ContactExtensionSet BaseContactSet { get { return m_contactSet; } }

        /// <summary>
        /// Gets a value whether a monitor gets enabled automatically on insert
        /// and removed automatically on delete.
        /// </summary>
        public bool AutoMonitor { get; private set; }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of XPContactExtensionSet.
        /// </summary>
        /// <param name="a_contactSet">The associated contact set.</param>
        /// <param name="a_autoMonitor">
        /// Indicates whether a XPContact gets monitored when inserting and unmonitored
        /// when deleting, by default set to false.
        /// </param>
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        internal XPContactExtensionSet(ContactExtensionSet a_contactSet, bool a_autoMonitor = false)
        {
            // A null set is rejected outright.
            if (a_contactSet == null)
            {
                throw new ArgumentNullException("a_contactSet");
            }
            // The set must start empty, because m_contacts and m_contactSet are kept in step from
            // here on. Entries that were already present would not be tracked in m_contacts.
            if (a_contactSet.Count > 0)
            {
                throw new ArgumentException("a_contactSet is not empty");
            }

            m_contactSet = a_contactSet;
            AutoMonitor = a_autoMonitor;

            // The key is built from this instance's hash code. EnableMonitor calls from this set
            // are made under it.
            MonitorKey = $"XPContactExtensionSet|{GetHashCode()}";

            // When a tracked XPContact gets a new BaseContact, the base set is updated to match.
            // The old base contact is removed only if no other tracked contact still refers to it.
            m_observer.RegisterHandler(XPContact.BaseContactProperty,
                new Action<XPContact, System.ComponentModel.PropertyChangedEventArgs>((s, c) =>
                {
                    // Lets check whether the BaseContact was set
                    var baseContactChange = c.OfType<VDCContact>();
                    if (baseContactChange != null)
                    {
                        // Remove the old base contact only if no other contact still uses it
                        if (!m_contacts.Any((XPContact x) => x.BaseContact == baseContactChange.OldValue))
                        {
                            m_contactSet.RemoveContact(baseContactChange.OldValue);
                        }

                        // Add new contact to set
                        m_contactSet.AddContact(baseContactChange.NewValue);
                    }
                }));
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Adds the contacts to this contact extension set.
        /// </summary>
        /// <param name="a_contacts">The contacts to add.</param>
        /// <param name="a_updateMonitor">Describes when a monitor shall be updated.</param>
        /// <returns>Amount of contacts that were really added.</returns>
        public int AddContacts(IEnumerable<XPContact> a_contacts, 
            UpdateMonitor a_updateMonitor = UpdateMonitor.Optimized)
        {
            if (a_contacts == null)
            {
                return 0;
            }

            int ret = 0;
            // Counts only contacts for which AddContact returned true. For example, [a, null]
            // yields at most 1, because null returns false.
            a_contacts.ForEach(c =>
            {
                if (AddContact(c, a_updateMonitor))
                {
                    ++ret;
                }
            });

            return ret;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Adds a contact to this contact extension set.
        /// </summary>
        /// <param name="a_contact">The contact to add.</param>
        /// <param name="a_updateMonitor">Describes when a monitor shall be updated.</param>
        /// <returns><em>true</em> when the contact was added, otherwise <em>false</em>.</returns>
        public bool AddContact(XPContact a_contact,
            UpdateMonitor a_updateMonitor = UpdateMonitor.Optimized)
        {
            if (a_contact == null)
            {
                return false;
            }
            // If the observer does not take the contact, the method returns false and the list,
            // the set and the monitors stay unchanged.
            if (!m_observer.TryAddSource(a_contact))
            {
                return false;
            }
            // The monitor is enabled only when the contact newly entered m_contacts and
            // AutoMonitor is on.
            if (m_contacts.TryAdd(a_contact) && AutoMonitor)
            {
                a_contact.EnableMonitor(true, MonitorKey);
            }

            // Several XPContacts may share one base contact, so it is added here each time one of
            // them is added.
            m_contactSet.AddContact(a_contact.BaseContact);

            if (a_updateMonitor != UpdateMonitor.Disabled)
            {
                // Optimized passes true and Enabled passes false. Disabled skips the update.
                a_contact.UpdateMonitor(a_updateMonitor == UpdateMonitor.Optimized);
            }
            return true;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Removes the contacts from this contact extension set.
        /// </summary>
        /// <param name="a_contacts">The contacts to remove.</param>
        /// <returns>Amount of contacts that were really removed.</returns>
        public int RemoveContacts(IEnumerable<XPContact> a_contacts)
        {
            if (a_contacts == null)
            {
                return 0;
            }

            int ret = 0;
            // Counts only contacts that RemoveContact reports as removed.
            a_contacts.ForEach(c =>
            {
                if (RemoveContact(c))
                {
                    ++ret;
                }
            });

            return ret;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Removes a contact from this contact extension set.
        /// </summary>
        /// <param name="a_contact">The contact to remove.</param>
        /// <returns><em>true</em> when the contact existed and was removed, otherwise <em>false</em>.</returns>
        public bool RemoveContact(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return false;
            }
            // A contact the observer does not remove is left alone and returns false.
            if (!m_observer.RemoveSource(a_contact))
            {
                return false;
            }
            // The monitor is disabled only when the contact really left the list and AutoMonitor
            // is on, mirroring AddContact.
            if (m_contacts.TryRemove(x => x == a_contact) != null && AutoMonitor)
            {
                a_contact.EnableMonitor(false, MonitorKey);
            }

            // The base contact stays in the set while any remaining contact still shares it.
            if (!m_contacts.Any(x => x.BaseContact == a_contact.BaseContact) /* otherwise a concurrent add */)
            {
                m_contactSet.RemoveContact(a_contact.BaseContact);
            }
            return true;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Checks whether this contact extension set contains a contact.
        /// </summary>
        /// <param name="a_contact">The contact to check.</param>
        /// <returns><em>true</em> when the contact exists in this contact extension set, otherwise <em>false</em>.</returns>
        public bool Contains(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return false;
            }

            return m_contacts.Contains(a_contact);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Removes all contacts from this contact extension set.
        /// </summary>
        public void Clear()
        {
            // The observer is cleared first, so a BaseContact change can no longer re-add entries
            // to the set being cleared.
            m_observer.ClearSource();
            m_contactSet.Clear();

            if (AutoMonitor)
            {
                // With AutoMonitor, every contact taken out gets its monitor disabled under this
                // set's key.
                m_contacts.Swap(null).ForEach(c => c.EnableMonitor(false, MonitorKey));
            }
            else
            {
                m_contacts.Clear();
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Replaces the contacts in this contact extension set with the given contacts.
        /// </summary>
        /// <param name="a_contacts">The contacts to add to this contact extension set.</param>
        /// <param name="a_updateMonitor">Describes when a monitor shall be updated.</param>
        public void Swap(IEnumerable<XPContact> a_contacts,
            UpdateMonitor a_updateMonitor = UpdateMonitor.Optimized)
        {
            if (a_contacts == null)
            {
                Clear();
                return;
            }

            // New contacts are added first and only the rest are removed afterwards. Contacts
            // present in both keep their entry and monitor throughout.
            var alreadyContained = new HashSet<XPContact>();
            foreach (var contact in a_contacts)
            {
                AddContact(contact, a_updateMonitor);
                alreadyContained.Add(contact);
            }

            // ToList takes a snapshot, because RemoveContact changes m_contacts during the loop.
            foreach (var contact in m_contacts.ToList())
            {
                if (!alreadyContained.Contains(contact))
                {
                    RemoveContact(contact);
                }
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Releases the observer, the contact set and the monitored contacts.
        /// </summary>
        public void Dispose()
        {
            // The flag makes a second Dispose call do nothing.
            if (!m_disposed)
            {
                m_disposed = true;

                // --------------------------
                // Cleanup
                // --------------------------
                m_observer.SafeDispose();
                m_contactSet.SafeDispose();

                // --------------------------
                // Release contacts
                // --------------------------
                if (AutoMonitor)
                {
                    // Same release as Clear, so monitors enabled by this set are switched off.
                    m_contacts.Swap(null).ForEach(c => c.EnableMonitor(false, MonitorKey));
                }
                else
                {
                    m_contacts.Clear();
                }
            }
        }

        //--------------------------------------------------------------------------------
        private readonly ContactExtensionSet m_contactSet;
        /// <summary>
        /// Sources are held by weak reference, so observing a contact does not keep it alive.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(
            ATPropertyObserver.SourceReference.Weak);
        private readonly ATThreadSafeList<XPContact> m_contacts = new();
        private readonly string MonitorKey;
        private bool m_disposed;
    }
}

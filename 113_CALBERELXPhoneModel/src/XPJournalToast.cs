/*
 * Wraps one journal entry as a toast whose partner contact can be replaced by a copy looked up in
 * the contacts component. RefreshPartnerContact starts that lookup on the thread pool, and the
 * result goes into m_partnerContact, which the PartnerContact getter prefers over the entry's own
 * contact. SmartDispose and the lookup's finally block share the m_smartDisposed flag, so a
 * contact loaded after disposal is still disposed. SetToRead and Remove pass the toast on to the
 * journal component.
 */
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;


namespace CALBEREL.XPhone.Model
{
    public class XPJournalToast : ATPropertyChangedBase, IATSmartDisposable
    {
        public static readonly ATPropertyInfo PartnerContactProperty = ATPropertyInfo.Create<XPJournalToast>(a_prop => a_prop.PartnerContact);
        /// <summary>
        /// Holds the contact from a finished lookup; while it is null, the getter falls back to the
        /// journal entry's contact.
        /// </summary>
        private XPContact m_partnerContact;
        private bool m_smartDisposed;
        readonly XPhoneClient m_root;

        public XPJournalToast(XPhoneClient a_root, XPJournalEntry a_journalEntry)
        {
            JournalEntry = a_journalEntry;
            m_root = a_root;
        }

        [ATSupportPropertyChanged]
        public XPContact PartnerContact
        {
            get => m_partnerContact ?? JournalEntry.PartnerContact;
            set
            {
                // The old value is read through the getter, so if no contact was loaded yet, the
                // reported old value is the journal entry's contact.
                var old = PartnerContact;
                m_partnerContact = value;
                RaisePropertyChanged(PartnerContactProperty, old, value);
            }
        }

        public XPJournalEntry JournalEntry { get; }

        public void RefreshPartnerContact()
        {
            try
            {
                // The task is not awaited, so this catch only sees a failure to start it; errors
                // inside the lookup are traced in LoadContactAsync.
                Task.Run(LoadContactAsync);
            }
            catch (Exception ex)
            {
                XPLog.Journal.ERROR(ex);
            }
        }

        async Task LoadContactAsync()
        {
            // Stays null when there is no URI or the search finds nothing; assigning null then
            // clears the loaded contact, so PartnerContact falls back to the entry's contact.
            XPContact contact = null;

            try
            {
                var uri = GetContactUri();
                if (uri != null)
                {
                    var loadedContact = await m_root.GetComponentThrow<XPComponentContacts>()
                                                    .SearchFirstAsync(uri)
                                                    .ContinueWithThreadPool();
                    if (loadedContact != null)
                    {
                        contact = loadedContact;
                    }
                }

                PartnerContact = contact;
            }
            catch (Exception ex)
            {
                XPLog.Journal.TRACE(ex);
            }
            finally
            {
                // SmartDispose may have run while the search was pending, so a contact assigned
                // after it is disposed here.
                if (m_smartDisposed)
                {
                    m_partnerContact?.SmartDispose();
                }
            }
        }

        ATUri GetContactUri()
        {
            // With no partner contact on the entry there is nothing to search for; otherwise the
            // base contact's distinguished name becomes a VDir URI.
            return JournalEntry.PartnerContact == null
                       ? null
                       : new ATUri(JournalEntry.PartnerContact.BaseContact.OriginalDistinguishedName, ATUri.UriKind.VDir);
        }

        public void SmartDispose()
        {
            try
            {
                // The flag is set before disposing, so a lookup that finishes later disposes its
                // own result as well.
                m_smartDisposed = true;
                m_partnerContact?.SmartDispose();
            }
            catch (Exception ex)
            {
                XPLog.Journal.ERROR(ex);
            }
        }

        public async Task SetToRead()
        {
            try
            {
                var componentJournal = m_root.GetComponentThrow<XPComponentJournal>();
                if (componentJournal != null)
                {
                    // Marks this toast's entry as read; a failure is logged and not rethrown.
                    await componentJournal.SetEntriesReadStateAsync(JournalEntry, true)
                                          .ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                XPLog.Journal.ERROR(ex);
            }
        }

        public void Remove()
        {
            m_root.GetComponentThrow<XPComponentJournal>().RemoveToast(this);
        }
    }
}

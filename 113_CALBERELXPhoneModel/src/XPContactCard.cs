using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Model of a contact card: the contact shown (first the contact the card was opened with,
    /// then the complete contact searched by its uri), the journal entry it was opened from, the
    /// editor while the contact is edited, and the selection of an alternative contact.
    /// </summary>
    public class XPContactCard : ATPropertyChangedBase, IDisposable
    {
        public static readonly ATPropertyInfo ContactProperty = ATPropertyInfo.Create<XPContactCard>(c => c.Contact);
        public static readonly ATPropertyInfo ContactHeaderDisplayNameProperty = ATPropertyInfo.Create<XPContactCard>(c => c.ContactHeaderDisplayName);
        public static readonly ATPropertyInfo ContactIsLoadingProperty = ATPropertyInfo.Create<XPContactCard>(c => c.ContactIsLoading);
        public static readonly ATPropertyInfo IsInEditModeProperty = ATPropertyInfo.Create<XPContactCard>(c => c.IsInEditMode);
        public static readonly ATPropertyInfo IsPinnedProperty = ATPropertyInfo.Create<XPContactCard>(c => c.IsPinned);
        public static readonly ATPropertyInfo ContactEditorProperty = ATPropertyInfo.Create<XPContactCard>(c => c.ContactEditor);
        public static readonly ATPropertyInfo IsAlternativeContactSelectionAllowedProperty = ATPropertyInfo.Create<XPContactCard>(c => c.IsAlternativeContactSelectionAllowed);

        private readonly XPComponentContacts m_component;
        private readonly XPContactCardInitData m_initData;
        private bool m_disposed;
        private readonly ATObservableCollection<XPContact> m_alternativeContacts = new ATObservableCollection<XPContact>();

        internal XPContactCard(XPComponentContacts a_component, XPContactCardInitData a_initData, bool a_loadData = true)
        {
            m_component = a_component ?? throw new ArgumentNullException(nameof(a_component));
            m_initData = a_initData ?? throw new ArgumentNullException(nameof(a_initData));
            Flags = a_initData.Flags;
            JournalEntry = a_initData.JournalEntry;
            JournalEntriesHistory = a_initData.JournalEntriesHistory;
            FederationContactRequest = a_initData.FederationContactRequest;
            Contact = a_initData.OfflineContact;
            m_initData.CardReinit += InitData_CardReinit;
            AlternativeContacts = new ATReadOnlyObservableCollection<XPContact>(m_alternativeContacts);
            LoadAlternativeContactsCommand = new ATCommand(default(ATCommandId), a_cd => LoadAlternativeContactsAsync(), a_cd => IsAlternativeContactSelectionAllowed);

            if ((Flags & XPContactCardFlags.EditModeOnly) != 0 && Contact != null)
                StartEdit();
            else if (a_loadData)
                LoadAndDisplayInitContactInBackground().Forget();
        }

        public XPContactCardFlags Flags { get; }

        public XPJournalEntry JournalEntry { get; }

        public IReadOnlyList<XPJournalEntry> JournalEntriesHistory { get; }

        public XPFederationContactRequest FederationContactRequest { get; }

        /// <summary>The contact the card was opened with.</summary>
        public XPContact OfflineContact => m_initData.OfflineContact;

        [ATSupportPropertyChanged(true)]
        public XPContact Contact
        {
            get => AutoGet<XPContact>();
            private set
            {
                if (AutoSet(value))
                {
                    RaisePropertyChanged<object>(ContactHeaderDisplayNameProperty);
                    RaisePropertyChanged<object>(ContactDetailsProperty);
                }
            }
        }

        public string ContactHeaderDisplayName => Contact?.DisplayName;

        public static readonly ATPropertyInfo ContactDetailsProperty = ATPropertyInfo.Create<XPContactCard>(c => c.ContactDetails);

        /// <summary>The detail lines of the contact shown on the card's contact tab.</summary>
        public IReadOnlyList<XPContactCardContactDetailItem> ContactDetails => new XPContactCardDetailBuilder(m_component.Root, System.Threading.SynchronizationContext.Current).GetContactDetailsList(Contact);

        [ATSupportPropertyChanged(true)]
        public bool ContactIsLoading { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool IsPinned { get => AutoGet(false); set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public XPContactEditor ContactEditor { get => AutoGet<XPContactEditor>(); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool IsInEditMode => ContactEditor != null;

        /// <summary>What the card shows (its journal entry, else its contact); a second card for the same content replaces the first.</summary>
        public string ContentId => JournalEntry?.BaseEntry != null ? JournalEntry.BaseEntry.Guid.ToString() : Contact?.Uri.ToString();

        /// <summary>Only the own contact card lets the user change the picture.</summary>
        public bool CanEditPicture => Contact?.IsSelf == true;

        public bool ShowVoiceMailPlayer => (Flags & XPContactCardFlags.ShowVoiceMailPlayer) != 0;

        /// <summary>Window size of the card; 0 while none is stored, the view then takes its default.</summary>
        public int WindowWidth { get; set; }

        public int WindowHeight { get; set; }

        /// <summary>A card opened from a journal entry shows its details; a missed call shows the missed-call details.</summary>
        public bool AreCallDetailsAvailable => JournalEntry != null && !AreMissedCallDetailsAvailable;

        public bool AreMissedCallDetailsAvailable => JournalEntry != null && XPJournalFilterHelper.IsMissedCall(JournalEntry);

        /// <summary>Another contact can be chosen while the card searches alternatives for a uri.</summary>
        public bool IsAlternativeContactSelectionAllowed => m_initData.SearchAlternativeContactsBaseUri != null && m_initData.SelectedContactChanged != null;

        /// <summary>The contacts the alternative-contacts uri stands for, filled by LoadAlternativeContactsAsync.</summary>
        public ATReadOnlyObservableCollection<XPContact> AlternativeContacts { get; }

        public ATCommand LoadAlternativeContactsCommand { get; }

        /// <summary>Whether the dashboard searches made for this card are logged; set from the client's setting when the card opens.</summary>
        public bool IsDashboardLoggingEnabled { get; private set; }

        public void SetDashboardLoggingEnabled(bool a_enabled) => IsDashboardLoggingEnabled = a_enabled;

        /// <summary>Switching it on searches the alternative contacts at once (cards opened with
        /// DisableAutoSearchAlternativeContacts start with it off).</summary>
        [ATSupportPropertyChanged(true)]
        public bool AutoSearchAlternativeContacts
        {
            get => AutoGet((Flags & XPContactCardFlags.DisableAutoSearchAlternativeContacts) == 0 && m_initData.SearchAlternativeContactsBaseUri != null);
            set
            {
                if (AutoSet(value) && value)
                    LoadAlternativeContactsAsync().Forget();
            }
        }

        /// <summary>Lists the contacts for the alternative-contacts uri: through the card's external search
        /// where it was given one, else through a contact search.</summary>
        public async Task LoadAlternativeContactsAsync()
        {
            var uri = m_initData.SearchAlternativeContactsBaseUri;
            if (ATUri.IsUriNullOrEmpty(uri))
                return;
            var found = new List<XPContact>();
            if (m_initData.ExternalContactSearch != null)
            {
                foreach (var result in await m_initData.ExternalContactSearch((uri, m_initData.ContactBaseUri)).ContinueWithThreadPool())
                    found.Add(m_component.CreateContact(result.contact));
            }
            else
            {
                using (var search = m_component.CreateSearch(a_reason: "XPContactCard"))
                {
                    await search.SearchAsync(uri).ContinueWithThreadPool();
                    found.AddRange(search.Contacts);
                }
            }
            m_alternativeContacts.Clear();
            m_alternativeContacts.AddRange(found);
        }

        /// <summary>Searches the complete contact for the contact the card was opened with.</summary>
        public async Task LoadAndDisplayInitContactInBackground()
        {
            var uri = m_initData.ContactBaseUri ?? OfflineContact?.Uri;
            if (ATUri.IsUriNullOrEmpty(uri))
                return;
            ContactIsLoading = true;
            try
            {
                var contact = await m_component.SearchFirstAsync(uri, null, XPContactExtensions.Default, null, null, null, "XPContactCard").ContinueWithThreadPool(false);
                if (contact != null && !m_disposed)
                    Contact = contact;
            }
            catch (Exception e)
            {
                XPLog.Contacts.WARNING(e);
            }
            finally
            {
                ContactIsLoading = false;
            }
        }

        /// <summary>Shows a_contact and hands the choice to whoever opened the card.</summary>
        public void SelectContact(XPContact a_contact)
        {
            if (!IsAlternativeContactSelectionAllowed)
                return;
            Contact = a_contact;
            m_initData.SelectedContactChanged?.Invoke(m_initData, a_contact);
        }

        /// <summary>Opens the editor for the contact shown.</summary>
        public void StartEdit()
        {
            if (ContactEditor != null || Contact == null || (Flags & XPContactCardFlags.EditModeDisabled) != 0)
                return;
            var editor = new XPContactEditor(Contact, m_initData.ReadOnlyFields);
            editor.EditModeLeft += Editor_EditModeLeft;
            ContactEditor = editor;
            RaisePropertyChanged<object>(IsInEditModeProperty);
        }

        private void Editor_EditModeLeft(object a_sender, XPContactCardContactEditorLeftEventArgs a_args)
        {
            if (a_sender is XPContactEditor editor)
                editor.EditModeLeft -= Editor_EditModeLeft;
            ContactEditor = null;
            RaisePropertyChanged<object>(IsInEditModeProperty);
            if (a_args?.NewOrModifiedContact != null)
                Contact = a_args.NewOrModifiedContact;
        }

        /// <summary>The card follows its source (e.g. a member whose contact changed).</summary>
        private void InitData_CardReinit(object a_sender, EventArgs a_args)
        {
            var reinit = m_initData.GetReinitData?.Invoke(m_initData);
            if (reinit == null)
                return;
            m_initData.OfflineContact = reinit.Value.Item1;
            m_initData.ContactBaseUri = reinit.Value.Item2;
            m_initData.SearchAlternativeContactsBaseUri = reinit.Value.Item3;
            Contact = reinit.Value.Item1;
            RaisePropertyChanged<object>(IsAlternativeContactSelectionAllowedProperty);
            LoadAndDisplayInitContactInBackground().Forget();
        }

        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            m_initData.CardReinit -= InitData_CardReinit;
            m_initData.SafeDispose();
        }
    }
}

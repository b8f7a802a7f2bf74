/*
 * Wraps the server contact list (CLSContactList) and mirrors its contacts as XPContact objects
 * keyed by id, by uri and by group membership. InitAsync starts the server list online or offline,
 * creates or reuses the team list, marks the list started and runs a forced first refresh. After
 * that, cache-change events and RefreshSelfQueues trigger refreshes only while started.
 * DisableRefresh/EnableRefresh defer those refreshes, and a semaphore serializes them. Stop saves
 * the list locally, disposes the contacts and resets the published collections. The group, contact
 * and relationship methods forward to CLSContactList.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The user's contact list of the model. It wraps the contact list of the server
    /// (<see cref="CLSContactList"/>), which is also handed to the contact search as directory
    /// factory, keeps its contacts as <see cref="XPContact"/>s, saves the list to the local cache
    /// section and feeds the team list.
    /// </summary>
    public sealed class XPContactList : ATPropertyChangedBase
    {
        /// <summary>Id of the group that holds the call center queues of the user.</summary>
        public static readonly Guid SelfQueuesGuid = new Guid("5E1F0A3C-7D2B-4C8E-9A61-3B2D4F6E8C10");

        /// <summary>
        /// Property descriptors of the three notifying properties below; they are used to raise
        /// change notifications for HasLoaded, ContactLookup and Contacts.
        /// </summary>
        public static readonly ATPropertyInfo HasLoadedProperty = ATPropertyInfo.Create<XPContactList>(c => c.HasLoaded);
        public static readonly ATPropertyInfo ContactLookupProperty = ATPropertyInfo.Create<XPContactList>(c => c.ContactLookup);
        public static readonly ATPropertyInfo ContactsProperty = ATPropertyInfo.Create<XPContactList>(c => c.Contacts);

        /// <summary>
        /// Shared empty defaults for ContactLookup and Contacts; Stop also resets to them, so
        /// readers get an empty collection rather than null before the first load and after a stop.
        /// </summary>
        private static readonly IReadOnlyDictionary<ATUri, XPContact> m_emptyLookup = new Dictionary<ATUri, XPContact>();
        private static readonly IReadOnlyList<Tuple<CLSGroup, XPContact>> m_emptyContacts = new List<Tuple<CLSGroup, XPContact>>().AsReadOnly();

        private readonly XPhoneClient m_root;
        /// <summary>
        /// Count of one, so only one refresh body runs at a time; a second refresh waits at
        /// WaitAsync until the first releases in its finally block.
        /// </summary>
        private readonly SemaphoreSlim m_refreshLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced as a whole by every refresh and by Stop rather than edited in place; a refresh
        /// reads the previous dictionary to reuse its XPContacts.
        /// </summary>
        private Dictionary<Guid, XPContact> m_contactsById = new Dictionary<Guid, XPContact>();
        /// <summary>
        /// Nesting counter of DisableRefresh calls; while it is above zero, non-forced refreshes
        /// are only recorded in m_refreshPending.
        /// </summary>
        private int m_refreshDisabled;
        /// <summary>
        /// Set by a deferred refresh so that the EnableRefresh call that brings the counter back to
        /// zero runs it.
        /// </summary>
        private bool m_refreshPending;
        private bool m_firstRefreshDone;
        /// <summary>
        /// Gates the event-driven refreshes (cache changes, own queues); true between the end of
        /// InitAsync's setup and Stop.
        /// </summary>
        private bool m_started;

        internal XPContactList(XPhoneClient a_root)
        {
            m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            ContactList = new CLSContactList();
            // Subscribed for the lifetime of the object; the handler ignores events until
            // InitAsync has set m_started.
            ContactList.CacheChanged += ContactList_CacheChanged;
        }

        #region Properties
        /// <summary>The contact list of the server.</summary>
        public CLSContactList ContactList { get; }

        /// <summary>The team panel lists built from the contact list groups; null until started.</summary>
        public XPTeamList TeamList { get; private set; }

        /// <summary>True once the contacts of the list were read (from the cache or the server).</summary>
        [ATSupportPropertyChanged(true)]
        public bool HasLoaded { get => AutoGet(false); private set => AutoSet(value); }

        /// <summary>The contacts of the list by their uri (user or xmpp uri).</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyDictionary<ATUri, XPContact> ContactLookup { get => AutoGet(m_emptyLookup); private set => AutoSet(value); }

        /// <summary>Every contact with each group it belongs to.</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<Tuple<CLSGroup, XPContact>> Contacts { get => AutoGet(m_emptyContacts); private set => AutoSet(value); }

        public bool IsServerConnected => ContactList.IsServerConnected;

        public ATClientVersionInfo ClientVersion => ContactList.ClientVersion;

        /// <summary>Names of the well known groups in lower case; a user group may not take them.</summary>
        public IReadOnlyCollection<string> WellKnownGroupNamesLower =>
            ContactList.Groups.Where(g => g.Features.HasFlag(CLSGroup.Feature.IsFavourites) || g.Features.HasFlag(CLSGroup.Feature.IsDefault))
                .Select(g => (g.Name ?? string.Empty).ToLower()).ToList();
        #endregion

        #region Start / Stop
        /// <summary>
        /// Starts the contact list with the user settings of the configuration: offline with the
        /// local cache when the client uses local storage, online otherwise.
        /// </summary>
        internal async Task InitAsync()
        {
            // The configuration component is required (GetComponentThrow); telephony is optional
            // and may be null.
            var config = m_root.GetComponentThrow<XPComponentConfiguration>();
            var telephony = m_root.GetComponent<XPComponentTelephony>();
            // Without telephony no wrapper exists, and the number-hash callback below returns null
            // for every number.
            var cno = telephony != null ? new CnoServiceWrapper(telephony) : null;
            // Online when a server component is present, otherwise offline.
            var initFlags = m_root.HasComponent(XPComponentType.Server) ? CLSContactList.InitFlag.Online : CLSContactList.InitFlag.Offline;

            // The number callback pairs the wrapper's hash of the number with the hash of the
            // default dial parameter's text; with no default dial parameter it hashes the empty
            // string.
            await ContactList.InitAsync(m_root.Unity, config.UserSettings,
                a_number => cno == null ? null : Tuple.Create(cno.DisplayToHashCode(a_number), (long)(telephony.GetDefaultDialParam()?.ToString() ?? string.Empty).GetHashCode()),
                a_contact => a_contact.GetDisplayName(),
                initFlags).ContinueWithThreadPool(false);

            // The team list survives Stop and is reused on the next start, but Init runs on every
            // start.
            if (TeamList == null)
                TeamList = new XPTeamList(m_root);
            TeamList.Init();
            // Set before the forced refresh, so cache changes arriving from now on also trigger
            // refreshes.
            m_started = true;
            await RefreshCollectionContactsAsync(true).ContinueWithThreadPool(false);
        }

        /// <summary>
        /// Clearing m_started first keeps cache-change events from starting new refreshes during
        /// teardown; SaveLocal runs before the contacts are disposed.
        /// </summary>
        internal void Stop()
        {
            m_started = false;
            SaveLocal();
            // Every XPContact is disposed, and the dictionary is replaced, so a later refresh
            // creates new contacts instead of reusing disposed ones.
            foreach (var contact in m_contactsById.Values)
                contact.SmartDispose();
            m_contactsById = new Dictionary<Guid, XPContact>();
            // The three resets happen inside one SuspendPropertyChanged scope, as in the refresh
            // that sets them.
            using (SuspendPropertyChanged())
            {
                Contacts = m_emptyContacts;
                ContactLookup = m_emptyLookup;
                HasLoaded = false;
            }
        }

        /// <summary>Writes the contact list to the local cache section of the current user and server.</summary>
        internal void SaveLocal()
        {
            // Failures are only logged as warnings, so Stop still goes on to dispose the contacts.
            try
            {
                var config = m_root.GetComponent<XPComponentConfiguration>();
                var section = config?.UserSettings?.ContactListAppDataLocal;
                // The connection info is resolved only when registered in the Unity container;
                // otherwise saving is skipped.
                var info = m_root.Unity.IsRegistered<IATClientConnectionStateInfo>() ? m_root.Unity.Resolve<IATClientConnectionStateInfo>() : null;
                if (section == null || info == null)
                    return;
                // A missing user name or server address is passed as an empty string.
                ContactList.SaveToConfigFile(section, info.UserInfo?.UcUsername ?? string.Empty, info.ServerInfo?.ServerAddress ?? string.Empty);
            }
            catch (Exception e)
            {
                XPLog.ContactList.WARNING(e);
            }
        }

        /// <summary>The next refresh is a first refresh again (the team list is rebuilt).</summary>
        internal void ResetFirstRefresh()
        {
            // RefreshCollectionContactsAsync sets the flag again at its next successful refresh.
            m_firstRefreshDone = false;
        }

        /// <summary>Refreshes wait while the contact search is rebuilt.</summary>
        internal void DisableRefresh()
        {
            // Interlocked, so nested or concurrent calls each count; every call needs a matching
            // EnableRefresh.
            Interlocked.Increment(ref m_refreshDisabled);
        }

        /// <summary>Ends a <see cref="DisableRefresh"/>; a refresh requested meanwhile runs now.</summary>
        internal void EnableRefresh()
        {
            // A refresh resumes only at zero. Example: two DisableRefresh calls give 2, the first
            // EnableRefresh gives 1 and does nothing, the second gives 0 and runs a pending
            // refresh. A value below zero is clamped back to 0.
            if (Interlocked.Decrement(ref m_refreshDisabled) <= 0)
            {
                m_refreshDisabled = 0;
                if (m_refreshPending)
                    RefreshCollectionContactsAsync(false).Forget();
            }
        }

        private void ContactList_CacheChanged(object a_sender, EventArgs a_args)
        {
            if (m_started)
                RefreshCollectionContactsAsync(false).Forget();
        }
        #endregion

        #region Contacts
        /// <summary>
        /// Reads all contacts of the list and rebuilds the contact lookup and the team list. A
        /// contact that stays in the list keeps its <see cref="XPContact"/>.
        /// </summary>
        internal async Task RefreshCollectionContactsAsync(bool a_force)
        {
            // A forced refresh (as from InitAsync) ignores the disable counter.
            if (m_refreshDisabled > 0 && !a_force)
            {
                m_refreshPending = true;
                return;
            }
            // The pending mark is cleared before waiting for the lock, so a refresh deferred while
            // this one waits is recorded again.
            m_refreshPending = false;

            await m_refreshLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // An empty full-text search with SizeLimit int.MaxValue reads the whole list. Only
                // CLSContact results are kept, and a null response counts as an empty list, which
                // disposes every old contact.
                var search = ContactList.CreateSearch(null, m_root.Unity);
                var response = await search.SearchFulltextAsync(string.Empty, new VDCRequest { SizeLimit = int.MaxValue }).ContinueWithThreadPool(false);
                var clsContacts = (response?.Contacts ?? new List<VDCContact>()).OfType<CLSContact>().ToList();

                var old = m_contactsById;
                var byId = new Dictionary<Guid, XPContact>();
                foreach (var cls in clsContacts)
                {
                    // A contact id returned more than once is taken only at its first occurrence.
                    if (byId.ContainsKey(cls.Id))
                        continue;
                    // A contact that stays in the list keeps its XPContact, so references held
                    // elsewhere stay valid; only its BaseContact is swapped when the search
                    // returned a different instance.
                    if (old.TryGetValue(cls.Id, out var existing))
                    {
                        if (!ReferenceEquals(existing.BaseContact, cls))
                            existing.BaseContact = cls;
                        byId[cls.Id] = existing;
                    }
                    else
                    {
                        byId[cls.Id] = XPContact.Create(m_root, cls);
                    }
                }
                // Example: old ids {A,B}, new ids {B,C}. B is reused, C is created, and A is
                // disposed here.
                foreach (var removed in old.Where(x => !byId.ContainsKey(x.Key)))
                    removed.Value.SmartDispose();
                m_contactsById = byId;

                // Each contact is keyed by its monitor subscription uris and its own uri; invalid
                // or empty uris are skipped, and a uri shared by several contacts maps to the
                // first contact enumerated.
                var lookup = new Dictionary<ATUri, XPContact>();
                foreach (var contact in byId.Values)
                {
                    foreach (var uri in contact.GetMonitorSubscription(true).Concat(new[] { contact.Uri }))
                    {
                        if (ATUri.IsUriValidAndNotEmpty(uri) && !lookup.ContainsKey(uri))
                            lookup[uri] = contact;
                    }
                }

                // One entry per group membership, so a contact in two groups appears twice; group
                // ids missing from the group cache are skipped.
                var contacts = new List<Tuple<CLSGroup, XPContact>>();
                foreach (var contact in byId.Values)
                {
                    foreach (var groupId in contact.ClsGroupIds)
                    {
                        var group = ContactList.GetGroupFromCache(groupId);
                        if (group != null)
                            contacts.Add(Tuple.Create(group, contact));
                    }
                }

                using (SuspendPropertyChanged())
                {
                    ContactLookup = lookup;
                    Contacts = contacts.AsReadOnly();
                    HasLoaded = true;
                }

                // The condition only ever sets the flag; after any successful refresh it is true.
                if (a_force || !m_firstRefreshDone)
                    m_firstRefreshDone = true;
                // The team list is rebuilt while the lock is still held, so it sees the dictionary
                // just stored.
                await RefreshTeamList().ContinueWithThreadPool(false);
            }
            catch (Exception e)
            {
                // Any failure is logged, and the finally block still releases the lock, so later
                // refreshes are not blocked.
                XPLog.ContactList.ERROR(e);
            }
            finally
            {
                m_refreshLock.Release();
            }
        }

        /// <summary>Builds the team lists again from the current contacts and groups.</summary>
        internal Task RefreshTeamList()
        {
            var teamList = TeamList;
            // Before InitAsync created it, or while it is unavailable, the team list is left
            // alone.
            if (teamList == null || !teamList.IsAvailable())
                return Task.CompletedTask;
            // Runs synchronously with a snapshot of the contacts; the task returned is already
            // completed.
            teamList.Refresh(m_contactsById.Values.ToList(), ContactList.GetAllMergedGroups(), ContactList.GetVisibleGroupsForTeamPanel(), ContactList.GetGroupFromCache);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The queues of the user changed: the group of the own queues follows the call center
        /// information of the contacts, so the contact list is refreshed.
        /// </summary>
        internal void RefreshSelfQueues()
        {
            if (m_started)
                RefreshCollectionContactsAsync(false).Forget();
        }

        /// <summary>The user guid of a contact list user contact or an XPhone contact, else empty.</summary>
        public static ATGuid GetUserGuid(XPContact a_contact)
        {
            // Falls back to the empty guid when the contact yields none.
            return a_contact.GetUserGuid(ATGuid.EmptyGuid()) ?? ATGuid.EmptyGuid();
        }
        #endregion

        #region Groups
        public CLSGroup GetGroupFromCache(Guid a_groupId) => ContactList.GetGroupFromCache(a_groupId);

        public IList<CLSGroup> GetAllMergedGroups() => ContactList.GetAllMergedGroups();

        public IReadOnlyList<Guid> GetGroupsOfContact(string a_originalDistinguishedName) => ContactList.GetGroupsOfContact(a_originalDistinguishedName);

        public Task RemoveGroupAsync(CLSGroup a_group) => ContactList.RemoveGroupAsync(a_group);

        public Task RenameGroupAsync(CLSGroup a_group, string a_name) => ContactList.RenameGroupAsync(a_group, a_name);

        public Task UpdateGroupAsync(CLSGroup a_group, int? a_teamPosition = null, CLSContactDisplayNameType? a_teamContactDisplayName = null,
            CLSContactInfoTextType? a_teamContactInfoTextType = null, CLSContactSortOrder? a_teamContactSortOrder = null, CLSDisplayOptions? a_teamDisplayOptions = null)
        {
            // With a team position the group is first updated and then moved, one after the other;
            // without one it is only updated.
            return a_teamPosition.HasValue
                ? UpdateGroupAndMoveAsync(a_group, a_teamPosition.Value, a_teamContactDisplayName, a_teamContactInfoTextType, a_teamContactSortOrder, a_teamDisplayOptions)
                : ContactList.UpdateGroupAsync(a_group, a_teamContactDisplayName, a_teamContactInfoTextType, a_teamContactSortOrder, a_teamDisplayOptions);
        }

        private async Task UpdateGroupAndMoveAsync(CLSGroup a_group, int a_teamPosition, CLSContactDisplayNameType? a_teamContactDisplayName,
            CLSContactInfoTextType? a_teamContactInfoTextType, CLSContactSortOrder? a_teamContactSortOrder, CLSDisplayOptions? a_teamDisplayOptions)
        {
            await ContactList.UpdateGroupAsync(a_group, a_teamContactDisplayName, a_teamContactInfoTextType, a_teamContactSortOrder, a_teamDisplayOptions).ContinueWithThreadPool(false);
            await ContactList.MoveTeamGroupAsync(a_group, a_teamPosition).ContinueWithThreadPool(false);
        }

        public void GetGroupConfiguration(out List<Guid> a_groupOrder, out Dictionary<Guid, bool> a_groupsVisibleState)
            => ContactList.GetGroupConfiguration(out a_groupOrder, out a_groupsVisibleState);

        public void GetTeamGroupConfiguration(out List<Guid> a_groupOrder, out Dictionary<Guid, bool> a_groupsVisibleState)
            => ContactList.GetTeamGroupConfiguration(out a_groupOrder, out a_groupsVisibleState);

        /// <summary>Stores the group order and the visibility of the server groups in the contact list.</summary>
        public async Task SetGroupConfigurationAsync(List<Guid> a_groupOrder, Dictionary<Guid, bool> a_groupsVisibleState)
        {
            // Order first, then visibility. The visibility map fills the first argument of
            // CLSChangeServerGroupsVisibility and the second stays null, the reverse of
            // SetTeamGroupConfigurationAsync.
            await ContactList.SeGroupOrderAsync(a_groupOrder).ContinueWithThreadPool(false);
            await ContactList.ChangeServerGroupsVisibilityAsync(new CLSChangeServerGroupsVisibility(a_groupsVisibleState, null)).ContinueWithThreadPool(false);
        }

        /// <summary>Stores the group order and the visibility of the server groups in the team panel.</summary>
        public async Task SetTeamGroupConfigurationAsync(List<Guid> a_groupOrder, Dictionary<Guid, bool> a_groupsVisibleState)
        {
            // Same two steps as SetGroupConfigurationAsync, but the visibility map goes in the
            // second argument.
            await ContactList.SetTeamGroupOrderAsync(a_groupOrder).ContinueWithThreadPool(false);
            await ContactList.ChangeServerGroupsVisibilityAsync(new CLSChangeServerGroupsVisibility(null, a_groupsVisibleState)).ContinueWithThreadPool(false);
        }
        #endregion

        #region Contact operations
        /// <summary>
        /// True only when the base contact is a CLSContact flagged as a user contact; a null
        /// contact gives false.
        /// </summary>
        private static bool IsUserContact(XPContact a_contact) => (a_contact?.BaseContact as CLSContact)?.IsUserContact == true;

        public Task AddContactAsync(XPContact a_contact, Guid a_groupId)
        {
            if (a_contact == null)
                throw new ArgumentNullException(nameof(a_contact));
            // The contact's ClsId and base contact are passed to the server list's add-or-update
            // call.
            return ContactList.AddOrUpdateContactAsync(a_contact.ClsId, a_contact.BaseContact, a_groupId);
        }

        public Task AddContactsAsync(List<XPContact> a_contacts, Guid a_groupId)
        {
            if (a_contacts == null)
                throw new ArgumentNullException(nameof(a_contacts));
            return ContactList.AddOrUpdateContactsAsync(a_contacts.Select(c => Tuple.Create(c.ClsId, c.BaseContact)).ToList(), a_groupId);
        }

        public Task MoveContactToGroupAsync(XPContact a_contact, Guid a_fromGroupId, Guid a_toGroupId)
        {
            if (a_contact == null)
                throw new ArgumentNullException(nameof(a_contact));
            // The server call needs to know whether the contact is a user contact.
            return ContactList.MoveContactToGroupAsync(a_contact.ClsId, IsUserContact(a_contact), a_fromGroupId, a_toGroupId);
        }

        public Task MoveContactsToGroupAsync(List<Tuple<CLSGroup, XPContact>> a_contacts, Guid a_toGroupId)
        {
            if (a_contacts == null)
                throw new ArgumentNullException(nameof(a_contacts));
            // Null tuples or contacts are skipped; a missing source group is passed as Guid.Empty.
            return ContactList.MoveContactsToGroupAsync(
                a_contacts.Where(t => t?.Item2 != null).Select(t => Tuple.Create(t.Item2.ClsId, IsUserContact(t.Item2), t.Item1?.Id ?? Guid.Empty)).ToList(), a_toGroupId);
        }

        public Task RemoveContactFromGroupAsync(Tuple<CLSGroup, XPContact> a_contact)
        {
            // Either part missing throws an ArgumentException rather than an
            // ArgumentNullException.
            if (a_contact?.Item1 == null || a_contact.Item2 == null)
                throw new ArgumentException(nameof(a_contact));
            return ContactList.RemoveContactFromGroupAsync(a_contact.Item2.ClsId, a_contact.Item1.Id);
        }

        /// <summary>Removes the contacts from their groups; per group the contacts and the user contacts.</summary>
        public Task RemoveContactsFromGroupsAsync(List<Tuple<CLSGroup, XPContact>> a_contacts)
        {
            if (a_contacts == null)
                throw new ArgumentNullException(nameof(a_contacts));
            // Example: (G1,a user), (G1,b), (G2,c) become (G1,[b],[a]) and (G2,[c],[]). The first
            // list holds the other contacts and the second the user contacts, each as ClsIds.
            var list = a_contacts.Where(t => t?.Item1 != null && t.Item2 != null)
                .GroupBy(t => t.Item1.Id)
                .Select(g => Tuple.Create(g.Key,
                    g.Where(t => !IsUserContact(t.Item2)).Select(t => t.Item2.ClsId).ToList(),
                    g.Where(t => IsUserContact(t.Item2)).Select(t => t.Item2.ClsId).ToList()))
                .ToList();
            return ContactList.RemoveContactsFromGroupsAsync(list);
        }
        #endregion

        #region Relationship
        /// <summary>
        /// The relationship calls forward unchanged to the server contact list.
        /// </summary>
        public Task SetRelationshipAsync(ATUri a_user, ATUserRelationshipType a_relationship) => ContactList.SetRelationshipAsync(a_user, a_relationship);

        public Task SetRelationshipMultipleAsync(HashSet<ATUri> a_users, ATUserRelationshipType a_relationship) => ContactList.SetRelationshipMultipleAsync(a_users, a_relationship);

        public Task SetDefaultRelationshipAsync(ATUri a_user) => ContactList.SetDefaultRelationshipAsync(a_user);

        public Task SetDefaultRelationshipMultipleAsync(HashSet<ATUri> a_users) => ContactList.SetDefaultRelationshipMultipleAsync(a_users);

        public Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool, bool>> GetRelationshipV7Async(ATUri a_user) => ContactList.GetRelationshipV7Async(a_user);

        public Task<Dictionary<string, string>> RelationshipDiagnostic(ATUri a_user1, ATUri a_user2) => ContactList.RelationshipDiagnostic(a_user1, a_user2);
        #endregion
    }
}

/*
 * Runs the contacts side of the client: it builds the contact search from configuration, exposes
 * the contact list, reminders and appointments, and answers single-contact and number lookups for
 * other components. Start-up waits for the server, presence and configuration components, then
 * starts the user-service extension, loads the list, initialises the search and only then turns on
 * monitoring of the own contact. Later changes to configuration, chat channels and list loading
 * reach the class through a property observer. One cache shares recent first-match searches and
 * another keeps well-known-number results until the connection or the number table changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Telephony;
using CALBEREL.Atlas.VDir.Contacts.UserService;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.XPhone.Model.CContacts;
using CALBEREL.XPhone.Model.Converter;

namespace CALBEREL.XPhone.Model
{
    // holt contactliste
    public partial class XPComponentContacts : XPComponent
    {
        internal readonly XPContactInfo ContactInfoService;
        /// <summary>
        /// Seconds between visibility checks. A contact passed to TriggerVisibility stays
        /// referenced for at least one period and is dropped at the first check where it has not
        /// been marked visible again.
        /// </summary>
        private const int TiggerVisibilitySeconds = 60;
        private readonly ContactSearch m_search = new(XPLog.Contacts);
        /// <summary>
        /// Holds its sources weakly. The sources themselves (configuration, chat, contact list) are
        /// added in OnComponentsCreated, so the handlers registered in the constructor only react
        /// after that.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        /// <summary>
        /// Default for UpdateSelf when the caller passes no monitoring choice. It is false until
        /// StartAsync has loaded the list and initialised the search, and StopAsync sets it to
        /// false again.
        /// </summary>
        private bool m_selfMonitoringEnabled;
        private readonly AutoLoadReferenceExtension m_contactReference;
        private readonly AutoLoadPictureExtension m_contactPicture;
        private readonly UserServiceExtension m_contactUserService;
        /// <summary>
        /// Extension set that holds only the base contact of Self. UpdateSelf clears and refills it
        /// whenever the own contact changes, so user-service and picture data for Self do not
        /// depend on a ContactSearch.
        /// </summary>
        private readonly ContactExtensionSet m_selfExtensions;
        private readonly XPContactListCommandProvider m_contactListCommandProvider;
        private readonly XPContactCardCommandProvider m_contactCardCommandProvider;
        private readonly XPContactList m_contactList;
        private readonly XPReminder m_reminder;
        private readonly XPAppointment m_appointment;
        private readonly ATTRemote m_localSearch;
        private readonly ATTService m_localSearchEx;
        /// <summary>
        /// Well-known-number results keyed by the searched URI. It is cleared when the server
        /// connects and whenever the telephony number table reports a change.
        /// </summary>
        private readonly ConcurrentDictionary<ATUri, Tuple<XPCallNumberType, XPContact>> m_localSearchCache = new();
        /// <summary>
        /// Serialises InitSearch, so a configuration-triggered re-init cannot run at the same time
        /// as the start-up init.
        /// </summary>
        private readonly ATAsyncLock m_lockSearchInit = new();
        /// <summary>
        /// Settings that the last InitSearch applied. A configuration change only re-initialises
        /// the search when either setting differs from these values.
        /// </summary>
        private bool m_configAddressbooksPrioritizeLocalAddressbooksHigherThanVDir = true;
        private bool m_configConnectToOutlookDefaultContactsFolder = true;

        // Dieser HasSet ist nur wichtig, damit der Kontakt nicht von der GarbageCollection gelöscht wird, während er getriggert wird.
        private readonly HashSet<XPContact> m_triggerVisibility = [];

        // Caches search-first operations for predefined conditions
        private readonly ConcurrentDictionary<Tuple<ATUri, SearchSchedulerMatchMode>, Task<(XPContact, bool)>> m_searchFirstCache = new();

        // Caches isUserMonitored information for contact pictures
        private readonly HashSet<ATUri> m_showPictureCache = [];
        private readonly XPInfoWhenAvailableToastCommandProvider m_infoWhenAvailableToastCommandProvider;
        private readonly XPInfoWhenAvailableToastManager m_infoWhenAvailableToastManager;
        /// <summary>
        /// Bit mask read from the client template: bit 1 enables ACD info for CTI agents and bit 2
        /// for TeamDesk. The default of 1 means CTI only, and 3 enables both.
        /// </summary>
        private int m_teamInfoShowACDInfo = 1;
        private Regex m_teamInfoShowLineStateFilter;
        private bool m_teamInfoNoInternalMark;
        /// <summary>
        /// The contact-reference extension is created first because CreateContactExtensions and
        /// UpdateAdapters test it. The user-service extension is only constructed here and is
        /// started later in StartAsync.
        /// </summary>
        internal XPComponentContacts(XPhoneClient a_root)
            : base(XPComponentType.Contacts, a_root)
        {
            this.m_contactReference = new AutoLoadReferenceExtension(this.m_search);
            this.ContactInfoService = new XPContactInfo(this);

            this.m_contactList = new XPContactList(a_root);
            this.m_reminder = new XPReminder(a_root);
            this.m_appointment = new XPAppointment(a_root);
            this.m_localSearch = new ATTRemote(this.Root.Unity, ATTLicense.Null);
            this.m_localSearchEx = new ATTService(this.Root.Unity);
            this.m_localSearchEx.OnChanged += this.m_localSearchEx_OnChanged;
            {
                // A new own contact from configuration goes through UpdateSelf without a
                // monitoring argument, so whether it is monitored follows m_selfMonitoringEnabled.
                this.m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.SelfProperty, (s, c) => { this.UpdateSelf(s.Self); });
                // Any client-template change checks whether the search must be rebuilt and
                // re-reads the team-info settings. SearchConfigChanged itself skips the rebuild
                // when the relevant settings are unchanged.
                this.m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (s, c) =>
                {
                    this.SearchConfigChanged();
                    this.RefreshTeamInfoConfig();
                });
                // The chat and workplace handlers test for null because the user-service extension
                // is assigned later in this constructor.
                this.m_observer.RegisterHandler<XPComponentChat>(XPComponentChat.ChannelsProperty, (s, c) => { if (this.m_contactUserService != null) { this.m_contactUserService.IMStateFilter = this.EvaluateIMFilter(); } });
                this.m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.WorkplaceProperty, (s, c) => { if (this.m_contactUserService != null) { this.m_contactUserService.UserServiceData = this.EvaluateUserServiceData(); } });
                // Once the contact list reports it has loaded, the user-service subscriptions are
                // recomputed. QueryContactListSubscriptions relies on the list entries.
                this.m_observer.RegisterHandler<XPContactList>(XPContactList.HasLoadedProperty, (s, c) =>
                {
                    if (this.m_contactList.HasLoaded)
                    {
                        this.m_contactUserService.UpdateSubscriptions();
                    }
                });
            }
            this.m_contactListCommandProvider = new XPContactListCommandProvider(this);
            this.m_contactCardCommandProvider = new XPContactCardCommandProvider();
            this.m_infoWhenAvailableToastCommandProvider = new XPInfoWhenAvailableToastCommandProvider(this);
            this.m_infoWhenAvailableToastManager = new XPInfoWhenAvailableToastManager(this, a_root);

            // Adapter changes in the search refresh Adapters and reload saved info-when-available
            // contacts. The subscription is removed in Dispose.
            this.m_search.OnAdaptersChanged += this.EvtOnAdaptersChanged;

            // Monitoring is enabled only with the EnableContactOptionalMonitor component flag.
            // querySubscriptions lets the extension ask which contact-list group a contact belongs
            // to.
            this.m_contactUserService = new UserServiceExtension(null,
                null,
                null,
                null,
                enableMonitoring: this.Root.ComponentFlags.HasFlag(XPComponentFlags.EnableContactOptionalMonitor),
                querySubscriptions: this.QueryContactListSubscriptions,
                null,
                trace: XPLog.UserService);

            this.m_contactPicture = new AutoLoadPictureExtension(this.m_search, this.Root.ComponentFlags.HasFlag(XPComponentFlags.EnableContactOptionalMonitor));

            // The own-contact set carries only user-service and picture data, never the reference
            // extension.
            this.m_selfExtensions = new ContactExtensionSet([this.m_contactUserService, this.m_contactPicture]);

            this.SelfMonitor = new XPContactSelfMonitor(this);
        }

        #region Self
        /// <summary>
        /// Replaces Self and decides whether it is monitored; a_enableMonitoring overrides
        /// m_selfMonitoringEnabled when given. The contact counts as changed when either the
        /// wrapper object or its base contact differs. A changed contact stops monitoring of the
        /// old one and empties the set. Monitoring is then rebuilt when enabled and the set is
        /// empty or the contact changed. Otherwise a forced call re-enables the previous contact if
        /// its base contact is still in the set.
        /// </summary>
        private void UpdateSelf(XPContact a_self, bool? a_enableMonitoring = null)
        {
            var previousSelf = this.Self;
            this.Self = a_self;
            var extensions = this.m_selfExtensions;

            if (previousSelf != null)
            {
                // Only a change of identity stops the old monitor. Setting the same contact again
                // keeps its monitoring running.
                if (a_self != previousSelf || a_self.BaseContact != previousSelf.BaseContact)
                {
                    previousSelf.EnableMonitor(false);
                    extensions?.Clear();
                }
            }

            if (a_enableMonitoring ?? this.m_selfMonitoringEnabled)
            {
                if (extensions != null && a_self != null)
                {
                    // An empty set also triggers a rebuild. After StopAsync has cleared the set,
                    // starting again re-registers the unchanged contact.
                    if (extensions.Count == 0 || a_self != previousSelf || a_self.BaseContact != previousSelf.BaseContact)
                    {
                        // Move the monitoring of the self contact to a ContactSet, but dont pass it to the XPContact.EnableMonitor method.
                        // This way the contact will also work without the ContactSearch.

                        extensions.Clear();
                        extensions.AddContact(this.Self.BaseContact);

                        try
                        {
                            var presence = this.Root.GetComponent<XPComponentPresence>();
                            if (presence != null)
                            {
                                // Any earlier self-presence extension is removed before the
                                // presence component's shared instance is added, so the contact
                                // holds one at a time. A failure here is swallowed and monitoring
                                // is still enabled.
                                if (a_self.HasExtensions)
                                {
                                    a_self.Extensions.TryRemoveExtension(typeof(XPContactSelfPresence));
                                    a_self.Extensions.Add(presence.SelfPresence);
                                }
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            var telephony = this.Root.GetComponent<XPComponentTelephony>();
                            if (telephony != null)
                            {
                                if (a_self.HasExtensions)
                                {
                                    // The agent extension is swapped the same way, using the
                                    // telephony component's single SelfAgent instance.
                                    a_self.Extensions.TryRemoveExtension(typeof(XPContactSelfAgent));
                                    a_self.Extensions.Add(telephony.SelfAgent);
                                }
                            }
                        }
                        catch
                        {
                        }

                        // The third argument is true, and no ContactSearch is passed; the base
                        // contact is served by m_selfExtensions instead.
                        a_self.EnableMonitor(true, null, true);
                        XPLog.Contacts.INFO("Self changed: monitoring activated, hasPicture={0}, {1}", a_self.BaseContact.HasPicture.GetValueOrDefault((bool?)null).GetValueOrDefault(), a_self);
                        return;
                    }
                }
            }

            // Reached when monitoring is off, or is on but nothing needed rebuilding. A forced
            // call then re-enables the previous contact only while its base contact is still
            // registered in the set.
            if (a_enableMonitoring == true)
            {
                if (previousSelf != null && extensions != null)
                {
                    if (extensions.Contacts?.Contains(previousSelf.BaseContact) == true)
                    {
                        previousSelf.EnableMonitor(true, null, true);
                        XPLog.Contacts.INFO("Self changed: monitoring forced to be activated, hasPicture={0}, {1}", a_self.BaseContact.HasPicture.GetValueOrDefault((bool?)null).GetValueOrDefault(), a_self);
                        return;
                    }
                }
            }
            else
            {
                // Covers calls where a_enableMonitoring is null or false, including an unchanged
                // contact while monitoring is on.
                XPLog.Contacts.INFO("Self changed: monitoring skipped, hasPicture={0}, {1}", a_self.BaseContact.HasPicture.GetValueOrDefault((bool?)null).GetValueOrDefault(), a_self);
            }
        }
        #endregion

        #region ConfigurationState / Adapters
        public static readonly ATPropertyInfo SelfProperty = ATPropertyInfo.Create((XPComponentContacts c) => c.Self, true);
        /// <summary>
        /// When AutoSet reports false, the change is raised anyway with the same value as old and
        /// new, so observers such as UpdateSelf handlers are notified even for an equal assignment.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public XPContact Self { get => this.AutoGet(null as XPContact); private set { if (!this.AutoSet(value)) { this.RaisePropertyChanged(SelfProperty, value, value); } } }

        public static readonly ATPropertyInfo AdaptersProperty = ATPropertyInfo.Create((XPComponentContacts c) => c.Adapters, true);
        /// <summary>
        /// Starts as an empty list and is replaced only by UpdateAdapters with the search's current
        /// adapters.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<IVDCAdapter> Adapters { get => this.AutoGet<IReadOnlyList<IVDCAdapter>>(() => new List<IVDCAdapter>()); private set => this.AutoSet(value); }

        /// <summary>
        /// Builds the entries of an adapter picker. Each tuple is a display adapter and the
        /// adapters it searches, and a (null, null) tuple is a separator. Empty or null input
        /// yields only the "all" group. Example: A (Private), B (Common) and C (Public) give
        /// GroupPrivateOrCommon [A, B], GroupPrivate [A], GroupPublic [C], a separator, then A, B
        /// and C each alone.
        /// </summary>
        public List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> GroupAdapters(IEnumerable<IVDCAdapter> a_adapters, bool a_withSeparator = true)
        {
            var ret = new List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>>();

            var count = a_adapters?.Count() ?? 0;
            if (count == 0)
            {
                this.AddGroupAll(ret);
                return ret;
            }

            this.AddGroupPrivateOrCommonAdapters(ret, a_adapters);
            this.AddGroupPrivateAdapters(ret, a_adapters);
            this.AddGroupPublicAdapters(ret, a_adapters);

            if (count > 0)
            {
                if (a_withSeparator)
                {
                    ret.Add(Tuple.Create<IVDCAdapter, IReadOnlyList<IVDCAdapter>>(null, null));
                }
                // Every adapter is also offered on its own, in input order, with itself as the
                // only searched adapter.
                a_adapters.ForEach(a => ret.Add(Tuple.Create(a, (IReadOnlyList<IVDCAdapter>)new List<IVDCAdapter>() { a })));
            }

            return ret;
        }

        //Adapter für Teamwahl wie vorher in AC
        public List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> GroupAdaptersForTeam(IEnumerable<IVDCAdapter> a_adapters, bool a_withSeparator = true)
        {
            // Team variant: the roster entries come first, then the private/common and private
            // groups. Of the single adapters, only the XPhone Server one is listed. Public
            // adapters get no group here.
            var ret = new List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>>();

            var adapts = a_adapters as IList<IVDCAdapter> ?? a_adapters.ToList();

            var count = a_adapters?.Count() ?? 0;
            if (count == 0)
            {
                this.AddGroupAll(ret);
                return ret;
            }

            this.AddGroupForOneAndAllRosterGroups(ret, adapts);

            if (a_withSeparator)
            {
                ret.Add(Tuple.Create<IVDCAdapter, IReadOnlyList<IVDCAdapter>>(null, null));
            }

            this.AddGroupPrivateOrCommonAdapters(ret, adapts);
            this.AddGroupPrivateAdapters(ret, adapts);

            if (count > 0)
            {
                if (a_withSeparator)
                {
                    ret.Add(Tuple.Create<IVDCAdapter, IReadOnlyList<IVDCAdapter>>(null, null));
                }

                // The server adapter is matched by the well-known id, so a missing server adapter
                // leaves only the trailing separator.
                var xpsAdapter = adapts.FirstOrDefault(a_adapt => a_adapt.Id == VDCAdapter.WellKnownXPhoneServer.Id);
                if (xpsAdapter != null)
                {
                    ret.Add(Tuple.Create(xpsAdapter, (IReadOnlyList<IVDCAdapter>)new List<IVDCAdapter>() { xpsAdapter }));
                }
            }

            return ret;
        }

        //Kontakt Adapter für Hinweis im Titel bei nur einer Rost. Gruppe
        private void AddGroupForOneAndAllRosterGroups(List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> a_groupAdapter, IEnumerable<IVDCAdapter> a_adapters)
        {
            // Adds two entries, one for a single roster group and one for several, both searching
            // the same roster adapter. Without a roster adapter nothing is added.
            var rosterAdapter = a_adapters.FirstOrDefault(a_adapter => a_adapter.Id == VDCAdapter.WellKnownRoster.Id);
            if (rosterAdapter == null)
            {
                return;
            }

            a_groupAdapter.Add(new(CLSAdapter.RosterOnlyOneGroup, new List<IVDCAdapter> { rosterAdapter }));
            a_groupAdapter.Add(new(CLSAdapter.RosterSomeGroups, new List<IVDCAdapter> { rosterAdapter }));
        }

        private void AddGroupAll(List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> a_groupAdapter)
        {
            // A null adapter list marks the "all" entry, which places no adapter restriction.
            a_groupAdapter.Add(Tuple.Create(VDCAdapter.GroupAll, (IReadOnlyList<IVDCAdapter>)null));
        }

        private void AddGroupPrivateOrCommonAdapters(List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> a_groupAdapter, IEnumerable<IVDCAdapter> a_adapters)
        {
            // Takes adapters that have either flag. A group is added only when at least one is
            // Common: mixed gives GroupPrivateOrCommon and Common-only gives GroupCommon.
            // Private-only lists are covered by AddGroupPrivateAdapters.
            var privAndCommonAdapters = a_adapters.Where(adapter => (adapter.Category & (VDCCategory.Common | VDCCategory.Private)) != 0).ToList();
            if (privAndCommonAdapters.Count <= 0)
            {
                return;
            }

            if (privAndCommonAdapters.Any(a => a.Category.HasFlag(VDCCategory.Common)))
            {
                if (privAndCommonAdapters.Any(a => a.Category.HasFlag(VDCCategory.Private)))
                {
                    // Falls sowohl common als auch Private vorhanden den virtuellen Sammeladapter verwenden
                    a_groupAdapter.Add(Tuple.Create(VDCAdapter.GroupPrivateOrCommon, (IReadOnlyList<IVDCAdapter>)privAndCommonAdapters));
                }
                else
                {
                    a_groupAdapter.Add(Tuple.Create(VDCAdapter.GroupCommon, (IReadOnlyList<IVDCAdapter>)privAndCommonAdapters));
                }
            }
        }

        private void AddGroupPrivateAdapters(List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> a_groupAdapter, IEnumerable<IVDCAdapter> a_adapters)
        {
            var privAdapters = a_adapters.Where(adapter => adapter.Category.HasFlag(VDCCategory.Private)).ToList();
            if (privAdapters.Count > 0)
            {
                a_groupAdapter.Add(Tuple.Create(VDCAdapter.GroupPrivate, (IReadOnlyList<IVDCAdapter>)privAdapters));
            }
        }

        private void AddGroupPublicAdapters(List<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> a_groupAdapter, IEnumerable<IVDCAdapter> a_adapters)
        {
            var pubAdapters = a_adapters.Where(adapter => adapter.Category.HasFlag(VDCCategory.Public)).ToList();
            if (pubAdapters.Count > 0)
            {
                a_groupAdapter.Add(Tuple.Create(VDCAdapter.GroupPublic, (IReadOnlyList<IVDCAdapter>)pubAdapters));
            }
        }
        #endregion

        #region Features
        public XPContactList ContactList => this.m_contactList;
        public XPReminder Reminder => this.m_reminder;
        public XPAppointment Appointment => this.m_appointment;
        public IReadOnlyList<Tuple<IVDCSearch, VDCConfig>> ConfigurationState => this.m_search.ConfigurationState;
        public XPTeamList TeamList => this.m_contactList.TeamList ?? throw new XPException("TeamList is not initialized!");
        public ATReadOnlyObservableCollection<XPInfoWhenAvailableToast> InfoWhenAvailableToasts => this.m_infoWhenAvailableToastManager.Toasts;
        internal XPContactSelfMonitor SelfMonitor { get; private set; }
        internal XPInfoWhenAvailableToastManager InfoWhenAvailableToastManager => this.m_infoWhenAvailableToastManager;

        #endregion

        #region Methodes
        /// <summary>
        /// Wraps a new ContactSet over the shared ContactSearch. Editing is enabled only by the
        /// Edit_Enabled flag.
        /// </summary>
        public XPContactSearch CreateSearch(SearchRequest a_request = null, XPContactExtensions a_extensions = XPContactExtensions.Default, ContactSortMode a_sortMode = ContactSortMode.Auto, string a_reason = null)
        {
            var extensions = this.CreateContactExtensions(a_extensions);
            var contactSet = new ContactSet(this.m_search, extensions, a_extensions.HasFlag(XPContactExtensions.Edit_Enabled), null, true, a_sortMode);
            var searchVdos = new XPContactSearch(this, contactSet, a_request, a_reason);
            if (a_sortMode == ContactSortMode.Auto)
            {
                // Auto sorting swaps fuzzy priority for exact priority and keeps the other match
                // flags. A mode of PrioFuzzy | SearchFulltext becomes PrioExact | SearchFulltext.
                searchVdos.Request.MatchMode = (searchVdos.Request.MatchMode & ~VDCMatchMode.PrioFuzzy) | VDCMatchMode.PrioExact;
            }
            return searchVdos;
        }

        /// <summary>
        /// Creates an unsaved contact in a_adapter, optionally copying fields from a_copyFrom.
        /// Picture loading is always requested. The returned contact owns its ContactSet through
        /// XPContactOwner, so the set lives as long as the contact.
        /// </summary>
        public async Task<XPContact> CreateNewContactAsync(IVDCAdapter a_adapter, VDCContact a_copyFrom = null, bool a_forceSave = false, XPContactExtensions a_extensions = XPContactExtensions.Disabled)
        {
            if (a_adapter == null)
            {
                throw new ArgumentNullException(nameof(a_adapter));
            }
            ThrowState(XPComponentState.Running);
            var extensions = this.CreateContactExtensions(a_extensions | XPContactExtensions.RequestPicture_Enabled);
            var contactSet = new ContactSet(this.m_search, extensions, true, null, true, ContactSortMode.Off);
            var contact = await contactSet.CreateNewAsync(a_adapter, a_copyFrom, a_forceSave).ContinueWithThreadPool(false);
            var xpContact = XPContact.Create(this.Root, contact);
            xpContact.Extensions.Add(new XPContactOwner(contactSet, true));
            return xpContact;
        }

        public XPContactCard CreateContactCardModel(XPContact a_contact, XPContactCardFlags a_contactCardFlags = XPContactCardFlags.None, bool a_loadData = true, string[] a_isReadOnlyFields = null)
        {
            this.ThrowState(XPComponentState.Running);
            ATUri topLevelContactUri = null;
            // The own contact is detected by reference or by a contact-list contact flagged as
            // self. Only then does the card get Self's URI as base and allow picture editing.
            if (a_contact == this.Self || (a_contact.BaseContact is CLSContact && a_contact.IsSelf))
            {
                topLevelContactUri = this.Self.Uri;
                a_contactCardFlags |= XPContactCardFlags.EnablePictureEdit;
            }

            return new XPContactCard(this, new XPContactCardInitData { Flags = a_contactCardFlags, OfflineContact = a_contact, ReadOnlyFields = a_isReadOnlyFields, ContactBaseUri = topLevelContactUri }, a_loadData);
        }

        public XPContactCard CreateContactCardModelForNewContact()
        {
            this.ThrowState(XPComponentState.Running);
            var contactComponent = this.Root.GetComponentThrow<XPComponentContacts>();

            // The new contact is always created at the w1p server.
            var adapterW1P = contactComponent.Adapters.FirstOrDefault(a_adapter => a_adapter.Provider == VDCProvider.MyProfile);
            // The new contact goes to the first MyProfile adapter, and the call blocks on the
            // task. Without such an adapter CreateNewContactAsync throws ArgumentNullException,
            // which .Result surfaces inside an AggregateException.
            var newContact = contactComponent.CreateNewContactAsync(adapterW1P).Result;

            return new XPContactCard(this, new XPContactCardInitData { Flags = XPContactCardFlags.EditModeOnly, OfflineContact = newContact });
        }

        /// <summary>
        /// Returns the first match and whether more than one was found. Calls with default
        /// arguments (no adapters, extensions disabled, Medium priority after GetValueOrDefault, no
        /// fuzzy override) share one task per URI and scheduler match mode. Any other call starts
        /// its own search. The caller's member name is appended to the reason for tracing.
        /// </summary>
        public Task<(XPContact, bool)> SearchFirstAndMoreAsync(
            ATUri a_searchValue,
            IEnumerable<IVDCAdapter> a_adapters = null,
            XPContactExtensions a_extensions = XPContactExtensions.Disabled,
            SearchSchedulerPrio? a_priority = null,
            SearchSchedulerMatchMode? a_matchMode = null,
            bool? a_disableFuzzyMatch = null,
            string a_reason = null,
            [CallerMemberName] string a_memberName = "")
        {
            ThrowState(XPComponentState.Running);

            a_searchValue ??= ATUri.Empty;

            Task<(XPContact, bool)> task;

            // Look for cached request
            var useCache = a_adapters == null && a_extensions == XPContactExtensions.Disabled && a_priority.GetValueOrDefault() == SearchSchedulerPrio.Medium && a_disableFuzzyMatch == null;
            // A null match mode maps to the enum's default value, so null and an explicit default
            // share one cache entry.
            var chacheKey = Tuple.Create(a_searchValue, a_matchMode.GetValueOrDefault());
            // A faulted or cancelled task still in the cache is ignored, and a fresh search
            // replaces it in the lookup path.
            if (useCache && m_searchFirstCache.TryGetValue(chacheKey, out task) && !task.IsFaulted && !task.IsCanceled)
            {
                XPLog.Contacts.TRACE("Found SearchTask '{0}' in cache", a_searchValue);
                return task;
            }

            if (a_reason == null)
                a_reason = $"XPComponentContacts.SearchFirstAsync[{a_memberName}]";
            else
                a_reason += $"[{a_memberName}]";

            // When TryAdd fails because a concurrent caller cached its task first, this task is
            // returned without being cached.
            task = this.DoSearchFirstAsync(a_searchValue, a_adapters, a_extensions, a_priority, a_matchMode, a_disableFuzzyMatch, useCache, a_reason);

            // Put request into cache
            if (useCache && m_searchFirstCache.TryAdd(chacheKey, task))
            {
                XPLog.Contacts.TRACE("Added SearchTask '{0}' to cache", a_searchValue);
                // Successful searches stay cached for SearchFirstCacheLifetime after completion,
                // so bursts of identical lookups share one result. Faulted or cancelled ones are
                // removed as soon as they finish.
                task.ContinueWith(t1 =>
                {
                    if (t1.Status == TaskStatus.RanToCompletion)
                    {
                        // New requests in cache for at least 5 seconds to bunching prior requests
                        Task.Delay(SearchFirstCacheLifetime).ContinueWith(t2 =>
                        {
                            m_searchFirstCache.TryRemove(chacheKey, out _);
                            XPLog.Contacts.TRACE("Removed SearchTask '{0}' from cache", a_searchValue);
                        });
                    }
                    else
                    {
                        m_searchFirstCache.TryRemove(chacheKey, out _);
                        XPLog.Contacts.TRACE("Removed SearchTask '{0}' from cache, status={1}", a_searchValue, t1.Status);
                    }
                    return t1.Status == TaskStatus.RanToCompletion;
                });
            }

            return task;
        }

        public async Task<XPContact> SearchFirstAsync(
            ATUri a_searchValue,
            IEnumerable<IVDCAdapter> a_adapters = null,
            XPContactExtensions a_extensions = XPContactExtensions.Disabled,
            SearchSchedulerPrio? a_priority = null,
            SearchSchedulerMatchMode? a_matchMode = null,
            bool? a_disableFuzzyMatch = null,
            string a_reason = null,
            [CallerMemberName] string a_memberName = "")
        {
            // Discards the hasMore flag. Caching and the rest of the behaviour come from
            // SearchFirstAndMoreAsync.
            var tuple = await this.SearchFirstAndMoreAsync(a_searchValue, a_adapters, a_extensions, a_priority, a_matchMode, a_disableFuzzyMatch, a_reason, a_memberName)
                .ContinueWithThreadPool(false);
            return tuple.Item1;
        }

        /// <summary>
        /// Time a completed first-match search stays shared. With 5 seconds, identical calls within
        /// that time after completion reuse the finished task.
        /// </summary>
        static readonly TimeSpan SearchFirstCacheLifetime = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Runs one specific, exact-priority search. With extensions disabled the search object is
        /// disposed at the end and the bare contact returned. Otherwise the contact takes ownership
        /// of the search so its extensions keep working.
        /// </summary>
        private async Task<(XPContact, bool)> DoSearchFirstAsync(ATUri a_searchValue, IEnumerable<IVDCAdapter> a_adapters, XPContactExtensions a_extensions, SearchSchedulerPrio? a_priority, SearchSchedulerMatchMode? a_matchMode, bool? a_disableFuzzyMatch, bool a_enableCache, string a_reason)
        {
            a_searchValue ??= ATUri.Empty;

            var search = this.CreateSearch(a_extensions: a_extensions, a_sortMode: ContactSortMode.Off, a_reason: a_reason);
            var traceSearch = new Lazy<string>(() => a_adapters != null ? $"SearchTask '{a_searchValue}', adapters={a_adapters.Count()}, prio={a_priority}, mode={a_matchMode}, cache={a_enableCache}" :
                $"SearchTask '{a_searchValue}', adapters=null, prio={a_priority}, mode={a_matchMode}, cache={a_enableCache}");
            // A size limit of two is enough to tell whether the match is unique: two results set
            // hasMore, and a third is never needed.
            try
            {
                // Get first AND some more
                search.Request.SizeLimit = 2;
                search.Request.RequestMode = VDCRequestMode.Specific;
                search.Request.MatchMode = VDCMatchMode.PrioExact;
                search.Request.SchedulerPrio = a_priority.GetValueOrDefault();
                search.Request.SchedulerMatchMode = a_matchMode.GetValueOrDefault();

                // For phone numbers with no explicit choice, internal numbers switch to
                // exact-plus-fulltext matching, so short extensions are not fuzzily matched to
                // longer numbers.
                if (!a_disableFuzzyMatch.HasValue && a_searchValue.SchemeKind == ATUri.UriKind.Tel)
                {
                    var telephony = this.Root.GetComponent<XPComponentTelephony>();
                    if (telephony != null)
                    {
                        a_disableFuzzyMatch = telephony.IsInternalNumber(a_searchValue, true);
                    }
                }
                if (a_disableFuzzyMatch == true)
                {
                    search.Request.MatchMode = VDCMatchMode.PrioExact | VDCMatchMode.SearchFulltext;
                }

                var res = await search.SearchAsync(a_searchValue, a_adapters).ContinueWithThreadPool(false);
                var contact = search.Contacts.FirstOrDefault();
                var hasMore = search.Contacts.Count > 1;

                // The wrapped collection can differ from the raw response. When it is empty or has
                // a different count, the first contact and hasMore are taken from the raw response
                // instead, and the mismatch is logged.
                if (res != null && res.Contacts.Count > 0)
                {
                    // Check if 'Contacts' and 'GetContacts(res)' are different
                    if (contact == null || search.Contacts.Count != res.Contacts.Count)
                    {
                        contact = XPContactSearchResponse.GetContacts(res).FirstOrDefault();
                        hasMore = res.Contacts.Count > 1;
                        XPLog.Contacts.WARNING(() => $"{traceSearch.Value}: difference between search-result (VDCContact) and collection (XPContact): {res}, fixed={contact != null}");
                    }
                }
                if (res == null || res.State != VDCSearchState.Success)
                {
                    XPLog.Contacts.WARNING(() => $"{traceSearch.Value}: aborted: {res}");
                }
                // Ownership moves to the contact, and the local is cleared so the finally block no
                // longer refers to that search.
                if (contact != null && a_extensions != XPContactExtensions.Disabled)
                {
                    contact.Extensions.Add(new XPContactOwner(search, true));
                    search = null;
                }

                XPLog.Contacts.TRACE(() => $"{traceSearch.Value}: exit: hasMore={hasMore}, {contact}");

                return (contact, hasMore);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(() => $"{traceSearch.Value}: failed: {ex}");
                throw;
            }
            finally
            {
                search.SafeDispose();
            }
        }

        /// <summary>
        /// Wraps a found base contact. Editing cannot be requested here. With extensions disabled
        /// no running state is required. Otherwise the contact gets its own extension set, which it
        /// owns.
        /// </summary>
        public XPContact CreateContact(VDCContact a_baseContact, XPContactExtensions a_extensions = XPContactExtensions.Disabled)
        {
            if (a_extensions.HasFlag(XPContactExtensions.Edit_Enabled))
            {
                throw new ArgumentOutOfRangeException(nameof(a_extensions));
            }

            var contact = XPContact.Create(this.Root, a_baseContact);
            if (a_extensions == XPContactExtensions.Disabled)
            {
                return contact;
            }

            this.ThrowState(XPComponentState.Running);
            var extensionSet = this.CreateExtensionSet(a_extensions);
            extensionSet.AddContact(contact, XPContactExtensionSet.UpdateMonitor.Optimized);
            contact.Extensions.Add(new XPContactOwner(extensionSet, true));

            return contact;
        }

        /// <summary>
        /// Parses the text trying a telephone URI first, then mailto, then any scheme. Blank or
        /// unparsable text gives null. On success it returns the contact, the URI without
        /// parameters used to build it, and the parsed original.
        /// </summary>
        public (XPContact, ATUri, ATUri)? CreateContactFromUri(string a_uriValue, string a_displayName = null, IVDCAdapter a_adapter = null)
        {
            if (string.IsNullOrWhiteSpace(a_uriValue))
            {
                return null;
            }
            if (!ATUri.TryParse(a_uriValue, ATUri.UriKind.Tel, out ATUri uri))
            {
                if (!ATUri.TryParse(a_uriValue, ATUri.UriKind.Mailto, out uri))
                {
                    if (!ATUri.TryParse(a_uriValue, out uri))
                    {
                        return null;
                    }
                }
            }

            // The parameter-free URI is the one used for the contact, so two inputs that differ
            // only in parameters yield equal contacts.
            var commandUri = uri.ClearParameter();
            var contact = CreateContactFromUri(commandUri, a_displayName, a_adapter);
            return contact != null ? (contact, commandUri, uri) : null;
        }

        /// <summary>
        /// Builds a contact directly from the URI for XMPP, telephone, mailto, internal telephone
        /// and SIP. An empty user GUID returns Self. Every other case, including a non-empty GUID,
        /// returns null.
        /// </summary>
        public XPContact CreateContactFromUri(ATUri a_uri, string a_displayName = null, IVDCAdapter a_adapter = null)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_uri))
            {
                return null;
            }
            // The default display name is the number for telephone URIs and the full URI value
            // otherwise. For example, tel:+4930123 shows as the number alone.
            if (a_displayName == null)
            {
                if (a_uri.SchemeKind == ATUri.UriKind.Tel)
                {
                    a_displayName = a_uri.Number;
                }
                else
                {
                    a_displayName = a_uri.Value;
                }
            }

            switch (a_uri.SchemeKind)
            {
                case ATUri.UriKind.XMPP:
                case ATUri.UriKind.Tel:
                // here we need a more prowerfull way to create abd resolve a contact.
                case ATUri.UriKind.Mailto:
                case ATUri.UriKind.Tel_Internal:
                case ATUri.UriKind.Sip:
                    return XPContact.CreateFromUri(this.Root, a_uri, a_displayName, a_adapter);
                case ATUri.UriKind.UserGuid:
                    {
                        if (a_uri.ToUserGuid() == ATGuid.Empty)
                        {
                            return this.Self;
                        }
                        break;
                    }
                case ATUri.UriKind.Unknown:
                    break;
                default:
                    break;
            }

            return null;
        }

        /// <summary>Journals a call notification for the partner of the running call (conversation command).</summary>
        internal System.Threading.Tasks.Task CallNotificationAsync(XPContact a_contact) => this.m_contactListCommandProvider.CallNotificationAsync(a_contact);

        /// <summary>
        /// Registers the command providers for every context type the contacts UI uses. It then
        /// applies the configured own contact with monitoring off, since the search is not
        /// initialised yet. Finally the observer gets its sources, which lets the constructor's
        /// handlers start firing.
        /// </summary>
        internal override void OnComponentsCreated()
        {
            base.OnComponentsCreated();

            this.Root.Main.CommandManager.RegisterCommandProvider<CLSGroup>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPContact>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPReminderEntry>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<List<XPReminderEntry>>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPReminderGroup>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPEmptyContext>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<List<Tuple<CLSGroup, XPContact>>>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPJournalEntry>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPConversation>(this.m_contactListCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPContactCard>(this.m_contactCardCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPInfoWhenAvailableToast>(this.m_infoWhenAvailableToastCommandProvider);
            this.Root.Main.CommandManager.RegisterCommandProvider<XPAppointmentGroup>(this.m_contactListCommandProvider);

            this.m_selfMonitoringEnabled = false;
            var xpConfiguration = this.Root.GetComponent<XPComponentConfiguration>();
            if (xpConfiguration != null)
            {
                this.UpdateSelf(xpConfiguration.Self, a_enableMonitoring: false);
                this.m_observer.AddSource(xpConfiguration, ATPropertyObserver.SourceReference.Default);
            }

            this.m_observer.AddSource(this.Root.GetComponent<XPComponentChat>(), ATPropertyObserver.SourceReference.Default);
            this.m_observer.AddSource(this.m_contactList, ATPropertyObserver.SourceReference.Default);
        }

        /// <summary>
        /// Persists the contact list, reminders, appointments and toast settings before the base
        /// class stops the component.
        /// </summary>
        internal override void OnStopping()
        {
            this.ContactList.ResetFirstRefresh();
            this.ContactList.SaveLocal();
            this.Reminder.SaveLocal();
            this.Appointment.SaveLocal();
            this.m_infoWhenAvailableToastManager.SaveInfoWhenAvailableSettings();

            base.OnStopping();
        }

        /// <summary>
        /// Steps before base.StartAsync must finish before the component reports Running, which is
        /// why the contact list and search are loaded first. An error there puts the component in
        /// an error state but still runs the base start. Reminders and appointments load afterwards
        /// in separate try blocks, so a failure in one does not skip the other.
        /// </summary>
        internal override async Task StartAsync()
        {
            try
            {
                var presence = this.Root.GetComponent<XPComponentPresence>();
                var server = this.Root.GetComponent<XPComponentServer>();
                var chat = this.Root.GetComponent<XPComponentChat>();

                // wait for dependent components first
                if (presence != null && server != null)
                {
                    // make synchronous calls, because both component must have been init
                    await server.WaitRunning().ContinueWithThreadPool(false);
                    await presence.WaitRunning().ContinueWithThreadPool(false);
                }

                var config = this.Root.GetComponent<XPComponentConfiguration>();
                if (config != null)
                {
                    await config.WaitRunning().ContinueWithThreadPool(false);
                }


                // Only kick off initialization steps and send Running state after all dependent components are initialized
                // Whenever this component enters the Running state, the HasLoaded property must be valid!

                this.m_contactUserService.Start(this.Root.Unity, server.UserServices, presence?.PresenceClient, this.EvaluateUserServiceData());
                // The user-service extension is started with the data types and IM filter derived
                // from the current workplace and channels. Later changes arrive through the
                // observer handlers.
                this.m_contactUserService.IMStateFilter = this.EvaluateIMFilter();

                XPLog.Contacts.INFO("XPComponentContacts({0}): entering await ContactList.InitAsync", this.Root.Key);
                await this.ContactList.InitAsync().ContinueWithThreadPool(false);
                XPLog.Contacts.INFO("XPComponentContacts({0}): exit await ContactList.InitAsync", this.Root.Key);

                XPLog.Contacts.INFO("XPComponentContacts({0}): entering await InitSearch", this.Root.Key);
                await this.InitSearch().ContinueWithThreadPool(false);
                XPLog.Contacts.INFO("XPComponentContacts({0}): exit await InitSearch", this.Root.Key);

                XPLog.Contacts.INFO("XPComponentContacts({0}): entering UpdateSelf", this.Root.Key);
                // Monitoring of the own contact is enabled only now, after the contact list and
                // search exist, and is forced on for the current Self.
                this.m_selfMonitoringEnabled = true;
                this.UpdateSelf(config?.Self, a_enableMonitoring: true);
                XPLog.Contacts.INFO("XPComponentContacts({0}): exit UpdateSelf", this.Root.Key);

                this.ContactInfoService.StartObserver();
                XPLog.Contacts.INFO("XPComponentContacts({0}): done", this.Root.Key);
                
                // Turns on the number table that SearchWellknownNumberAsync checks through
                // HasWellknownNumbers.
                this.m_localSearchEx.EnableWellknownNumbers = true;
                this.RefreshTeamInfoConfig();
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
                this.SetErrorStateFromStart(ex);
            }

            await base.StartAsync().ContinueWithThreadPool(false);

            try
            {
                // Refreshes the list's contacts from the now-initialised search once the component
                // is Running.
                await this.ContactList.RefreshCollectionContactsAsync(true).ContinueWithThreadPool(false);

                XPLog.Contacts.INFO("XPComponentContacts({0}): entering await Reminder.InitAsync", this.Root.Key);
                await this.Reminder.InitAsync().ContinueWithThreadPool(false);
                XPLog.Contacts.INFO("XPComponentContacts({0}): exit await Reminder.InitAsync", this.Root.Key);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }

            try
            {
                XPLog.Contacts.INFO("XPComponentContacts({0}): entering await Appointment.InitAsync", this.Root.Key);
                await this.Appointment.InitAsync().ContinueWithThreadPool(false);
                XPLog.Contacts.INFO("XPComponentContacts({0}): exit await Appointment.InitAsync", this.Root.Key);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }
        }

        /// <summary>
        /// Clears the monitoring flag before disabling Self's monitor. Any UpdateSelf that runs
        /// afterwards without an explicit choice leaves monitoring off.
        /// </summary>
        internal override Task StopAsync()
        {
            try
            {
                this.m_search.Deinit();
                this.m_selfMonitoringEnabled = false;
                this.Self?.EnableMonitor(false);
                this.m_contactUserService.Stop();
                this.m_selfExtensions.Clear();

                this.ContactList.Stop();
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }

            return base.StopAsync();
        }

        /// <summary>
        /// Keeps a contact referenced for visibility tracking while the component is running. Only
        /// the first contact added to an empty set starts the 60-second timer. Later contacts use
        /// the timer that is already running, and adding a contact already in the set changes
        /// nothing.
        /// </summary>
        internal void TriggerVisibility(XPContact a_contact)
        {
            if (a_contact == null || this.State != XPComponentState.Running)
            {
                return;
            }

            lock (this.m_triggerVisibility)
            {
                if (this.m_triggerVisibility.Add(a_contact))
                {
                    if (this.m_triggerVisibility.Count == 1)
                    {
                        Task.Delay(TimeSpan.FromSeconds(TiggerVisibilitySeconds))
                            .ContinueWith(t => this.UpdateVisibility());
                    }
                }
            }
        }

        /// <summary>
        /// At each tick, contacts not marked visible since the last tick leave the set and lose
        /// monitoring. The rest have IsVisible reset so the next tick can see whether they were
        /// shown again. The timer re-arms while the set is not empty, and the contact updates run
        /// outside the lock.
        /// </summary>
        private void UpdateVisibility()
        {
            List<XPContact> toInvisible, toVisible;

            lock (this.m_triggerVisibility)
            {
                toInvisible = this.m_triggerVisibility.Where(x => !x.IsVisible).ToList();
                toInvisible.ForEach(x => this.m_triggerVisibility.Remove(x));
                toVisible = this.m_triggerVisibility.ToList();

                if (this.m_triggerVisibility.Count > 0)
                {
                    Task.Delay(TimeSpan.FromSeconds(TiggerVisibilitySeconds))
                        .ContinueWith(t => this.UpdateVisibility());
                }
            }

            toInvisible.ForEach(x => x.IsMonitored = false);
            toVisible.ForEach(x => x.IsVisible = false);
        }

        /// <summary>
        ///     Search first well-known-number
        /// </summary>
        internal XPCallNumberType SearchNumberType(ATUri a_searchValue)
        {
            // Blocks on the result. With a_noAsync the lookup has no await path and finishes
            // synchronously. Without a loaded number table it skips the remote query and returns
            // Any.
            var result = this.SearchWellknownNumberAsync(a_searchValue, CancellationToken.None, true).Result;
            return result?.Item1 ?? XPCallNumberType.Any;
        }
        /// <summary>
        ///     Search first well-known-number
        /// </summary>
        internal VDCSearchResponse SearchWellknown(ATUri a_searchValue)
        {
            // Wraps a well-known contact (conference or voicemail) as a successful one-contact
            // response. Other results, including AnyDevice, give the empty response.
            var result = this.SearchWellknownNumberAsync(a_searchValue, CancellationToken.None, true).Result;
            if (result?.Item2 != null)
                return new VDCSearchResponse(VDCSearchState.Success, new[] { result.Item2.BaseContact }, null, null);

            return VDCSearchResponse.Empty;
        }

        /// <summary>
        ///     Search first well-known-number
        /// </summary>
        internal async Task<XPCallNumberType> SearchNumberTypeAsync(ATUri a_searchValue, CancellationToken a_cancellationToken)
        {
            var result = await this.SearchWellknownNumberAsync(a_searchValue, a_cancellationToken).ContinueWithThreadPool(false);
            return result?.Item1 ?? XPCallNumberType.Any;
        }
        /// <summary>
        ///     Search first well-known-number
        /// </summary>
        internal async Task<VDCSearchResponse> SearchWellknownAsync(ATUri a_searchValue, CancellationToken a_cancellationToken)
        {
            var result = await this.SearchWellknownNumberAsync(a_searchValue, a_cancellationToken).ContinueWithThreadPool(false);
            if (result?.Item2 != null)
                return new VDCSearchResponse(VDCSearchState.Success, new[] { result.Item2.BaseContact }, null, null);

            return VDCSearchResponse.Empty;
        }
        /// <summary>
        /// Classifies a number as conference, voicemail, any-device or call-center queue, and
        /// builds a temporary contact for the first two. The local number table is used when
        /// loaded; otherwise the remote service is asked unless a_noAsync is set. Results are
        /// cached only when a contact was built or the remote service answered. Invalid URIs, URIs
        /// without a number and exceptions give null.
        /// </summary>
        private async Task<Tuple<XPCallNumberType, XPContact>> SearchWellknownNumberAsync(ATUri a_searchValue, CancellationToken a_cancellationToken, bool a_noAsync = false)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_searchValue))
            {
                return null;
            }

            if (m_localSearchCache.TryGetValue(a_searchValue, out var cached))
            {
                return cached;
            }
            try
            {
                Dictionary<string, object> dictValues = null;
                if (!string.IsNullOrEmpty(a_searchValue.Number))
                {
                    ATTCallNumber number = null;
                    var numberFormat = CallNumberFormatWrapper.Default;
                    var telephony = this.Root.GetComponent<XPComponentTelephony>();
                    if (telephony != null)
                    {
                        // The telephony component normalises the URI into a call number and
                        // supplies the display format. Without it the raw number text is used with
                        // the default format.
                        number = telephony.ToCallNumber(a_searchValue, enumCallNumbers.CN_UNKNOWN, true);
                        numberFormat = telephony.NumberFormat;
                    }
                    number ??= new ATTCallNumber(a_searchValue.Number);

                    var type = ATTInternalNumberType.Unknown;
                    var updateCache = false;

                    if (this.m_localSearchEx.HasWellknownNumbers)
                    {
                        var res = this.m_localSearchEx.SearchWellknownNumber(number, true);
                        number = res.Item1;
                        type = res.Item2;
                    }
                    else if (!a_noAsync)
                    {
                        type = await this.m_localSearch.Interface.GetNumberTypeAsync(null, number).ContinueWithThreadPool(false);
                        updateCache = true;
                    }

                    var xtype = XPCallNumberType.Any;
                    // Unknown and unlisted types leave the result as Any with no contact. For
                    // AnyDevice and CallCenter only the type is returned.
                    switch (type)
                    {
                        case ATTInternalNumberType.Conference:
                            xtype = XPCallNumberType.Conference;
                            dictValues = new Dictionary<string, object> {
                                { "displayName", ResX.Ids_WellKnownContactConference},
                                { "telephoneNumber3", ATTCallNumber.ToUri(number, true, true) }
                            };
                            break;
                        case ATTInternalNumberType.VoiceMail:
                            xtype = XPCallNumberType.Voicemail;
                            dictValues = new Dictionary<string, object> {
                                { "displayName", ResX.Ids_WellKnownContactVoicemail },
                                { "xp_voicemailnumber", new VDCFieldCallNumber("xp_voicemailnumber", numberFormat.FormatDisplayNumber(number, XPCallNumberDisplayFormat.Default, true)) }
                            };
                            break;
                        case ATTInternalNumberType.AnyDevice:
                            xtype = XPCallNumberType.AnyDevice;
                            break;
                        case ATTInternalNumberType.CallCenter:
                            xtype = XPCallNumberType.CallCenterQueue;
                            break;
                    }

                    XPContact contact = null;
                    if (dictValues != null)
                    {
                        // The temporary contact carries only a localised display name and the
                        // number field matching its kind. Attach links a contact reference to it.
                        contact = XPContact.Create(this.Root, new VDCContact(VDCAdapter.Temporary, dictValues));
                        XPContactReference.Attach(contact);

                        updateCache = true;
                    }

                    if (updateCache)
                    {
                        // AddOrUpdate keeps an entry that another caller stored first, so
                        // concurrent lookups of one URI all end up with the same cached tuple.
                        cached = m_localSearchCache.AddOrUpdate(a_searchValue, k => Tuple.Create(xtype, contact), (k, old) => old);
                    }
                    else
                    {
                        cached = Tuple.Create(xtype, contact);
                    }
                    return cached;
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Uses only the local number table, without building a contact or touching the cache.
        /// Call-center and unknown numbers map to Any.
        /// </summary>
        internal XPCallNumberType GetWellknownNumberType(ATTCallNumber a_number)
        {
            try
            {
                var type = this.m_localSearchEx.SearchWellknownNumber(a_number, true);
                if (type != null)
                {
                    switch (type.Item2)
                    {
                        case ATTInternalNumberType.Conference: return XPCallNumberType.Conference;
                        case ATTInternalNumberType.AnyDevice: return XPCallNumberType.AnyDevice;
                        case ATTInternalNumberType.VoiceMail: return XPCallNumberType.Voicemail;
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
            return XPCallNumberType.Any;
        }
        /// <summary>
        /// Remembers which contact URIs show a picture. Null or empty URIs always read as false and
        /// are never stored.
        /// </summary>
        internal bool GetShowPictureCache(ATUri a_uri)
        {
            if (ATUri.IsUriNullOrEmpty(a_uri))
            {
                return false;
            }
            lock (this.m_showPictureCache)
            {
                return this.m_showPictureCache.Contains(a_uri);
            }
        }
        internal void SetShowPictureCache(ATUri a_uri, bool a_show)
        {
            if (ATUri.IsUriNullOrEmpty(a_uri))
            {
                return;
            }
            lock (this.m_showPictureCache)
            {
                if (a_show)
                {
                    this.m_showPictureCache.Add(a_uri);
                }
                else
                {
                    this.m_showPictureCache.Remove(a_uri);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Adapters are refreshed only while the component state is at most Running. On Connected,
        /// cached number types are dropped, toasts are reinitialised and user-service data is
        /// recomputed. NotConnected resets toasts, and other states leave them alone. Contact-list
        /// commands are enabled only while connected.
        /// </summary>
        protected override async void OnConnectionStateChanged(XPComponentServer a_source, PropertyChangedEventArgs a_change)
        {
            base.OnConnectionStateChanged(a_source, a_change);

            try
            {
                if (this.State <= XPComponentState.Running)
                {
                    await this.UpdateAdapters(a_source).ContinueWithThreadPool(false);
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }

            if (a_source.ConnectionState == ATConnectionState.Connected)
            {
                this.m_localSearchCache.Clear();
                this.m_infoWhenAvailableToastManager.Initialize(true);

                if (this.m_contactUserService != null)
                {
                    this.m_contactUserService.UserServiceData = this.EvaluateUserServiceData();
                }
            }

            if (a_source.ConnectionState == ATConnectionState.NotConnected)
            {
                this.m_infoWhenAvailableToastManager.Initialize(false);
            }

            this.m_contactListCommandProvider.SetConnectionEnabledState(a_source.ConnectionState == ATConnectionState.Connected);
        }

        /// <summary>
        /// Runs a configuration-triggered re-init on the thread pool. InitSearch then skips it when
        /// the tracked settings are unchanged. Nothing happens without a configuration component.
        /// </summary>
        private void SearchConfigChanged()
        {
            if (this.Root.GetComponent<XPComponentConfiguration>() == null)
            {
                return;
            }

            XPLog.Contacts.TRACE("Triggering InitSearch-reInit");

            Task.Run(async () =>
            {
                try
                {
                    await this.InitSearch(true, true).ContinueWithThreadPool(false);
                }
                catch (Exception ex)
                {
                    XPLog.Contacts.ERROR(ex);
                }
            });
        }

        /// <summary>
        /// Builds or rebuilds the ContactSearch under the async lock. A re-init pauses contact-list
        /// refreshes and deinitialises the old search. The finally block releases the lock and
        /// resumes refreshes only if they were paused. Init errors are logged without throwing, and
        /// adapters are updated afterwards either way.
        /// </summary>
        private async Task InitSearch(bool a_reInit = false, bool a_configChanged = false)
        {
            var lck = await this.m_lockSearchInit.LockAsync().ContinueWithThreadPool(false);
            try
            {
                var config = this.Root.GetComponent<XPComponentConfiguration>();
                // A configuration trigger only proceeds when one of the two tracked settings
                // differs from the values of the last init.
                if (a_configChanged)
                {
                    if (config == null)
                    {
                        return;
                    }

                    // SearchConfigChanged is triggered by LOTS OF OTHER STUFF
                    if (this.m_configAddressbooksPrioritizeLocalAddressbooksHigherThanVDir == config.ClientTemplate.AddressbooksPrioritizeLocalAddressbooksHigherThanVDir &&
                        this.m_configConnectToOutlookDefaultContactsFolder == config.ClientTemplate.ConnectToOutlookDefaultContactsFolder)
                    {
                        XPLog.Contacts.TRACE("InitSearch skipped, config has not changed");
                        return;
                    }
                }

                if (this.m_search.IsInitialized)
                {
                    if (!a_reInit)
                    {
                        return;
                    }

                    XPLog.Contacts.TRACE("ContactSearch-Deinit triggert by reInit");
                    this.ContactList.DisableRefresh();
                    this.m_search.Deinit();
                }
                else
                {
                    // On a first init refreshes were never paused, so the finally block must not
                    // enable them.
                    a_reInit = false;
                }


                // Init ContactSearch
                var vdcConfigs = new List<VDCConfig>();
                var vdcFactories = new List<IVDCFactory>();

                // With a server component the order is MyProfile, then the local client config if
                // any, then Roster. If local address books are not prioritised, Roster goes to
                // index 1 instead: [MyProfile, Local, Roster] becomes [MyProfile, Roster, Local].
                // Without a local config, index 1 is the end.
                if (this.Root.HasComponent(XPComponentType.Server))
                {
                    vdcConfigs.Add(VDCConfig.CreateDefault(VDCProvider.MyProfile));

                    var local = this.CreateVDirClientConfig(config);
                    if (local != null)
                    {
                        vdcConfigs.Add(local);
                    }

                    this.m_configAddressbooksPrioritizeLocalAddressbooksHigherThanVDir = config != null && config.ClientTemplate.AddressbooksPrioritizeLocalAddressbooksHigherThanVDir;
                    if (this.m_configAddressbooksPrioritizeLocalAddressbooksHigherThanVDir)
                    {
                        vdcConfigs.Add(VDCConfig.CreateDefault(VDCProvider.Roster));
                    }
                    else
                    {
                        vdcConfigs.Insert(1, VDCConfig.CreateDefault(VDCProvider.Roster));
                    }
                }
                else
                {
                    // Without a server component only the local client config is used, so the list
                    // can be empty when local search is off or telephony is missing.
                    var local = this.CreateVDirClientConfig(config);
                    if (local != null)
                    {
                        vdcConfigs.Add(local);
                    }
                }

                vdcFactories.Add(this.ContactList.ContactList);

                // The contact list is always a factory. The second factory depends on the
                // EnableLocalSearch component flag.
                if ((this.Root.ComponentFlags & XPComponentFlags.EnableLocalSearch) == XPComponentFlags.EnableLocalSearch)
                {
                    vdcFactories.Add(new VDServerSearchFactory());
                }
                else
                {
                    vdcFactories.Add(new VDSearchFactory());
                }

                XPLog.Contacts.INFO($"ContactSearch-Init: {string.Join(", ", vdcConfigs.Select(x => $"{x.Provider}/{x.Name}"))}");
                if (!this.m_search.Init(vdcConfigs, this.Root.Unity, vdcFactories))
                {
                    XPLog.Contacts.ERROR("ContactSearch-Init failed");
                    this.m_search.InitErrors.ForEach(e => XPLog.Contacts.ERROR($"Config={e.Key}, Error={e.Value}"));
                }
                XPLog.Contacts.TRACE("ContactSearch-Init done");

                // Adapters are read only after Init, because UpdateAdapters returns early while
                // the search is uninitialised.
                try
                {
                    // Init ContactSet and -list, after ContactSearch has init
                    await this.UpdateAdapters(null).ContinueWithThreadPool(false);
                }
                catch (Exception ex)
                {
                    XPLog.Contacts.ERROR(ex);
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR($"ContactSearch-Init failed: {ex}");
                throw;
            }
            finally
            {
                lck.SafeDispose();
                if (a_reInit)
                {
                    this.ContactList.EnableRefresh();
                }
            }
        }

        /// <summary>
        /// Records the Outlook default-folder setting before any other check, so InitSearch's
        /// change test sees it even when no config is built. A local client config exists only with
        /// the EnableLocalSearch flag and a telephony component, whose number conversions it uses.
        /// </summary>
        VDCConfig CreateVDirClientConfig(XPComponentConfiguration a_config)
        {
            this.m_configConnectToOutlookDefaultContactsFolder = a_config != null && a_config.ClientTemplate.ConnectToOutlookDefaultContactsFolder;

            if (!this.Root.ComponentFlags.HasFlag(XPComponentFlags.EnableLocalSearch))
            {
                return null;
            }
            var telephony = this.Root.GetComponent<XPComponentTelephony>();
            if (telephony != null)
            {
                var wrapper = new CnoServiceWrapper(telephony);
                return new VDClientConfig
                (
                    VDCProvider.VDirClient,
                    VDCConfig.VDirLocalDefaultId,
                    "Res:Lokale Kontakte",
                    wrapper.DisplayToHashCode,
                    wrapper.DisplayToDialable,
                    wrapper.DisplayToDisplay,
                    wrapper.AutoStripExtDialPrefix,
                    wrapper.GetCountryCode,
                    this.m_configConnectToOutlookDefaultContactsFolder
                );
            }
            return null;
        }

        /// <summary>
        /// Re-reads the search's adapters when called internally (null source) or when the server
        /// is connected. An empty result is treated as an error and logged. When the roster adapter
        /// appears for the first time and default extensions load references, the list's reference
        /// contacts are refreshed.
        /// </summary>
        private async Task UpdateAdapters(XPComponentServer a_source)
        {
            try
            {
                if (!this.m_search.IsInitialized)
                {
                    return;
                }

                if (a_source == null || a_source.ConnectionState == ATConnectionState.Connected)
                {
                    // Roster presence is captured before Adapters is replaced, which lets the
                    // first appearance be told apart from later updates.
                    var anyVDir = this.Adapters.Any(a => a.Provider == VDCProvider.Roster);
                    this.Adapters = await this.m_search.GetAdaptersAsync().ContinueWithThreadPool(false);
                    XPLog.Contacts.INFO("Initalized adapters, count={0}", this.Adapters.Count);
                    if (this.Adapters.Count == 0)
                    {
                        throw new XPException("No search adapters");
                    }

                    if (!anyVDir)
                    {
                        if (this.Adapters.Any(a => a.Provider == VDCProvider.Roster))
                        {
                            if (this.CreateContactExtensions(XPContactExtensions.Default).Contains(this.m_contactReference))
                            {
                                // Initial contactlist load now uses TEMP_... contacts, but we must update if VDir goes first online
                                XPLog.Contacts.INFO("Updating contactlist reference contacts after VDir goes first online");
                                await this.ContactList.RefreshCollectionContactsAsync(false).ContinueWithThreadPool(false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR("Initializing adapters failed: {0}", ex);
            }
        }

        /// <summary>
        /// Event handler, so exceptions are logged here rather than propagated.
        /// </summary>
        private async void EvtOnAdaptersChanged(object sender, EventArgs e)
        {
            try
            {
                await this.UpdateAdapters(null).ContinueWithThreadPool(false);
                await this.m_infoWhenAvailableToastManager.LoadSavedContacsWhenAvailable().ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
        }
        #endregion

        #region IDisposable
        private bool m_disposed;
        /// <summary>
        /// The m_disposed guard makes repeated calls skip the owned objects and only run the base
        /// Dispose. The event unsubscription happens only for explicit disposal. Every owned object
        /// receives the same flag.
        /// </summary>
        protected override void Dispose(bool a_disposing)
        {
            if (!this.m_disposed)
            {
                this.m_disposed = true;
                if (a_disposing)
                {
                    this.m_search.OnAdaptersChanged -= this.EvtOnAdaptersChanged;
                }

                this.m_contactUserService.SafeDispose(a_disposing);
                this.m_selfExtensions.SafeDispose(a_disposing);

                this.m_observer.SafeDispose(a_disposing);
                this.m_contactListCommandProvider.SafeDispose(a_disposing);
                this.m_search.SafeDispose(a_disposing);
                this.m_contactList.SafeDispose(a_disposing);
                this.m_reminder.SafeDispose(a_disposing);
                this.m_appointment.SafeDispose(a_disposing);
                this.m_localSearch.SafeDispose(a_disposing);
                this.m_localSearchEx.SafeDispose(a_disposing);
                this.m_lockSearchInit.SafeDispose(a_disposing);
                this.m_infoWhenAvailableToastManager.SafeDispose(a_disposing);
            }
            base.Dispose(a_disposing);
        }
        #endregion    

        #region TeamInfo

        /// <summary>
        /// Any change in the telephony number table can change well-known-number types, so all
        /// cached results are dropped.
        /// </summary>
        private void m_localSearchEx_OnChanged(object sender, ATEventArg<ATTServiceEventFlags> e)
        {
            this.m_localSearchCache.Clear();
        }

        internal bool TeamInfoNoInternalMark => this.m_teamInfoNoInternalMark;

        /// <summary>
        /// Line state is shown when the configured pattern matches the line address or the XMPP
        /// form of the user URI. Without a configured pattern, or on any error, it is hidden.
        /// </summary>
        internal bool TeamInfoShowLineState(string a_lineAddress, ATUri a_userUri)
        {
            try
            {
                var filter = this.m_teamInfoShowLineStateFilter;
                if (filter == null)
                {
                    return false;
                }

                if (a_lineAddress != null && filter.IsMatch(a_lineAddress))
                {
                    return true;
                }

                var data = Root.Main.ConvertUserUri(a_userUri, ATUri.UriKind.XMPP, false, false);
                if (ATUri.IsUriValidAndNotEmpty(data.Item2, ATUri.UriKind.XMPP) && filter.IsMatch(data.Item2.Value))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }

            return false;
        }
        /// <summary>
        /// Reads the bit mask: with the default 1, CTI agents show ACD info and TeamDesk agents do
        /// not. Other providers never show it.
        /// </summary>
        internal bool TeamInfoShowACDInfo(XPAgentProvider a_provider)
        {
            switch (a_provider)
            {
                case XPAgentProvider.CTI: return (this.m_teamInfoShowACDInfo & 1) != 0;
                case XPAgentProvider.TeamDesk: return (this.m_teamInfoShowACDInfo & 2) != 0;
                default: return false;
            }
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Re-reads team-info settings from the client template, or resets them to defaults without
        /// a configuration component. An invalid pattern throws from the Regex constructor. The
        /// error is logged, the internal-mark flag already holds its new value, and the remaining
        /// settings keep their previous values.
        /// </summary>
        private void RefreshTeamInfoConfig()
        {
            try
            {
                var configuration = this.Root.GetComponent<XPComponentConfiguration>();
                if (configuration == null)
                {
                    this.m_teamInfoNoInternalMark = false;
                    this.m_teamInfoShowLineStateFilter = null;
                    this.m_teamInfoShowACDInfo = 1;
                    XPContactTeamInfoToBooleanConverter.Instance.ShowForwardInfoWithFollowMe = false;
                    return;
                }

                var clientTemplate = configuration.ClientTemplate;
                // The lower-case key is tried first, and only when it is absent is the mixed-case
                // key read as a boolean, defaulting to false.
                if (!clientTemplate.Get("ContactTeamInfo.NoInternalMark".ToLower(), out this.m_teamInfoNoInternalMark))
                {
                    this.m_teamInfoNoInternalMark = clientTemplate.GetBool("ContactTeamInfo.NoInternalMark", false);
                }
                var filter = clientTemplate.GetString("ContactTeamInfo.ShowLineState", null);
                if (string.IsNullOrWhiteSpace(filter))
                {
                    this.m_teamInfoShowLineStateFilter = null;
                }
                else
                {
                    // Matching ignores case, so a pattern written in upper case also matches
                    // lower-case line addresses and user URIs.
                    this.m_teamInfoShowLineStateFilter = new Regex(filter, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }

                this.m_teamInfoShowACDInfo = clientTemplate.GetInt("ContactTeamInfo.ShowACDInfo", 1);
                XPContactTeamInfoToBooleanConverter.Instance.ShowForwardInfoWithFollowMe = clientTemplate.GetBool("ContactTeamInfo.ShowForwardInfoWithFollowMe", false);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
        }

        /// <summary>
        /// Answers which contact-list group a contact is subscribed through. It is found via the
        /// contact's IM address and returned as the list adapter's DN URI. Contact-list contacts,
        /// contacts without an IM address, contacts not in the list, user contacts and errors all
        /// give null.
        /// </summary>
        private (ATUri, ATUri[])? QueryContactListSubscriptions(VDCContact a_contact)
        {
            try
            {
                // Keine Self- oder CLS-Contacts, für die soll die Checkbox nicht erscheinen.
                if (a_contact == null || a_contact is CLSContact)
                {
                    return null;
                }

                var imAddress = a_contact.IMAddress.GetValueOrDefault((ATUri)null);
                if (ATUri.IsUriNullOrEmpty(imAddress))
                {
                    return null;
                }

                var listContact = this.m_contactList.ContactList.FindFirst(imAddress, VDCMatchMode.IMAddress); 
                if (listContact == null || listContact.IsUserContact)
                {
                    return null;
                }
                return (listContact.AdapterRef.AdapterDNUri(), (ATUri[])null);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns a new unsorted set wrapping the extensions selected by the flags. Callers own
        /// the result.
        /// </summary>
        public XPContactExtensionSet CreateExtensionSet(XPContactExtensions a_extensions = XPContactExtensions.Default, bool a_autoMonitor = false)
        {
            return new XPContactExtensionSet(new ContactExtensionSet(this.CreateContactExtensions(a_extensions), null, false, ContactSortMode.Off, XPLog.Contacts), a_autoMonitor);
        }

        /// <summary>
        /// Maps request flags to the shared extension instances. References load when explicitly
        /// enabled, or when requested by default and the component flag
        /// DefaultContactAutoLoadReferences is set. User-service data and pictures load for either
        /// their Default or their Enabled flag. Disabled sets none of these and gives an empty
        /// list.
        /// </summary>
        private List<IExtension<VDCContact>> CreateContactExtensions(XPContactExtensions a_extensions)
        {
            var extensions = new List<IExtension<VDCContact>>();

            if (this.m_contactReference != null)
            {
                if (a_extensions.HasFlag(XPContactExtensions.AutoLoadReferences_Enabled) ||
                   (a_extensions.HasFlag(XPContactExtensions.AutoLoadReferences_Default) && this.Root.ComponentFlags.HasFlag(XPComponentFlags.DefaultContactAutoLoadReferences)))
                {
                    extensions.Add(this.m_contactReference);
                }
            }

            if (this.m_contactUserService != null && (
                a_extensions.HasFlag(XPContactExtensions.RequestUserServiceInfos_Default) ||
                a_extensions.HasFlag(XPContactExtensions.RequestUserServiceInfos_Enabled)))
            {
                extensions.Add(this.m_contactUserService);
            }

            if (this.m_contactPicture != null && (
                a_extensions.HasFlag(XPContactExtensions.RequestPicture_Default) ||
                a_extensions.HasFlag(XPContactExtensions.RequestPicture_Enabled)))
            {
                extensions.Add(this.m_contactPicture);
            }

            return extensions;
        }

        /// <summary>
        /// The data elements of the user service subscribed for contacts: availability and roles
        /// always, presence with the workplace's presence feature, telephone and call center data
        /// with telephony and the IM state with chat.
        /// </summary>
        private USMDataType[] EvaluateUserServiceData()
        {
            // A client with the presence feature, telephony and chat ends up with nine data types:
            // two base, two presence, four telephony and one IM.
            var data = new List<USMDataType> { USMDataType.Available, USMDataType.RoleAndRights };
            if (this.Root.GetComponent<XPComponentConfiguration>()?.Workplace?.HasFeature(ATFeature.Presence) == true)
            {
                data.Add(USMDataType.PresenceState);
                data.Add(USMDataType.PresenceStateDetail);
            }
            if (this.Root.HasComponent(XPComponentType.Telephony))
            {
                data.AddRange(new[] { USMDataType.Telephone, USMDataType.TelephoneDetail, USMDataType.PickUpCalls, USMDataType.CallCenterState });
            }
            if (this.Root.HasComponent(XPComponentType.Chat))
            {
                data.Add(USMDataType.IM);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Starts from every IM state and removes the mailbox and SMS states whose channel chat
        /// does not offer. Without a chat component both are removed.
        /// </summary>
        private IMState EvaluateIMFilter()
        {
            var chat = this.Root.GetComponent<XPComponentChat>();
            var filter = IMState.Max;

            if (chat == null || !chat.Channels.HasFlag(IMChannels.Mail))
            {
                filter &= ~IMState.HasMailbox;
            }

            if (chat == null || !chat.Channels.HasFlag(IMChannels.SMS))
            {
                filter &= ~IMState.HasSMS;
            }
            return filter;
        }

    }
}

/*
 * Maintains the team panel data: for each visible contact-list group it keeps an observable list
 * of XPTeamItem entries and publishes the ordered (group, items) pairs through Teams. Refresh
 * hands contacts and groups to a task queue, where DoRefresh groups contacts by group id, folds
 * view-reference groups into the group that references them, keeps only visible groups, orders
 * them by TeamPosition and rebuilds each team the refresh mode allows. Each group's lists are
 * created once per group id and reused; a temp list is filled, refreshed and sorted, then swapped
 * into the observable list. The Set* methods push per-group team settings to the server through
 * the contacts component, and Init makes telephony device changes trigger a re-sort on the same
 * queue.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    public class XPTeamList
    {
        private readonly XPhoneClient m_root;
        /// <summary>
        /// Resolved lazily by the Parent property on first use.
        /// </summary>
        private XPComponentContacts m_parent = null;
        internal XPContactListTeamPhoneCommandBuilder TeamPhoneCommandBuilder { get; private set; }

        private readonly object m_initSync = new object();
        /// <summary>
        /// Per group id: the observable list, the read-only wrapper that Teams hands out, and a
        /// scratch list that is filled, refreshed and sorted before Swap. Entries are added by
        /// GetEditableContactLists and never removed in this class.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Tuple<
                                                          ATObservableCollection<XPTeamItem>,      // editable list
                                                          ATReadOnlyObservableCollection<XPTeamItem>, // readonly version of editable list
                                                          ATThreadSafeList<XPTeamItem>>> m_editableTeams;
        /// <summary>
        /// Reuses one XPTeamItem per contact across refreshes and across groups;
        /// CreateNewTeamListAndSwap replaces the whole dictionary with only the items used in the
        /// latest build.
        /// </summary>
        private ConcurrentDictionary<XPContact, XPTeamItem> m_teamItemsCache = new ConcurrentDictionary<XPContact, XPTeamItem>();
        /// <summary>
        /// Backing list for Teams; its content is replaced through Swap at the end of each rebuild,
        /// so the Teams instance itself never changes.
        /// </summary>
        private readonly ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> m_teams;
        public ATReadOnlyObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> Teams { get; private set; }

        public CLSContactDisplayNameType SearchResultDisplayNameType { get; set; }
        /// <summary>
        /// Not assigned in the constructor, so it starts at the enum's default value.
        /// </summary>
        public CLSContactInfoTextType SearchResultInfoTextType { get; set; }

        /// <summary>
        /// Starts as All, so every visible team is built until SetRefreshMode says otherwise.
        /// </summary>
        private XPTeamListRefreshMode m_refreshMode = XPTeamListRefreshMode.All;
        /// <summary>
        /// Read only in SelectedGroups mode; stays null until SetRefreshMode is called with that
        /// mode.
        /// </summary>
        private HashSet<Guid> m_selectedRefreshGroups;

        /// <summary>
        /// Refreshes, sort-order re-sorts and device-change re-sorts are all queued here rather
        /// than run on the caller's thread.
        /// </summary>
        private readonly ATTaskQueue m_taskQueue = new ATTaskQueue();
        /// <summary>
        /// Null until Init has run; Init uses it to tell whether setup is already done.
        /// </summary>
        private ATPropertyObserver m_observer;


        internal XPTeamList(XPhoneClient a_root)
        {
            // Teams wraps m_teams once here, so consumers can bind to it before the first refresh
            // and keep that reference afterwards.
            m_root = a_root;
            m_editableTeams = new ConcurrentDictionary<Guid, Tuple<ATObservableCollection<XPTeamItem>,
                ATReadOnlyObservableCollection<XPTeamItem>,
                ATThreadSafeList<XPTeamItem>>>();
            m_teams = new ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>();
            Teams = new ATReadOnlyObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>(m_teams);
            TeamPhoneCommandBuilder = new XPContactListTeamPhoneCommandBuilder(a_root);
            SearchResultDisplayNameType = CLSContactDisplayNameType.DefaultDisplayName;
        }

        internal void Init()
        {
            // The lock plus the null check make Init idempotent: only the first call creates the
            // observer, even when several threads call it.
            lock (m_initSync)
            {
                if (m_observer == null)
                {
                    XPComponentTelephony telephony = m_root.GetComponent<XPComponentTelephony>();
                    // The observer is created with weak references; its handlers queue
                    // RefreshSortIfPhoneNumbers whenever ActiveDeviceOnline or ActiveDevice
                    // changes on the telephony component. Without Init, device changes never
                    // re-sort any team.
                    m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak);
                    m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceOnlineProperty, (s, e) => m_taskQueue.EnqueueAction(() => RefreshSortIfPhoneNumbers()));
                    m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceProperty, (s, e) => m_taskQueue.EnqueueAction(() => RefreshSortIfPhoneNumbers()));
                    m_observer.AddSource(telephony);
                }
            }
        }

        /// <summary>
        /// Returns true only when the configuration component, its Workplace and the
        /// TeamPanelWindow feature are all present; each failed check logs its own warning and
        /// returns false.
        /// </summary>
        public bool IsAvailable()
        {
            XPComponentConfiguration config = m_root.GetComponent<XPComponentConfiguration>();
            if (config == null)
            {
                XPLog.ContactList.WARNING("TeamList: Cannot get workplace Info for TeamPanelWindow, config is null");
                return false;
            }

            if (config.Workplace == null)
            {
                XPLog.ContactList.WARNING("TeamList: Cannot get workplace Info for TeamPanelWindow, config.Workplace is null");
                return false;
            }

            if (!config.Workplace.HasFeature(ATFeature.TeamPanelWindow))
            {
                XPLog.ContactList.WARNING("TeamList: Team-Panel Window is not allowed: no workplace for TeamPanelWindow.");
                return false;
            }

            return true;
        }

        internal void Refresh(IReadOnlyList<XPContact> a_contacts, IList<CLSGroup> a_groups, IList<CLSGroup> a_visibleGroups, Func<Guid, CLSGroup> a_getGroupFromCache)
        {
            // When both group lists are empty nothing is queued and Teams keeps its previous
            // content. Otherwise DoRefresh runs later on the queue with these same list instances,
            // so changes the caller makes to them in between are seen by the refresh.
            if (!a_groups.Any() && !a_visibleGroups.Any())
            {
                XPLog.ContactList.WARNING("TeamList: No groups available!");
                LogStartBuildTeams(nameof(DoRefresh), a_contacts, a_groups, a_visibleGroups, a_getGroupFromCache);
                return;
            }

            XPLog.ContactList.WARNING("TeamList: Enqueue start team refresh.");

            m_taskQueue.EnqueueAction(() => 
            {
                DoRefresh(a_contacts, a_groups, a_visibleGroups, a_getGroupFromCache);
            });
        }

        private void DoRefresh(IReadOnlyList<XPContact> a_contacts, IEnumerable<CLSGroup> a_groups, IEnumerable<CLSGroup> a_visibleGroups, Func<Guid, CLSGroup> a_getGroupFromCache)
        {
            try
            {
                XPLog.ContactList.INFO("TeamList: Start Refresh...");

                // When a_groups already is a List<CLSGroup> it is used as is, so
                // MergeGroupsAndServerSideGroups removes referenced groups from the caller's own
                // list; any other sequence is copied first.
                List<CLSGroup> groups = (a_groups as List<CLSGroup>) ?? a_groups.ToList();
                // Visibility is tested by HashSet membership, using CLSGroup's equality.
                HashSet<CLSGroup> visibleGroups = new HashSet<CLSGroup>(a_visibleGroups);

                LogStartBuildTeams(nameof(DoRefresh), a_contacts, groups, visibleGroups, a_getGroupFromCache);

                // Example: contact A in groups G1 and G2 and contact B in G1 give G1 -> [A, B] and
                // G2 -> [A].
                Dictionary<Guid, List<XPContact>> groupIdToContactsDict = CreateContactsToGroupsDictionary(a_contacts);
                MergeGroupsAndServerSideGroups(groups, groupIdToContactsDict);

                // Groups with contacts are looked up by id through a_getGroupFromCache; groups
                // from a_groups without any contact are appended so they can still appear as empty
                // teams.
                var allGroups = groupIdToContactsDict.Keys.Select(a_getGroupFromCache).ToList();
                allGroups.AddRange(groups.Where(a_groupId => !groupIdToContactsDict.ContainsKey(a_groupId.Id)));
                // A group that has contacts but is not in a_visibleGroups is dropped here, along
                // with its contacts.
                allGroups = allGroups.Where(a_group => visibleGroups.Contains(a_group)).ToList();

                SortGroups(allGroups);

                CreateNewTeamListAndSwap(allGroups, groupIdToContactsDict);
            }
            catch (Exception e)
            {
                // Failures, including the rethrow from CreateNewTeamListAndSwap, end here; m_teams
                // is left unchanged when the failure comes before its swap.
                XPLog.ContactList.ERROR(e);
            }
        }

        public Guid LastSelectedTeamPanelTab
        {
            // Reads the local app-data section of the user settings and returns Guid.Empty when
            // the configuration component or that section is missing.
            get
            {
                XPComponentConfiguration config = m_root.GetComponent<XPComponentConfiguration>();
                if (config != null)
                {
                    CCSectionContactListAppDataLocal snapshot = config.UserSettings.ContactListAppDataLocal;
                    if (snapshot != null)
                    {
                        return snapshot.LastSelectedTeamPanelTab;
                    }
                }

                return Guid.Empty;
            }
            set
            {
                try
                {
                    XPComponentConfiguration config = m_root.GetComponent<XPComponentConfiguration>();
                    if (config != null)
                    {
                        CCSectionContactListAppDataLocal snapshot = config.UserSettings.ContactListAppDataLocal;
                        if (snapshot != null)
                        {
                            // The value is written to a snapshot of the section, which is then
                            // committed, not to the section object itself.
                            snapshot = snapshot.GetSnapshot();
                            snapshot.LastSelectedTeamPanelTab = value;
                            // The commit runs through Task.Run without being awaited, so the
                            // setter returns before it finishes and the surrounding try does not
                            // see failures inside it.
                            Task.Run(async () =>
                            {
                                await snapshot.CommitChangesAsync(true).ContinueWithThreadPool(false);
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    XPLog.ContactList.WARNING(e);
                }
            }
        }

        public void SetRefreshMode(XPTeamListRefreshMode a_refreshMode, IList<Guid> a_selectedRefreshGroups = null)
        {
            // SelectedGroups needs at least one group id; otherwise ArgumentException is thrown
            // and the mode stays unchanged. The ids are copied, so later changes to the caller's
            // list have no effect. Other modes keep any earlier set, and the new mode takes effect
            // only on the next rebuild or sort change.
            if (a_refreshMode == XPTeamListRefreshMode.SelectedGroups)
            {
                if (a_selectedRefreshGroups == null || !a_selectedRefreshGroups.Any())
                {
                    throw new ArgumentException("Wenn a_refreshMode == XPTeamListRefreshMode.SelectedGroups darf a_selectedRefreshGroups nicht null sein.");
                }

                m_selectedRefreshGroups = new HashSet<Guid>();
                m_selectedRefreshGroups.UnionWith(a_selectedRefreshGroups);
            }

            m_refreshMode = a_refreshMode;
        }

        internal async Task SetSortOrder(CLSGroup a_group, CLSContactSortOrder a_sortOrder)
        {
            try
            {
                // Nothing happens when the order is unchanged or the refresh mode excludes the
                // group. Exceptions, including those from the server update, are logged and not
                // passed to the caller.
                if (a_group.TeamContactSortOrder == a_sortOrder)
                {
                    return;
                }

                if (!ShouldRefreshTeam(a_group.Id))
                {
                    return;
                };

                // The local value is set before sorting because the comparer reads the group's
                // sort order. The local re-sort runs through the task queue; the server update
                // does not wait for it.
                a_group.TeamContactSortOrder = a_sortOrder;

                m_taskQueue.EnqueueAction(() =>
                {
                    try
                    {
                        Tuple<ATObservableCollection<XPTeamItem>,       // editable list
                              ATReadOnlyObservableCollection<XPTeamItem>, // readonly version of editable list
                              ATThreadSafeList<XPTeamItem>> editableTeam = GetEditableContactLists(a_group.Id);
                        // The temp list is refreshed against telephony, then sorted by a comparer
                        // that reads the order just assigned, then swapped into the observable
                        // list.
                        RefreshContacts(editableTeam.Item3);
                        SortContacts(a_group, editableTeam.Item3);
                        editableTeam.Item1.Swap(editableTeam.Item3);
                    }
                    catch (Exception ex)
                    {
                        XPLog.ContactList.ERROR(ex);
                    }
                });
                await Parent.ContactList.UpdateGroupAsync(a_group,
                                                          a_teamPosition: null,
                                                          a_teamContactDisplayName: null,
                                                          a_teamContactInfoTextType: null,
                                                          a_teamContactSortOrder: a_sortOrder,
                                                          a_teamDisplayOptions: null)
                             .ContinueWithThreadPool(false);
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }


        /// <summary>
        /// A group counts as customized when any entry in CustomizedTeamPositionGroups has a
        /// non-empty GroupId equal to a_group.Id.ToString(); without a configuration component the
        /// answer is false.
        /// </summary>
        public bool GetIsCustomizedTeamPositioning(CLSGroup a_group)
        {
            XPComponentConfiguration config = Parent.Root.GetComponent<XPComponentConfiguration>();

            if (config == null)
            {
                return false;
            }

            IReadOnlyList<CCCustomData> customDatas = config.AppDataRoaming.CustomizedTeamPositionGroups;

            foreach (CCCustomData customData in customDatas)
            {
                string groupId = customData.GetString("GroupId", "");
                if (!string.IsNullOrEmpty(groupId))
                {
                    // string.Equals is ordinal and case-sensitive, and Guid.ToString() yields the
                    // lowercase hyphenated form, so a stored id must be in that exact form to
                    // match.
                    if (a_group.Id.ToString().Equals(groupId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal async Task SetCustomizedTeamPositioning(CLSGroup a_group)
        {
            try
            {
                // Works as a toggle: the current state is read from the live configuration, then
                // the opposite state is written to a snapshot.
                bool add = !GetIsCustomizedTeamPositioning(a_group);
                var snapshot = Parent.Root.GetComponent<XPComponentConfiguration>()?.AppDataRoaming.GetSnapshot();
                if (snapshot != null)
                {
                    List<CCCustomData> customDatas = new List<CCCustomData>(snapshot.CustomizedTeamPositionGroups);

                    if (add)
                    {
                        // The new entry carries only the GroupId key, which is all
                        // GetIsCustomizedTeamPositioning reads.
                        CCCustomData customData = new CCCustomData(null);
                        customData.Set("GroupId", a_group.Id.ToString());
                        customDatas.Add(customData);
                        snapshot.CustomizedTeamPositionGroups = customDatas;
                    }
                    else
                    {
                        // Only the first matching entry is removed; when none matches, the list is
                        // left as it is but the commit below still runs.
                        int index = customDatas.FindIndex(a_x => a_x.GetString("GroupId", "").Equals(a_group.Id.ToString()));

                        if (index >= 0)
                        {
                            customDatas.RemoveAt(index);
                            snapshot.CustomizedTeamPositionGroups = customDatas;
                        }
                    }

                    await snapshot.CommitChangesAsync(true).ContinueWithThreadPool(false);
                    // The group's flag changes only after the commit succeeds; a failed commit is
                    // caught below and leaves the flag as it was.
                    a_group.DisplayTeamItemsCustomized = add;
                }
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }

        internal async Task SetDisplayOptions(CLSGroup a_group, CLSDisplayOptions a_displayOptions)
        {
            try
            {
                // Returns early when the options are unchanged; otherwise sends only the display
                // options to the server, with every other team field null. The local group
                // property is not assigned here.
                if (a_group.TeamDisplayOptions == a_displayOptions)
                {
                    return;
                }
                await Parent.ContactList.UpdateGroupAsync(a_group,
                                                          a_teamPosition: null, 
                                                          a_teamContactDisplayName: null,
                                                          a_teamContactInfoTextType: null, 
                                                          a_teamContactSortOrder: null, 
                                                          a_teamDisplayOptions: a_displayOptions)
                             .ContinueWithThreadPool(false);

            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }

        internal async Task SetView(CLSGroup a_group, CLSContactDisplayNameType a_nameType)
        {
            try
            {
                // Same pattern as SetDisplayOptions: only the display name type is sent, and only
                // when it differs from the group's current value.
                if (a_group.TeamContactDisplayName == a_nameType)
                {
                    return;
                }
                await Parent.ContactList.UpdateGroupAsync(a_group,
                                                          a_teamPosition: null, 
                                                          a_teamContactDisplayName: a_nameType, 
                                                          a_teamContactInfoTextType: null, 
                                                          a_teamContactSortOrder: null,
                                                          a_teamDisplayOptions: null)
                             .ContinueWithThreadPool(false);
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }

        internal async Task SetInfoTextType(CLSGroup a_group, CLSContactInfoTextType a_type)
        {
            try
            {
                if (a_group.TeamContactInfoTextType == a_type)
                {
                    return;
                }
                // Positional arguments follow UpdateGroupAsync's order (position, display name,
                // info text type, sort order, display options), so only the info text type is
                // sent.
                await Parent.ContactList.UpdateGroupAsync(a_group,
                                                          null, null, a_type, null,
                                                          null).ContinueWithThreadPool(false);
                
                // Manual ordering is kept when the info text changes. Any other order follows the
                // new info text, and types with no case here fall back to ByName.
                if (a_group.TeamContactSortOrder == CLSContactSortOrder.NoneOrCustom)
                {
                    return;
                }

                // Example: with sort order ByName and a change to MobileNumber, the switch picks
                // ByMobileNumber and SetSortOrder re-sorts. The switch reads the group's property
                // after the update rather than a_type; SetSortOrder returns early when the chosen
                // order is already set.
                CLSContactSortOrder contactSortOrder = CLSContactSortOrder.ByName;
                switch (a_group.TeamContactInfoTextType)
                {
                    case CLSContactInfoTextType.Position:
                        contactSortOrder = CLSContactSortOrder.ByPosition;
                        break;

                    case CLSContactInfoTextType.TeamDisplayNumber:
                        contactSortOrder = CLSContactSortOrder.ByNumber;
                        break;

                    case CLSContactInfoTextType.MobileNumber:
                        contactSortOrder = CLSContactSortOrder.ByMobileNumber;
                        break;

                    case CLSContactInfoTextType.City:
                        contactSortOrder = CLSContactSortOrder.ByCity;
                        break;
                }
                await SetSortOrder(a_group, contactSortOrder).ContinueWithThreadPool(false);
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }

        private XPComponentContacts Parent
        {
            // Fetched on first use and cached afterwards; there is no lock, so concurrent first
            // calls may each run the lookup.
            get
            {
                if (m_parent != null)
                {
                    return m_parent;
                }

                m_parent = m_root.GetComponentThrow<XPComponentContacts>();
                return m_parent;
            }
        }

        private void RefreshSortIfPhoneNumbers()
        {
            // Runs on the task queue after a device change. Each current team's items are
            // refreshed against telephony, and the team is re-sorted and swapped only when an item
            // reported a change and the group's order is ByName; teams with other orders are
            // refreshed but keep their order.
            try
            {
                XPLog.ContactList.TRACE("RefreshSortIfPhoneNumbers: ActiveDevice or ActiveDeviceOnline changed: refresh phonenumbers if required...");
                foreach (Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> team in m_teams)
                {
                    var group = team.Item1;
                    Tuple<ATObservableCollection<XPTeamItem>, ATReadOnlyObservableCollection<XPTeamItem>, ATThreadSafeList<XPTeamItem>> editableTeam = GetEditableContactLists(group.Id);
                    if (RefreshContacts(editableTeam.Item3) && group.TeamContactSortOrder == CLSContactSortOrder.ByName)
                    {
                        SortContacts(group, editableTeam.Item3);
                        editableTeam.Item1.Swap(editableTeam.Item3);
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
            }
        }

        /// <summary>
        /// Contacts with no group ids appear nowhere, and a contact in several groups is added to
        /// each of them. Within a group, contacts keep the order of a_contacts, which is the final
        /// order under NoneOrCustom.
        /// </summary>
        private Dictionary<Guid, List<XPContact>> CreateContactsToGroupsDictionary(IReadOnlyList<XPContact> a_contacts)
        {
            Dictionary<Guid, List<XPContact>> result = new Dictionary<Guid, List<XPContact>>();
            foreach (XPContact contact in a_contacts)
            {
                foreach (Guid groupId in contact.ClsGroupIds)
                {
                    List<XPContact> groupContacts;
                    if (!result.TryGetValue(groupId, out groupContacts))
                    {
                        groupContacts = new List<XPContact>();
                        result.Add(groupId, groupContacts);
                    }

                    groupContacts.Add(contact);
                }
            }

            return result;
        }

        /// <summary>
        /// Example: group G with ViewReference R and without the IsCallCenterContainer flag, where
        /// R -&gt; [c1, c2] and G has no entry, ends as G -&gt; [c1, c2]; R's entry is removed and
        /// R is dropped from a_groups, so it never shows as a team of its own.
        /// </summary>
        private void MergeGroupsAndServerSideGroups(List<CLSGroup> a_groups, Dictionary<Guid, List<XPContact>> a_groupIdToContactsDict)
        {
            List<Guid> toBeRemoved = new List<Guid>(); // do not remove from collection while iterating over it!
            foreach (CLSGroup group in a_groups)
            {
                bool hasViewReference = group.ViewReference != Guid.Empty;
                bool hasMultiGroupReferenceFeature = group.Features.HasFlag(CLSGroup.Feature.IsCallCenterContainer);

                if (hasViewReference && !hasMultiGroupReferenceFeature)
                {
                    // A ClsGroup which has a view reference but is no "try" group (does not itself have 
                    // contacts assigned) can be regarded as a server side group cluster. Merge it's contacts 
                    // with the reference group's contacts.
                    List<XPContact> referenceGroupContacts;
                    List<XPContact> groupContacts;

                    if (!a_groupIdToContactsDict.TryGetValue(group.Id, out groupContacts))
                    {
                        groupContacts = new List<XPContact>();
                    }

                    if (!a_groupIdToContactsDict.TryGetValue(group.ViewReference, out referenceGroupContacts))
                    {
                        referenceGroupContacts = new List<XPContact>();
                    }

                    // When G already has an entry, groupContacts is that same list, so AddRange
                    // extends it in place, with the reference group's contacts after G's own.
                    groupContacts.AddRange(referenceGroupContacts);
                    a_groupIdToContactsDict.Remove(group.ViewReference);
                    // When neither group has contacts, no entry for G is created; G can then only
                    // appear as an empty team through the no-contacts path in DoRefresh, and only
                    // while it is still in a_groups and visible.
                    if (groupContacts.Any())
                    {
                        a_groupIdToContactsDict[group.Id] = groupContacts;
                    }

                    // The reference id is collected even when that group had no contacts, so the
                    // referenced group is always dropped from a_groups.
                    toBeRemoved.Add(group.ViewReference);
                }
            }
            foreach(Guid groupId in toBeRemoved)
            {
                // use RemoveAll as the new cluster may not be even in the CLSGroups collection 
                // only because of visibility
                a_groups.RemoveAll(a_g => a_g.Id == groupId);
            }
        }

        private void CreateNewTeamListAndSwap(List<CLSGroup> a_newGroupList, Dictionary<Guid, List<XPContact>> a_groupIdToContactsDict)
        {
            try
            {
               
                ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> newTeamList = new ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>();
                ConcurrentDictionary<XPContact, XPTeamItem> newCache = new ConcurrentDictionary<XPContact, XPTeamItem>();
                foreach (CLSGroup group in a_newGroupList)
                {
                    // Groups the refresh mode excludes never reach newTeamList, so they vanish
                    // from Teams: under None, Teams becomes empty; under SelectedGroups, only the
                    // selected groups remain.
                    if (ShouldRefreshTeam(group.Id))
                    {
                        List<XPContact> contacts;
                        if (!a_groupIdToContactsDict.TryGetValue(group.Id, out contacts))
                        {
                            contacts = new List<XPContact>();
                        }

                        Tuple<ATObservableCollection<XPTeamItem>,       // editable list
                               ATReadOnlyObservableCollection<XPTeamItem>, // readonly version of editable list
                               ATThreadSafeList<XPTeamItem>> editableTeam = GetEditableContactLists(group.Id);

                        // The temp list is cleared and refilled in the dictionary's contact order,
                        // reusing cached items, before being refreshed and sorted.
                        editableTeam.Item3.Clear();
                        editableTeam.Item3.AddRange(contacts.Select(a_contact => GetXPTeamItemForXPContact(a_contact, newCache)));
                        RefreshContacts(editableTeam.Item3);
                        SortContacts(group, editableTeam.Item3);
                        editableTeam.Item1.Swap(editableTeam.Item3);
                        // Item2 is the same read-only wrapper on every rebuild for this group id,
                        // so an existing binding to a team's items keeps working.
                        newTeamList.Add(new Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>(group, editableTeam.Item2));
                    }
                }

                // Contacts that appear in none of the rebuilt teams are no longer in the new
                // cache, so their items are not reused by later builds.
                m_teamItemsCache = newCache;
                LogTeams(newTeamList);
                m_teams.Swap(newTeamList);

            }
            catch (Exception e)
            {
                XPLog.ContactList.ERROR(e);
                // Rethrown after logging, so DoRefresh's catch also sees the failure.
                throw;
            }
        }

        private bool ShouldRefreshTeam(Guid a_groupId)
        {
            // None builds nothing, SelectedGroups builds only ids from the stored set, and All or
            // any other value builds every group.
            switch (m_refreshMode)
            {
                case XPTeamListRefreshMode.None:
                    return false;

                case XPTeamListRefreshMode.SelectedGroups:
                    return m_selectedRefreshGroups.Contains(a_groupId);

                default:
                    return true;
            }
        }


        private XPTeamItem GetXPTeamItemForXPContact(XPContact a_xpContact, ConcurrentDictionary<XPContact, XPTeamItem> a_newTeamItems)
        {
            // Example: a contact in both G1 and G2 yields the same XPTeamItem for both teams,
            // since the second call finds it in the cache.
            XPTeamItem item = m_teamItemsCache.GetOrAdd(a_xpContact, a_contact => new XPTeamItem(a_xpContact));

            // On a duplicate key the update delegate returns the item already stored, so the first
            // entry for a contact is kept.
            a_newTeamItems.AddOrUpdate(a_xpContact, item, (a_contact, a_item) => a_item);
            return item;
        }

        private Tuple<ATObservableCollection<XPTeamItem>,       // editable list
                      ATReadOnlyObservableCollection<XPTeamItem>, // readonly version of editable list
                      ATThreadSafeList<XPTeamItem>>               // temp list for swapping
             GetEditableContactLists(Guid a_groupId)
        {
            // ConcurrentDictionary.GetOrAdd may run the factory more than once under concurrent
            // calls for the same id, but only one tuple is stored and returned to all callers.
            return m_editableTeams.GetOrAdd(a_groupId, a_guid =>
            {
                var editableList = new ATObservableCollection<XPTeamItem>();
                var readOnlyList = new ATReadOnlyObservableCollection<XPTeamItem>(editableList);
                var tempList = new ATThreadSafeList<XPTeamItem>();
                return new Tuple<ATObservableCollection<XPTeamItem>, 
                                 ATReadOnlyObservableCollection<XPTeamItem>, 
                                 ATThreadSafeList<XPTeamItem>>(editableList, readOnlyList, tempList);
            });
        }

        private void SortGroups(List<CLSGroup> a_newGroupList)
        {
            // Ascending TeamPosition; List.Sort is not stable, so groups with equal TeamPosition
            // have no guaranteed relative order.
            a_newGroupList.Sort((a_group1, a_group2) => a_group1.TeamPosition.CompareTo(a_group2.TeamPosition));
        }

        private void SortContacts(CLSGroup a_group, ATThreadSafeList<XPTeamItem> a_contacts)
        {
            // Sort failures are logged at trace level only, leaving the list partly or wholly
            // unsorted.
            try
            {
                XPComponentTelephony telephony = m_root.GetComponent<XPComponentTelephony>();

                // With NoneOrCustom (no sort order, or the user's own) the contacts keep the order
                // they were added in, which follows the contact order of a_contacts.
                if (a_group.TeamContactSortOrder != CLSContactSortOrder.NoneOrCustom)
                {
                    XPContactTeamContactComparer comparer = new XPContactTeamContactComparer(a_group, telephony);
                    a_contacts.Sort(comparer);
                }
            }
            catch (Exception e)
            {
                XPLog.ContactList.TRACE(e);
            }
        }

        private bool RefreshContacts(IEnumerable<XPTeamItem> a_contacts)
        {
            // Every item is visited, with no stop at the first change, and the method returns true
            // if any item reported a change; after an exception it returns the flag gathered so
            // far.
            bool isChanged = false;
            try
            {
                XPComponentTelephony telephony = m_root.GetComponent<XPComponentTelephony>();
                foreach (XPTeamItem contact in a_contacts)
                {
                    if (contact.RefreshIfRequired(telephony))
                    {
                        isChanged = true;
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.ContactList.TRACE(e);
            }
            return isChanged;
        }

        private void LogStartBuildTeams(string a_logPrefix, IReadOnlyList<XPContact> a_contacts, IEnumerable<CLSGroup> a_groups, IEnumerable<CLSGroup> a_visibleGroups, Func<Guid, CLSGroup> a_getGroupFromCache)
        {
            try
            {
                // Null-safe summary of the refresh inputs: a null argument is logged as "<empty>",
                // and the delegate is formatted through its ToString.
                XPLog.ContactList.TRACE("TeamList: {0}: a_contacts: {1} a_groups: {2} a_visibleGroups: {3} a_getGroupFromCache {4}",
                    a_logPrefix,
                    a_contacts != null ? a_contacts.Count.ToString() : "<empty>",
                    a_groups != null ? a_groups.Count().ToString() : "<empty>",
                    a_visibleGroups != null ? a_visibleGroups.Count().ToString() : "<empty>",
                    a_getGroupFromCache);
            }
            catch (Exception e)
            {
                XPLog.ContactList.WARNING(e);
            }
        }

        private void LogTeams(ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> a_newTeams)
        {
            try
            {
                // Writes one line per team with its group name and item count; failures in logging
                // are caught so they cannot affect the rebuild.
                StringBuilder sb = new StringBuilder("TeamList: Current Teams: ");
                foreach (Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> item in a_newTeams)
                {
                    sb.AppendFormat("  Team: {0} contacts count: {1}", item.Item1.Name, item.Item2.Count);
                    sb.AppendLine();
                }
                XPLog.ContactList.TRACE(sb);
            }
            catch (Exception e)
            {
                XPLog.ContactList.WARNING(e);
            }
        }
    }
}

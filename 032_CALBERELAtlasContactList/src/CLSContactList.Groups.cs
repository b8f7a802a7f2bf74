using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ContactList
{
    /// <summary> 
    /// Exported functionality of contact lists (server-side contacts with max one level of sub groups).
    /// </summary>   
    public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
    {
        #region C# ist toll - kein Klassen Init

        /// <summary>
        /// Collects the complete contact list from the server. The event flag is passed on to the
        /// server call unchanged.
        /// </summary>
        private async Task<CLSFullSyncData> GetAllData(bool a_bFireEventToClients)
        {
            CLSFullSyncData fullData;
            if (ServerAccess.ClientVersion >= ATClientVersionInfo.V2130)
            {
                var requestId = Guid.NewGuid().ToString();
                // Endpoints from V2130 on send the full list in pages tied to one request id;
                // older endpoints return everything from a single GetAll call.
                var (allData, hasMore) = await ServerAccess.Interface.GetAll2Start(a_bFireEventToClients, requestId).ContinueWithThreadPool();
                fullData = allData;
                while (hasMore)
                {
                    var (contacts, hasMoreNext) = await ServerAccess.Interface.GetAll2More(requestId).ContinueWithThreadPool();
                    // Paging stops when the server reports no more data and also when a page comes
                    // back null or empty, so a server that keeps setting the more flag without
                    // sending contacts cannot keep this loop running.
                    hasMore = hasMoreNext && contacts != null && contacts.Count > 0;
                    if (contacts != null)
                    {
                        foreach (var kvContact in contacts)
                        {
                            // TryAdd keeps the first entry for a key, so a contact repeated across
                            // pages is neither added twice nor overwritten by the later copy.
                            fullData.Contacts.TryAdd(kvContact.Key, kvContact.Value);
                        }
                    }
                }
            }
            else
            {
                fullData = await ServerAccess.Interface.GetAll(a_bFireEventToClients).ContinueWithThreadPool();
            }
            return fullData;
        }

        #endregion

        #region Remove contact list

        /// <summary>
        /// Remove contact list on server (including password or flags etc.) and fire event to all my clients
        /// </summary>
        public async Task RemoveContactListAsync()
        {
            try
            {
                CltLog.TRACE("Remove contact list on server for {0} / {1}", new object[] { UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(RemoveContactListAsync));
                if (!ServerAccess.IsConnected)
                {
                    // Every server call in this class is refused up front when there is no
                    // connection, so callers get a connection exception instead of a failed remote
                    // call.
                    throw ATConnectionException.ServerNotAvailable();
                }
                var removedContactList = await ServerAccess.Interface.RemoveContactList().ContinueWithThreadPool();
                // The server answers with the state of the list after removal, and that result
                // goes through the same handling as a full load so the local cache matches the
                // server.
                DoGetAll(removedContactList);
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(RemoveContactListAsync));
                throw;
            }
        }

        #endregion

        #region Get (public get context)

        /// <summary>
        /// Groups of contact. Groups list is null, if groups are not permitted.
        /// </summary>
        /// <param name="a_originalDistinguishedName">Original DN of a contact. Can be make by VCFieldGetter.GetOrigDN(..).</param>
        public IReadOnlyList<Guid> GetGroupsOfContact(string a_originalDistinguishedName)
        {
            try
            {
                CltLog.TRACE(@"Search for contact '{0}'", new object[] { a_originalDistinguishedName }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(GetGroupsOfContact));
                // A null or empty DN gives null, the same result as an unknown contact or a
                // contact without groups; callers cannot tell these cases apart.
                if (string.IsNullOrEmpty(a_originalDistinguishedName))
                {
                    return null;
                }
                // CacheSortedContacts is read here without taking m_syncRoot, unlike the Groups
                // and Contacts lookups elsewhere in this class.
                var contact = CacheSortedContacts.FirstOrDefault(c => c.MatchDN(a_originalDistinguishedName));
                if (contact == null)
                {
                    return null;
                }
                var groupList = contact.GroupIds;
                if (groupList == null || groupList.Count == 0)
                {
                    return null;
                }
                // The ids are copied into a new array so the caller never holds the contact's own
                // GroupIds collection.
                var groups = new Guid[groupList.Count];
                groupList.CopyTo(groups);
                return groups;
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(GetGroupsOfContact));
                throw;
            }
        }

        /// <summary>
        /// Get (team) group by id from local cache. Returns null if not exists.
        /// </summary>      
        public CLSGroup GetGroupFromCache(Guid a_groupId)
        {
            var g = default(CLSGroup);
            // Cache.Groups is read under m_syncRoot so the lookup does not overlap with cache
            // updates that take the same lock.
            lock (m_syncRoot)
            {
                if (!Cache.Groups.TryGetValue(a_groupId, out g))
                {
                    return null;
                }
            }
            return g;
        }

        /// <summary>
        /// Get contact group count
        /// </summary>      
        public int GetGroupCountFromCache()
        {
            lock (m_syncRoot)
            {
                return Cache.Groups.Count;
            }
        }

        #endregion

        #region Add group

        /// <summary>
        /// Add group with sub contacts on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_groupName">Group name to add.</param>
        /// <param name="a_index">Position to add between all groups.</param>     
        public Task AddGroupAsync(string a_groupName, int a_index)
        {
            // An index of -1 for the team position marks this as a normal group; AddTeamGroupAsync
            // passes -1 for the normal position instead.
            return AddGroupAsync(a_groupName, a_index, -1);
        }

        /// <summary>
        /// Add team group with team contacts on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_groupName">Group name to add.</param>
        /// <param name="a_teamIndex">Position to add between all groups. If team index < 0 a new team index will be generated.</param>
        public Task AddTeamGroupAsync(string a_groupName, int a_teamIndex)
        {
            return AddGroupAsync(a_groupName, -1, a_teamIndex);
        }

        /// <summary>
        /// Add (team) group with (team) contacts on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_groupName">Group name to add.</param>
        /// <param name="a_index">Position to add between all groups.</param>
        /// <param name="a_teamIndex">Position to add between all groups. If team index < 0 a new team index is generated.</param>
        public Task AddGroupAsync(string a_groupName, int a_index, int a_teamIndex)
        {
            // A fresh Guid is created on the client, so each call produces a distinct group id
            // even when two calls use the same name.
            var group = new CLSGroup(Guid.NewGuid(), a_groupName);
            return AddGroupAsync(group, a_index, a_teamIndex);
        }
        /// <summary>
        /// Add (team) group with (team) contacts on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_group">New group to add.</param>   
        /// <param name="a_index">Position to add between all groups.</param>
        /// <param name="a_teamIndex">Position to add between all groups. If team index < 0 a new team index is generated on server.</param>
        public async Task<CLSGroup> AddGroupAsync(CLSGroup a_group, int a_index, int a_teamIndex)
        {
            var groupName = a_group.Name;
            CLSGroup addedGroup;
            try
            {
                CltLog.TRACE("Add group on server for {0} / {1}", new object[] { UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(AddGroupAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                if (string.IsNullOrWhiteSpace(groupName))
                {
                    throw new CLSException(ResX.Ids_GroupNameEmptyObj); // Try to add a group with an empty or whitespace group name.
                }
                // Name uniqueness is checked only against non-server groups in the local cache,
                // with exact, case-sensitive comparison, so a server group may share a name with a
                // new group. The check uses the client cache and can be out of date compared with
                // the server.
                var existGroup = Cache.Groups.FirstOrDefault(e => e.Value.Name == groupName && !e.Value.IsServerGroup()).Value;
                if (existGroup != null)
                {
                    throw new CLSException(ResX.Ids_GroupExistsObj(groupName)); // Group name '{0}' exists already!
                }
                if (ServerAccess.ClientVersion >= ATClientVersionInfo.V2130)
                {
                    // V2130 and later take the team index; older endpoints only know the normal
                    // position, so a_teamIndex is dropped on that path.
                    var result = await ServerAccess.Interface.AddGroup2(a_group, a_index, a_teamIndex).ContinueWithThreadPool();
                    // The group returned is the one the server reports as added, which may differ
                    // from a_group, for example in its team index.
                    addedGroup = result.AddedGroup;
                    await DoAddGroup(result).ContinueWithThreadPool();
                }
                else
                {
                    var tupleResult = await ServerAccess.Interface.AddGroup(a_group, a_index).ContinueWithThreadPool();
                    addedGroup = tupleResult.Item3;
                    // The older tuple result is wrapped in CLSAddGroupResult so both paths share
                    // one local update routine.
                    await DoAddGroup(new CLSAddGroupResult(tupleResult)).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(AddGroupAsync));
                throw;
            }
            // addedGroup is assigned on both branches before any exit without an exception, so it
            // is always set here.
            return addedGroup;
        }

        #endregion

        #region Remove group

        /// <summary>
        /// Remove group with sub contacts on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_group">Group to remove.</param> 
        public async Task RemoveGroupAsync(CLSGroup a_group)
        {
            if (a_group == null)
            {
                throw new ArgumentNullException(nameof(a_group));
            }
            try
            {
                CltLog.TRACE("Remove group with contacts on server for {0} / {1}, group {2} / {3}", new object[] { UserId, ServerId, a_group.Id, a_group.Name }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(RemoveGroupAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                if (ServerAccess.ClientVersion >= ATClientVersionInfo.V2130)
                {
                    var removeResult = await ServerAccess.Interface.RemoveGroup2(a_group.Id).ContinueWithThreadPool();
                    await DoRemoveGroup(removeResult).ContinueWithThreadPool();
                }
                else
                {
                    var removeResult = await ServerAccess.Interface.RemoveGroup(a_group.Id).ContinueWithThreadPool();
                    // The older result is wrapped in CLSRemoveGroupResult so the local cache is
                    // updated by the same DoRemoveGroup logic on both endpoint versions.
                    await DoRemoveGroup(new CLSRemoveGroupResult(removeResult)).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(RemoveGroupAsync));
                throw;
            }
        }

        #endregion

        #region Change serer group visibility

        /// <summary>
        /// Change server group visibility on server depending on local ordering rights settings.
        /// </summary>        
        /// <param name="a_changeServerGroupsVisibility">Changes of server group visibilty. If the client has the same id as another context, we respect its server ordering rights settings.</param>      
        public async Task ChangeServerGroupsVisibilityAsync(CLSChangeServerGroupsVisibility a_changeServerGroupsVisibility)
        {
            if (a_changeServerGroupsVisibility == null)
            {
                throw new ArgumentNullException(nameof(a_changeServerGroupsVisibility));
            }
            try
            {
                CltLog.TRACE("Change server group visibility on server for {0} / {1}", new object[] { UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(ChangeServerGroupsVisibilityAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                // Endpoints older than V2130 do not have this call; on them the method finishes
                // without error and without changing anything.
                if (ServerAccess.ClientVersion >= ATClientVersionInfo.V2130)
                {
                    var result = await ServerAccess.Interface.ChangeServerGroupsVisibility(a_changeServerGroupsVisibility).ContinueWithThreadPool();
                    await DoChangeServerGroupVisibility(result).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(ChangeServerGroupsVisibilityAsync));
                throw;
            }
        }

        #endregion

        #region Rename group

        /// <summary>
        /// Rename group on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name = "a_group">Group to rename. (Copy and change the name!)</param>
        /// <param name = "a_newName">New name for group.</param>     
        public Task RenameGroupAsync(CLSGroup a_group, string a_newName)
        {
            if (a_group == null)
            {
                throw new ArgumentNullException(nameof(a_group));
            }
            if (string.IsNullOrWhiteSpace(a_newName))
            {
                // A whitespace-only name is rejected with ArgumentNullException here, not
                // CLSException, so callers see a different exception type than AddGroupAsync
                // throws for the same input.
                throw new ArgumentNullException(nameof(a_newName));
            }
            try
            {
                CltLog.TRACE("Rename group on server for {0} / {1}, group {2} to {3}", new object[] { UserId, ServerId, a_group.Id, a_newName }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(RenameGroupAsync));
                // This line only starts the update. An exception thrown later inside the awaited
                // update is not seen by this catch, so it is not logged a second time here; it
                // surfaces through the returned task and is logged by UpdateGroupAsync.
                return UpdateGroupAsync(a_group, null, null, null, null, a_newName);
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(RenameGroupAsync));
                throw;
            }
        }

        /// <summary>
        /// Change or rename group and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name = "a_group">Group to update.</param>
        /// <param name = "a_teamContactDisplayName">Defines how contact names are displayed.</param>
        /// <param name = "a_teamContactInfoTextType">Defines which info is displayed under contact names.</param>
        /// <param name = "a_teamContactSortOrder">Define how contacts are sorted.</param>
        /// <param name = "a_teamDisplayOptions">Show switched off users.</param>
        /// <param name = "a_name">New group name.</param>
        public async Task UpdateGroupAsync(CLSGroup a_group, CLSContactDisplayNameType? a_teamContactDisplayName = null, CLSContactInfoTextType? a_teamContactInfoTextType = null, CLSContactSortOrder? a_teamContactSortOrder = null, CLSDisplayOptions? a_teamDisplayOptions = null, string a_name = null)
        {
            if (a_group == null)
            {
                throw new ArgumentNullException(nameof(a_group));
            }
            try
            {
                CltLog.TRACE("Update group on server for {0} / {1}, group {2}", new object[] { UserId, ServerId, a_group.Id }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(UpdateGroupAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                // The changes go into a copy made with the CLSGroup constructor, so the group
                // passed in is not edited; the local cache is only updated from the server result.
                var serverGroup = new CLSGroup(a_group);
                if (a_teamContactDisplayName.HasValue)
                {
                    serverGroup.TeamContactDisplayName = a_teamContactDisplayName.Value;
                }
                if (a_teamContactInfoTextType.HasValue)
                {
                    serverGroup.TeamContactInfoTextType = a_teamContactInfoTextType.Value;
                }
                if (a_teamContactSortOrder.HasValue)
                {
                    serverGroup.TeamContactSortOrder = a_teamContactSortOrder.Value;
                }
                if (a_teamDisplayOptions.HasValue)
                {
                    serverGroup.TeamDisplayOptions = a_teamDisplayOptions.Value;
                }
                // A null or whitespace name means "keep the current name", so a pure settings
                // update never renames the group.
                if (!string.IsNullOrWhiteSpace(a_name))
                {
                    // The name check skips server groups and compares only with the local cache.
                    // It also does not skip a_group itself, so renaming a group to its current
                    // name is rejected as a duplicate.
                    var existGroup = Cache.Groups.FirstOrDefault(e => e.Value.Name == a_name && !e.Value.IsServerGroup()).Value;
                    if (existGroup != null)
                    {
                        throw new CLSException(ResX.Ids_GroupExistsObj(a_name)); // Group name '{0}' exists already!
                    }
                    serverGroup.Name = a_name;
                }
                var updateResult = await ServerAccess.Interface.UpdateGroup(serverGroup).ContinueWithThreadPool();
                await DoUpdateGroup(updateResult).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(UpdateGroupAsync));
                throw;
            }
        }

        #endregion

        #region Change group order

        /// <summary>
        /// Move group on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_group">Group to move.</param>
        /// <param name="a_newIndex">New position.</param>        
        public async Task MoveGroupAsync(CLSGroup a_group, int a_newIndex)
        {
            if (a_group == null)
            {
                throw new ArgumentNullException(nameof(a_group));
            }
            try
            {
                CltLog.TRACE("Move group on server for {0} / {1}, group {2} / {3} to position {4}", new object[] { UserId, ServerId, a_group.Id, a_group.Name, a_newIndex }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(MoveGroupAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                var teamGroupOrder = await ServerAccess.Interface.MoveGroup(a_group.Id, a_newIndex).ContinueWithThreadPool();
                // false marks the order result as a change to normal groups; the team variants
                // pass true so the result goes to the team order.
                await DoMoveGroup(teamGroupOrder, false).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(MoveGroupAsync));
                throw;
            }
        }

        /// <summary>
        /// Change team group order.
        /// </summary>    
        public async Task MoveTeamGroupAsync(CLSGroup a_group, int a_newIndex)
        {
            if (a_group == null)
            {
                throw new ArgumentNullException(nameof(a_group));
            }
            try
            {
                CltLog.TRACE("Move team group on server for {0} / {1}, group {2} / {3} to position {4}", new object[] { UserId, ServerId, a_group.Id, a_group.Name, a_newIndex }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(MoveTeamGroupAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }

                // Endpoints older than V2130 have no separate team move, so the normal MoveGroup
                // call is used. Its result is still handled as a team order because true is passed
                // below.
                var teamGroupOrder = ServerAccess.ClientVersion >= ATClientVersionInfo.V2130 ?
                    await ServerAccess.Interface.MoveTeamGroup(a_group.Id, a_newIndex).ContinueWithThreadPool()
                    :
                    await ServerAccess.Interface.MoveGroup(a_group.Id, a_newIndex).ContinueWithThreadPool();
                await DoMoveGroup(teamGroupOrder, true).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(MoveTeamGroupAsync));
                throw;
            }
        }

        /// <summary>
        /// (Re)Order all normal groups on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_groups">All contact group ids in custom sort order.</param>       
        public async Task SeGroupOrderAsync(List<Guid> a_groups)
        {
            // Only null is rejected. An empty list or a list with missing or repeated ids is
            // passed to the server unchanged.
            if (a_groups == null)
            {
                throw new ArgumentNullException(nameof(a_groups));
            }
            try
            {
                CltLog.TRACE("Set new group order on server for {0} / {1}", new object[] { UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(SeGroupOrderAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                var teamGroupOrder = await ServerAccess.Interface.SetGroupOrder(a_groups).ContinueWithThreadPool();
                await DoMoveGroup(teamGroupOrder, false).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(SeGroupOrderAsync));
                throw;
            }
        }

        /// <summary>
        /// (Re)Order all teams on server and fire event to all subscribed clients (except sender).
        /// </summary>
        /// <param name="a_groups">All contact group ids in custom sort order.</param>        
        public async Task SetTeamGroupOrderAsync(List<Guid> a_groups)
        {
            if (a_groups == null)
            {
                throw new ArgumentNullException(nameof(a_groups));
            }
            try
            {
                CltLog.TRACE("Set new team group order on server for {0} / {1}", new object[] { UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(SetTeamGroupOrderAsync));
                if (!ServerAccess.IsConnected)
                {
                    throw ATConnectionException.ServerNotAvailable();
                }
                var teamGroupOrder = await ServerAccess.Interface.SetTeamGroupOrder(a_groups).ContinueWithThreadPool();
                await DoMoveGroup(teamGroupOrder, true).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(SetTeamGroupOrderAsync));
                throw;
            }
        }

        #endregion

        #region CheckAndUpdate contact

        /// <summary>
        /// Check and update contact. Contact can exist in other contexts also (groups).
        /// </summary>
        /// <param name = "a_contactNew">New contact data. (Server contacts are readonly!)</param>
        /// <param name = "a_clsId">CLS id to find contact.</param>        
        public async Task CheckAndUpdateContactAsync(VDCContact a_contactNew, Guid a_clsId)
        {
            if (a_contactNew == null)
            {
                throw new ArgumentNullException(nameof(a_contactNew));
            }
            try
            {
                CltLog.TRACE("Check and update contact '{0}' / {1} on server for {2} / {3}", new object[] { (a_contactNew.Name.GetValueOrDefault() + a_contactNew.FirstName.GetValueOrDefault()), a_clsId, UserId, ServerId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                // An empty id cannot match a cached contact, so the method leaves early without
                // any server call.
                if (a_clsId == Guid.Empty)
                {
                    CltLog.TRACE("Empty contact guid -> end", null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                    return;
                }
                CLSContact c;
                // Only the cache lookup is locked. The checks and the server update that follow
                // work on the contact found here without holding the lock.
                lock (m_syncRoot)
                {
                    if (!Cache.Contacts.TryGetValue(a_clsId, out c))
                    {
                        c = null;
                    }
                }
                if (c == null)
                {
                    CltLog.TRACE("Contact '{0}' not found in the local contact list cache -> end", new object[] { a_clsId }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                    return;
                }
                CltLog.TRACE("Compare local contact old {0}", new object[] { c }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                CltLog.TRACE("with contact new {0}", new object[] { a_contactNew }, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                // Only directory-based contacts are refreshed: user contacts, deleted user
                // contacts and contacts with no original DN are skipped. The incoming DN must also
                // match exactly, so data from a different directory entry never overwrites this
                // contact.
                if (c.IsUserContact || c.IsDeletedUserContact || string.IsNullOrEmpty(c.OrigDistinguishedName) || c.OrigDistinguishedName != a_contactNew.DistinguishedName.GetValueOrDefault())
                {
                    CltLog.TRACE("Invalid contact to update -> end", null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                    return;
                }
                // When CompareData reports no change, no server call is made, which avoids a round
                // trip and a change event sent to all clients when nothing differs.
                if (c.CompareData(a_contactNew))
                {
                    CltLog.TRACE("Contact fields not changed -> end", null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(CheckAndUpdateContactAsync));
                    return;
                }
                // The update goes through the server under the same CLS id, so the change is
                // stored on the server and not just in the local cache.
                await AddOrUpdateContactAsync(a_clsId, a_contactNew, Guid.Empty).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex, null, ATLogLevel.Error, nameof(CheckAndUpdateContactAsync));
                throw;
            }
        }

        #endregion
    }
}

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Serialization;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CALBEREL.Atlas.ClientConfig;
using TaskExtensions = CALBEREL.Atlas.TPL.TaskExtensions;

namespace CALBEREL.Atlas.ContactList
{
    // Do _NOT_ add further dependencies from ATWCFContract or CLGroup et al. They are passed over the wire.


    public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
    {
        #region fields

        /// <summary>
        /// IVDCFactory.CreateSearch() is called on changes of the the server id. The instance is actually only used
        /// to discover this server id once the user has selected the user profile. Therefore this method executes on the
        /// WPF thread (commom case so far).<para></para>
        /// The method creates a new ContactList instance that is not usable as a provider. ContactListCltExport.Factory
        /// provides an way to get another instance of the list for the same server id.
        /// </summary>
        /// <param name="a_config">The current configuration in the profile. This contains the current server id or is not yet set.</param>
        /// <param name="a_unity">IUnityContainer to resolve the required services.</param>
        /// <returns>Created search object</returns>
        public IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity)
        {
            if (a_config == null)
                throw new ArgumentNullException(nameof(a_config));
            if (a_unity  == null)
                throw new ArgumentNullException(nameof(a_unity));
            // A configuration for a different provider is rejected here, not silently used.
            if (a_config.Provider != Provider)
                throw new ArgumentException($"Configuration for provider '{Provider}' expected. Configuration for provider '{a_config.Provider}' was passed.");

            return new CLSSearch(this);
        }

        public IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity)
        {
            // This returns null unless CLSSearch implements IVDCEdit. The argument checks in
            // CreateSearch apply here too.
            return (this.CreateSearch(a_config, a_unity) as IVDCEdit);
        }

        #endregion

        #region CLSContactList

        #region Event Handling

        // this is a server call. contract callback (server should solve the server-client-callback-id-mess!)
        public async void OnUpdateGroup(Tuple<string, string, CLSGroup> a_param)
        {
            try
            {
                CltLog.TRACE("Event 'OnUpdateGroup' from server for {0} / {1}", null, UserId, ServerId);
                // DoUpdateGroup rethrows after logging, so the catch below receives its exceptions
                // too.
                await TaskExtensions.ContinueWithThreadPool(this.DoUpdateGroup(a_param));
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
        }

        async Task DoUpdateGroup(Tuple<string, string, CLSGroup> a_param)
        {
            try
            {
                if (a_param == null)
                    throw new ArgumentNullException(nameof(a_param));
                string     timestampServerCurrent = a_param.Item1;
                string     timestampServerPrev    = a_param.Item2;
                CLSGroup group = a_param.Item3;
                if (timestampServerCurrent == null)
                    throw new ArgumentException("a_serverTimestamp");
                if (group == null)
                    throw new ArgumentException("a_group");

                CltLog.TRACE("DoUpdateGroup for {0} / {1}, group {2} / {3}, timestamp {4} / {5}", null,
                                    UserId, ServerId, group.Id, group.Name, timestampServerCurrent, timestampServerPrev);
                CltLog.TRACE($"DoUpdateGroup: {group}");

                bool   syncRequired      = false;
                string timestampClientPre = string.Empty;
                int    contactsCountPre;
                int    groupsCountPre;

                bool isSynced = false;

                // The group compare, the property copy, the timestamp check and the count snapshot
                // all happen under one lock. This keeps the cache from mixing two server pushes.
                lock (m_syncRoot)
                {
                    // Update changed property immediately. Don't wait for GetAllAsync
                    CLSGroup cachedGroup;
                    bool hasBeenFound = this.Cache.Groups.TryGetValue(group.Id, out cachedGroup);
                    if (hasBeenFound)
                    {
                        // isSynced is true when at least one listed property differs from the
                        // cached group. Only then are the values copied and CacheChanged raised. A
                        // group missing from the cache is not added here and is left for a resync.
                        isSynced = cachedGroup.Name != group.Name ||
                                   cachedGroup.TeamContactDisplayName != group.TeamContactDisplayName ||
                                   cachedGroup.TeamContactInfoTextType != group.TeamContactInfoTextType ||
                                   cachedGroup.TeamContactSortOrder != group.TeamContactSortOrder ||
                                   cachedGroup.TeamDisplayOptions != group.TeamDisplayOptions ||
                                   cachedGroup.ProviderInfo != group.ProviderInfo;
                        if (isSynced)
                        {
                            cachedGroup.Name = group.Name;
                            cachedGroup.TeamContactDisplayName    = group.TeamContactDisplayName;
                            cachedGroup.TeamContactInfoTextType   = group.TeamContactInfoTextType;
                            cachedGroup.TeamContactSortOrder      = group.TeamContactSortOrder;
                            cachedGroup.TeamDisplayOptions        = group.TeamDisplayOptions;
                            cachedGroup.ProviderInfo              = group.ProviderInfo;
                        }
                    }

                    // Test Sync, if current client state is behind then sync is required.
                    // No sync might be required, if this was the single modification done from this client: same results present already.
                    timestampClientPre = this.Cache.Timestamp;
                    // Resync only when the server's previous timestamp differs from ours. Example:
                    // the cache holds "T5" and the server sends prev "T5" and current "T6", so no
                    // resync is needed and the cache moves to "T6". If the server sends prev "T4",
                    // the cache stays at "T5" and GetAllAsync runs.
                    syncRequired       = timestampServerPrev != timestampClientPre;

                    // Immediately update timestamp, so that server can continue. Do not wait for Getall.
                    if (string.IsNullOrEmpty(timestampServerCurrent) == false && false == syncRequired)
                    {
                        this.Cache.Timestamp = timestampServerCurrent;
                    }
                    contactsCountPre = this.Cache.Contacts.Count;
                    groupsCountPre   = this.Cache.Groups.Count;
                }

                if (isSynced)
                {
                    CltLog.TRACE("DoUpdateGroup: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache", null, UserId, ServerId, contactsCountPre, groupsCountPre);
                    RaiseCacheChanged();
                }
                else
                {
                    CltLog.TRACE("DoUpdateGroup: Fire CacheChanged NOT REQUIRED for {0} / {1}, {2} contacts {3} groups in cache", null,
                                            UserId, ServerId, contactsCountPre, groupsCountPre);
                }

                if (syncRequired)
                {
                    CltLog.TRACE("DoUpdateGroup: client timestamp {0} != {1} -> call GetAllAsync", null, timestampClientPre, timestampServerPrev);
                    // The resync runs outside the lock and after CacheChanged. Listeners therefore
                    // see the partial update first, then the full reload.
                    await TaskExtensions.ContinueWithThreadPool(this.GetAllAsync(false));
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR("DoUpdateGroup: Exception '{0}'", null, ex);
                throw;
            }
        }


        // this is a server call. contract callback (server should solve the server-client-callback-id-mess!)
        public async void OnUpdateContacts(Tuple<string, string, List<Guid>, List<CLSContact>> a_param)
        {
            try
            {
                CltLog.TRACE("Event 'OnUpdateContacts' from server for {0} / {1}", null, UserId, ServerId);
                await TaskExtensions.ContinueWithThreadPool(this.DoOnUpdateContactsAsync(a_param));
            }
            catch (Exception ex)
            {
                CltLog.ERROR("Event 'OnUpdateContacts': Exception '{0}'", null, ex);
            }
        }

        async Task DoOnUpdateContactsAsync(Tuple<string, string, List<Guid>, List<CLSContact>> a_param)
        {
            try
            {
                if (a_param == null)
                    throw new ArgumentNullException(nameof(a_param));
                if (a_param.Item1 == null)
                    throw new ArgumentException("ServerTimestamp");
                if (a_param.Item2 == null)
                    throw new ArgumentException("ServerTimestampPrev");
                if (a_param.Item3 == null)
                    throw new ArgumentException("ToRemove");
                if (a_param.Item4 == null)
                    throw new ArgumentException("ToAddOrUpdate");

                string     timestampServerCurrent = a_param.Item1;
                string     timestampServerPrev    = a_param.Item2;
                List<Guid> toRemove               = a_param.Item3;
                List<CLSContact> toAddOrUpdate    = a_param.Item4;
                CltLog.TRACE("DoOnUpdateContactsAsync for {0} / {1}. Begin: to remove {2} / to add or update {3} contacts, timestamp {4} / {5}",
                                    null, UserId, ServerId, toRemove.Count, toAddOrUpdate.Count, timestampServerCurrent, timestampServerPrev);

                // Traces! Stopwatch!
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                bool syncRequired         = false;
                string timestampClientPre = string.Empty;
                int contactsCountPre;
                int groupsCountPre;

                lock (m_syncRoot)
                {
                    // 1st Add / Replace (Update) the Contacts the server has sent to the client
                    if ((toAddOrUpdate != null) && toAddOrUpdate.Any())
                    {
                        foreach (var contactNew in toAddOrUpdate)
                        {
                            // An existing cached contact is updated in place with CopyData instead
                            // of being replaced. Holders of the old instance therefore see the new
                            // data. New ids are added as the instance that was sent.
                            CLSContact contactCache = Cache.Contacts.AddOrUpdate(
                                key:contactNew.Id,
                                addValue: contactNew,
                                updateValueFactory: (k, oldValue) =>
                                                                        {
                                                                            oldValue.CopyData(contactNew);
                                                                            return oldValue;
                                                                        });
                            // The cached instance goes to AddOrUpdateOrigReference whether it was
                            // just added or just updated.
                            AddOrUpdateOrigReference(contactCache);
                        }
                    }

                    // 2nd Remove the Contacts the server has sent to the client.
                    // In contrast to the cache, the client GuiList does not receive a Clear() however.
                    if ((toRemove != null) && toRemove.Any())
                    {
                        foreach (Guid id in toRemove)
                        {
                            CLSContact contact;
                            // TryRemove returns false for an unknown id. That case is expected and
                            // ignored.
                            this.Cache.Contacts.TryRemove(id, out contact); // ignore return value of TryRemove(). may not be in the dict at all
                        }
                    }

                    // Test Sync, if current client state is behind then sync is required.
                    // No sync might be required, if this was the single modification done from this client: same results present already.
                    timestampClientPre = this.Cache.Timestamp;
                    // This uses the same timestamp rule as DoUpdateGroup. It is checked after the
                    // adds and removes, but it reads the timestamp from before this update changes
                    // it.
                    syncRequired       = timestampServerPrev != timestampClientPre;

                    // Immediately update timestamp, so that server can continue. Do not wait for Getall.
                    if (string.IsNullOrEmpty(timestampServerCurrent)==false && false == syncRequired)
                    {
                        this.Cache.Timestamp = timestampServerCurrent;
                    }
                    contactsCountPre = this.Cache.Contacts.Count;
                    groupsCountPre   = this.Cache.Groups.Count;
                }
                stopWatch.Stop();
                CltLog.TRACE("DoOnUpdateContactsAsync. End: elapsed {0} ms. Fire CacheChanged for {1} / {2}, {3} contacts {4} groups in cache", null,
                            stopWatch.ElapsedMilliseconds, UserId, ServerId, contactsCountPre, groupsCountPre);
                // CacheChanged is raised after every contacts push, even an empty one. In
                // DoUpdateGroup it is raised only when something changed.
                RaiseCacheChanged();

                if (syncRequired)
                {
                    CltLog.TRACE("DoOnUpdateContactsAsync: client timestamp {0} != {1} -> call GetAllAsync", null, timestampClientPre, timestampServerPrev);
                    await TaskExtensions.ContinueWithThreadPool(this.GetAllAsync(false));
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR("DoOnUpdateContactsAsync: Exception '{0}'", null, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Event 'OnContactListChanged' from server
        /// used in force-notfiy mode, contact list is changed on server.
        /// </summary>
        /// <param name="a_clientDelay">client delay in milliseconds, collect multiple events to one event</param>
        public void OnContactListChanged(int a_clientDelay)
        {
            try
            {
                CltLog.TRACE("Event 'OnContactListChanged' from server for {0} / {1}. Client delay {2}", null, UserId, ServerId, a_clientDelay);
                // Events are collected for a_clientDelay milliseconds before one OnDequeueEvents
                // call. Several server notifications in that window lead to one synchronization.
                if (EventQueue != null)
                {
                    // The collection time is reset from every notification, so the most recent
                    // server delay is the one that applies.
                    EventQueue.EventCollectionTime = a_clientDelay;
                    EventQueue.Enqueue(a_clientDelay);
                }
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
        }

        public void GetGroupConfiguration(out List<Guid> a_groupOrder, out Dictionary<Guid, bool> a_groupsVisibleState)
        {
            // This is a copy, so callers cannot change the cached order.
            a_groupOrder = Cache.GroupOrder.ToList();  //Make a copy
            //true means visible, a user can only 'hide' a group.
            HashSet<Guid> hiddenGroups = (Cache.HiddenServerGroupsInContactList!= null) ?
                new HashSet<Guid>(Cache.HiddenServerGroupsInContactList) : new HashSet<Guid>();
            // Only groups in the order list get an entry. Hidden ids that are not in the order are
            // ignored, and a null hidden list means all groups are visible.
            a_groupsVisibleState = a_groupOrder.ToDictionary(a_guid => a_guid, a_guid => !hiddenGroups.Contains(a_guid));
        }

        public void GetTeamGroupConfiguration(out List<Guid> a_groupOrder, out Dictionary<Guid, bool> a_groupsVisibleState)
        {
            a_groupOrder = Cache.TeamGroupOrder.ToList(); //Make a copy
            //true means visible, a user can only 'hide' a group.
            HashSet<Guid> hiddenGroups = (Cache.HiddenServerGroupsInTeamPanel != null) ?
                new HashSet<Guid>(Cache.HiddenServerGroupsInTeamPanel) : new HashSet<Guid>();
            a_groupsVisibleState = a_groupOrder.ToDictionary(a_guid => a_guid, a_guid => !hiddenGroups.Contains(a_guid));
        }


        #endregion

        #region Queue handling

        /// <summary>
        /// Handle the event of the server 'OnContactListChanged'
        /// </summary>
        /// <param name="a_EventDatas"></param>
        async void EventQueue_OnDequeueEvents(List<int> a_EventDatas)
        {
            try
            {
                CltLog.TRACE("Event 'OnDequeueEvents' from event queue for {0} / {1}", null, UserId, ServerId);
                // Synchronization happens only when the list is online and connected. Otherwise
                // the collected events are dropped, not retried.
                if (Flags.HasFlag(InitFlag.Online) && ServerAccess.IsConnected)
                    await TaskExtensions.ContinueWithThreadPool(this.SynchronizeAsync(this.Cache.Timestamp));
                else
                    CltLog.TRACE("Event 'OnDequeueEvents': client not connected", null);
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
        }
        #endregion

        #region Disk I/O

        public void SaveToConfigFile(CCSectionContactListAppDataLocal a_localSection, string a_cfgUserId, string a_cfgServerId)
        {
            // With SaveOnlyOnServer set, nothing is written locally and no trace is logged.
            if (Flags.HasFlag(InitFlag.SaveOnlyOnServer)) return;
            try
            {
                CltLog.TRACE("Saving contact list to CCSectionContactListAppDataLocal for {0} / {1}", null, UserId, ServerId);
                if (a_localSection == null)
                    throw new ArgumentNullException(nameof(a_localSection));
                string currentUser = a_localSection.SettingsKey;
                CltLog.TRACE("CCSectionContactListAppDataLocal belongs to {0} ({1} / {2})", null, currentUser, a_cfgUserId, a_cfgServerId);

                // Compare. Save only if matching
                if (a_cfgUserId != this.UserId || a_cfgServerId != this.ServerId)
                {
                    CltLog.TRACE("Contact list not saved!", null);
                    return;
                }

                string serializedData;
                string traceTimeStamp;
                // Tracing and serialization share the lock so the saved data and the traced
                // timestamp come from the same cache state.
                lock (m_syncRoot)
                {
                    TraceCacheToCltLog(this.Cache, "From 'SaveToConfigFile'", out traceTimeStamp);
                    // If Serialize fails, it logs the error and returns null, and that null is
                    // still passed to SaveToDisk.
                    serializedData = Serialize(this.Cache);
                }
                SaveToDisk(a_localSection, serializedData, traceTimeStamp);
                CltLog.TRACE("Contact list successfully saved. {0}", null, traceTimeStamp);
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
        }

        /// <summary>
        /// Reads List from CCSectionContactListAppDataLocal, stores it in the private cache and fires CacheChanged.
        /// </summary>
        /// <param name="a_localSection">CCSectionContactListAppDataLocal</param>
        /// <param name="a_cfgUserId">UserId</param>
        /// <param name="a_cfgServerId">ServerId</param>
        void ReadFromConfigFile(CCSectionContactListAppDataLocal a_localSection, string a_cfgUserId, string a_cfgServerId)
        {
            try
            {
                CltLog.TRACE("Read contact list from CCSectionContactListAppDataLocal for {0} / {1}", null, UserId, ServerId);
                if (a_localSection == null)
                    throw new ArgumentNullException(nameof(a_localSection));
                string currentUser = a_localSection.SettingsKey;
                CltLog.TRACE("CCSectionContactListAppDataLocal belongs to {0} ({1} / {2})", null, currentUser, a_cfgUserId, a_cfgServerId);

                // Compare. Read only if matching
                if (a_cfgUserId != this.UserId || a_cfgServerId != this.ServerId)
                {
                    CltLog.TRACE("Contact list not read!", null);
                    return;
                }

                // string.Join uses a_cfgUserId as the separator for the single server id. The
                // resulting key only tells whether this user/server pair has been read already.
                string newReadFromConfigFileLastRead = string.Join(a_cfgUserId, a_cfgServerId);
                // A second read for the same pair returns early, so stale offline data does not
                // replace a cache that has been updated since.
                if (newReadFromConfigFileLastRead == m_readFromConfigFileLastRead)
                {
                    CltLog.TRACE("Contact list not read! Last read from same user/server => Must not override current cache!", null);
                    return;
                }

                string serializedData = a_localSection.OfflineCache;
                // Deserialize returns null for empty or unreadable data, and that null is passed
                // on.
                CLSFullSyncData localCache = this.Deserialize(serializedData);
                string traceTimeStamp;
                TraceCacheToCltLog(localCache, "From 'ReadLocalConfigFile'", out traceTimeStamp);
                // The key is stored before the cache is applied. If PutOfflineCacheToContactList
                // throws, a later call with the same pair is still skipped.
                m_readFromConfigFileLastRead = newReadFromConfigFileLastRead;
                PutOfflineCacheToContactList(localCache, false);
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
        }

        #endregion

        #region Serialization

        string Serialize(CLSFullSyncData a_offlineCache)
        {
            // The result stays null when an exception occurs, and the caller receives null.
            string serializedData = null; // Here is no need to release memory.
            try
            {
                DataContractSerializer serializer = CreateSerializer();
                using (var membuffer = new System.IO.MemoryStream())
                {
                    serializer.WriteObject(membuffer, a_offlineCache);
                    // The Position reset is not needed, because ToArray copies the whole buffer
                    // whatever the position is.
                    membuffer.Position = 0;
                    serializedData = ATCompressionService.CompressString(membuffer.ToArray());
                }
                // A tracing failure must not throw away data that was serialized successfully.
                try
                {
                    CltLog.TRACE("Serialized Data to save: >{0}<", null, serializedData);
                }
                catch(Exception) { }
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
            }
            return serializedData;
        }

        CLSFullSyncData Deserialize(string a_serializedData)
        {
            CLSFullSyncData localCache = null;
            // An empty setting means no offline copy, so it yields null without trying to
            // decompress.
            if (string.IsNullOrEmpty(a_serializedData)) return null;
            
            try
            {
                var buffer = ATCompressionService.DecompressStringAsBytes(a_serializedData);
                // An empty decompressed buffer also yields null.
                if (buffer != null && buffer.LongLength > 0)
                {
                    DataContractSerializer serializer = CreateSerializer();
                    using (var memoryBuffer = new System.IO.MemoryStream(buffer))
                    {
                        memoryBuffer.Position = 0;
                        // The "as" cast yields null when the stream holds some other root type.
                        localCache = serializer.ReadObject(memoryBuffer) as CLSFullSyncData;
                    }
                }
                return localCache;
            }
            catch (Exception ex)
            {
                CltLog.ERROR(ex);
                CltLog.TRACE("Serialized Data to load: >{0}<", null, a_serializedData);
                return null;
            }
        }

        /// <summary>
        /// Creates Serializer, Used for saving and loading
        /// </summary>
        /// <returns>Return DataContractSerializer with special attributes</returns>
        DataContractSerializer CreateSerializer()
        {
            // Save and load must use the same settings, because the known types make derived
            // contact types readable. PreserveObjectReferences is off, so shared instances are
            // written as separate copies.
            DataContractSerializer serializer = new DataContractSerializer(typeof(CLSFullSyncData),
                new DataContractSerializerSettings()
                {
                    KnownTypes = VDCContact.GetKnownTypes(),
                    PreserveObjectReferences = false
                });
            return serializer;
        }

        #endregion

        public VDCProvider Provider { get { return VDCProvider.Roster; }}
        public int Priority { get { return 10; } }

        #endregion

    }
}

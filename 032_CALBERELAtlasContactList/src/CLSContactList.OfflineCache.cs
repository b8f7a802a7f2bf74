/*
 * Applies a full sync snapshot to the live contact cache while holding m_syncRoot. Contacts are
 * merged into the existing objects, ids missing from the snapshot are dropped, every contact's
 * orig reference is rebuilt, and the group dictionaries and orders are taken over from the
 * snapshot. The Groups list is then rebuilt with display and team positions. After the lock is
 * released, a throttled CacheChanged is raised and server-group differences are handed to a
 * background check. The remaining helpers write the serialized cache only when it differs, clear
 * the cache, and trace snapshot contents for the log.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Reference;

namespace CALBEREL.Atlas.ContactList
{
    public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo
    {
        private void PutOfflineCacheToContactList(CLSFullSyncData a_cache, bool a_bPreserveExpanded)
        {
            // A null a_cache clears everything and still raises the change events below; the
            // statistics then stay at zero.
            CltLog.TRACE("PutOfflineCacheToContactList for {0} / {1}", new object[] { this.UserId, this.ServerId }, ATLogEventType.Auto);
            int contacts = 0;
            int groups = 0;
            int hiddenSGinCL = 0;
            lock (this.m_syncRoot)
            {
                #region null cache?

                if (a_cache == null)
                {
                    this.ClearCache();
                }
                else
                {
                    #endregion
                    #region update contacts

                    // ConcurrentDictionary.Keys returns a copy taken at this point, so it holds
                    // only the ids present before the merge. Except runs lazily in the removal
                    // loop and yields the old ids that are absent from the snapshot.
                    var toRemove = this.Cache.Contacts.Keys.Except(a_cache.Contacts.Keys);
                    foreach (var contact in a_cache.Contacts.Values)
                    {
                        var contactNew = contact;
                        // An existing contact keeps its object and only receives the new data
                        // through CopyData, so anything already holding that CLSContact sees the
                        // update. Ids that are new take the snapshot's object itself.
                        this.Cache.Contacts.AddOrUpdate(contactNew.Id, contactNew, (k, oldValue) =>
                        {
                            oldValue.CopyData(contactNew);
                            return oldValue;
                        });
                    }
                    foreach (var id in toRemove)
                    {
                        CLSContact c;
                        this.Cache.Contacts.TryRemove(id, out c);
                    }

                    #endregion
                    #region update orig references

                    // This runs for every cached contact, unchanged ones included, so references
                    // always follow the data just merged.
                    foreach (var contact in Cache.Contacts.Values)
                    {
                        AddOrUpdateOrigReference(contact);
                    }

                    #endregion
                    #region preserve isExpanded

                    // The old expansion state is copied onto the incoming group objects before
                    // they replace the current ones. Groups that exist only in the snapshot keep
                    // their own IsExpanded value.
                    if (a_bPreserveExpanded)
                    {
                        foreach (var group in this.Cache.Groups.Values)
                        {
                            CLSGroup cacheGroup;
                            if (a_cache.Groups.TryGetValue(group.Id, out cacheGroup))
                            {
                                cacheGroup.IsExpanded = group.IsExpanded;
                            }
                        }
                    }

                    #endregion
                    #region update groups and timestamp

                    // These are reference assignments, so the cache and a_cache share the same
                    // group collections from here on.
                    this.Cache.Groups = a_cache.Groups;
                    this.Cache.GroupOrder = a_cache.GroupOrder;
                    this.Cache.TeamGroupOrder = a_cache.TeamGroupOrder;
                    this.Cache.HiddenServerGroupsInTeamPanel = a_cache.HiddenServerGroupsInTeamPanel;
                    this.Cache.HiddenServerGroupsInContactList = a_cache.HiddenServerGroupsInContactList;
                    this.Cache.KnownServerGroups = a_cache.KnownServerGroups;

                    #endregion
                    #region populate internal groups

                    // Groups is rebuilt from scratch after Cache.Groups is swapped, so it never
                    // holds group objects from the previous cache. Duplicates are removed from the
                    // orders first, so a repeated id places its group once, at its first position.
                    this.Cache.RemoveGroupOrderDuplicates();
                    // Groups must be empty before the rebuild, because
                    // AddToInternalGroupsFromCache appends to it and uses Contains to find the
                    // groups it has not placed yet.
                    this.Groups.Clear();
                    this.AddToInternalGroupsFromCache();

                    #endregion

                    #region statistics

                    // Counts are taken inside the lock so the trace after it reports the state
                    // this call produced.
                    contacts = this.Cache.Contacts.Count;
                    groups = this.Cache.Groups.Count;
                    if (this.Cache.HiddenServerGroupsInContactList != null)
                    {
                        hiddenSGinCL = this.Cache.HiddenServerGroupsInContactList.Count;
                    }
                    // The timestamp is written last, after contacts and groups have been replaced.
                    this.Cache.Timestamp = a_cache.Timestamp;

                    #endregion
                }
            }

            CltLog.TRACE("PutOfflineCacheToContactList: Fire CacheChanged for {0} / {1}, {2} contacts {3} groups in cache, hidden {4}",
                                  new object[] { this.UserId, this.ServerId, contacts, groups, hiddenSGinCL }, ATLogEventType.Auto);
            // Events are raised outside the lock. CacheChanged is throttled, while the group check
            // runs every time.
            this.RaiseCacheChanged();
            CheckForRaiseGroupsChanged();
        }

        /// <summary>
        /// Sets display positions in GroupOrder sequence and then team positions in TeamGroupOrder
        /// sequence. For example, with GroupOrder [B, X, A] and groups {A, B, C}: B gets 0, X is
        /// skipped because it has no group, A gets 1, and C gets 2 in the dictionary's enumeration
        /// order. If Groups or GroupOrder is null, no group is added and positions are left
        /// unchanged.
        /// </summary>
        private void AddToInternalGroupsFromCache()
        {
            #region Group Order / Position

            if (this.Cache.Groups != null && this.Cache.GroupOrder != null)
            {
                int position = 0;
                foreach (var id in this.Cache.GroupOrder)
                {
                    CLSGroup group;
                    if (this.Cache.Groups.TryGetValue(id, out group))
                    {
                        group.Position = position++;
                        this.Groups.Add(group);
                    }
                }

                foreach (var kvp in this.Cache.Groups)
                {
                    // This appends the groups not named in GroupOrder after the ordered ones, so
                    // every cached group appears exactly once.
                    if (!this.Groups.Contains(kvp.Value))
                    {
                        kvp.Value.Position = position++;
                        this.Groups.Add(kvp.Value);
                    }
                }
            }

            #endregion
            #region Team Group Order

            // The team order only sets TeamPosition and adds nothing to Groups. Groups missing
            // from TeamGroupOrder are numbered after the listed ones.
            if (this.Cache.Groups != null && this.Cache.TeamGroupOrder != null)
            {
                int teamPosition = 0;
                foreach (var id in this.Cache.TeamGroupOrder)
                {
                    CLSGroup group;
                    if (this.Cache.Groups.TryGetValue(id, out group))
                    {
                        group.TeamPosition = teamPosition++;
                    }
                }
                foreach (var kvp in this.Cache.Groups)
                {
                    if (!this.Cache.TeamGroupOrder.Contains(kvp.Key))
                    {
                        kvp.Value.TeamPosition = teamPosition++;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Nothing is written when the serialized text matches the stored one exactly (ordinal
        /// comparison), and in that case the log is not updated either. A snapshot of the section
        /// is changed and committed asynchronously, and the commit is not awaited.
        /// </summary>
        private void SaveToDisk(CCSectionContactListAppDataLocal a_localSection, string a_serializedOfflineCache, string a_log)
        {
            if (string.CompareOrdinal(a_localSection.OfflineCache, a_serializedOfflineCache) != 0)
            {
                CCSectionContactListAppDataLocal localSectionNew = a_localSection.GetSnapshot();
                localSectionNew.OfflineCache = a_serializedOfflineCache;
                localSectionNew.Log = a_log;
                localSectionNew.CommitChangesAsync(false);
            }
        }

        /// <summary>
        /// m_syncRoot is a Monitor lock, which allows re-entry, so a call from inside
        /// PutOfflineCacheToContactList, where the lock is already held, does not block.
        /// </summary>
        private void ClearCache()
        {
            CltLog.TRACE("ClearCache for {0} / {1}", new object[] { this.UserId, this.ServerId }, ATLogEventType.Auto);
            lock (this.m_syncRoot)
            {
                this.Groups.Clear();
                this.Cache.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the contact's single orig reference from one of three cases. A user contact
        /// points to the well-known server entry built from its own id. A directory contact uses
        /// its stored OrigDistinguishedName and OrigAdapterId. A manually entered contact is left
        /// untouched.
        /// </summary>
        private void AddOrUpdateOrigReference(CLSContact a_contact)
        {
            if (a_contact == null)
                return;

            try
            {
                CltLog.TRACE("AddOrUpdateOrigReference: contact {0} '{1}', hasPicture={2}", new object[]
                {
                    a_contact.Id, a_contact.Name.GetValueOrDefault() + a_contact.FirstName.GetValueOrDefault(), a_contact.HasPicture.GetValueOrDefault()
                }, ATLogEventType.Auto);
                CltLog.TRACE("origDistinguishedName='{0}', origAdapterId='{1}'", new object[] { a_contact.OrigDistinguishedName, a_contact.OrigAdapterId }, ATLogEventType.Auto);


                // props stays unassigned on every branch that returns early, so only the two cases
                // that fill it reach the VDCContact creation.
                Dictionary<string, object> props;
                //Check for unified user contact
                if (a_contact.IsUserContact)
                {
                    // A deleted user contact has its references removed by passing null, so it is
                    // treated like a manually entered contact from now on.
                    if (a_contact.IsDeletedUserContact)
                    {
                        // auf manuell angelegt umstellen ==> Referenzen löschen
                        CltLog.TRACE("-> Deleted user contact (change to manual entered contact) {0} '{1}'", new object[] { a_contact.Id, a_contact.Name.GetValueOrDefault() + a_contact.FirstName.GetValueOrDefault() }, ATLogEventType.Auto);
                        CltLog.TRACE("dn='{0}', adapterId='{1}'", new object[] { a_contact.DistinguishedName.GetValueOrDefault(), a_contact.AdapterRef.Id }, ATLogEventType.Auto);
                        a_contact.AddOrUpdateReferences(null);
                        return;
                    }
                    else
                    {
                        ATGuid userGuid = new ATGuid(a_contact.Id);
                        string dnUnified = VDCAdapter.BuildWellKnownXPhoneServerDistinguishedName(userGuid);
                        ATGuid adapterId = VDCAdapter.WellKnownXPhoneServer.Id;
                        CltLog.TRACE("-> User contact {0} '{1}'", new object[] { a_contact.Id, a_contact.DisplayName.GetValueOrDefault() }, ATLogEventType.Auto);
                        CltLog.TRACE("dn='{0}', adapterId='{1}'", new object[] { dnUnified, adapterId }, ATLogEventType.Auto);

                        // The distinguished name and adapter id are derived from the contact id,
                        // so the same user always maps to the same reference.
                        props = new Dictionary<string, object>()
                        {
                            {
                                "intuserguid", a_contact.Id.ToString()
                            },
                            {
                                "distinguishedName", VDCAdapter.BuildWellKnownXPhoneServerDistinguishedName(new ATGuid(a_contact.Id))
                            },
                            {
                                "adapterId", VDCAdapter.WellKnownXPhoneServer.Id.ToString()
                            }
                        };
                    }
                }
                else if (!string.IsNullOrEmpty(a_contact.OrigDistinguishedName) && a_contact.OrigAdapterId != Guid.Empty)
                {
                    CltLog.TRACE("-> VDir contact {0} '{1}'", new object[] { a_contact.Id, a_contact.Name.GetValueOrDefault() + a_contact.FirstName.GetValueOrDefault() }, ATLogEventType.Auto);
                    CltLog.TRACE("dn='{0}', adapterId='{1}'", new object[] { a_contact.OrigDistinguishedName, a_contact.OrigAdapterId }, ATLogEventType.Auto);

                    // This needs both a non-empty OrigDistinguishedName and a non-empty
                    // OrigAdapterId. If either is missing, the contact falls through to the manual
                    // case.
                    props = new Dictionary<string, object>()
                    {
                       {
                            "distinguishedName", a_contact.OrigDistinguishedName
                       },
                       {
                            "adapterId", a_contact.OrigAdapterId.ToString()
                       }
                    };
                }
                else
                {
                    CltLog.TRACE("-> Manual entered contact {0} '{1}'", new object[] { a_contact.Id, a_contact.Name.GetValueOrDefault() + a_contact.FirstName.GetValueOrDefault() }, ATLogEventType.Auto);
                    CltLog.TRACE("dn='{0}', adapterId='{1}'", new object[] { a_contact.DistinguishedName.GetValueOrDefault(), a_contact.AdapterRef.Id }, ATLogEventType.Auto);
                    // A manual contact returns without calling AddOrUpdateReferences, so any
                    // references it already has are kept.
                    return;
                }

                var origContact = new VDCContact(VDCAdapter.Unknown, props);
                // The reference is built on VDCAdapter.Unknown and applied only to the fields
                // listed in CLSContact.m_clsFields.
                a_contact.AddOrUpdateReferences(new List<VDCContact>() { origContact }, CLSContact.m_clsFields);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so one failing contact does not stop the
                // loop in PutOfflineCacheToContactList.
                CltLog.ERROR(e);
            }
        }

        /// <summary>
        /// a_log receives a summary plus one line per group, for storage next to the serialized
        /// cache. A count of -1 in the summary means that collection was null.
        /// </summary>
        private void TraceCacheToCltLog(CLSFullSyncData a_cache, string a_source, out string a_log)
        {
            a_log = string.Empty;
            // Building the log is skipped unless Debug or Information is enabled. In that case
            // a_log stays empty.
            if (!CltLog.IsLogEnabled(ATLogLevel.Debug) && !CltLog.IsLogEnabled(ATLogLevel.Information))
            {
                return;
            }

            // Any exception is swallowed, and a_log keeps whatever text had been built up to that
            // point.
            try
            {
                if (a_cache == null)
                {
                    a_log = "Cache is null";
                    CltLog.TRACE("{0}. Cache is null", new object[] { a_source }, ATLogEventType.Auto);
                    return;
                }

                a_log = string.Format("Timestamp: {0}, Groups: {1} hidden {2}, Contacts: {3}",
                    a_cache.Timestamp,
                    a_cache.Groups != null ? a_cache.Groups.Count : -1,
                    a_cache.HiddenServerGroupsInContactList != null ? a_cache.HiddenServerGroupsInContactList.Count : -1,
                    a_cache.Contacts != null ? a_cache.Contacts.Count : -1);
                CltLog.TRACE("{0}. {1}", new object[] { a_source, a_log }, ATLogEventType.Auto);

                if (a_cache.Groups != null)
                {
                    CltLog.TRACE(string.Format("{0}. BEGIN {1} groups.", a_source, a_cache.Groups.Count), null, ATLogEventType.Auto);
                    int groupCount = 0;
                    foreach (var item in a_cache.Groups)
                    {
                        groupCount++;
                        CltLog.TRACE(string.Format("{0}. group: {1}\n", groupCount, item.Value), null, ATLogEventType.Auto);
                        // Group lines are appended to a_log as well as traced, so the stored log
                        // lists the same groups that were written to the trace.
                        a_log += string.Format("\n {0}. group: {1}", groupCount, item.Value);
                    }
                    CltLog.TRACE(string.Format("{0}. END {1} groups", a_source, a_cache.Groups.Count), null, ATLogEventType.Auto);
                }
            }
            catch { }
        }


        /// <summary>
        /// Debounces CacheChanged. Every call stores a new delay task, and only the continuation of
        /// the most recent task raises the event. For example, with a 500 ms delay and calls at 0
        /// ms and 100 ms, the first continuation at 500 ms finds itself replaced and returns, and
        /// the second raises once at 600 ms. The search cache is reset right away on every call and
        /// is not throttled.
        /// </summary>
        private void RaiseCacheChanged()
        {
            //throttle bursts of update notifications
            this.ResetSearchCache();
            var throttleTask = System.Threading.Tasks.Task.Delay(m_cacheChangedDelay);
            m_cacheChangedTask = throttleTask;
            throttleTask.ContinueWith(t =>
            {
                //CachechangedTask was replaced by a new task => abort
                if (throttleTask != m_cacheChangedTask) return;

                // The event is raised from the continuation, which runs on a thread-pool thread
                // and not on the caller's thread.
                ATCSServices.SaveInvoke(CacheChanged, this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Collects the ids of current server groups and compares them with
        /// GetCurrentKnownServerGroups. Shared server groups count by their own key, and other
        /// server groups count by ViewReference when it is set.
        /// </summary>
        public void CheckForRaiseGroupsChanged()
        {
            try
            {
                var currentKnownServerGroups = this.Cache.Groups;
                var allKnownServerGroups = new HashSet<Guid>();
                foreach (KeyValuePair<Guid, CLSGroup> group in currentKnownServerGroups)
                {
                    if (group.Value.IsServerGroup() == true)
                    {
                        if (group.Value.Features.HasFlag(CLSGroup.Feature.IsSharedServerGroup))
                        {
                            //added to ContactList aka Shared group => View id is not known
                            allKnownServerGroups.Add(group.Key);
                        }
                        else
                        {
                            if (group.Value.ViewReference != Guid.Empty)
                            {
                                //hidden group => View id is known
                                allKnownServerGroups.Add(group.Value.ViewReference);
                            }
                        }
                    }
                }
                // A null previous set ends the check, so no change is reported.
                var oldKnownServerGroups = GetCurrentKnownServerGroups();
                //no known server groups => no group change
                if (oldKnownServerGroups == null)
                {
                    return;
                }

                // This holds the ids present now but absent before, which are turned into
                // addedGroups below. For example, with current {V1, S2} and previous {V1, V3},
                // this set is {S2} and removedViews is {V3}.
                HashSet<Guid> removedServerGroups = new HashSet<Guid>();
                foreach (var knownServerGroup in allKnownServerGroups)
                {
                    if (!oldKnownServerGroups.Contains(knownServerGroup))
                    {
                        removedServerGroups.Add(knownServerGroup);
                    }
                }

                var removedViews = new HashSet<Guid>();
                foreach (var oldServerGroup in oldKnownServerGroups)
                {
                    if (!allKnownServerGroups.Contains(oldServerGroup))
                    {
                        removedViews.Add(oldServerGroup);
                    }
                }
                // Each new id is resolved through GetGroupFromCache. The set is built from
                // whatever that call returns for each id.
                var addedGroups = new HashSet<CLSGroup>(removedServerGroups.Select(GetGroupFromCache));
                // The comparison is handed to ConbineBroadcastHistory on a background task that is
                // not awaited. The surrounding catch covers only the set computation done before
                // this point.
                Task.Run(async () =>
                {
                    await new ConbineBroadcastHistory { contactList = this, addedGroups = addedGroups, removed = removedViews }.CheckForRaiseGroupsChanged();
                });
            }
            catch (Exception ex)
            {
                CltLog.WARNING(ex);
            }
        }

    }
}

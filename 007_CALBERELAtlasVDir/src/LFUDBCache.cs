/*
 * Caches single LDAP search result entries by key, scoped to the requesting user and to the
 * adapter that produced them, and evicts by least-frequent use. Each entry lives in three
 * structures at once: the key dictionary, one usage list over all entries and one usage list per
 * adapter. AddNode and RemoveNode keep these three in step. Add trims a new entry to the requested
 * attributes plus a fixed set, or merges newly requested attributes into an existing entry, and
 * TryGet decides whether the cached attributes cover a request. A ReaderWriterLockSlim guards all
 * state, and Add, TryGet and the Remove methods log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// A cache entry that is also a node in the usage lists. Attributes records which names the
    /// cached Data holds: ["1.1"] means only the fixed set, and [] or ["*"] mean all attributes.
    /// </summary>
    internal class LFUDBCacheNode : LFUDictionaryNode<LFUDBCacheNode>
    {
        /// <summary>
        /// Contains the key of the cached search result.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Contains the search result that is cached for the provided key.
        /// </summary>
        public RfcSearchResultEntry Data { get; set; }

        /// <summary>
        /// Contains the caching validity expiration time.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Contains the name of the Virtual Directory Adapter linked to the current cached data.
        /// </summary>
        public string AdapterName { get; set; }

        /// <summary>
        /// Contains the attributes which are requested.
        /// </summary>
        public string[] Attributes { get; set; }

        /// <summary>
        /// The user who has requested the data.
        /// </summary>
        public string UserID { get; set; }
    }

    internal class LFUDBCache
    {
        #region Interface
        #endregion Interface

        #region Construction
        /// <summary>
        /// Names kept in every trimmed entry in addition to the requested ones. A request of null
        /// or "1.1" keeps only these.
        /// </summary>
        private static string[] m_sVDirAttributes = new string[]
            {
                "adapter",
                "distinguishedName",
                "vdir",
                "objectClass",
                "entryID",
                "docref",
                "hasPhoto",
                "adapterClassification",
                "priority",
                "fuzzyMatch",
                "aggregatedMatch",
                "iconIndex"
            };
        #endregion Construction

        #region Implementation

        /// <summary>
        /// a_totalMaxCount bounds entries overall and a_countPerAdapter bounds entries per adapter
        /// name. Both count entries, not attributes.
        /// </summary>
        public LFUDBCache(Int32 a_countPerAdapter, Int32 a_totalMaxCount)
        {
            m_countPerAdapter = a_countPerAdapter;
            m_size = a_totalMaxCount;
        }

        /// <summary>
        /// Adding under an existing key never replaces the entry; it only widens its attributes.
        /// a_expirationInterval is in minutes, and zero or less means the entry never expires.
        /// </summary>
        public void Add(string a_adapterName, string a_userID, int a_expirationInterval, string[] a_attributes, string a_key, RfcSearchResultEntry a_val)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                LFUDBCacheNode cacheNode;
                if (!m_cache.TryGetValue(a_key, out cacheNode))
                {
                    var attributes = new HashSet<string>();

                    // Resulting set: null or ["1.1"] gives the 12 fixed names, and ["mail"] gives
                    // those 12 plus "mail". [] or ["*"] leaves the set empty, so no trimming
                    // happens and the entry keeps every attribute.
                    if (a_attributes == null || (a_attributes.Length == 1 && a_attributes[0] == "1.1"))
                    {
                        attributes.UnionWith(m_sVDirAttributes);
                    }
                    else if (a_attributes.Length > 0)
                    {
                        if (!(a_attributes.Length == 1 && a_attributes[0] == "*"))
                        {
                            attributes.UnionWith(m_sVDirAttributes);
                            attributes.UnionWith(a_attributes);
                        }
                    }

                    if (attributes.Count > 0)
                    {
                        // Rebuilds the attribute list from the names found in a_val, so requested
                        // names the entry lacks are simply absent. The entry's list is then
                        // replaced by this one.
                        var att = new RfcPartialAttributeList(attributes.Count);

                        foreach (var attr in attributes)
                        {
                            IVDValue value = null;
                            if (a_val.attributes.TryGetValue(attr, out value))
                            {
                                att.AddValue(value);
                            }
                        }

                        a_val.attributes = att;
                    }

                    // A null request is recorded as ["1.1"] so TryGet and later Add calls can
                    // compare arrays without null checks.
                    LFUDBCacheNode node = new LFUDBCacheNode
                    {
                        Key = a_key,
                        Data = a_val,
                        ExpirationDate = a_expirationInterval > 0 ? DateTime.Now.AddMinutes(a_expirationInterval) : DateTime.MaxValue,
                        AdapterName = a_adapterName,
                        Attributes = a_attributes ?? new[] { "1.1" },
                        UserID = a_userID
                    };

                    // Evicts the overall least-used entry once the total reaches m_size. The
                    // adapter check below may then evict a second entry, so one Add can remove up
                    // to two.
                    if (m_lfuListTotal.Count == m_size)
                    {
                        LFUDBCacheNode nodeToRemove = m_lfuListTotal.GetLeastUsedNode();
                        RemoveNode(nodeToRemove);
                    }
                    
                    LFUDictionary<LFUDBCacheNode> lfuListPerAdapter;
                    if (m_lfuListPerAdapter.TryGetValue(a_adapterName, out lfuListPerAdapter))
                    {
                        // The adapter limit is checked only when this adapter already has entries,
                        // so a first entry for a new adapter always passes.
                        if (lfuListPerAdapter.Count >= m_countPerAdapter)
                        {
                            LFUDBCacheNode nodeToRemove = lfuListPerAdapter.GetLeastUsedNode();
                            RemoveNode(nodeToRemove);
                        }
                    }

                    AddNode(node);
                }
                else
                {
                    // For an existing key, a request for only the fixed set needs nothing new, and
                    // an entry already marked as holding everything cannot gain more, so both
                    // cases return early. Expiration, user and usage count are never changed on
                    // this path.
                    if (a_attributes == null || (a_attributes.Length == 1 && a_attributes[0] == "1.1"))
                    {
                        return;
                    }

                    if (cacheNode.Attributes.Length == 0
                        || (cacheNode.Attributes.Length == 1 && cacheNode.Attributes[0] == "*"))
                    {
                        return;
                    }

                    RfcSearchResultEntry data = cacheNode.Data;

                    // Copies each attribute of the new result that the cached entry lacks, as long
                    // as it was requested by Column.ID or the request asks for all attributes.
                    for (int i = 0; i < a_val.attributes.size(); i++)
                    {
                        var attr = a_val.attributes.toArray()[i];

                        if (attr != null && !data.attributes.toArray().Contains(attr))
                        {
                            if (a_attributes.Length == 0
                                || (a_attributes.Length == 1 && a_attributes[0] == "*")
                                || Array.Exists(a_attributes, a_s => a_s.Equals(attr.Column.ID)))
                            {
                                data.attributes.add(attr);
                            }
                        }
                    }

                    // When the request asked for all attributes, the node is marked complete with
                    // the request array itself, [] or ["*"].
                    if (a_attributes.Length == 0
                        || (a_attributes.Length == 1 && a_attributes[0] == "*"))
                    {
                        cacheNode.Attributes = a_attributes;
                        return;
                    }

                    // Otherwise the recorded names become the union, with old names first: ["cn"]
                    // merged with ["mail","cn"] gives ["cn","mail"].
                    var a_attributeList = new List<string>();
                    a_attributeList.AddRange(cacheNode.Attributes);

                    foreach (var attr in a_attributes.Where(attr => !a_attributeList.Contains(attr)))
                    {
                        a_attributeList.Add(attr);
                    }

                    cacheNode.Attributes = a_attributeList.ToArray();
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUDBCache.Add", e);
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        public void Clear()
        {
            m_rwLock.EnterWriteLock();
            try
            {
                m_cache.Clear();
                m_lfuListTotal.Clear();
                m_lfuListPerAdapter.Clear();

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUDBCache.Clear", "DB Cache was cleared.");
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Snapshots expired nodes under the read lock, then removes each one under its own write
        /// lock, so readers can run between removals.
        /// </summary>
        public void RemoveExpiredElements()
        {
            m_rwLock.EnterReadLock();

            try
            {
                var toBeRemoved = m_cache.Where(n => n.Value.ExpirationDate <= DateTime.Now).ToList();

                m_rwLock.ExitReadLock();

                foreach (var item in toBeRemoved)
                {
                    m_rwLock.EnterWriteLock();
                    // Skips keys that another thread removed, or replaced with a new node, after
                    // the read lock was released.
                    if (m_cache.ContainsKey(item.Key) && m_cache[item.Key] == item.Value)
                    {
                        RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();

                    // Logs every snapshotted key, including ones skipped by the check above.
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUDBCache.RemoveExpiredElements", "Expired entry '{0}' removed from cache.", item.Key);
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUDBCache.RemoveExpiredElements", e);
            }
            finally
            {
                // Releases whichever lock an exception left held. The read and write locks are
                // never held together here.
                if (m_rwLock.IsReadLockHeld)
                {
                    m_rwLock.ExitReadLock();
                }

                if (m_rwLock.IsWriteLockHeld)
                {
                    m_rwLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Uses the same snapshot-then-remove pattern as RemoveExpiredElements, matching on adapter
        /// name.
        /// </summary>
        public void RemoveAdapterElements(string a_adapterName)
        {
            m_rwLock.EnterReadLock();

            try
            {
                var toBeRemoved = m_cache.Where(n => n.Value.AdapterName == a_adapterName).ToList();

                m_rwLock.ExitReadLock();

                foreach (var item in toBeRemoved)
                {
                    m_rwLock.EnterWriteLock();
                    if (m_cache.ContainsKey(item.Key) && m_cache[item.Key] == item.Value)
                    {
                        RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();
                }

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUDBCache.RemoveAdapterElements", "DB cache for adapter '{0}' cleared.", a_adapterName);
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUDBCache.RemoveAdapterElements", e);
            }
            finally
            {
                if (m_rwLock.IsReadLockHeld)
                {
                    m_rwLock.ExitReadLock();
                }

                if (m_rwLock.IsWriteLockHeld)
                {
                    m_rwLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Null or empty user IDs return without removing anything, so entries stored under such
        /// IDs stay until they expire, are evicted or the cache is cleared.
        /// </summary>
        public void RemoveUserElements(string a_userID)
        {
            if (string.IsNullOrEmpty(a_userID))
            {
                return;
            }

            m_rwLock.EnterReadLock();

            try
            {
                var toBeRemoved = m_cache.Where(n => n.Value.UserID == a_userID).ToList();

                m_rwLock.ExitReadLock();

                foreach (var item in toBeRemoved)
                {
                    m_rwLock.EnterWriteLock();
                    if (m_cache.ContainsKey(item.Key) && m_cache[item.Key] == item.Value)
                    {
                        RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();
                }

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUDBCache.RemoveUserElements", "DB cache for user '{0}' cleared.", a_userID);
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUDBCache.RemoveUserElements", e);
            }
            finally
            {
                if (m_rwLock.IsReadLockHeld)
                {
                    m_rwLock.ExitReadLock();
                }

                if (m_rwLock.IsWriteLockHeld)
                {
                    m_rwLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Returns true only when the key exists, belongs to a_userID and the cached attributes
        /// cover the request. a_val is set as soon as key and user match, so it can be non-null on
        /// a false return; callers must go by the result.
        /// </summary>
        public bool TryGet(string a_userID, string[] a_attributes, string a_key, out RfcSearchResultEntry a_val)
        {
            a_val = null;

            m_rwLock.EnterReadLock();

            try
            {
                LFUDBCacheNode cacheNode;
                if (m_cache.TryGetValue(a_key, out cacheNode))
                {
                    if (cacheNode.UserID != a_userID)
                    {
                        return false;
                    }

                    a_val = cacheNode.Data;

                    // The read lock must be released before the write lock is taken.
                    // ReaderWriterLockSlim under its default no-recursion policy throws if a
                    // thread holding a read lock asks for the write lock.
                    m_rwLock.ExitReadLock();
                    m_rwLock.EnterWriteLock();

                    // Usage counts rise on every hit whose user matches, even when the attribute
                    // check below then returns false.
                    m_lfuListTotal.IncrementUsageCount(cacheNode);

                    LFUDictionary<LFUDBCacheNode> nodeList;
                    if (m_lfuListPerAdapter.TryGetValue(cacheNode.AdapterName, out nodeList))
                    {
                        nodeList.IncrementUsageCount(cacheNode);
                    }

                    if (cacheNode.Attributes.Length == 0
                            || (cacheNode.Attributes.Length == 1 && cacheNode.Attributes[0] == "*"))
                    {
                        // Everything was cached. No need to check if a_attributes has more elements.
                        // Simply use everything we have.
                        return true;
                    }

                    // A request for only the fixed set is treated as covered by any entry.
                    if (a_attributes == null
                            || (a_attributes.Length == 1 && a_attributes[0] == "1.1"))
                    {
                        return true;
                    }

                    // A partial entry cannot serve a request for all attributes. Otherwise every
                    // requested name must be recorded: cached ["cn","mail"] serves ["mail"] but
                    // not ["cn","phone"].
                    if (a_attributes.Length == 0
                        || (a_attributes.Length == 1 && a_attributes[0] == "*"))
                    {
                        // we request all attributes. cache contained only some of them. cache is unusable.
                        return false;
                    }

                    // If all attributes are contained in our cache use the cached results. otherwise it isn't usable. 
                    return a_attributes.All(attr => cacheNode.Attributes.Contains(attr));
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUDBCache.TryGet", e);
            }
            finally
            {
                if (m_rwLock.IsReadLockHeld)
                {
                    m_rwLock.ExitReadLock();
                }

                if (m_rwLock.IsWriteLockHeld)
                {
                    m_rwLock.ExitWriteLock();
                }
            }

            return false;
        }
        #endregion Implementation

        #region Helper methods

        /// <summary>
        /// Unlinks a node from all three structures and drops an adapter's list once it is empty,
        /// so m_lfuListPerAdapter holds only adapters that have entries. Callers hold the write
        /// lock.
        /// </summary>
        internal void RemoveNode(LFUDBCacheNode a_node)
        {
            m_cache.Remove(a_node.Key);
            m_lfuListTotal.RemoveNode(a_node);

            LFUDictionary<LFUDBCacheNode> entries;
            if (m_lfuListPerAdapter.TryGetValue(a_node.AdapterName, out entries))
            {
                entries.RemoveNode(a_node);
                if (entries.Count == 0)
                {
                    m_lfuListPerAdapter.Remove(a_node.AdapterName);
                }
            }
        }

        /// <summary>
        /// Callers hold the write lock and have checked that the key is absent, because
        /// Dictionary.Add throws on a duplicate. The adapter's usage list is created on its first
        /// entry.
        /// </summary>
        internal void AddNode(LFUDBCacheNode a_node)
        {
            m_cache.Add(a_node.Key, a_node);
            m_lfuListTotal.AddNewNode(a_node);

            LFUDictionary<LFUDBCacheNode> entries;
            if (m_lfuListPerAdapter.TryGetValue(a_node.AdapterName, out entries))
            {
                entries.AddNewNode(a_node);
            }
            else
            {
                entries = new LFUDictionary<LFUDBCacheNode>();
                entries.AddNewNode(a_node);
                m_lfuListPerAdapter.Add(a_node.AdapterName, entries);
            }
        }

        #endregion Helper methods

        #region Data Members

        /// <summary>
        /// Maps key to node. m_lfuListTotal ranks all nodes by usage, and m_lfuListPerAdapter ranks
        /// them per adapter name.
        /// </summary>
        private readonly Dictionary<string, LFUDBCacheNode> m_cache = new Dictionary<string, LFUDBCacheNode>();
        private readonly LFUDictionary<LFUDBCacheNode> m_lfuListTotal = new LFUDictionary<LFUDBCacheNode>();
        private readonly Dictionary<string, LFUDictionary<LFUDBCacheNode>> m_lfuListPerAdapter = new Dictionary<string, LFUDictionary<LFUDBCacheNode>>();
        private readonly System.Threading.ReaderWriterLockSlim m_rwLock = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Maximum number of entries overall and per adapter, as passed to the constructor.
        /// </summary>
        private int m_size;
        private int m_countPerAdapter;

        #endregion Data Members
    }
}

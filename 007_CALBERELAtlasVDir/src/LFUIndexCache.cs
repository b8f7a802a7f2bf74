/*
 * Caches whole search result lists by key for a given user. The cache is bounded by the total
 * number of result entries across all lists, not by key count, and least-frequently-used lists are
 * evicted to make room. The key dictionary, the usage list and the running entry sum
 * m_entriesCount change together under a ReaderWriterLockSlim write lock. Removal by expiry,
 * adapter or user snapshots matches under a read lock, then removes each one under a separate
 * write lock. TryGet serves only the user who stored the entry and counts each hit toward its
 * usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Holds a whole result list rather than one entry. Data.Count is what counts against the size
    /// limit.
    /// </summary>
    internal class LFUIndexCacheNode : LFUDictionaryNode<LFUIndexCacheNode>
    {
        /// <summary>
        /// Contains the key of the cached search result.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Contains the search result that is cached for the provided key.
        /// </summary>
        public List<RfcSearchResultEntry> Data { get; set; }

        /// <summary>
        /// Contains the caching validity expiration time.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Contains the name of the Virtual Directory Adapter linked to the current cached data.
        /// </summary>
        public string AdapterName { get; set; }

        /// <summary>
        /// The user who has requested the data.
        /// </summary>
        public string UserID { get; set; }
    }

    internal class LFUIndexCache
    {
        #region Interface
        #endregion Interface

        #region Implementation

        /// <summary>
        /// a_size caps the summed number of result entries across all cached lists, not the number
        /// of keys. m_entriesCount tracks that sum.
        /// </summary>
        public LFUIndexCache(Int32 a_size)
        {
            m_size = a_size;
            m_entriesCount = 0;
        }

        /// <summary>
        /// Adds a search result to the cache. Key is the index key of the search result.
        /// </summary>
        /// <param name="a_adapterName">The name of the adapter which is called.</param>
        /// <param name="a_userID">The user who has requested the data.</param>
        /// <param name="a_expirationInterval">Caching duration.</param>
        /// <param name="a_key">Key of the search results.</param>
        /// <param name="a_val">The search results.</param>
        public void Add(string a_adapterName, string a_userID, int a_expirationInterval, string a_key, List<RfcSearchResultEntry> a_val)
        {
            m_rwLock.EnterWriteLock();
            try
            {
                // Existing keys are left untouched: data, expiration and user stay as first
                // stored.
                if (!m_cache.ContainsKey(a_key))
                {
                    LFUIndexCacheNode node = new LFUIndexCacheNode
                    {
                        Key = a_key,
                        Data = a_val,
                        ExpirationDate = a_expirationInterval > 0 ? DateTime.Now.AddMinutes(a_expirationInterval) : DateTime.MaxValue,
                        AdapterName = a_adapterName,
                        UserID = a_userID
                    };

                    // while the new result doesn't fit into the cache..
                    while (m_entriesCount + a_val.Count > m_size)
                    {
                        LFUIndexCacheNode nodeToRemove = m_lfuList.GetLeastUsedNode();
                        // A null node ends the loop. A result larger than m_size is then stored
                        // anyway, leaving m_entriesCount above m_size. Example: with m_size 100
                        // and 90 entries held, a list of 20 evicts nodes until at most 80 remain.
                        if (nodeToRemove == null)
                        {
                            break;
                        }

                        // remove entry
                        m_entriesCount -= nodeToRemove.Data.Count;
                        m_cache.Remove(nodeToRemove.Key);
                        m_lfuList.RemoveNode(nodeToRemove);
                    }

                    // store new value in cache
                    m_entriesCount += a_val.Count;
                    // The key was checked absent above under the same write lock, so this
                    // assignment always adds a new key.
                    m_cache[a_key] = node;
                    m_lfuList.AddNewNode(node);
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUIndexCache.Add", e);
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
                m_lfuList.Clear();
                // Resets the entry sum along with the structures, so later Add calls start from
                // zero.
                m_entriesCount = 0;

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUIndexCache.Clear", "Index Cache was cleared.");
            }
            finally
            {
                m_rwLock.ExitWriteLock();
            }
        }

        public void RemoveExpiredElements()
        {
            // Snapshots expired nodes under the read lock, then removes each one under its own
            // write lock, so readers can run between removals.
            m_rwLock.EnterReadLock();

            try
            {
                var toBeRemoved = m_cache.Where(n => n.Value.ExpirationDate <= DateTime.Now).ToList();

                m_rwLock.ExitReadLock();

                foreach (var item in toBeRemoved)
                {
                    m_rwLock.EnterWriteLock();
                    LFUIndexCacheNode current;
                    // ReferenceEquals ensures only the snapshotted node is removed, not one added
                    // under the same key after the read lock was released. Its Data.Count is
                    // subtracted to keep m_entriesCount equal to the sum of the stored lists.
                    if (m_cache.TryGetValue(item.Key, out current) && ReferenceEquals(current, item.Value))
                    {
                        m_entriesCount -= item.Value.Data.Count;
                        m_cache.Remove(item.Key);
                        m_lfuList.RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();

                    // Logs every snapshotted key, including ones skipped by the check above.
                    Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveExpiredElements", "Expired entry '{0}' removed from cache.", item.Key);
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveExpiredElements", e);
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
                    LFUIndexCacheNode current;
                    if (m_cache.TryGetValue(item.Key, out current) && ReferenceEquals(current, item.Value))
                    {
                        m_entriesCount -= item.Value.Data.Count;
                        m_cache.Remove(item.Key);
                        m_lfuList.RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();
                }

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveAdapterElements", "Index cache for adapter '{0}' cleared.", a_adapterName);
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveAdapterElements", e);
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

        public void RemoveUserElements(string a_userID)
        {
            // Null or empty user IDs return without removing anything, so entries stored under
            // such IDs stay until they expire, are evicted or the cache is cleared.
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
                    LFUIndexCacheNode current;
                    if (m_cache.TryGetValue(item.Key, out current) && ReferenceEquals(current, item.Value))
                    {
                        m_entriesCount -= item.Value.Data.Count;
                        m_cache.Remove(item.Key);
                        m_lfuList.RemoveNode(item.Value);
                    }
                    m_rwLock.ExitWriteLock();
                }

                Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveUserElements", "Index cache for user '{0}' cleared.", a_userID);
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUIndexCache.RemoveUserElements", e);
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
        /// Searches the cache for a matching search result.
        /// </summary>
        /// <param name="a_userID">The user who has requested the data.</param>
        /// <param name="a_key">Key of the requested search results.</param>
        /// <param name="a_val">The search resulst if found.</param>
        /// <returns>True if <paramref name="a_val"/> contains valid results.</returns>
        public bool TryGet(string a_userID, string a_key, out List<RfcSearchResultEntry> a_val)
        {
            a_val = null;

            m_rwLock.EnterReadLock();

            try
            {
                LFUIndexCacheNode cacheNode;
                if (m_cache.TryGetValue(a_key, out cacheNode))
                {
                    // Entries are per user: a hit stored by another user under the same key
                    // returns false with a_val null.
                    if (cacheNode.UserID != a_userID)
                    {
                        return false;
                    }

                    a_val = cacheNode.Data;

                    // The read lock must be released before the write lock is taken, because
                    // ReaderWriterLockSlim under its default no-recursion policy throws on a
                    // read-to-write request from the same thread.
                    m_rwLock.ExitReadLock();
                    m_rwLock.EnterWriteLock();

                    // Any user-matching hit is usable; unlike the entry cache, there is no
                    // attribute coverage check.
                    m_lfuList.IncrementUsageCount(cacheNode);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.LFUIndexCache.TryGet", e);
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

        #region Data Members

        /// <summary>
        /// Maps key to node. m_lfuList ranks all nodes by usage for eviction.
        /// </summary>
        private readonly Dictionary<string, LFUIndexCacheNode> m_cache = new Dictionary<string, LFUIndexCacheNode>();
        private readonly LFUDictionary<LFUIndexCacheNode> m_lfuList = new LFUDictionary<LFUIndexCacheNode>();
        private readonly System.Threading.ReaderWriterLockSlim m_rwLock = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Sum of Data.Count over all stored nodes, compared against m_size in Add.
        /// </summary>
        private int m_entriesCount;
        private int m_size;

        #endregion Data Members
    }
}

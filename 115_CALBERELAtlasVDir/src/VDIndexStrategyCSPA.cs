/*
 * Keeps a separate index per user for private address books. Known users are loaded from the
 * repository with expired entries deleted, then queued into m_usersToScan on each timer tick or
 * for a new user. One background thread drains that queue and raises OnUserSchedule per user after
 * preparing the repository. The adapter then feeds contacts through AddContact and ends each
 * user's scan with ScanFinished or ScanAborted. When no user scan is left running, the base
 * ScanFinished is called. The lists of users are read and changed while holding SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.IndexRepository;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.VDir
{
    //==================================================================
    /// <summary>
    /// Index strategy, the adapter fetches all addresses each scan run
    /// This index strategy creates an index for every user with a scan strategy
    /// </summary>
    public class VDIndexStrategyCSPA : VDIndexStrategyFullScanBase
    {
        /// <summary>
        /// Keyed by user id; ReadKnownUsersFromDB clears it and refills it from the repository, and
        /// CreateOrUpdateUserInfoFromPrincipal adds new users.
        /// </summary>
        private readonly Dictionary<string, VDIndexUserInfoCSPA> m_knownUsers = new Dictionary<string, VDIndexUserInfoCSPA>(); // is only set or read within lock
        /// <summary>
        /// The thread that drains m_usersToScan; a new one is created only when this is null or no
        /// longer alive.
        /// </summary>
        private Thread m_adapterInformer;
        /// <summary>
        /// Pending scans, taken from the front; a user id is queued at most once because
        /// EnqueueEvents skips ids already present.
        /// </summary>
        private List<VDIndexUserInfoCSPA> m_usersToScan = new List<VDIndexUserInfoCSPA>();// is only set or read within lock
        /// <summary>
        /// Ids whose scan was handed to the adapter and has not yet finished or aborted; AddContact
        /// ignores entries for users not listed here.
        /// </summary>
        private List<string> m_usersWithRunningScan = new List<string>();// is only set or read within lock
        /// <summary>
        /// Replaced by SetConfiguration; used for ExpireDate and written to the config XML.
        /// </summary>
        TimeSpan m_indexExpirationPeriod = TimeSpan.FromDays(30);

        public VDIndexStrategyCSPA()
        {
            IndexStrategyType = "CyclicScanForPrivateAddressbook";
            // The factory is keyed by the strategy type set on the previous line, so these two
            // statements must stay in this order.
            base.Repository = VDIndexRepositoryFactory.CreateIndexRepository(IndexStrategyType, FullTextSearchEngine) as IVDIndexRepositoryScanUserDependent;
        }

        #region properties

        public override bool ReplicationStrategy => false;

        private IVDIndexRepositoryScanUserDependent Repository
        {
            get { return (IVDIndexRepositoryScanUserDependent)base.Repository; }
        }

        #endregion

        #region implementation IVDIndexStrategy

        public override void Activate()
        {
            base.Activate();
            // After base activation, the user list is reloaded so expired users are removed before
            // the first scan.
            ReadKnownUsersFromDB();
        }

        public override void RescanIndex()
        {
            lock (SyncRoot)
            {
                // Marking every user as unindexed makes ForceScan return true before the base
                // rescan runs.
                foreach (var userInfo in m_knownUsers.Values)
                {
                    userInfo.HasIndex = false;
                }

                base.RescanIndex();
            }
        }

        /// <summary>
        /// set the configuration, only if the adapter is not active
        /// </summary>
        public void SetConfiguration(VDAdapterBase a_adapter, VDPrivateAddressbookIndexConfig a_config, string a_userIdentityType)
        {
            // The schedule goes to the base overload; the identity type decides which principal
            // identity supplies the user id.
            SetConfiguration(a_adapter, a_config.Schedule);
            UserIdentityType = a_userIdentityType;
            m_indexExpirationPeriod = a_config.ExpirationPeriod;
        }

        #endregion

        #region implementation VDIndexStrategyRrepositoryBase

        /// <summary>
        /// Timer based scan
        /// </summary>
        protected override void FireOnScheduleEvent()
        {
            // Without a subscriber no adapter would scan, so neither the database is read nor the
            // queue filled.
            if (OnUserSchedule == null)
            {
                return;
            }

            ReadKnownUsersFromDB();
            // ToList passes a snapshot of the dictionary values, appended at the end of the queue.
            EnqueueEvents(m_knownUsers.Values.ToList(), false);
        }

        /// <summary>
        /// Queues users not already queued, at the front when a_atBegin is true. Example: queue
        /// [A,B] and EnqueueEvents([C,D,A], true) inserts C then D at index 0 and skips A, giving
        /// [D,C,A,B], so front insertions come out in reverse order.
        /// </summary>
        internal void EnqueueEvents(List<VDIndexUserInfoCSPA> a_userInfos, bool a_atBegin)
        {
            if (a_userInfos == null || a_userInfos.Count == 0)
            {
                return;
            }

            if (!a_atBegin)
            {
                Log.Common.LOG_DEBUG("VDIndexStrategyCSPA.FireOnUserScheduleEvent",
                    "Scan for datasource '{0}' started on timer event", m_adapter.Name);
            }
            else
            {
                Log.Common.LOG_DEBUG("VDIndexStrategyCSPA.FireOnUserScheduleEvent",
                    "Scan for datasource '{0}' started on behalf of new user", m_adapter.Name);
            }

            lock (SyncRoot)
            {
                // add user events expect those which are already in the queue
                foreach (var userInfo in a_userInfos)
                {
                    if (!m_usersToScan.Any(userToScan => userToScan.UserId == userInfo.UserId))
                    {
                        if (a_atBegin)
                        {
                            m_usersToScan.Insert(0, userInfo);
                        }
                        else
                        {
                            m_usersToScan.Add(userInfo);
                        }
                    }
                }
            }

            // Called after the lock is released; the informer thread itself takes SyncRoot.
            StartAdapterInformer();
        }

        /// <summary>
        /// Starts no thread when the queue is empty and reuses a live one; exceptions from creating
        /// or starting the thread are swallowed.
        /// </summary>
        private void StartAdapterInformer()
        {
            try
            {
                // are there any user events, no events -> no thread
                lock (SyncRoot)
                {
                    if (m_usersToScan.Count == 0)
                    {
                        return;
                    }
                }

                if ((m_adapterInformer == null) || !m_adapterInformer.IsAlive)
                {
                    m_adapterInformer = new Thread(InformAdapterOnUserScheduleEvent);
                    m_adapterInformer.IsBackground = true;
                    m_adapterInformer.SetApartmentState(ApartmentState.MTA);
                    m_adapterInformer.Start();
                }
            }
            catch
            {
                // do nothing
            }
        }

        private void InformAdapterOnUserScheduleEvent()
        {
            AuthenticationCallContext.DeleteContext();

            while (true)
            {
                // Checked once per queued user; when the strategy is no longer active the thread
                // ends and leaves the rest of the queue in place.
                if (!m_active)
                {
                    return; // vadir shutdown 
                }

                VDIndexUserInfoCSPA userInfo;

                lock (SyncRoot)
                {
                    if (m_usersToScan.Count == 0)
                    {
                        // The thread ends on an empty queue; a later EnqueueEvents starts a new
                        // one because IsAlive is then false.
                        break;
                    }
                    userInfo = m_usersToScan[0];
                    m_usersToScan.RemoveAt(0);
                }

                if (userInfo != null)
                {
                    try
                    {
                        if (OnUserSchedule != null)
                        {
                            lock (SyncRoot)
                            {
                                if (m_usersWithRunningScan.Contains(userInfo.UserId))
                                {
                                    // The request has already been removed from the queue, so it
                                    // is dropped, not retried, until the user is enqueued again.
                                    continue; // only one scan per user is allowed, skip this request
                                }
                                m_usersWithRunningScan.Add(userInfo.UserId);
                            }
                            // The repository is prepared before the adapter is told to scan this
                            // user.
                            Repository.PrepareForUserScan(userInfo);
                            // Event handlers run on this thread, so the next queued user is
                            // dispatched only after they return.
                            OnUserSchedule.Invoke(userInfo);
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Common.LOG_ERROR("VDIndexStrategyCSPA.InformAdapterOnUserScheduleEvent", exc);
                        // Removes the user from the running set so a later request can scan again;
                        // does nothing if the exception came before the user was added.
                        ScanAborted(userInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts contacts only for a user whose scan is running, counts them and throttles
        /// inserts across all users.
        /// </summary>
        public void AddContact(RfcSearchResultEntry a_entry, VDIndexUserInfoCSPA a_userInfo)
        {
            if (a_entry == null || a_userInfo == null)
            {
                return;
            }

            try
            {
                lock (SyncRoot)
                {
                    if (!m_usersWithRunningScan.Contains(a_userInfo.UserId))
                    {
                        return;
                    }
                    IndexInfo.CurrentScanContactCount++;

                    // The sleep happens while SyncRoot is held, so other callers wait too.
                    // Example: with RecordsCountBeforeSleep 1000, the 1001st call sees 1000,
                    // sleeps, resets to 0 and then counts 1.
                    if (m_recordsInserted >= RecordsCountBeforeSleep)
                    {
                        // prevent signalR resp. lucene full disk error
                        Thread.Sleep(IndexSleepDuration);
                        m_recordsInserted = 0;
                    }

                    m_recordsInserted++;

                    Repository.AddContact(a_entry, a_userInfo);
                }
            }
            catch (Exception exc)
            {
                Log.Common.LOG_ERROR("VDIndexStrategyCSPA.AddContact", exc);
            }
        }

        /// <summary>
        /// Ignores users not running, so a repeated call is harmless. When the last running scan
        /// ends the base ScanFinished runs, even if users are still queued.
        /// </summary>
        public void ScanFinished(VDIndexUserInfoCSPA a_userInfo)
        {
            if (a_userInfo == null)
            {
                return;
            }

            try
            {
                lock (SyncRoot)
                {
                    if (!m_usersWithRunningScan.Contains(a_userInfo.UserId))
                    {
                        return;
                    }

                    m_usersWithRunningScan.Remove(a_userInfo.UserId);
                    Repository.UserScanFinished(a_userInfo);

                    Log.Common.LOG_DEBUGHIGH("VDIndexStrategyCSPA.ScanFinished (user)",
                        "Index Scan for user {0} in datasource '{1}' finished", a_userInfo.UserId, m_adapter.Name);

                    if (m_usersWithRunningScan.Count == 0)
                    {
                        ScanFinished();
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Common.LOG_ERROR("VDIndexStrategyCSPA.ScanFinished", exc);
            }
        }

        /// <summary>
        /// Same bookkeeping as ScanFinished, but the repository is told the scan was aborted; the
        /// base ScanFinished still runs when none remain.
        /// </summary>
        public void ScanAborted(VDIndexUserInfoCSPA a_userInfo)
        {
            if (a_userInfo == null)
            {
                return;
            }

            try
            {
                lock (SyncRoot)
                {
                    if (!m_usersWithRunningScan.Contains(a_userInfo.UserId))
                    {
                        return;
                    }

                    m_usersWithRunningScan.Remove(a_userInfo.UserId);
                    Repository.UserScanAborted(a_userInfo);

                    Log.Common.LOG_DEBUGHIGH("VDIndexStrategyCSPA.ScanAborted (user)",
                        "Index Scan for user {0} in datasource '{1}' aborted", a_userInfo.UserId, m_adapter.Name);

                    if (m_usersWithRunningScan.Count == 0)
                    {
                        ScanFinished();
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Common.LOG_ERROR("VDIndexStrategyCSPA.ScanAborted", exc);
            }
        }

        protected override bool ForceScan
        {
            get
            {
                // All returns true on an empty collection, so with no known users a scan is forced
                // too.
                return m_knownUsers.Values.All(userInfo =>
                {
                    return !userInfo.HasIndex;
                });
            }
        }

        /// <summary>
        /// Returns the cached info for a known id; otherwise the repository creates or updates the
        /// record with an expiry of today plus the period, and it is cached. Returns null when no
        /// id is found or the repository throws.
        /// </summary>
        internal VDIndexUserInfoCSPA CreateOrUpdateUserInfoFromPrincipal(VDPrincipal a_principal)
        {
            string userId = GetUserIdFromPrincipal(a_principal);
            if (string.IsNullOrEmpty(userId))
                return null;

            VDIndexUserInfoCSPA result;
            lock (SyncRoot)
            {
                if (m_knownUsers.ContainsKey(userId))
                {
                    result = m_knownUsers[userId];
                }
                else
                {
                    try
                    {
                        result = Repository.CreateOrUpdateUserInfo(userId, ExpireDate);
                        m_knownUsers[userId] = result;
                    }
                    catch (Exception exc)
                    {
                        Log.Common.LOG_ERROR("VDIndexStrategyCSPA.CreateOrUpdateUserInfoFromPrincipal", exc);
                        return null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an empty string for a null principal or when the identity is still missing after
        /// OnPopulatePrincipal, which is called only if the identity is absent.
        /// </summary>
        internal string GetUserIdFromPrincipal(VDPrincipal a_principal)
        {
            if (a_principal == null)
            {
                return string.Empty;
            }

            if (false == a_principal.ContainsIdentity(UserIdentityType))
            {
                if (OnPopulatePrincipal != null)
                {
                    OnPopulatePrincipal(a_principal);
                }
            }

            var identity = a_principal.GetIdentity(UserIdentityType);
            return identity != null ? identity.Id : String.Empty;
        }

        #endregion

        #region implementation private

        /// <summary>
        /// DateTime.Today drops the time of day: with 30 days, any call on a given day yields
        /// midnight 30 days later.
        /// </summary>
        private DateTime ExpireDate
        {
            get
            {
                // expireDate = today + expiration period
                //
                // user sees his expired index delivered (in a short period of time)
                // adapter could work with expired index (works anyway)
                return DateTime.Today.Add(m_indexExpirationPeriod);
            }
        }

        /// <summary>
        /// Keeps only the users the repository returns after deleting expired ones. If the call
        /// throws, the error is logged and the dictionary stays empty or partly filled.
        /// </summary>
        private void ReadKnownUsersFromDB()
        {
            try
            {
                lock (SyncRoot)
                {
                    m_knownUsers.Clear();
                    foreach (var userInfo in Repository.DeleteExpiredUserInfos())
                    {
                        m_knownUsers.Add(userInfo.UserId, userInfo);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Common.LOG_ERROR("VDIndexStrategyCSPA.ReadKnownUsersFromDB", exc);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// set by the configuration api
        /// </summary>
        public string UserIdentityType { get; private set; }

        /// <summary>
        /// Called by GetUserIdFromPrincipal to fill in a principal that lacks the configured
        /// identity type.
        /// </summary>
        public OnPopulatePrincipalDelegate OnPopulatePrincipal;

        #endregion

        #region events

        /// <summary>
        /// fire an event to trigger a user index scan
        /// </summary>
        public event OnUserScheduleEventHandler OnUserSchedule;

        #endregion

        #region IVDIndexStrategyBase
        /// <summary>
        /// True for an empty id; otherwise false while that user's scan is running.
        /// </summary>
        public override bool AddToIndexCache(string a_userId)
        {
            if (string.IsNullOrEmpty(a_userId))
            {
                return true;
            }

            lock (SyncRoot)
            {
                return !m_usersWithRunningScan.Contains(a_userId);
            }
        }

        public override bool ScheduleScanRunning
        {
            protected set
            {
                // Setting false forgets queued and running user scans, so later AddContact,
                // ScanFinished or ScanAborted calls for them are ignored.
                if (!value)
                {
                    lock (SyncRoot)
                    {
                        m_usersToScan.Clear();
                        m_usersWithRunningScan.Clear();
                    }
                }

                m_scheduleScanRunning = value;
            }
        }
        #endregion
        #region IVDIndexStrategy

        public override System.Xml.Linq.XElement CreateConfigXml()
        {
            XElement configXml = base.CreateConfigXml();
            // TimeSpan.ToString writes 30 days as "30.00:00:00".
            configXml.Add(new XElement("ExpirationInterval", m_indexExpirationPeriod.ToString()));
            return configXml;
        }

        #endregion
    }
}

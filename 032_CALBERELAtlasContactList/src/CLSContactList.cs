/*
 * Keeps a contact list for one user and server pair, fed from a local config section, from a
 * server over a WCF contract wrapper, or both. InitAsync checks its arguments, reads the user and
 * server from the Unity container and, under m_syncRoot, tears down earlier state with
 * Dispose(true). It then wires a property observer for the local section and, for Online, the
 * server access and an event queue, and finally pulls data if already connected. On each later
 * connect, ServerAccess_OnConnected compares user and server again and pulls data once more.
 * Fetched CLSFullSyncData passes through DoSynchronize or DoGetAll into
 * PutOfflineCacheToContactList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.ContactList {
    public partial class CLSContactList : ATPropertyChangedBase, IDisposable, ICLContactListManagerCallbackContract, IVDCFactory, IVDCFactoryInfo {
        #region Definitions

        #region Events

        /// <summary>
        /// Raised through RaiseCacheChanged after the local contact list setting changes, both when
        /// the section was reread and when the cache was cleared.
        /// </summary>
        public event EventHandler CacheChanged;

        public event EventHandler<CLSKnownServerGroupsChangedEventArgs> KnownServerGroupsChanged;

        #endregion

        #region Inner class

        #region InitFlag

        /// <summary>
        /// Offline must stand alone: InitAsync rejects any value with the Offline bit that is not
        /// exactly Offline, so OnlineOffline (3) or Offline|SaveOnlyOnServer (5) throw.
        /// SaveOnlyOnServer skips the local config file and its observer, and makes an online pull
        /// use GetAllAsync instead of SynchronizeAsync.
        /// </summary>
        [Flags]
        public enum InitFlag {
            None            = 0,
            Offline         = 1,
            Online          = 2,
            OnlineOffline   = Offline | Online,
            SaveOnlyOnServer= 4
        }
        #endregion

        #endregion

        /// <summary>
        /// Guards the swap of user, server, flags and connection objects in InitAsync, and the
        /// identity update in ServerAccess_OnConnected.
        /// </summary>
        private readonly object m_syncRoot = new object();

        /// <summary>
        /// Makes Dispose(bool) run its teardown once; InitAsync clears it after its own
        /// Dispose(true) so a later Dispose can release the newly created resources.
        /// </summary>
        private bool m_disposed;

        #endregion

        #region Properties


        /// <summary>
        /// Set only by an InitAsync call with the Online bit; SynchronizeAsync and GetAllAsync
        /// dereference it directly, so they need such an init first.
        /// </summary>
        private ATContractWrapper<ICLContactListManagerContract> ServerAccess {
            get;
            set;
        }

        /// <summary>
        /// Created only when SaveOnlyOnServer is not set; it watches ContactListAppDataLocal on the
        /// user settings and calls OnLocalContactListChanged.
        /// </summary>
        private ATPropertyObserver PropertyObserver {
            get;
            set;
        }

        private string m_readFromConfigFileLastRead = String.Empty;

        private InitFlag Flags {
            get;
            set;
        }

        private string UserId {
            get;
            set;
        }

        private string ServerId {
            get;
            set;
        }

        /// <summary>
        /// Taken as given by InitAsync, which does not check it, so it may stay null as the
        /// constructor leaves it.
        /// </summary>
        internal Func<string, Tuple<string, long>> FuncGetCallNumberHash {
            get;
            private set;
        }

        internal Func<VDCContact, string> FuncCreateSortString {
            get;
            private set;
        }

        /// <summary>
        /// Starts as an empty CLSFullSyncData; its Timestamp is the value SynchronizeAsync sends to
        /// the server on init and on each connect.
        /// </summary>
        private CLSFullSyncData Cache {
            get;
            set;
        }

        /// <summary>
        /// Exists only for Online; it collects queued events for 1000 ms before
        /// EventQueue_OnDequeueEvents is called.
        /// </summary>
        private ATEventQueue<int> EventQueue {
            get;
            set;
        }

        /// <summary>
        /// Assigned once in the constructor with an ATObservableCollection instance, typed here as
        /// ATThreadSafeList.
        /// </summary>
        public readonly ATThreadSafeList<CLSGroup> Groups;

        internal static readonly IATLog CltLog = ATLogFactory.GetOrCreateSharedLog("ContactList", "ContactList.LogCategory.Client",
            "ContactList.LogCategory.Client", ATLogLevelCategory.Common);

		#endregion

        #region Construction
        /// <summary>
        /// Leaves the instance with no server access, observer or queue; InitAsync must run before
        /// any synchronization.
        /// </summary>
        public CLSContactList() : base() {
            Flags = InitFlag.None;
            UserId = String.Empty;
            ServerId = String.Empty;
            Cache = new CLSFullSyncData();
			Groups = new ATObservableCollection<CLSGroup>(true);
            FuncGetCallNumberHash = null;
            ServerAccess = null;
            PropertyObserver = null;
            EventQueue = null;
        }
        #endregion


        #region Methods
        /// <summary>
        /// May be called again on the same instance, since each call disposes the previous
        /// observer, queue and server access first. Every failure, argument errors included, is
        /// logged and rethrown wrapped in CLSException, so callers never see the bare
        /// ArgumentNullException. If the server is not connected yet, no data is pulled here and
        /// ServerAccess_OnConnected does it later.
        /// </summary>
        public async Task InitAsync(IUnityContainer aUnityContainer, CCUserSettings aUserSettings, Func<string, Tuple<string, long>> aFuncGetCallNumberHash, Func<VDCContact, string> aCreateSortString, InitFlag aFlag = InitFlag.Online) {
            try {
                if(aUnityContainer == null) {
                    throw new ArgumentNullException("aUnityContainer");
                }
                if(aUserSettings == null) {
                    throw new ArgumentNullException("aUserSettings");
                }
                if(aFlag == InitFlag.None) {
                    throw new ArgumentException("InitFlag.None", "aFlag");
                }

                Stopwatch watch = new Stopwatch();
                watch.Start();

                string userId;
                string serverId;
                if(!TryGetUserAndServer(aUnityContainer, out userId, out serverId)) {
                    throw new Exception("Could not get user/serverInfo from unityContainer");
                }
                CltLog.TRACE("Initialize: User {0}, server {1}, flags {2}", userId, serverId, aFlag.ToString());
                // Example: aFlag 3 (OnlineOffline) has the Offline bit but is not 1, so it is
                // rejected; aFlag 1 passes.
                if(aFlag.HasFlag(InitFlag.Offline) && (aFlag != InitFlag.Offline)) {
                    throw new ArgumentOutOfRangeException("aFlag");
                }
                // Property change notifications stay suspended while identity, flags and
                // connection objects are swapped, so observers do not see a half-built state.
                using (SuspendPropertyChanged()) {
                    lock(m_syncRoot) {
                        UserId = userId;
                        ServerId = serverId;

                        // Releases whatever an earlier init created and sets m_disposed; clearing
                        // it right away lets this instance be disposed again later.
                        Dispose(true);
                        m_disposed = false;

                        Flags = aFlag;
                        FuncGetCallNumberHash = aFuncGetCallNumberHash;
                        FuncCreateSortString = aCreateSortString;

                        if(!Flags.HasFlag(InitFlag.SaveOnlyOnServer)) {
                            ReadFromConfigFile(aUserSettings.ContactListAppDataLocal, aUserSettings.UserId, aUserSettings.ServerId);

                            CltLog.TRACE("Initialize: Register property observer...");
                            PropertyObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);
                            PropertyObserver.RegisterHandler<CCUserSettings>(CCUserSettings.ContactListAppDataLocalProperty, OnLocalContactListChanged);
                            PropertyObserver.CompleteRegistration();
                            PropertyObserver.AddSource(aUserSettings, ATPropertyObserver.SourceReference.Strong);
                            CltLog.TRACE("Initialize: Property observer registered");
                        }

                        if(Flags.HasFlag(InitFlag.Online)) {
                            CltLog.TRACE("Initialize: Create server access...");
                            // Passes this instance as the callback contract, so server callbacks
                            // arrive on it.
                            ServerAccess = ATContractWrapper<ICLContactListManagerContract, ICLContactListManagerCallbackContract>.Create(aUnityContainer, this);
                            ServerAccess.OnConnected += ServerAccess_OnConnected;
                            ServerAccess.OnDisconnected += ServerAccess_OnDisconnected;
                            CltLog.TRACE("Initialize: Server access created");

                            EventQueue = new ATEventQueue<int> {EventCollectionTime = 1000};
                            EventQueue.OnDequeueEvents += EventQueue_OnDequeueEvents;
                        }
                    }
                }

                // Runs after the lock is left, because C# does not allow await inside a lock
                // statement.
                if(Flags.HasFlag(InitFlag.Online) && ServerAccess.IsConnected) {
                    if(Flags.HasFlag(InitFlag.SaveOnlyOnServer)) {
                        await GetAllAsync(false).ContinueWithThreadPool(false);
                    } else {
                        await SynchronizeAsync(Cache.Timestamp).ContinueWithThreadPool(false);
                    }
                }
                watch.Stop();
                CltLog.TRACE("Initialize succeeded! User {0}, server {1}, flags {2}, elapsed {3} ms", UserId, ServerId, aFlag.ToString(), watch.ElapsedMilliseconds);
            } catch(Exception ex) {
                CltLog.ERROR(ex);
                throw new CLSException(ResX.Ids_ContactlistReadErrorObj(""), ex);
            }
        }

        /// <summary>
        /// Returns true whenever the state info resolves, even if both names are empty and the
        /// outputs stay String.Empty. It returns false when Resolve returns null or anything
        /// throws, for example a null UserInfo.
        /// </summary>
        private bool TryGetUserAndServer(IUnityContainer aUnityContainer, out string aUserId, out string aServerId) {
            bool bRes = false;
            aUserId = String.Empty;
            aServerId = String.Empty;
            try {
                IATClientConnectionStateInfo stateInfo = aUnityContainer.Resolve<IATClientConnectionStateInfo>();
                if(stateInfo != null) {
                    if(!String.IsNullOrEmpty(stateInfo.UserInfo.UcUsername)) {
                        aUserId = stateInfo.UserInfo.UcUsername;
                    }
                    if(!String.IsNullOrEmpty(stateInfo.ServerInfo.ServerAddress)) {
                        aServerId = stateInfo.ServerInfo.ServerAddress;
                    }
                    bRes = true;
                }
            } catch(Exception ex) {
                CltLog.ERROR(ex);
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// Reads the identity of the live connection instead of the container; it returns false
        /// while ServerAccess or its UserInfo is null, and a null ServerInfo throws and also gives
        /// false.
        /// </summary>
        private bool TryGetUserAndServer(out string aUserId, out string aServerId) {
            bool bRes = false;
            aUserId = String.Empty;
            aServerId = String.Empty;
            try {
                if(ServerAccess != null && ServerAccess.UserInfo != null) {
                    if(!String.IsNullOrEmpty(ServerAccess.UserInfo.UcUsername)) {
                        aUserId = ServerAccess.UserInfo.UcUsername;
                    }
                    if(!String.IsNullOrEmpty(ServerAccess.ServerInfo.ServerAddress)) {
                        aServerId = ServerAccess.ServerInfo.ServerAddress;
                    }
                    bRes = true;
                }
            } catch(Exception ex) {
                CltLog.ERROR(ex);
                bRes = false;
            }
            return bRes;
        }


        /// <summary>
        /// A new section value rereads the config file with the settings' own user and server; a
        /// null value clears the cache. Either way CacheChanged is raised. Exceptions are only
        /// traced, because this runs as an observer callback.
        /// </summary>
        private void OnLocalContactListChanged(CCUserSettings a_ccUserSettings, PropertyChangedEventArgs a_propertyChangedEventArgs) {
            try {
                CltLog.TRACE("On local contact list changed for {0} / {1}", UserId, ServerId);

                PropertyChangedEventArgs<CCSectionContactListAppDataLocal> pcea = a_propertyChangedEventArgs.OfType<CCSectionContactListAppDataLocal>();
                if(pcea.NewValue != null) {
                    ReadFromConfigFile(pcea.NewValue, a_ccUserSettings.UserId, a_ccUserSettings.ServerId);
                } else {
                    ClearCache();
                }

                CltLog.TRACE("OnLocalContactListChanged: Fire CacheChanged for {0} / {1}", UserId, ServerId);
                RaiseCacheChanged();
            } catch(Exception ex) {
                CltLog.TRACE("OnLocalContactListChanged: Exception occured: {0}", ex);
            }
        }

        private void ServerAccess_OnDisconnected(object sender, ATEventArg<string> e) {
            CltLog.TRACE("On server disconnected for {0} / {1}", UserId, ServerId);
        }

        /// <summary>
        /// Being async void, any exception escaping here would not reach a caller, so every failure
        /// is caught and logged. A user or server that differs from the stored pair replaces it and
        /// calls PutOfflineCacheToContactList with null before pulling data.
        /// </summary>
        private async void ServerAccess_OnConnected(object sender, ATEventArg<bool> e) {
            try {
                CltLog.TRACE("On server connected for {0} / {1}", UserId, ServerId);
                Stopwatch watch = new Stopwatch();
                watch.Start();

                string userId;
                string serverId;
                if(!TryGetUserAndServer(out userId, out serverId)) {
                    throw new Exception("Could not get user/serverInfo from ServerAccess");
                }
                // Example: stored user and server are empty after an init with no container data,
                // and the connection now reports both, so they differ and the cache path runs.
                if(userId != UserId || serverId != ServerId) {
                    CltLog.TRACE("On server connected: User / Server changed to {0} / {1}, clear cache", userId, serverId);
                    using (SuspendPropertyChanged()) {
                        lock(m_syncRoot) {
                            UserId = userId;
                            ServerId = serverId;
                        }
                    }
                    PutOfflineCacheToContactList(null, false);
                }
                if(Flags.HasFlag(InitFlag.Online)) {
                    if(Flags.HasFlag(InitFlag.SaveOnlyOnServer)) {
                        await GetAllAsync(false).ContinueWithThreadPool(false);
                    } else {
                        await SynchronizeAsync(Cache.Timestamp).ContinueWithThreadPool(false);
                    }
                }

                watch.Stop();
                CltLog.TRACE("Succeeded! On server connected for {0} / {1}, elapsed {2} ms", UserId, ServerId, watch.ElapsedMilliseconds);
            } catch(Exception ex) {
                CltLog.ERROR(ex);
            }
        }

        /// <summary>
        /// A null timestamp is sent as an empty string. It throws ServerNotAvailable when not
        /// connected; all errors are logged and rethrown.
        /// </summary>
        public async Task SynchronizeAsync(string a_clientTimestamp) {
            if(a_clientTimestamp == null) {
                a_clientTimestamp = String.Empty;
            }
            try {
                CltLog.TRACE("Synchronize with server for {0} / {1}, timestamp {2}", UserId, ServerId, a_clientTimestamp);
                if(!ServerAccess.IsConnected) {
                    throw ATConnectionException.ServerNotAvailable();
                }
                DoSynchronize(await GetSynchronizeData(a_clientTimestamp).ContinueWithThreadPool(false));
            } catch(Exception ex) {
                CltLog.ERROR(ex);
                throw;
            }
        }

        /// <summary>
        /// Picks the protocol by ClientVersion: below SyncerVersion a single Synchronize call
        /// returns everything, otherwise the data arrives in chunks tied to one synchronizeId.
        /// </summary>
        private async Task<CLSFullSyncData> GetSynchronizeData(string a_clientTimestamp) {
            CLSFullSyncData fullSyncData;
            if(ServerAccess.ClientVersion < ATClientVersionInfo.SyncerVersion) {
                fullSyncData = await ServerAccess.Interface.Synchronize(a_clientTimestamp).ContinueWithThreadPool(false);
            } else {
                // Synchronize2 is different from Synchronize, because the result can be splitted into more than one chunk, 
                // so that closing of WCF channels with large data is avoided.

                // First get fullSyncData and take over all properties of fullSyncData 
                // (timestamp, hasVdir, isSynchronized etc.)
                // Note: IsSynchronizedPartialy means that there are more contact parts to fetch ('More')
                string synchronizeId = Guid.NewGuid().ToString();

                Tuple<CLSFullSyncData, bool> res = await ServerAccess.Interface.Synchronize2Start(a_clientTimestamp, synchronizeId).ContinueWithThreadPool(false);
                fullSyncData = res.Item1;
                // While server signals more contacts are available, fetch them. Note: an empty list stops the WhileLoop
                bool isSynchronizedPartialy = res.Item2;
                while(isSynchronizedPartialy) {
                    Tuple<List<KeyValuePair<Guid, CLSContact>>, bool> moreChunk = await ServerAccess.Interface.Synchronize2More(synchronizeId).ContinueWithThreadPool(false);
                    List<KeyValuePair<Guid, CLSContact>> contacts = moreChunk.Item1;
                    // Do we still have more, if so fetch them, else remove partial flag
                    isSynchronizedPartialy = moreChunk.Item2 && contacts != null && contacts.Count > 0;
                    // A null chunk adds nothing and also ends the loop through the condition
                    // above.
                    if(contacts != null) {
                        foreach(KeyValuePair<Guid, CLSContact> kvp in contacts) {
                            // TryAdd does not overwrite, so a key already present from the start
                            // result or an earlier chunk keeps its first contact.
                            fullSyncData.Contacts.TryAdd(kvp.Key, kvp.Value);
                        }
                    }
                }
            }
            return fullSyncData;
        }

        /// <summary>
        /// Applies the data only when the server reports IsSynchronized as false; when it is true,
        /// the current cache is left as it is.
        /// </summary>
        private void DoSynchronize(CLSFullSyncData a_data) {
            try {
                if(a_data == null) {
                    throw new ArgumentNullException("a_data");
                }
                CltLog.TRACE("DoSynchronize for {0} / {1}, isSynchronized {2}", UserId, ServerId, a_data.IsSynchronized);

                String dbg;
                TraceCacheToCltLog(a_data, "From 'DoSynchronize'", out dbg);
                if(!a_data.IsSynchronized) {
                    PutOfflineCacheToContactList(a_data, true);
                }
                CltLog.TRACE("DoSynchronize succeeded! User {0} / {1}", UserId, ServerId);
            } catch(Exception ex) {
                CltLog.ERROR("DoSynchronize: Exception '{0}'", ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike DoSynchronize, this always hands the data on, whatever its IsSynchronized value.
        /// </summary>
        private void DoGetAll(CLSFullSyncData a_data) {
            try {
                if(a_data == null) {
                    throw new ArgumentNullException("a_data");
                }
                CltLog.TRACE("DoGetAll for {0} / {1}", UserId, ServerId);

                String dbg;
                TraceCacheToCltLog(a_data, "From 'DoOnGetAll'", out dbg);
                PutOfflineCacheToContactList(a_data, true);
                CltLog.TRACE("DoGetAll succeeded! User {0} / {1}", UserId, ServerId);
            } catch(Exception ex) {
                CltLog.ERROR("DoGetAll: Exception '{0}'", ex);
                throw;
            }
        }


        /// <summary>
        /// The flag is passed on to GetAllData; init and reconnect both pass false.
        /// </summary>
        public async Task GetAllAsync(bool a_bFireEventToClients) {
            try {
                CltLog.TRACE("Get all from server for {0} / {1}, fire event to clients {2} ", UserId, ServerId, a_bFireEventToClients);
                if(!ServerAccess.IsConnected) {
                    throw ATConnectionException.ServerNotAvailable();
                }
                DoGetAll(await GetAllData(a_bFireEventToClients).ContinueWithThreadPool(false));
            } catch(Exception ex) {
                CltLog.ERROR(ex);
                throw;
            }
        }

        #endregion

        #region Cache handling

        #region Fields

        private Dictionary<ATUri, List<CLSContact>> m_searchCacheXmpp;
        private Dictionary<ATUri, List<CLSContact>> m_searchCacheMailto;
        private Dictionary<ATUri, List<CLSContact>> m_searchCacheSip;
        private Dictionary<ATUri, List<CLSContact>> m_searchCacheIM;

        private IReadOnlyList<CLSContact> m_sortedContacts;

        private static readonly TimeSpan m_cacheChangedDelay = TimeSpan.FromSeconds(1.0);
        private Task m_cacheChangedTask;

        /// <summary>
        /// Built once from the names of all call number and fax number fields, in that order.
        /// </summary>
        private static readonly IEnumerable<string> m_telSearchFields = VDCFields.CallNumberFields.Select(x => x.Name).Concat(VDCFields.FaxNumberFields.Select(x => x.Name)).ToList().AsReadOnly();

        /// <summary>
        /// One shared read-only empty list, so empty searches need not allocate a new result.
        /// </summary>
        private static readonly IReadOnlyList<CLSContact> m_emptySearchResult = new List<CLSContact>().AsReadOnly();
        /// <summary>
        /// For each long key this holds a timeout, a map from hash string to matching contacts, and
        /// for each contact its pairs of phone type and phone hash code.
        /// </summary>
        private Dictionary<long, (DateTime CacheTimeout, Dictionary<string, ATThreadSafeList<CLSContact>> HashSingleValueSearch, Dictionary<CLSContact, IEnumerable<(string PhoneType, string PhoneHashcode)>> DictionarySingleContactSearch)> m_searchCacheTel;
        #endregion


        #region Methods, public

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are unhooked only when a_disposing is true. Queue and server access teardown
        /// each swallow their own exceptions, so a failing queue still lets the server access be
        /// released. Both fields are nulled afterwards, so a later InitAsync starts from null.
        /// </summary>
        protected virtual void Dispose(bool a_disposing) {
            if(!m_disposed) {
                m_disposed = true;

                ATCSServices.SafeDispose(PropertyObserver, a_disposing);

                try {
                    if(EventQueue != null) {
                        if(a_disposing) {
                            EventQueue.OnDequeueEvents -= EventQueue_OnDequeueEvents;
                        }
                        ATCSServices.SafeDispose(EventQueue, a_disposing);
                        EventQueue = null;
                    }
                } catch {
                }

                try {
                    if(ServerAccess != null) {
                        if(a_disposing) {
                            ServerAccess.OnConnected -= ServerAccess_OnConnected;
                            ServerAccess.OnDisconnected -= ServerAccess_OnDisconnected;
                        }
                        ATCSServices.SafeDispose(ServerAccess, a_disposing);
                        ServerAccess = null;
                    }
                } catch {
                }
            }
        }

        #endregion

        #endregion
    }
}

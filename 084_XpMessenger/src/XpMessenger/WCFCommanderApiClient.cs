/*
 * Wraps CommanderApiChannel connections and a CommanderContactObserver so callers can place calls,
 * start IM sessions and conversations, drive UI automation, query feature flags and follow
 * contacts' presence. Create builds the observer channel and the observer, while InitClientChannel
 * builds a client with only a plain channel. Most command methods prefer m_observerChannel and
 * fall back to m_channel. Contacts found by a search are stored in m_contactMap under their
 * distinguished name and subscribed to FieldsChanged, so field changes reach the attached
 * WCFSession as WCFContact updates. The asynchronous variants return at once and report later
 * through task continuations, and m_bDisposed limits teardown to one run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Commander.Api;
namespace XpMessenger
{
    /// <summary>
    /// All teardown goes through dispose(), which checks m_bDisposed, so Close, Dispose and the
    /// protected hooks can each be called any number of times and close() runs only on the first
    /// call.
    /// </summary>
    class WCFCommanderApiClient : IDisposable
    {
        #region Protected methods
        /// <summary>
        /// Both hooks call dispose(), so whichever runs first does the teardown and the other does
        /// nothing.
        /// </summary>
        void onDestroy()
        {
            dispose();
        }
        void onFinalize()
        {
            dispose();
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Milliseconds that Create waits for the observer's CreateAsync; a slower start makes
        /// Create close the observer and return null.
        /// </summary>
        const int CreateWaitTimeout = 12000;
        /// <summary>
        /// Milliseconds the blocking AddContact paths wait for SearchAsync. After that they return
        /// null, the search task keeps running, and its result is never stored.
        /// </summary>
        const int SearchWaitTimeout = 12000;
        /// <summary>
        /// Resets only the disposed flag and the connection fields; m_lock, m_contactMap and
        /// m_session keep their current values.
        /// </summary>
        void init()
        {
            m_bDisposed = false;
            m_serviceHost = null;
            m_channel = null;
            m_observerChannel = null;
            m_observer = null;
        }
        /// <summary>
        /// Unsubscribes the stored contacts and both channel events before dropping the references,
        /// because the unsubscribe helpers read m_contactMap and m_observerChannel and find nothing
        /// once those are null. m_session is not touched.
        /// </summary>
        void clear()
        {
            removeCallbacks();
            removeChannelShutdownCallback();
            removeChannelPropertiesChangedCallback();
            m_contactMap = null;
            m_serviceHost = null;
            m_channel = null;
            m_observerChannel = null;
            m_observer = null;
        }
        /// <summary>
        /// The flag is set before close() runs, so a reentrant or second call returns at once even
        /// if close() throws partway through.
        /// </summary>
        void dispose()
        {
            if (!m_bDisposed)
            {
                m_bDisposed = true;
                close();
            }
        }
        public WCFCommanderApiClient()
        {
            m_bDisposed = false;
            m_lock = new Object();
            m_serviceHost = null;
            m_channel = null;
            m_observerChannel = null;
            m_observer = null;
            m_contactMap = null;
            init();
        }
        /* copy constructor */
        WCFCommanderApiClient(WCFCommanderApiClient c)
        {
            m_bDisposed = false;
            m_lock = new Object();
            m_serviceHost = null;
            m_channel = null;
            m_observerChannel = null;
            m_observer = null;
            m_contactMap = null;
        }
        WCFCommanderApiClient op_Assign(WCFCommanderApiClient rhs)
        {
            return (this);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Disposes the client's observer and then drops both the observer and its channel
        /// reference. With no observer it only clears the channel reference and disposes nothing.
        /// ObjectDisposedException from a repeated teardown is ignored, other exceptions are
        /// logged, and the fields are set to null in every case.
        /// </summary>
        static void close(WCFCommanderApiClient client)
        {
            if (null == client)
            {
                return;
            }
            if (null == (Object)(client.m_observer))
            {
                client.m_observerChannel = null;
                return;
            }
            try
            {
                CommanderContactObserver observer = client.m_observer;
                if (null != observer)
                {
                    ((IDisposable)observer).Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::close(WCFCommanderApiClient)  exception {0}", e.ToString());
            }
            client.m_observer = null;
            client.m_observerChannel = null;
        }

        /// <summary>
        /// Disposes the observer and sets the caller's variable to null through ref, so a later
        /// close on the same field does nothing. An already disposed object is ignored and other
        /// exceptions are logged.
        /// </summary>
        static void close(ref CommanderContactObserver observer)
        {
            if (null == (Object)(observer))
            {
                return;
            }
            try
            {
                CommanderContactObserver obs = observer;
                if (null != obs)
                {
                    ((IDisposable)obs).Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::close(CommanderContacxtObserver)  exception {0}", e.ToString());
            }
            observer = null;
        }
        /// <summary>
        /// Same pattern for a CommanderApiChannel: dispose it, log any exception other than
        /// ObjectDisposedException, and set the caller's field to null.
        /// </summary>
        static void close(ref CommanderApiChannel channel)
        {
            if (null == (Object)(channel))
            {
                return;
            }
            try
            {
                CommanderApiChannel c = channel;
                if (null != c)
                {
                    ((IDisposable)c).Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::close(CommanderApiChannel)  exception {0}", e.ToString());
            }
            channel = null;
        }
        /// <summary>
        /// ServiceHost variant of the same pattern. The host is disposed and the field is set to
        /// null even if disposing throws.
        /// </summary>
        static void close(ref ServiceHost host)
        {
            if (null == host)
            {
                return;
            }
            try
            {
                ServiceHost ch = host;
                if (null != ch)
                {
                    ((IDisposable)ch).Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::close(ServiceHost)  exception {0}", e.ToString());
            }
            host = null;
        }
        /// <summary>
        /// Teardown order: the client-only channel, then the service host, then the observer
        /// together with its channel, then clear() for the callbacks and the remaining references.
        /// </summary>
        void close()
        {
            close(ref m_channel);
            close(ref m_serviceHost);
            close(this);
            clear();
        }
        /// <summary>
        /// Hosts a new client instance as the singleton service object of a ServiceHost with no
        /// base addresses. The host exposes ICommanderApi over a NetNamedPipeBinding at
        /// CommanderApiChannel.WCFNamedPipeAddress. The host is stored on the instance only after
        /// Open succeeds; any failure is logged and null is returned.
        /// </summary>
        static WCFCommanderApiClient initHostConnection()
        {
            WCFCommanderApiClient observer = new WCFCommanderApiClient();
            try
            {
                ServiceHost host;
                {
                    System.Uri[] uriArray;
                    host = new ServiceHost(observer, uriArray = new System.Uri[0]);
                }
                host.AddServiceEndpoint(typeof(ICommanderApi), new NetNamedPipeBinding(), CommanderApiChannel.WCFNamedPipeAddress);
                host.Open();
                observer.m_serviceHost = host;
            }
            catch (Exception e)
            {
                observer = null;
                WCFLogger.Log("WCFCommanderApiClient::initHostConnection  exception {0}", e.ToString());
            }
            return (observer);
        }
        /// <summary>
        /// Subscribes onContact_FieldsChanged to the contact. Unsubscribing first stops a repeated
        /// call for the same contact from adding a second handler, so one field change produces one
        /// notification. Subscription errors are swallowed.
        /// </summary>
        void addCallback(VDCContact contact)
        {
            if (null == (Object)(contact))
            {
                return;
            }
            removeCallback(contact);
            try
            {
                contact.FieldsChanged += new EventHandler<ATEventArg<IReadOnlyDictionary<string, VDCField>>>(this.onContact_FieldsChanged);
            }
            catch (Exception)
            {
            }
        // GC.KeepAlive(this) keeps this instance reachable up to this point. The same call closes
        // most of the methods below.
        GC.KeepAlive(this);
        }
        void removeCallback(VDCContact contact)
        {
            if (null == (Object)(contact))
            {
                return;
            }
            try
            {
                contact.FieldsChanged -= new EventHandler<ATEventArg<IReadOnlyDictionary<string, VDCField>>>(this.onContact_FieldsChanged);
            }
            catch (Exception)
            {
            }
        GC.KeepAlive(this);
        }
        /// <summary>
        /// Unsubscribes every contact in the map but leaves the map and its entries in place. A
        /// null map does nothing.
        /// </summary>
        void removeCallbacks()
        {
            Dictionary<string, VDCContact> contacts = m_contactMap;
            if (null == (Object)(contacts))
            {
                return;
            }
            {
            VDCContact contact;
            {
            KeyValuePair<string, VDCContact> kvp;
            Dictionary<string, VDCContact>.Enumerator it = contacts.GetEnumerator();
            if (it.MoveNext())
            {
                do
                {
                    kvp = it.Current;
                    contact = kvp.Value;
                    removeCallback(contact);
                } while (it.MoveNext());
            }
            }
            }
        }
        /* get id	 */
        string getKey(VDCContact contact)
        {
            if (null == (Object)(contact))
            {
                return (null);
            }
            // The key is the value of the contact's DistinguishedName field. A missing field, or
            // any exception while reading it, gives null, and callers reject that like an empty
            // key.
            String s = null;
            try
            {
                VDCField f = contact.DistinguishedName;
                if (null == (Object)(f))
                {
                    return (null);
                }
                s = f.Value;
            }
            catch (Exception)
            {
                s = null;
            }
        GC.KeepAlive(this);
        return (s);
        }
        /// <summary>
        /// Looks the id up in m_contactMap. A null id returns false. A null map throws inside the
        /// try, which also gives false, with contact left null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool tryGetContact(string sId, ref VDCContact contact)
        {
            contact = null;
            if (null == sId)
            {
            GC.KeepAlive(this);
            return (false);
            }
            bool bRet;
            try
            {
                bRet = m_contactMap.TryGetValue(sId, out contact);
            }
            catch (Exception)
            {
                bRet = false;
            }
        GC.KeepAlive(this);
        return (bRet);
        }
        /// <summary>
        /// Replaces a contact only when its id is already stored: the old instance's handler is
        /// removed, the new instance is stored and subscribed, and the method returns true. An
        /// unknown id or a null map returns false and adds nothing, and onContact_FieldsChanged
        /// relies on this to drop events from contacts that are no longer held.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool tryUpdateContact(string sId, VDCContact contact)
        {
            VDCContact contactRef = null;
            if (null == (Object)(contact))
            {
                return (false);
            }
            if (null == sId)
            {
            GC.KeepAlive(this);
            return (false);
            }
            bool bRet = false;
            try
            {
                contactRef = null;
                if (m_contactMap.TryGetValue(sId, out contactRef))
                {
                    removeCallback(contactRef);
                    m_contactMap[sId] = contact;
                    addCallback(contact);
                    bRet = true;
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
        return (bRet);
        }
        /// <summary>
        /// A null id and a null map both give false; neither raises an exception to the caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool containsContact(string sId)
        {
            if (null == sId)
            {
            GC.KeepAlive(this);
            return (false);
            }
            Boolean bRet;
            try
            {
                bRet = m_contactMap.ContainsKey(sId);
            }
            catch (Exception)
            {
                bRet = false;
            }
        GC.KeepAlive(this);
        return (bRet);
        }
        /// <summary>
        /// Stores a contact under its distinguished-name key and creates the map on first use.
        /// Example: contact A with DN value x on an empty map creates the map, subscribes A and
        /// adds x→A. A later A′ with the same DN unsubscribes A, subscribes A′ and overwrites x, so
        /// only the stored instance raises notifications. The callers here run it inside lock
        /// (m_lock).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool addOrUpdateContact(VDCContact contact)
        {
            VDCContact contactRef = null;
            if (null == (Object)(contact))
            {
                return (false);
            }
            String sId = getKey(contact);
            if (String.IsNullOrEmpty(sId))
            {
            GC.KeepAlive(this);
            return (false);
            }
            Dictionary<string, VDCContact> tmap = m_contactMap;
            if (null == (Object)(tmap))
            {
                tmap = new Dictionary<string, VDCContact>();
                m_contactMap = tmap;
                if (null == (Object)(tmap))
                {
                    return (false);
                }
            }
            contactRef = null;
            if (tmap.TryGetValue(sId, out contactRef))
            {
                removeCallback(contactRef);
                addCallback(contact);
                tmap[sId] = contact;
            GC.KeepAlive(this);
            return (true);
            }
            addCallback(contact);
            tmap.Add(sId, contact);
        GC.KeepAlive(this);
        return (true);
        }
        /// <summary>
        /// Unsubscribes and removes the entry stored under the contact's key; that entry may be a
        /// different instance than the argument. The method returns true both when it removed an
        /// entry and when none existed. It returns false only for a null contact, an empty key or a
        /// missing map.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool removeContact(VDCContact contact)
        {
            if (null == (Object)(contact))
            {
                return (false);
            }
            String sId = getKey(contact);
            if (String.IsNullOrEmpty(sId))
            {
            GC.KeepAlive(this);
            return (false);
            }
            Dictionary<string, VDCContact> tmap = m_contactMap;
            if (null == (Object)(tmap))
            {
                return (false);
            }
            if (tmap.ContainsKey(sId))
            {
                VDCContact contactRef = tmap[sId];
                removeCallback(contactRef);    
                tmap.Remove(sId);
            GC.KeepAlive(this);
            return (true);
            }
            return (true);
        }
        /// <summary>
        /// Detaches the map first by setting m_contactMap to null, then unsubscribes each non-null
        /// contact in the detached map. The next addOrUpdateContact starts a new map.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool removeContacts()
        {
            VDCContact contact;
            Dictionary<string, VDCContact> tmap = m_contactMap;
            m_contactMap = null;
            if (null == (Object)(tmap))
            {
                return (true);
            }
            {
            KeyValuePair<string, VDCContact> kvp;
            {
            Dictionary<string, VDCContact>.Enumerator it = tmap.GetEnumerator();
            if (it.MoveNext())
            {
                do
                {
                    kvp = it.Current;
                    contact = kvp.Value;
                    if (null != (Object)(contact))
                    {
                        removeCallback(contact);
                    }
                } while (it.MoveNext());
            }
            }
            }
            return (true);
        }
        /// <summary>
        /// Works like removeContact but returns the stored instance. That instance may differ from
        /// the argument when both share a key. Returns null when nothing was stored.
        /// </summary>
        VDCContact releaseContact(VDCContact contact)
        {
            if (null == (Object)(contact))
            {
                return (null);
            }
            String sId = getKey(contact);
            if (String.IsNullOrEmpty(sId))
            {
            GC.KeepAlive(this);
            return (null);
            }
            Dictionary<string, VDCContact> tmap = m_contactMap;
            if (null == (Object)(tmap))
            {
                return (null);
            }
            if (tmap.ContainsKey(sId))
            {
                VDCContact contactRef = tmap[sId];
                removeCallback(contactRef);    
                tmap.Remove(sId);
            GC.KeepAlive(this);
            return (contactRef);
            }
            return (null);
        }
        /// <summary>
        /// Detaches and unsubscribes the map in the same way as removeContacts, but returns the
        /// detached map so the caller can release each contact from the observer. Returns null when
        /// no map existed.
        /// </summary>
        Dictionary<string, VDCContact> releaseContacts()
        {
            VDCContact contact;
            Dictionary<string, VDCContact> tmap = m_contactMap;
            m_contactMap = null;
            if (null == (Object)(tmap))
            {
                return (tmap);
            }
            {
            KeyValuePair<string, VDCContact> kvp;
            {
            Dictionary<string, VDCContact>.Enumerator it = tmap.GetEnumerator();
            if (it.MoveNext())
            {
                do
                {
                    kvp = it.Current;
                    contact = kvp.Value;
                    if (null != (Object)(contact))
                    {
                        removeCallback(contact);
                    }
                } while (it.MoveNext());
            }
            }
            }
            return (tmap);
        }
        /// <summary>
        /// Moves the listed ids from m_contactMap into a new dictionary and unsubscribes each moved
        /// contact. Null or empty ids, ids that are not stored and null stored values are skipped.
        /// Example: ids [a, "", b, a] with only a stored gives {a}; the second a is not found
        /// because the first pass already removed it. A null list or null map returns null, which
        /// RemoveContacts reports as 0.
        /// </summary>
        Dictionary<string, VDCContact> releaseContacts(List<String> idList)
        {
            VDCContact contactRef = null;
            if (null == (Object)(idList))
            {
                return (null);
            }
            Dictionary<string, VDCContact> ret = new Dictionary<string, VDCContact>();
            Dictionary<string, VDCContact> tmap = m_contactMap;
            if (null == (Object)(tmap))
            {
                return (null);
            }
            {
            String sId;
            {
            List<String>.Enumerator it = idList.GetEnumerator();
            if (it.MoveNext())
            {
                do
                {
                    sId = it.Current;
                    if (!String.IsNullOrEmpty(sId))
                    {
                        contactRef = null;
                        if (tmap.TryGetValue(sId, out contactRef) && (null != (Object)(contactRef)))
                        {
                            removeCallback(contactRef);
                            ret.Add(sId, contactRef);
                            tmap.Remove(sId);
                        }
                    }
                } while (it.MoveNext());
            }
            }
            }
            GC.KeepAlive(this);
            return (ret);
        }
        /// <summary>
        /// Blocking lookup of a contact by reference id. The id is parsed into an ATUri, the
        /// observer read under m_lock is asked to search for it, and the caller waits up to
        /// SearchWaitTimeout. A contact that is found is stored, subscribed and wrapped with any
        /// icon id and telephone state it already has. A parse failure, an unknown uri kind, no
        /// observer, a timeout, an empty result or a failed store all return null.
        /// </summary>
        WCFContact addContactDefault(String refId, int nIdType)
        {
            VDCContact contact = null;
            if (null == refId)
            {
                GC.KeepAlive(this);
                return (null);
            }
            ATUri uri = null;
            try
            {
                uri = new ATUri(refId);
            }
            catch (Exception e)
            {
                uri = null;
                WCFLogger.Log(e);
            }
            if ((null == (Object)(uri)) || (uri.Kind == ATUri.UriKind.Unknown))
            {
                WCFLogger.Log(WCFLogLevel.Error, "(WCFApiClient) Unable to get Uri for {0}", refId);
            GC.KeepAlive(this);
            return (null);
            }
            bool failed = false;
            int nTelState;
            int nIconId;
            nIconId = -1;
            nTelState = -1;
        CancellationToken token;
            token = new CancellationToken();
            // A token that can never be cancelled, so the search is limited only by the Wait
            // timeout.
            token = CancellationToken.None;
            CommanderContactObserver observer;
            // The observer is copied out under the lock and used outside it, so other callers are
            // not blocked while this thread waits on the search.
            lock (m_lock)
            {
                observer = m_observer;
                if (null == (Object)(observer))
                {
                    WCFLogger.Log(WCFLogLevel.Error, "(WCFApiClient) addContact({0}) failed.", refId);
                GC.KeepAlive(this);
                return (null);
                }
            }
            try
            {
                System.Nullable<CancellationToken> mtoken;
                mtoken = new System.Nullable<CancellationToken>(token);
                Task<Tuple<VDCContact, CommanderContactObserverFlags>> task = observer.SearchAsync(uri, mtoken);
                // Wait returns false on timeout and throws an AggregateException if the search
                // faulted. In both cases contact stays null.
                bool bResult = task.Wait(SearchWaitTimeout);
                if (bResult)
                {
                    Tuple<VDCContact, CommanderContactObserverFlags> tup = task.Result;
                    contact = tup.Item1;
                    if (null == (Object)(contact))
                    {
                        WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) Observer.SearchAsync({0}) returned null.", refId);
                        contact = null;
                    }
                    else
                    {
                        // The map is updated under m_lock because search continuations and
                        // field-change handlers also update it from other threads.
                        lock (m_lock)
                        {
                            if (!addOrUpdateContact(contact))
                            {
                                contact = null;
                                WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) Observer.SearchAsync({0}) wait failed.", refId);
                            }
                        }
                    }
                }
                else
                {
                    WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) Observer.SearchAsync({0}) wait failed.", refId);
                }
            }
            catch (FaultException e)
            {
                contact = null;
                failed = true;
                WCFLogger.Log(e);
            }
            catch (Exception e)
            {
                contact = null;
                WCFLogger.Log(e);
            }
            // failed is set only by a FaultException caught directly, and that case is logged as a
            // channel fault rather than as a missing contact.
            if (failed)
            {
                WCFLogger.Log("ERR: (WCFApiClient) addContactDefault({0}) channel fault exception.", refId);
            GC.KeepAlive(this);
            return (null);
            }
            if (null == (Object)(contact))
            {
                WCFLogger.Log(WCFLogLevel.Critical, "(WCFApiClient) addContactDefault({0}) SearchAsync(contact == null).", refId);
            GC.KeepAlive(this);
            return (null);
            }
            // Icon id and telephone state are copied only when the contact carries them. Otherwise
            // those values stay as WCFContact's constructor set them and the changed flags stay
            // unset.
            WCFContact retCont = new WCFContact();
            retCont.Contact = contact;
            nIconId = -1;
            nTelState = -1;
            if (hasIconId(contact, ref nIconId))
            {
                retCont.IconId = nIconId;
                retCont.SetIconIdChanged(true);
            }
            if (hasTelephoneState(contact, ref nTelState))
            {
                retCont.TelephoneState = nTelState;
                retCont.SetTelephoneStateChanged(true);
            }
            GC.KeepAlive(this);
            return (retCont);
        }
        /// <summary>
        /// Same flow as addContactDefault, but the search uri comes from
        /// ATUri.FromUserGuid(ATGuid.Empty) and refId and nIdType play no part. A channel fault
        /// here also asks for a WCF restart through the session.
        /// </summary>
        WCFContact addContactSelf(String refId, int nIdType)
        {
            VDCContact contact = null;
            bool failed = false;
            int nTelState;
            int nIconId;
            nIconId = -1;
            nTelState = -1;
            ATUri uri = null;
            try
            {
                uri = ATUri.FromUserGuid(ATGuid.Empty);
            }
            catch (Exception e)
            {
                uri = null;
                WCFLogger.Log(e);
            }
            if ((null == (Object)(uri)) || (uri.Kind == ATUri.UriKind.Unknown))
            {
                WCFLogger.Log(WCFLogLevel.Critical, "(WCFApiClient) Unable to get Uri for addContact(self).");
            GC.KeepAlive(this);
            return (null);
            }
        CancellationToken token;
            token = new CancellationToken();
            token = CancellationToken.None;
            CommanderContactObserver observer;
            lock (m_lock)
            {
                observer = m_observer;
                if (null == (Object)(observer))
                {
                    WCFLogger.Log(WCFLogLevel.Critical, "(WCFApiClient) addContact(self) CommanderContactObserver == null.");
                GC.KeepAlive(this);
                return (null);
                }
            }
            try
            {
                System.Nullable<CancellationToken> mtoken;
                mtoken = new System.Nullable<CancellationToken>(token);
                Task<Tuple<VDCContact, CommanderContactObserverFlags>> task = observer.SearchAsync(uri, mtoken);
                bool bResult = task.Wait(SearchWaitTimeout);
                if (bResult)
                {
                    Tuple<VDCContact, CommanderContactObserverFlags> tup = task.Result;
                    contact = tup.Item1;
                    if (null == (Object)(contact))
                    {
                        WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) Observer.SearchAsync(self) returned null.");
                        contact = null;
                    }
                    else
                    {
                        lock (m_lock)
                        {
                            if (!addOrUpdateContact(contact))
                            {
                                contact = null;
                                WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) addContact(self) failed.");
                            }
                        }
                    }
                }
                else
                {
                    WCFLogger.Log(WCFLogLevel.Error, "(WcfApiClient) Observer.SearchAsync(self) wait failed.");
                }
            }
            catch (FaultException e)
            {
                failed = true;
                contact = null;
                WCFLogger.Log(e);
            }
            catch (AggregateException e)
            {
                // Task.Wait wraps the search's exceptions in an AggregateException. Flattening it
                // and looking for any FaultException among the inner exceptions treats a wrapped
                // channel fault the same as a direct one.
                failed = e.Flatten().InnerExceptions.Any(x => x is FaultException);
                contact = null;
                WCFLogger.Log(e);
            }
            catch (Exception e)
            {
                contact = null;
                WCFLogger.Log(e);
            }
            // A channel fault, direct or wrapped, is passed to WCFSession.SignalWCFRestartRequired
            // with the current m_session, which may be null.
            if (failed)
            {
                WCFSession.SignalWCFRestartRequired(m_session);
                GC.KeepAlive(this);
                return (null);
            }
            if (null == (Object)(contact))
            {
            return (null);
            }
            WCFContact retCont = new WCFContact();
            retCont.Contact = contact;
            nIconId = -1;
            nTelState = -1;
            if (hasIconId(contact, ref nIconId))
            {
                retCont.IconId = nIconId;
                retCont.SetIconIdChanged(true);
            }
            if (hasTelephoneState(contact, ref nTelState))
            {
                retCont.TelephoneState = nTelState;
                retCont.SetTelephoneStateChanged(true);
            }
            GC.KeepAlive(this);
            return (retCont);
        }
        /// <summary>
        /// Starts the same search without waiting. It returns at once a placeholder WCFContact that
        /// holds only the contact type and a key from WCFKeyGenerator.GetNextKey. Type and key
        /// travel as continuation state to addContactDefaultHandler, which later reports the found
        /// contact to the session under the same key, so callers can match the placeholder to that
        /// update. Returns null for a bad id, no observer or a failure while starting the search.
        /// </summary>
        WCFContact addContactDefaultAsync(String refId, int nIdType)
        {
            if (null == refId)
            {
                GC.KeepAlive(this);
                return (null);
            }
            ATUri uri = null;
            bool failed = false;
            String sGenKey = null;
            try
            {
                uri = new ATUri(refId);
            }
            catch (Exception e)
            {
                uri = null;
                WCFLogger.Log(e);
            }
            if ((null == (Object)(uri)) || (uri.Kind == ATUri.UriKind.Unknown))
            {
            GC.KeepAlive(this);
            return (null);
            }
        CancellationToken token;
            token = new CancellationToken();
            token = CancellationToken.None;
            CommanderContactObserver observer;
            lock (m_lock)
            {
                observer = m_observer;
                if (null == (Object)(observer))
                {
                return (null);
                }
            }
            try
            {
                sGenKey = WCFKeyGenerator.GetNextKey();
                WCFAsyncCallTraits traits = new WCFAsyncCallTraits();
                traits.ContactType = WCFContactType.CommanderContactForContactId;
                traits.GeneratedKey = sGenKey;
                System.Nullable<CancellationToken> mtoken;
                mtoken = new System.Nullable<CancellationToken>(token);
                Task<Tuple<VDCContact, CommanderContactObserverFlags>> task = observer.SearchAsync(uri, mtoken);
                Action<Task<Tuple<VDCContact, CommanderContactObserverFlags>>, Object> complete = addContactDefaultHandler;
                // The traits object reaches the handler as its second argument. A ContinueWith
                // without options runs whether the search succeeds, faults or is cancelled, so the
                // handler checks for faults itself.
                task.ContinueWith(complete, traits);
            }
            catch (FaultException e)
            {
                failed = true;
                WCFLogger.Log(e);
            }
            catch (Exception e)
            {
                failed = true;
                WCFLogger.Log(e);
            }
            if (failed)
            {
                GC.KeepAlive(this);
                return (null);
            }
            WCFContact retCont = new WCFContact();
            retCont.ContactType = WCFContactType.CommanderContactForContactId;
            retCont.GeneratedKey = sGenKey;
            GC.KeepAlive(this);
            return (retCont);
        }
        /// <summary>
        /// Self variant of the asynchronous add. A non-empty refId becomes the correlation key;
        /// otherwise WCFKeyGenerator.GetSelfKey supplies it. The uri is built as in addContactSelf,
        /// and the same continuation handles the result.
        /// </summary>
        WCFContact addContactSelfAsync(String refId, int nIdType)
        {
            String sGenKey = null;
            ATUri uri = null;
            bool failed = false;
            uri = null;
            CancellationToken token;
            token = new CancellationToken();
            token = CancellationToken.None;
            try
            {
                uri = ATUri.FromUserGuid(ATGuid.Empty);
            }
            catch (Exception e)
            {
                uri = null;
                WCFLogger.Log(e);
            }
            if ((null == (Object)(uri)) || (uri.Kind == ATUri.UriKind.Unknown))
            {
            GC.KeepAlive(this);
            return (null);
            }
            CommanderContactObserver observer;
            lock (m_lock)
            {
                observer = m_observer;
                if (null == (Object)(observer))
                {
                return (null);
                }
            }
            try
            {
                sGenKey = refId;
                if (String.IsNullOrEmpty(refId))
                {
                    sGenKey = WCFKeyGenerator.GetSelfKey();
                }
                WCFAsyncCallTraits traits = new WCFAsyncCallTraits();
                traits.ContactType = WCFContactType.CommanderContactForSELF;
                traits.GeneratedKey = sGenKey;
                System.Nullable<CancellationToken> mtoken;
                mtoken = new System.Nullable<CancellationToken>(token);
                Task<Tuple<VDCContact, CommanderContactObserverFlags>> task = observer.SearchAsync(uri, mtoken);
                Action<Task<Tuple<VDCContact, CommanderContactObserverFlags>>, Object> complete = addContactDefaultHandler;
                task.ContinueWith(complete, traits);
            }
            catch (FaultException e)
            {
                failed = true;
                WCFLogger.Log(e);
            }
            catch (Exception e)
            {
                failed = true;
                WCFLogger.Log(e);
            }
            if (failed)
            {
                GC.KeepAlive(this);
                return (null);
            }
            WCFContact retCont = new WCFContact();
            retCont.ContactType = WCFContactType.CommanderContactForSELF;
            retCont.GeneratedKey = sGenKey;
            GC.KeepAlive(this);
            return (retCont);
        }
        // Handler for addContactDefaultAsync
        void addContactDefaultHandler(Task<Tuple<VDCContact, CommanderContactObserverFlags>> tr, Object obj)
        {
            // Continuation for both asynchronous add paths. A faulted search is logged and ends
            // here. Otherwise the result tuple is read, the traits give back the contact type and
            // key, and a found contact is stored under m_lock. A WCFContact goes to
            // OnContactFieldsChanged only when the store succeeds and a session is attached. If
            // the contact, key or session is missing, that placeholder never gets an update.
            if ((null == tr) || (null == obj))
            {
                return;
            }
        Tuple<VDCContact, CommanderContactObserverFlags> tup;
            tup = null;
            try
            {
                if (tr.IsFaulted)
                {
                    AggregateException ae = tr.Exception;
                    if (null != ae)
                    {
                        string aggregateMsg = convert(ae);
                        WCFLogger.Log("WCFCommanderApiClient::addContactDefaultHandler  faulted aggregate exception /n {0}", aggregateMsg);
                    }
                    return;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                tup = tr.Result;
                if (null == tup)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            catch (AggregateException e)
            {
                string msg = convert(e);
                WCFLogger.Log("WCFCommanderApiClient::addContactDefaultHandler  aggregate exception /n {0}", msg);
                tup = null;
            }
            catch (Exception e)
            {
                tup = null;
                WCFLogger.Log(e);
            }
            if (null == (Object)(tup))
            {
                GC.KeepAlive(this);
                return;
            }
        WCFAsyncCallTraits traits = obj as WCFAsyncCallTraits;
            if (null == (Object)(traits))
            {
                return;
            }
            WCFContactType ctype = traits.ContactType;
            String sGeneratedKey = traits.GeneratedKey;
            if (String.IsNullOrEmpty(sGeneratedKey))
            {
            GC.KeepAlive(this);
            return;
            }
            WCFSession session = null;
            CommanderContactObserverFlags flgs = tup.Item2;
            VDCContact contact = tup.Item1;
            if (null != (Object)(contact))
            {
                lock (m_lock)
                {
                    if (!addOrUpdateContact(contact))
                    {
                        contact = null;
                    }
                    if (null != (Object)(contact))
                    {
                        session = m_session;
                    }
                }
            }
            if (null != (Object)(session))
            {
                try
                {
                    WCFContact retCont;
                    retCont = new WCFContact();
                    // Example: a search started by addContactSelfAsync carries
                    // CommanderContactForSELF and is reported as CommanderContactForSELFChanged.
                    // Every other type is reported as CommanderContactForContactIdChanged.
                    if (WCFContactType.CommanderContactForSELF == ctype)
                    {
                        retCont.ContactType = WCFContactType.CommanderContactForSELFChanged;
                    }
                    else
                    {
                        retCont.ContactType = WCFContactType.CommanderContactForContactIdChanged;
                    }
                    retCont.GeneratedKey = sGeneratedKey;
                    retCont.Contact = contact;
                    int nIconId = -1;
                    int nTelState = -1;
                    nIconId = -1;
                    nTelState = -1;
                    if (hasIconId(contact, ref nIconId))
                    {
                        retCont.IconId = nIconId;
                        retCont.SetIconIdChanged(true);
                    }
                    if (hasTelephoneState(contact, ref nTelState))
                    {
                        retCont.TelephoneState = nTelState;
                        retCont.SetTelephoneStateChanged(true);
                    }
                    session.OnContactFieldsChanged(retCont);
                }
                catch (Exception e)
                {
                    WCFLogger.Log(e);
                }
            GC.KeepAlive(this);
            }
        }
        // Handler for MakeCallAsync
        void addCallHandler(Task obj, Object sDialNumber)
        {
            // Continuation for MakeCallAsync. The antecedent has already completed when a
            // continuation runs, so Wait returns at once or rethrows its fault, which is
            // swallowed. The outcome is not reported anywhere.
            if (null == (Object)(obj))
            {
                return;
            }
            try
            {
                bool bResult = obj.Wait(10000);
            }
            catch (AggregateException)
            {
            }
            catch (Exception)
            {
            }
        GC.KeepAlive(this);
        }
        // Handler for StartIMSessionAsync
        void addStartIMSessionHandler(Task<bool> tr, Object uriList)
        {
            // Continuation for StartIMSessionAsync. The state must be the List<ATUri> passed when
            // the continuation was scheduled, or the method returns early. Reading Result observes
            // any fault of the task so its exception is not left unobserved.
            if (null == (Object)(tr))
            {
                return;
            }
        List<ATUri> list = uriList as List<ATUri>;
            if (null == (Object)(list))
            {
                return;
            }
            try
            {
                bool bRes = tr.Result;
            }
            catch (AggregateException)
            {
            }
            catch (Exception)
            {
            }
        GC.KeepAlive(this);
        }
        // Handler for NewConversationAsync
        void addNewConversationHandler(Task<bool> tr, Object uriList)
        {
            // Handles NewConversationAsync the same way: the uri list must come back as state, and
            // reading Result observes any fault.
            if (null == (Object)(tr))
            {
                return;
            }
        List<ATUri> list = uriList as List<ATUri>;
            if (null == (Object)(list))
            {
                return;
            }
            try
            {
                bool bRes = tr.Result;
            }
            catch (AggregateException)
            {
            }
            catch (Exception)
            {
            }
        GC.KeepAlive(this);
        }
        /// <summary>
        /// Continuation for OpenUIAutomationAsync. For a faulted task it logs the aggregate
        /// exception, with every inner exception expanded by convert. Success and cancellation pass
        /// without any log entry.
        /// </summary>
        void addOpenUIAutomationHandler(Task obj, Object arg)
        {
            if (null == (Object)(obj))
            {
                return;
            }
            try
            {
                if (obj.IsFaulted)
                {
                    AggregateException ae = obj.Exception;
                    if (null != ae)
                    {
                        string aggregateMsg = convert(ae);
                        WCFLogger.Log("WCFCommanderApiClient::addOpenUIAutomationHandler  faulted aggregate exception /n {0}", aggregateMsg);
                    }
                    return;
                }
            }
            catch (AggregateException)
            {
            }
            catch (Exception)
            {
            }
        GC.KeepAlive(this);
        }
        /// <summary>
        /// Checks the OfficePresenceIntegration bit of the reported flags. If the bit is set,
        /// nothing happens. If it is clear, or the task faulted so the flags fall back to None, the
        /// attached session gets OnConnectionShutdown. Example: None gives bitAlign None, so
        /// shutdown; the bit plus any others gives bitAlign equal to the bit, so return.
        /// GetFeatureFlags calls it directly and GetFeatureFlagsAsync schedules it as a
        /// continuation.
        /// </summary>
        void getFeatureFlagsCallHandler(Task<CommanderFeatureFlags> tsk, Object obj)
        {
            if (null == (Object)(tsk))
            {
                return;
            }
        CommanderFeatureFlags featureFlags = CommanderFeatureFlags.None;
            try
            {
                featureFlags = tsk.Result;
            }
            catch (AggregateException)
            {
                featureFlags = CommanderFeatureFlags.None;
            }
            catch (Exception)
            {
                featureFlags = CommanderFeatureFlags.None;
            }
            CommanderFeatureFlags bitAlign = featureFlags & CommanderFeatureFlags.OfficePresenceIntegration;
            if (CommanderFeatureFlags.OfficePresenceIntegration == bitAlign)
            {
            GC.KeepAlive(this);
            return;
            }
            {
            WCFSession session;
            lock (m_lock)
            {
                session = m_session;
            }
            if (null != (Object)(session))
            {
                try
                {
                    session.OnConnectionShutdown();
                }
                catch (Exception)
                {
                }
            }
            }
        GC.KeepAlive(this);
        }
        void fnt1(int value, Boolean flag)
        {
        }
        /// <summary>
        /// Converts address entries to uris. It skips null entries, entries whose IsValid is false,
        /// and entries convertToUri cannot turn into a uri. A null list returns null and an empty
        /// list returns an empty one. Callers treat both cases, and a list whose entries were all
        /// skipped, as nothing to send and return 0.
        /// </summary>
        List<ATUri> convertToUriList(List<WCFAddressData> idList)
        {
            if (null == (Object)(idList))
            {
                return (null);
            }
            List<ATUri> retList = new List<ATUri>();
            if (idList.Count < 1)
            {
                GC.KeepAlive(this);
                return (retList);
            }
            {
            WCFAddressData idA;
            {
            List<WCFAddressData>.Enumerator it = idList.GetEnumerator();
            while (it.MoveNext())
            {
                {
                    idA = it.Current;
                    if (null == (Object)(idA))
                    {
                        continue;
                    }
                    if (!idA.IsValid())
                    {
                        continue;
                    }
                    try
                    {
                        ATUri uri = convertToUri(idA);
                        if (null != (Object)(uri))
                        {
                            retList.Add(uri);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            }
            }
            GC.KeepAlive(this);
            return (retList);
        }
        /// <summary>
        /// Builds multi-line text from the aggregate's ToString followed by the ToString of each
        /// non-null inner exception, one per line. A null argument gives the literal text "null".
        /// </summary>
        string convert(AggregateException ae)
        {
            if (null == (Object)(ae))
            {
            return ("null");
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string smsg;
            {
            string msg;
            msg = ae.ToString();
            if (null != msg)
            {
                sb.AppendLine(msg);
            }
            }
            {
            ReadOnlyCollection<Exception> inner = ae.InnerExceptions;
            if (null == (Object)(inner))
            {
                string retStr = sb.ToString();
                GC.KeepAlive(this);
                return (retStr);
            }
            {
            System.Exception e;
            {
            System.Collections.Generic.IEnumerator<Exception> it = inner.GetEnumerator();
            try
            {
                while (it.MoveNext())
                {
                    {
                        e = it.Current;
                        if (null == (Object)(e))
                        {
                            continue;
                        }
                        smsg = e.ToString();
                        if (null != smsg)
                        {
                            sb.AppendLine(smsg);
                        }
                    }
                }
            }
            finally
            {
                if(it != null) it.Dispose();
            }
            }
            }
            }
            string retS = sb.ToString();
            GC.KeepAlive(this);
            return (retS);
        }
        #endregion Private methods

        #region Public methods
        /// <summary>
        /// A uri counts as valid when it is non-null and its Kind is anything other than Unknown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool IsUriValid(ATUri uri)
        {
            if (null == (Object)(uri))
            {
                return (false);
            }
            Boolean bVal;
            bVal = ((uri.Kind != ATUri.UriKind.Unknown) ? 1 : 0) != 0;
            return (bVal);
        }
        /// <summary>
        /// Creates a client that has only m_channel, built with a TimeSpan? that has no value. Such
        /// a client has no observer, so IsConnected reports false and contact lookups return null.
        /// The command methods can still use its channel through their fallback. A construction
        /// failure returns null.
        /// </summary>
        static public WCFCommanderApiClient InitClientChannel()
        {
            WCFCommanderApiClient observer = new WCFCommanderApiClient();
            try
            {
                System.Nullable<TimeSpan> mtimeout;
                mtimeout = new System.Nullable<TimeSpan>();
                observer.m_channel = new CommanderApiChannel(mtimeout);
            }
            catch (Exception e)
            {
                observer = null;
                WCFLogger.Log("WCFCommanderApiClient::InitClientChannel  exception {0}", e.ToString());
            }
            return (observer);
        }
        /// <summary>
        /// Builds the full client: a CommanderApiChannel, a CommanderContactObserver on it, and the
        /// observer's CreateAsync with a null request and a null guid list, waited for up to
        /// CreateWaitTimeout. If the wait times out or anything throws, the observer is closed and
        /// null is returned. Afterwards the channel's shutdown and properties-changed events are
        /// subscribed; a failed subscription is only logged and the client is still returned.
        /// </summary>
        static public WCFCommanderApiClient Create()
        {
            WCFCommanderApiClient observer = null;
            CommanderContactObserver obs = null;
            bool bRet = false;
            observer = new WCFCommanderApiClient();
            try
            {
                System.Nullable<TimeSpan> mtimeout;
                mtimeout = new System.Nullable<TimeSpan>();
                observer.m_observerChannel = new CommanderApiChannel(mtimeout);
            }
            catch (Exception e)
            {
                observer = null;
                WCFLogger.Log("WCFCommanderApiClient::Create(channel) exception {0}", e.ToString());
            }
            if (null == (Object)(observer))
            {
                return (null);
            }
            try
            {
                obs = new CommanderContactObserver(observer.m_observerChannel, true);
                observer.m_observer = obs;
                // bRet stays false when Wait times out or when anything in this block throws, and
                // both cases take the failure path below.
                bRet = obs.CreateAsync((VDCRequest)null, (List<ATGuid>)null).Wait(CreateWaitTimeout);
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::Create(observer) exception {0}", e.ToString());
            }
            if (!bRet)
            {
                close(observer);
                return (null);
            }
            try
            {
                // The channel events are subscribed only after CreateAsync succeeded, so a failed
                // Create leaves no handlers on the channel.
                observer.m_observerChannel.OnShutdown += new EventHandler<EventArgs>(observer.onChannelShutdown);
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::Create(observer) exception {0}", e.ToString());
            }
            try
            {
                observer.m_observerChannel.OnPropertiesChanged += new EventHandler<ATEventArg<CommanderApiProperties>>(observer.onChannelPropertiesChanged);
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::Create(observer) exception {0}", e.ToString());
            }
            return (observer);
        }
        /// <summary>
        /// Public teardown entry. Exceptions during teardown are swallowed so callers can call
        /// Close without checks, and repeated calls do nothing because of m_bDisposed.
        /// </summary>
        public void Close()
        {
            try
            {
                dispose();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Session that receives contact updates, shutdown and property notifications. The setter
        /// does not take m_lock, while the notification handlers read the field under it and send
        /// nothing while it is null.
        /// </summary>
        public WCFSession Session
        {
            get
            {
                return (m_session);
            }
            set
            {
                m_session = value;
            }
        }
        /// <summary>
        /// Reports true only when both the observer channel and the observer are set, that is after
        /// a successful Create and before teardown. A client from InitClientChannel reports false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnected()
        {
            lock (m_lock)
            {
            if (null == (Object)(m_observerChannel))
            {
            return false;
            }
            if (null == (Object)(m_observer))
            {
            return false;
            }
        return true;
            }
        }
        /// <summary>
        /// Blocks up to 10000 ms for the call request. Returns 0 if it completed in time. Returns
        /// -1 when there is no channel, Number is null or the wait timed out. Returns -2 when
        /// starting or waiting threw, including a faulted request rethrown by Wait. The lock is
        /// held for the whole wait, so other locked operations on this client queue behind it.
        /// </summary>
        public int MakeCall(string Number)
        {
            lock (m_lock)
            {
            CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            if (null == Number)
            {
            GC.KeepAlive(this);
            return (-1);
            }
            int nRetVal = -1;
            try
            {
                bool bResult = channel.MakeCallAsync(Number).Wait(10000);
                nRetVal = ((true != bResult) ? nRetVal : 0);
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::MakeCall  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Returns 0 as soon as the request has started, not when it finishes. Completion goes to
        /// addCallHandler with Number as state and is not reported back. -1 and -2 mean the same as
        /// in MakeCall.
        /// </summary>
        public int MakeCallAsync(string Number)
        {
            lock (m_lock)
            {
            CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            if (null == Number)
            {
            GC.KeepAlive(this);
            return (-1);
            }
            int nRetVal;
            nRetVal = -1;
            try
            {
                Task tsk = channel.MakeCallAsync(Number);
                Action<Task, Object> complete = addCallHandler;
                tsk.ContinueWith(complete, Number);
                nRetVal = 0;
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::MakeCallAsync  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Removes the listed contacts from the local map and then from the observer, all under
        /// m_lock. Returns 0 for a null list, for a missing map and on success, and -2 if anything
        /// threw. Example: ids [a, b] with only a stored; a is unsubscribed, removed locally and
        /// passed to the observer's RemoveContact, and the result is 0.
        /// </summary>
        public int RemoveContacts(List<string> idList)
        {
            if (null == (Object)(idList))
            {
            return (0);
            }
            lock (m_lock)
            {
            int nRet = -1;
            try
            {
                Dictionary<string, VDCContact> releasedMap = releaseContacts(idList);
                if (null == (Object)(releasedMap))
                {
                GC.KeepAlive(this);
                return (0);
                }
            bool bResult = releaseObserverContacts(releasedMap);
            nRet = ((true != bResult) ? nRet : 0);
            }
            catch (Exception e)
            {
                nRet = -2;
                WCFLogger.Log("WCFCommanderApiClient::RemoveContacts(idList)  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRet);
            }
        }
        /// <summary>
        /// Detaches the whole map, unsubscribes every contact and removes each one from the
        /// observer. The next added contact starts a fresh map. Return codes match the list
        /// overload.
        /// </summary>
        public int RemoveContacts()
        {
            lock (m_lock)
            {
            int nRet = -1;
            try
            {
                Dictionary<string, VDCContact> releasedMap = releaseContacts();
                if (null == (Object)(releasedMap))
                {
                GC.KeepAlive(this);
                return (0);
                }
            bool bResult = releaseObserverContacts(releasedMap);
            nRet = ((true != bResult) ? nRet : 0);
            }
            catch (Exception e)
            {
                nRet = -2;
                WCFLogger.Log("WCFCommanderApiClient::RemoveContacts  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRet);
            }
        }
        /// <summary>
        /// Shows the given addresses by starting a new conversation with them through
        /// NewConversationAsync and returns its code. A null list returns 0.
        /// </summary>
        public int ShowContacts(List<WCFAddressData> idList, int nMode)
        {
            if (null == (Object)(idList))
            {
                return (0);
            }
            traceIdList(idList);
            return (NewConversationAsync(idList));
        }

        /// <summary>
        /// Blocking IM start. It converts the addresses and returns 0 without calling the service
        /// when none convert, so 0 covers both success and an empty list. Otherwise it waits up to
        /// 10000 ms while holding m_lock. Returns -1 for no channel or a timeout, and -2 for an
        /// exception or a faulted request.
        /// </summary>
        public int StartIMSession(List<WCFAddressData> idList)
        {
        List<ATUri> retList = convertToUriList(idList);
            if (null == (Object)(retList))
            {
                return (0);
            }
            if (retList.Count < 1)
            {
                GC.KeepAlive(this);
                return (0);
            }
            lock (m_lock)
            {
        CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            int nRetVal = -1;
            try
            {
                bool bret = channel.StartIMSessionAsync(retList).Wait(10000);
                nRetVal = ((true != bret) ? nRetVal : 0);
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::StartIMSession  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Non-blocking form: returns 0 once the request is issued. addStartIMSessionHandler is the
        /// continuation, with the converted uri list as its state.
        /// </summary>
        public int StartIMSessionAsync(List<WCFAddressData> idList)
        {
        List<ATUri> retList = convertToUriList(idList);
            if (null == (Object)(retList))
            {
                return (0);
            }
            if (retList.Count < 1)
            {
                GC.KeepAlive(this);
                return (0);
            }
            traceIdList(idList);
            lock (m_lock)
            {
        CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            int nRetVal = -1;
            try
            {
                Action<Task<bool>, Object> complete = addStartIMSessionHandler;
                channel.StartIMSessionAsync(retList).ContinueWith(complete, retList);
    nRetVal = 0;
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::StartIMSessionAsync  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Opens a conversation with the converted uris, passing
        /// CommanderApiConversationFlags.EmailAllowed as the flags in place of the initial None.
        /// Returns 0 when the request is issued or there is nothing to send, -1 with no channel,
        /// and -2 if starting threw.
        /// </summary>
        public int NewConversationAsync(List<WCFAddressData> idList)
        {
        List<ATUri> retList = convertToUriList(idList);
            if (null == (Object)(retList))
            {
                return (0);
            }
            if (retList.Count < 1)
            {
                GC.KeepAlive(this);
                return (0);
            }
            traceIdList(idList);
            lock (m_lock)
            {
        CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            int nRetVal = -1;
            try
            {
                CommanderApiConversationFlags flags = CommanderApiConversationFlags.None;
                flags = CommanderApiConversationFlags.EmailAllowed;
                Task<bool> task = channel.NewConversationAsync(retList, flags);
                Action<Task<bool>, Object> complete = addNewConversationHandler;
                task.ContinueWith(complete, retList);
                nRetVal = 0;
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::NewConversationAsync  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Sends a UI automation request for the given element. A null arg is replaced by an empty
        /// string, so neither the service nor the continuation state sees null. Returns 0 when
        /// issued, -1 with no channel, and -2 if starting threw. Faults are only logged later by
        /// addOpenUIAutomationHandler.
        /// </summary>
        public int OpenUIAutomationAsync(CommanderUIElements uiElem, string arg)
        {
            lock (m_lock)
            {
            CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            Object xarg;
            xarg = arg;
            if (null == arg)
            {
                xarg = "";
            }
            int nRetVal;
            nRetVal = -1;
            try
            {
                Task task = channel.UIAutomationAsync(uiElem, xarg);
                Action<Task, Object> complete = addOpenUIAutomationHandler;
                task.ContinueWith(complete, xarg);
                nRetVal = 0;
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::OpenUIAutomationAsync  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Takes the self lookup only when nFlags equals WCFContact.ContactFlagSelf exactly.
        /// Because the test uses ==, that flag combined with any other bit takes the default path.
        /// </summary>
        public WCFContact AddContact(string refId, int nIdType, int nFlags)
        {
        WCFContact wcont;
            if (WCFContact.ContactFlagSelf == nFlags)
            {
                wcont = addContactSelf(refId, nIdType);
            }
            else
            {
                wcont = addContactDefault(refId, nIdType);
            }
            return (wcont);
        }
        /// <summary>
        /// Uses the same flag test as AddContact but calls the non-blocking variants, which return
        /// a placeholder keyed for the later update.
        /// </summary>
        public WCFContact AddContactAsync(string refId, int nIdType, int nFlags)
        {
        WCFContact wcont;
            if (WCFContact.ContactFlagSelf == nFlags)
            {
                wcont = addContactSelfAsync(refId, nIdType);
            }
            else
            {
                wcont = addContactDefaultAsync(refId, nIdType);
            }
            return (wcont);
        }
        /// <summary>
        /// Waits up to 10000 ms for the flags, then checks them with getFeatureFlagsCallHandler,
        /// which may signal a connection shutdown. The return value does not carry the flags.
        /// Returns 0 when the wait completed, -1 for no channel or a timeout, and -2 for an
        /// exception, including a faulted request rethrown by Wait.
        /// </summary>
        public int GetFeatureFlags()
        {
            lock (m_lock)
            {
            CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            int flags;
            try
            {
                Task<CommanderFeatureFlags> task = channel.GetFeatureFlagsAsync();
                bool bResult = task.Wait(10000);
                if (bResult)
                {
                    flags = 0;
                    getFeatureFlagsCallHandler(task, null);
                }
                else
                {
                    flags = -1;
                }
            }
            catch (Exception e)
            {
                flags = -2;
                WCFLogger.Log("WCFCommanderApiClient::GetFeatureFlags  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (flags);
            }
        }
        /// <summary>
        /// Schedules the same check as a continuation with null state and returns 0 once the
        /// request is issued.
        /// </summary>
        public int GetFeatureFlagsAsync()
        {
            lock (m_lock)
            {
            CommanderApiChannel channel;
            channel = m_observerChannel;
            if (null == (Object)(channel))
            {
                channel = m_channel;
                if (null == (Object)(channel))
                {
                    return (-1);
                }
            }
            int nRetVal;
            nRetVal = -1;
            try
            {
                Task<CommanderFeatureFlags> task = channel.GetFeatureFlagsAsync();
                Action<Task<CommanderFeatureFlags>, Object> complete = getFeatureFlagsCallHandler;
                task.ContinueWith(complete, null);
                nRetVal = 0;
            }
            catch (Exception e)
            {
                nRetVal = -2;
                WCFLogger.Log("WCFCommanderApiClient::GetFeatureFlagsAsync  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (nRetVal);
            }
        }
        /// <summary>
        /// Probes the connection with a feature-flag request. A faulted request, or a reply without
        /// the OfficePresenceIntegration bit, ends in OnConnectionShutdown on the session. A dead
        /// connection is therefore noticed through the continuation, not through this return value.
        /// </summary>
        public int KeepAlive()
        {
            return (GetFeatureFlagsAsync());
        }

        /// <summary>
        /// Its signature fits a WaitCallback. stateInfo must be an IMSessionThreadHelper whose
        /// refInstance has an observer channel, and the method blocks up to 10000 ms on the IM
        /// request. A wrong state type, a missing channel or a failed request all end as a logged
        /// exception. There is no fallback to m_channel here.
        /// </summary>
        static public void startIMSessionThreadProc(Object stateInfo)
        {
            try
            {
        IMSessionThreadHelper helper = stateInfo as IMSessionThreadHelper;
        List<ATUri> liUri = helper.refUriList as List<ATUri>;
        helper.refInstance.m_observerChannel.StartIMSessionAsync(liUri).Wait(10000);
            }
            catch (Exception e)
            {
                WCFLogger.Log("WCFCommanderApiClient::startIMSessionThreadProc  exception {0}", e.ToString());
            }
        }
        #endregion Public methods

        #region Public methods
        /// <summary>
        /// Both branches call dispose(), so explicit disposal and finalizer-style calls do the same
        /// teardown.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions(),]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        if (disposing)
            {
                dispose();
            }
            else
            {
                dispose();
            }
        }
        /// <summary>
        /// Public IDisposable entry. After teardown it suppresses finalization, since m_bDisposed
        /// already prevents a second run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        GC.KeepAlive(this);
        }
        #endregion Public methods

        #region Private fields
        /// <summary>
        /// Set when teardown starts, so dispose() runs close() at most once.
        /// </summary>
        bool m_bDisposed;
        /// <summary>
        /// Taken around reads of m_observer and m_session and around contact map updates in the
        /// search and change paths. The command methods hold it across their whole blocking calls.
        /// </summary>
        readonly Object m_lock;
        WCFSession m_session;
        /// <summary>
        /// Set only by initHostConnection, once the host has opened.
        /// </summary>
        ServiceHost m_serviceHost;
        /// <summary>
        /// Channel of a client made by InitClientChannel. Command methods use it when
        /// m_observerChannel is null.
        /// </summary>
        CommanderApiChannel m_channel;
        /// <summary>
        /// Channel created by Create. The observer runs on it, and its shutdown and
        /// properties-changed events are subscribed.
        /// </summary>
        CommanderApiChannel m_observerChannel;
        CommanderContactObserver m_observer;
        /// <summary>
        /// Contacts keyed by distinguished-name value, each subscribed to FieldsChanged while
        /// stored. Created lazily by addOrUpdateContact and set to null when the whole map is
        /// released.
        /// </summary>
        Dictionary<string, VDCContact> m_contactMap;
        #endregion
        /// <summary>
        /// Formats the addresses one per line with ToDisplayString. Null entries are skipped and an
        /// empty display string becomes an empty line. Null or empty input gives an empty string.
        /// </summary>
        private string traceIdList(List<WCFAddressData> idList) {
            System.Text.StringBuilder sb;
            sb = new System.Text.StringBuilder();
            if (null == idList) {
                string retS;
                retS = sb.ToString();
                GC.KeepAlive(this);
                return (retS);
            }
            if (idList.Count < 1) {
                string retS;
                retS = sb.ToString();
                GC.KeepAlive(this);
                return (retS);
            }
            string addressText;
            WCFAddressData addressData;
            {
                List<WCFAddressData>.Enumerator it;
                {
                    it = idList.GetEnumerator();
                    if (it.MoveNext()) {
                        do {
                            {
                                {
                                    addressData = it.Current;
                                    if (null == addressData) {
                                        continue;
                                    }
                                    addressText = addressData.ToDisplayString();
                                    if (String.IsNullOrEmpty(addressText)) {
                                        sb.AppendLine();
                                    } else {
                                        sb.AppendLine(addressText);
                                    }
                                }
                            }
                        }
                        while (it.MoveNext());
                    }
                }
            }
            string ret;
            ret = sb.ToString();
            GC.KeepAlive(this);
            return (ret);
        }
        /// <summary>
        /// Precedence: the XMPP address, read as a Sip uri, wins; then the DN as VDir; then the
        /// email as Mailto. A conversion that throws yields null.
        /// </summary>
        CALBEREL.Atlas.ATUri convertToUri(WCFAddressData addr) {
            if (null == (Object)(addr)) {
                return (null);
            }
            string s;
            ATUri uri = null;
            // A throwing ATUri constructor ends the whole conversion, so a malformed XMPP address
            // gives null even when a DN or email is also present.
            try {
                s = addr.XmppAddress;
                {
                    if (!String.IsNullOrEmpty(s)) {
                        uri = new ATUri(s, ATUri.UriKind.Sip);
                    return (uri);
                    }
                }
                s = addr.DN;
                {
                    if (!String.IsNullOrEmpty(s)) {
                        uri = new ATUri(s, ATUri.UriKind.VDir);
                    return (uri);
                    }
                }
                s = addr.Email;
                {
                    if (!String.IsNullOrEmpty(s)) {
                        uri = new ATUri(s, ATUri.UriKind.Mailto);
                    return (uri);
                    }
                }
            } catch (Exception) {
                uri = null;
            }
        GC.KeepAlive(this);
        return (uri);
        }

        /// <summary>
        /// Asks the observer to drop the contact. A missing observer or an exception is ignored,
        /// and the method returns true in every case.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool releaseObserverContact(CALBEREL.Atlas.VDir.Contacts.VDCContact contact) {
            if (null == (Object)(contact)) {
                return (true);
            }
            try {
                CommanderContactObserver observer = m_observer;
                if (null != (Object)(observer)) {
                    observer.RemoveContact(contact);
                }
            } catch (Exception) {
            }
        GC.KeepAlive(this);
        return (true);
        }
        /// <summary>
        /// Releases each value of the map from the observer in turn; null values are passed on, and
        /// releaseObserverContact accepts them. Always returns true, so RemoveContacts reports 0
        /// after a release.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool releaseObserverContacts(Dictionary<string, VDCContact> contacts) {
            if (null == contacts) {
                return (true);
            }
            if (contacts.Count < 1) {
            GC.KeepAlive(this);
            return (true);
            }
            VDCContact contact;
            {
                KeyValuePair<string, VDCContact> kvp;
                {
                    Dictionary<string, VDCContact>.Enumerator it;
                    {
                        it = contacts.GetEnumerator();
                        if (it.MoveNext()) {
                            do {
                                {
                                    {
                                        kvp = it.Current;
                                        contact = kvp.Value;
                                        releaseObserverContact(contact);
                                    }
                                }
                            }
                            while (it.MoveNext());
                        }
                    }
                }
            }
        return (true);
        }
        /// <summary>
        /// Only a non-negative value that is a defined member of the enum is accepted. Anything
        /// else leaves the output at None (no icon) and returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool tryGetIconId(int nIconId, ref CALBEREL.Atlas.UserPresence.AUPStatusIcon asi) {
            asi = CALBEREL.Atlas.UserPresence.AUPStatusIcon.None;
            if (nIconId < 0) {
                return (false);
            }
            Boolean bRet;
            try {
                Boolean bVal;
                bVal = Enum.IsDefined(typeof(CALBEREL.Atlas.UserPresence.AUPStatusIcon), nIconId);
                if (true == bVal) {
                    asi = ((CALBEREL.Atlas.UserPresence.AUPStatusIcon)(nIconId));
                    bRet = true;
                } else {
                    bRet = false;
                }
            } catch (Exception) {
                bRet = false;
                asi = CALBEREL.Atlas.UserPresence.AUPStatusIcon.None;
            }
        GC.KeepAlive(this);
        return (bRet);
        }
         /// <summary>
         /// Uses the same rule as tryGetIconId for telephone states: a negative or undefined value
         /// leaves Unknown and returns false. Example: 2 is accepted only if USMDataTelephoneState
         /// defines a member with that value.
         /// </summary>
         [return: MarshalAs(UnmanagedType.U1)]
        private bool tryGetTelephoneState(int nIconId, ref CALBEREL.Atlas.UserService.USMDataTelephoneState dts) {
            dts = CALBEREL.Atlas.UserService.USMDataTelephoneState.Unknown;
            if (nIconId < 0) {
                return (false);
            }
            Boolean bRet;
            try {
                Boolean bVal;
                bVal = Enum.IsDefined(typeof(CALBEREL.Atlas.UserService.USMDataTelephoneState), nIconId);
                if (true == bVal) {
                    dts = ((CALBEREL.Atlas.UserService.USMDataTelephoneState)(nIconId));
                    bRet = true;
                } else {
                    bRet = false;
                }
            } catch (Exception e) {
                bRet = false;
                dts = CALBEREL.Atlas.UserService.USMDataTelephoneState.Unknown;
                WCFLogger.Log(e);
            }
        GC.KeepAlive(this);
        return (bRet);
        }
        /// <summary>
        /// Reads the contact's current presence icon from its "us_precenseState" data, typed as
        /// VDCField&lt;AUPAppointmentStatus&gt;, and returns true with nIconId set. Absent data
        /// returns false with -1. A type mismatch or a null field throws inside the try, is logged
        /// at Critical level with a flush, and also gives false and -1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool hasIconId(CALBEREL.Atlas.VDir.Contacts.VDCContact contact, ref int nIconId) {
            nIconId = -1;
            Boolean bRet = false;
            if (null == (Object)(contact)) {
                return (false);
            }
            string retKey;
            try {
                Boolean bVal;
                bVal = contact.ContainsData("us_precenseState");
                if (true == bVal) {
                    {
                        VDCField<AUPAppointmentStatus> vdc_appt = contact.GetData<VDCField<AUPAppointmentStatus>>("us_precenseState");

                        int nId = (vdc_appt.Value).IconId;
                        nIconId = nId;
                    }
                    bRet = true;
                } else {
                    bRet = false;
                }
            } catch (Exception e) {
                bRet = false;
                nIconId = -1;
                retKey = "hasIconId  exception {0}";
                            WCFLogger.Log(WCFLogLevel.Critical, retKey, e.ToString());
                            WCFLogger.Flush();
            }
        GC.KeepAlive(this);
        return (bRet);
        }
        /// <summary>
        /// Same pattern for the "us_telState" data, whose USMDataTelephoneState value is cast to
        /// int. Failures are logged without the flush.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool hasTelephoneState(CALBEREL.Atlas.VDir.Contacts.VDCContact contact, ref int nTelState) {
            nTelState = -1;
            Boolean bRet = false;
            if (null == (Object)(contact)) {
                return (false);
            }
            try {
                Boolean bVal;
                bVal = contact.ContainsData("us_telState");
                if (true == bVal) {
                    {
                        VDCField<USMDataTelephoneState> vdc_appt = contact.GetData<VDCField<USMDataTelephoneState>>("us_telState");
                        int nState = (int)(vdc_appt.Value);
                        nTelState = nState;
                    }
                    bRet = true;
                } else {
                    bRet = false;
                }
            } catch (Exception e) {
                bRet = false;
                nTelState = -1;
                WCFLogger.Log("hasTelephoneState  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (bRet);
        }

        /// <summary>
        /// Decides whether an event touched presence by looking for the "us_precenseState" key in
        /// the event's changed-field dictionary. The value itself is read from the contact, not
        /// from the event. When the key is absent the result is false and nIconId stays -1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool hasIconIdChanged(CALBEREL.Atlas.VDir.Contacts.VDCContact contact, CALBEREL.Atlas.ATEventArg<IReadOnlyDictionary<string, VDCField>> evArg, ref int nIconId) {
                nIconId = -1;
                Boolean bRet = false;
                if (null == (Object)(evArg)) {
                        return (false);
                }
                {
                        IReadOnlyDictionary<string, VDCField> bDictRef = evArg.Data;
                        if (null == bDictRef) {
                           GC.KeepAlive(this);
                            return false;
                        }

                        if (null == (Object)(contact)) {
                            return (false);
                        }
                        try {
                            Boolean bVal;
                            bVal = bDictRef.ContainsKey("us_precenseState");
                            if (true == bVal) {
                                {
                                    VDCField<AUPAppointmentStatus> vdc_appt = contact.GetData<VDCField<AUPAppointmentStatus>>("us_precenseState");
                                    int nId = (vdc_appt.Value).IconId;
                                    nIconId = nId;
                                }
                                bRet = true;
                            } else {
                                bRet = false;
                            }
                        } catch (Exception e) {
                            bRet = false;
                            nIconId = -1;
                            WCFLogger.Log("hasIconIdChanged  exception {0}", e.ToString());
                        }
                }
            GC.KeepAlive(this);
            return (bRet);
        }
        /// <summary>
        /// Same check for "us_telState": the key must appear in the event data, and the state is
        /// read from the contact. Otherwise the result is false and nTelState stays -1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool hasTelephoneStateChanged(CALBEREL.Atlas.VDir.Contacts.VDCContact contact, CALBEREL.Atlas.ATEventArg<IReadOnlyDictionary<string, VDCField>> evArg, ref int nTelState) {
            nTelState = -1;
            Boolean bRet = false;
            if (null == (Object)(evArg)) {
                return (false);
            }
            IReadOnlyDictionary<string, VDCField> bDictRef = evArg.Data; 
            if (null == bDictRef) {
               GC.KeepAlive(this);
                return false;
            }
            if (null == (Object)(contact)) {
                return (false);
            }
            try {
                Boolean bVal;
                bVal = bDictRef.ContainsKey("us_telState");
                if (true == bVal) {
                    {
                        VDCField<USMDataTelephoneState> vdc_appt = contact.GetData<VDCField<USMDataTelephoneState>>("us_telState");
                        int nState = (int)(vdc_appt.Value);
                        nTelState = nState;
                    }
                    bRet = true;
                } else {
                    bRet = false;
                }
            } catch (Exception e) {
                bRet = false;
                nTelState = -1;
                WCFLogger.Log("hasTelephoneStateChanged  exception {0}", e.ToString());
            }
        GC.KeepAlive(this);
        return (bRet);
        }
        /// <summary>
        /// Unsubscribes onChannelShutdown from the observer channel. A null channel does nothing
        /// and exceptions are swallowed.
        /// </summary>
        void removeChannelShutdownCallback() {
            CommanderApiChannel channel = m_observerChannel;
            if (null != (Object)(channel)) {
                try {
                    channel.OnShutdown -= new EventHandler<EventArgs>(this.onChannelShutdown);
                } catch (Exception) {
                }
            GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Unsubscribes onChannelPropertiesChanged in the same way. A null channel does nothing.
        /// </summary>
        void removeChannelPropertiesChangedCallback() {
            CommanderApiChannel channel = m_observerChannel;
            if (null != (Object)(channel)) {
                try {
                    channel.OnPropertiesChanged -= new EventHandler<ATEventArg<CommanderApiProperties>>(this.onChannelPropertiesChanged);
                } catch (Exception) {
                }
            GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Handler for a stored contact's FieldsChanged. It takes the key from the sender, works
        /// out whether the event touched the presence icon or the telephone state, and sends the
        /// current values to the session as a WCFContact. Under m_lock, tryUpdateContact stores and
        /// subscribes the sender again, and it fails for contacts no longer in the map, so late
        /// events from removed contacts are dropped. Values the event did not touch are sent as -1
        /// with their changed flag false.
        /// </summary>
        void onContact_FieldsChanged(Object sender, CALBEREL.Atlas.ATEventArg<IReadOnlyDictionary<string, VDCField>> e) {
            int nIconId;
            int nTelState;
            bool bIconIdChanged = false;
            bool bTelStateChanged = false;
            VDCContact vc = sender as VDCContact;
            if (null != (Object)(vc)) {
                String sId = getKey(vc);
                if (String.IsNullOrEmpty(sId)) {
                    GC.KeepAlive(this);
                    return;
                }

                WCFContact retCont;
                bIconIdChanged = false;
                bTelStateChanged = false;
                nIconId = -1;
                nTelState = -1;

                if (false != hasIconIdChanged(vc, e, ref nIconId)) {
                    bIconIdChanged = true;
                }

                if (false != hasTelephoneStateChanged(vc, e, ref nTelState)) {
                    bTelStateChanged = true;
                }

                // An icon id of 0 is reported as 1. Example: presence changes to icon id 0, and
                // the session receives IconId 1 with the changed flag set. An event without
                // presence data keeps -1.
                if (0 == nIconId) {
                    nIconId = 1;
                }

                WCFSession session;
                lock (m_lock)
                {
                    if (false == tryUpdateContact(sId, vc)) {
                        return;
                    }
                    session = m_session;
                }
                retCont = new WCFContact();
                retCont.Contact = vc;
                retCont.SetIconIdChanged(bIconIdChanged);
                retCont.SetTelephoneStateChanged(bTelStateChanged);
                retCont.IconId = nIconId;
                retCont.TelephoneState = nTelState;
                if (null != (Object)(session)) {
                    try {
                        session.OnContactFieldsChanged(retCont);
                    } catch (Exception) { }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Forwards the observer channel's shutdown to the session. The session is read under
        /// m_lock, called outside it, and any exception it throws is swallowed.
        /// </summary>
        void onChannelShutdown(Object sender, EventArgs eargs) {
            WCFSession session;
            lock (m_lock)
            {
                session = m_session;
            }
            if (null != (Object)(session)) {
                try
                {
                    session.OnConnectionShutdown();
                } catch (Exception) { }
            }
        GC.KeepAlive(this);
        }

        /// <summary>
        /// Forwards only a ClientConfigIntegration change, as
        /// OnClientPropertiesChanged(FeatureFlags). Other properties, a missing session and missing
        /// event data are ignored.
        /// </summary>
        void onChannelPropertiesChanged(Object sender, CALBEREL.Atlas.ATEventArg<CommanderApiProperties> eargs) {
            WCFSession session;
            lock (m_lock)
            {
                session = m_session;
            }
            if (null == (Object)(session)) {
                GC.KeepAlive(this);
                return;
            }
            if (null == (Object)(eargs)) {
                return;
            }
            CommanderApiProperties capReason;
            capReason = eargs.Data;
            if (CommanderApiProperties.ClientConfigIntegration != capReason) {
                GC.KeepAlive(this);
                return;
            }
            try {
                session.OnClientPropertiesChanged(WCFClientPropertyType.FeatureFlags);
            } catch (Exception) {
            }
            GC.KeepAlive(this);
        }
    }
}

/*
 * Keeps one call-center container's state: its name, its users indexed by XMPP address, and the
 * queues, supervisors and prospective agents built from server DTOs, each public list being a
 * read-only observable wrapper over a private list. A user is registered once per address in a
 * dictionary kept in step with an observable list under m_syncRoot, and its roles are granted or
 * dropped one at a time; a user left with no role is closed and unregistered. SetOnline reconciles
 * all of this against a server snapshot, bringing matches online, removing stale entries and
 * creating new ones. Close and SetOffline cascade to every user and queue, and queue additions and
 * removals raise OnAgentQueueConfigChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public sealed class ATCallCenterContainer : ATCallCenterObservableBase
    {
        #region Members

        /// <summary>
        /// Static descriptors for the public members, built from selector lambdas; Name's is the
        /// only one passed true as its first flag, and Name is also the only property marked
        /// ATSupportPropertyChanged.
        /// </summary>
        public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<ATCallCenterContainer>(cc
            => cc.Name, true, false);
        public static readonly ATPropertyInfo SuperVisorsProperty = ATPropertyInfo.Create<ATCallCenterContainer>(cc
            => cc.SuperVisors, false, false);
        public static readonly ATPropertyInfo ProspectiveAgentsProperty = ATPropertyInfo.Create<ATCallCenterContainer>(cc
            => cc.ProspectiveAgents, false, false);
        public static readonly ATPropertyInfo QueuesProperty = ATPropertyInfo.Create<ATCallCenterContainer>(cc
            => cc.Queues, false, false);
        public static readonly ATPropertyInfo UserProperty = ATPropertyInfo.Create<ATCallCenterContainer>(cc
            => cc.User, false, false);

        /// <summary>
        /// AddQueue calls UpdateSelfQueues on this; the private default constructor never assigns
        /// it.
        /// </summary>
        internal ATCallCenterClientService Service;
        /// <summary>
        /// Built by the private constructor, which passes true as the last base argument and sets
        /// no ID, service or self user.
        /// </summary>
        internal static readonly ATCallCenterContainer DefaultReadOnly = new ATCallCenterContainer();

        [ATSupportPropertyChanged]
        public String Name
        {
            get => AutoGet<String>();
            private set => AutoSet(value);
        }

        public Guid ID { get; private set; }
        public ATCallCenterSelfUser SelfUser { get; private set; }

        /// <summary>
        /// Lookup index keyed by XmppAddress; AddUser and RemoveUserInternal change it only
        /// together with m_user and under m_syncRoot, so the two hold the same users.
        /// </summary>
        private ConcurrentDictionary<ATUri, ATCallCenterUser> m_userInternal { get; set; }

        private readonly ATObservableCollection<ATCallCenterUser> m_user = new ATObservableCollection<ATCallCenterUser>(true);

        public ATReadOnlyObservableCollection<ATCallCenterUser> User { get; private set; }

        public ATReadOnlyObservableCollection<ATCallCenterQueue> Queues { get; private set; }

        private readonly ATObservableCollection<ATCallCenterQueue> m_queues = new ATObservableCollection<ATCallCenterQueue>(true);

        public ATReadOnlyObservableCollection<ATCallCenterSuperVisor> SuperVisors { get; private set; }

        /// <summary>
        /// Unlike the other lists, this one holds each user's SuperVisor object rather than the
        /// user itself.
        /// </summary>
        private readonly ATObservableCollection<ATCallCenterSuperVisor> m_superVisor = new ATObservableCollection<ATCallCenterSuperVisor>(true);

        public ATReadOnlyObservableCollection<ATCallCenterUser> ProspectiveAgents { get; private set; }

        private readonly ATObservableCollection<ATCallCenterUser> m_prospectiveAgent = new ATObservableCollection<ATCallCenterUser>(true);

        #endregion

        /// <summary>
        /// Rejects an empty Guid and a null or empty name before any field is set, and passes false
        /// as the last base argument, unlike the private constructor.
        /// </summary>
        internal ATCallCenterContainer(Guid a_id
            , String a_name
            , ATCallCenterClientService a_service
            , ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown
            , IATLog a_log = null)
            : base(a_objectState, a_log, false)
        {
            if (a_id.Equals(Guid.Empty))
            {
                throw new ArgumentException("'a_id' may not be emtpy!");
            }
            if (String.IsNullOrEmpty(a_name))
            {
                throw new ArgumentException("'a_name' may not be null or emtpy!");
            }

            Service = a_service;
            ID = a_id;
            Name = a_name;
            m_userInternal = new ConcurrentDictionary<ATUri, ATCallCenterUser>();

            Queues = new ATReadOnlyObservableCollection<ATCallCenterQueue>(m_queues, true);
            SuperVisors = new ATReadOnlyObservableCollection<ATCallCenterSuperVisor>(m_superVisor, true);
            ProspectiveAgents = new ATReadOnlyObservableCollection<ATCallCenterUser>(m_prospectiveAgent, true);
            User = new ATReadOnlyObservableCollection<ATCallCenterUser>(m_user, true);
        }

        /// <summary>
        /// Sets the name "Default" but does not assign User, so that wrapper stays null on this
        /// instance.
        /// </summary>
        private ATCallCenterContainer() : base(ATCallCenterObjectState.Unknown, null, true)
        {
            Name = "Default";
            m_userInternal = new ConcurrentDictionary<ATUri, ATCallCenterUser>();
            Queues = new ATReadOnlyObservableCollection<ATCallCenterQueue>(m_queues, true);
            SuperVisors = new ATReadOnlyObservableCollection<ATCallCenterSuperVisor>(m_superVisor, true);
            ProspectiveAgents = new ATReadOnlyObservableCollection<ATCallCenterUser>(m_prospectiveAgent, true);
        }

        #region Own internal helpers

        /// <summary>
        /// The dictionary decides uniqueness: a second user with an already registered address is
        /// ignored, so it reaches neither the index nor the observable list.
        /// </summary>
        private void AddUser(ATCallCenterUser a_user)
        {
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }

            lock (m_syncRoot)
            {
                if (m_userInternal.TryAdd(a_user.XmppAddress, a_user))
                {
                    m_user.TryAdd(a_user);
                }
            }
        }

        /// <summary>
        /// Removes by address from the index and then removes the given object from the list;
        /// nothing happens if the address is not registered.
        /// </summary>
        private void RemoveUserInternal(ATCallCenterUser a_user)
        {
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }
            lock (m_syncRoot)
            {
                ATCallCenterUser l_temp;
                if (m_userInternal.TryRemove(a_user.XmppAddress, out l_temp))
                {
                    m_user.Remove(a_user);
                }
            }
        }

        /// <summary>
        /// Returns null when no user is registered under the address; callers treat null as
        /// unknown.
        /// </summary>
        internal ATCallCenterUser GetUser(ATUri a_xmpp)
        {
            if (a_xmpp == null)
            {
                throw new ArgumentNullException(nameof(a_xmpp));
            }
            lock (m_syncRoot)
            {
                ATCallCenterUser l_user;
                if (m_userInternal.TryGetValue(a_xmpp, out l_user))
                {
                    return l_user;
                }
                return null;
            }
        }
        /// <summary>
        /// May run only once per container: a second call throws, while a null user throws before
        /// anything is stored.
        /// </summary>
        internal void SetMySelf(ATCallCenterSelfUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }
            if (SelfUser != null)
            {
                throw new ApplicationException("The 'SelfUser' is set!");
            }

            SelfUser = a_user ?? throw new ArgumentNullException(nameof(a_user));

            AddUser(SelfUser);
        }

        /// <summary>
        /// A null name is stored as an empty string.
        /// </summary>
        internal void UpdateName(String a_name)
        {
            Name = a_name ?? "";
        }

        internal void AddQueue(ATCallCenterQueueDTO a_queue)
        {
            if (IsReadonly)
            {
                return;
            }
            if (a_queue == null)
            {
                throw new ArgumentNullException(nameof(a_queue));
            }

            // Queues are unique by ID, so a second DTO with a known ID throws instead of replacing
            // the queue.
            if (m_queues.FirstOrDefault(x => x.ID == a_queue.ID) != null)
            {
                throw new ApplicationException("The queue '" + a_queue.DisplayName + "' already exists!");
            }

            var l_queue = new ATCallCenterQueue(a_queue, this, ATCallCenterObjectState.Online, Log);
            m_queues.Add(l_queue);
            // Runs only after the queue is in m_queues, and the service update and the event come
            // last, so handlers see the new queue in Queues.
            l_queue.UpdateAgentAvailability();

            Service.UpdateSelfQueues();

            RaiseOnAgentQueueConfigChanged();
        }

        internal void RemoveQueue(Guid a_queueID)
        {
            // TryRemove returns the removed queue or null, so an unknown ID closes nothing and
            // raises no event.
            var l_queue = m_queues.TryRemove(x => x.ID == a_queueID);

            if (l_queue != null)
            {
                l_queue.Close();
                RaiseOnAgentQueueConfigChanged();
            }
        }

        internal void AddSuperVisor(ATCallCenterSuperVisorDTO a_superVisor)
        {
            if (IsReadonly)
            {
                return;
            }

            if (a_superVisor == null)
            {
                throw new ArgumentNullException(nameof(a_superVisor));
            }

            // An existing user only gains the flag; an unknown address creates a new online user
            // from the DTO's display name and registers it.
            var l_user = GetUser(a_superVisor.XmppAddress);

            if (l_user != null)
            {
                l_user.SetSuperVisor(true);
            }
            else
            {
                l_user = new ATCallCenterUser(a_superVisor.XmppAddress
                    , a_superVisor.DisplayName
                    , this
                    , null
                    , null
                    , ATCallCenterObjectState.Online
                    , Log);
                l_user.SetSuperVisor(true);
                AddUser(l_user);
            }

            // A duplicate throws here, after the user's supervisor flag has already been set.
            if (m_superVisor.Contains(l_user.SuperVisor))
            {
                throw new ApplicationException("The super visor '" + l_user.XmppAddress.Value + "' already exists!");
            }
            m_superVisor.Add(l_user.SuperVisor);
        }

        /// <summary>
        /// Unlike the DTO overload, this grants the role only to users already registered and logs
        /// rather than throws on a duplicate or an unknown user.
        /// </summary>
        internal void AddSuperVisor(ATCallCenterUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }

            var l_user = GetUser(a_user.XmppAddress);
            if (l_user != null)
            {
                l_user.SetSuperVisor(true);
                if (m_superVisor.Contains(l_user.SuperVisor))
                {
                    Log.ERROR("The super visor '" + l_user.XmppAddress.Value + "' already exists!");
                    return;
                }
                m_superVisor.Add(l_user.SuperVisor);
            }
            else
            {
                Log.ERROR("Invalid");
            }
        }

        internal void RemoveSuperVisor(ATCallCenterUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }
            var l_user = GetUser(a_user.XmppAddress);
            if (l_user != null)
            {
                if (!m_superVisor.Contains(l_user.SuperVisor))
                {
                    Log.ERROR("The super visor '" + l_user.XmppAddress.Value + "' does not exists!");
                }
                else
                {
                    m_superVisor.Remove(l_user.SuperVisor);
                }

                // The flag is cleared even if the supervisor was not listed; when that leaves the
                // user with no role (Role is Unknown), the user is closed and unregistered.
                l_user.SetSuperVisor(false);
                if (l_user.Role == ATCallCCenterUserType.Unknown)
                {
                    l_user.Close();
                    RemoveUserInternal(l_user);
                }
            }
            else
            {
                Log.ERROR("Invalid");
            }
        }

        internal void AddProspectiveAgent(ATCallCenterUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }

            // Only a valid, non-empty XMPP address is accepted; a new user created below gets an
            // empty display name.
            if (!ATUri.IsUriValidAndNotEmpty(a_user.XmppAddress, ATUri.UriKind.XMPP))
            {
                throw new ArgumentException("'a_xmppAddress' is invalid or empty!");
            }

            var l_user = GetUser(a_user.XmppAddress);
            if (l_user != null)
            {
                if (!l_user.IsProspectiveAgent)
                {
                    l_user.SetProspectiveAgent(true);
                }
            }
            else
            {
                l_user = new ATCallCenterUser(a_user.XmppAddress
                    , ""
                    , this
                    , null
                    , null
                    , ATCallCenterObjectState.Online
                    , Log);
                l_user.SetProspectiveAgent(true);
                AddUser(l_user);
            }

            // This list holds the user objects themselves, so Contains compares users rather than
            // role objects.
            if (m_prospectiveAgent.Contains(l_user))
            {
                Log.ERROR("The super visor '" + l_user.XmppAddress.Value + "' already exists!");
                return;
            }
            m_prospectiveAgent.Add(l_user);
        }

        internal void RemoveProspectiveAgent(ATCallCenterUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }

            var l_user = GetUser(a_user.XmppAddress);

            if (l_user != null)
            {
                if (!m_prospectiveAgent.Contains(l_user))
                {
                    Log.ERROR("The prospective agent '" + l_user.XmppAddress.Value + "' does not exists!");
                }
                else
                {
                    m_prospectiveAgent.Remove(l_user);
                }

                // As with RemoveSuperVisor, the flag is cleared regardless, and a user with no
                // role left is unregistered and closed.
                l_user.SetProspectiveAgent(false);
                if (l_user.Role == ATCallCCenterUserType.Unknown)
                {
                    RemoveUserInternal(l_user);
                    l_user.Close();
                }
            }
            else
            {
                Log.ERROR("Invalid");
            }
        }

        /// <summary>
        /// Drops the user from every role list its flags name and from each queue it works as agent
        /// in, then unregisters and closes it; the role flags themselves are not cleared.
        /// </summary>
        internal void RemoveUser(ATCallCenterUser a_user)
        {
            if (IsReadonly)
            {
                return;
            }
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }

            var l_user = GetUser(a_user.XmppAddress);

            if (l_user != null)
            {
                if (l_user.IsProspectiveAgent)
                {
                    m_prospectiveAgent.Remove(l_user);
                }
                if (l_user.IsSuperVisor)
                {
                    m_superVisor.Remove(l_user.SuperVisor);
                }
                if (l_user.IsAgent)
                {
                    // Iterates over a copy, so the loop does not depend on whether RemoveAgent
                    // changes the agent's queue list.
                    foreach (var l_uQueue in l_user.Agent.Queues.ToArray())
                    {
                        l_uQueue.RemoveAgent(l_user.XmppAddress);
                    }
                }

                RemoveUserInternal(l_user);
                l_user.Close();
            }
            else
            {
                Log.ERROR("Invalid");
            }
        }

        /// <summary>
        /// Refreshes only queues already held: for queues A and B and a DTO listing B and C, A is
        /// removed, B is updated and C is ignored. If the DTO's Queues is null, every queue is
        /// removed.
        /// </summary>
        internal void Update(ATCallCenterContainerDTO a_container)
        {
            Name = a_container.Name;

            // A snapshot is needed because RemoveQueue changes m_queues inside the loop.
            var l_qs = m_queues.ToArray();

            for (int i = 0; i < l_qs.Length; i++)
            {
                var q = l_qs[i];

                var l_qDto = a_container.Queues?.FirstOrDefault(x => x.ID == q.ID);
                if (l_qDto == null)
                {
                    RemoveQueue(q.ID);
                    continue;
                }

                q.Update(l_qDto);
            }
        }

        #endregion

        /// <summary>
        /// The base call comes first, so IsClosed is already true if a child's Close leads back
        /// here, and the second call returns at once.
        /// </summary>
        internal override void Close()
        {
            if (IsClosed)
            {
                return;
            }

            base.Close();

            foreach (var l_user in m_user.Values)
            {
                l_user.Close();
            }

            foreach (var l_queue in Queues)
            {
                l_queue.Close();
            }
        }

        /// <summary>
        /// Same order as Close: the base state changes first, then every user and queue goes
        /// offline.
        /// </summary>
        internal override void SetOffline()
        {
            if (IsOffline)
            {
                return;
            }

            base.SetOffline();

            foreach (var l_user in m_user.Values)
            {
                l_user.SetOffline();
            }

            foreach (var l_queue in Queues)
            {
                l_queue.SetOffline();
            }
        }

        /// <summary>
        /// Returns at once if already online, so the snapshot is applied only on an
        /// offline-to-online change.
        /// </summary>
        internal void SetOnline(ATCallCenterContainerDTO a_updateData)
        {
            if (IsOnline)
            {
                return;
            }

            base.SetOnline();

            if (this.Name != a_updateData.Name)
            {
                this.Name = a_updateData.Name ?? "";
            }

            // Matched entries are removed from these lists in the loop below, so afterwards they
            // hold only addresses with no existing user, which the two creation loops then use.
            var l_prospectiveAgentDTOs = a_updateData.ProspectiveAgents ?? new List<ATCallCenterBaseUserDTO>();
            var l_superVisorDTOs = a_updateData.SuperVisors ?? new List<ATCallCenterSuperVisorDTO>();
            // A snapshot, because RemoveUser changes m_user during the loop. Example: users at a
            // and b, prospective DTOs [a, c] and supervisor DTOs [c, d]: a goes online as
            // prospective agent, b is removed, c is created as both roles and d as supervisor
            // only.
            foreach (var l_user in m_user.ToArray())
            {
                // A failure for one user is logged and the loop goes on with the next.
                try
                {
                    var l_prospectiveAgent
                        = l_prospectiveAgentDTOs.FirstOrDefault(x => x.XmppAddress == l_user.XmppAddress);

                    var l_superVisor
                        = l_superVisorDTOs.FirstOrDefault(x => x.XmppAddress == l_user.XmppAddress);

                    // A user found in neither server list is removed from the container with all
                    // its roles, closed and not brought online.
                    if (l_prospectiveAgent == null && l_superVisor == null)
                    {
                        RemoveUser(l_user);
                        continue;
                    }

                    l_user.SetOnline(l_prospectiveAgent
                        , l_superVisor);

                    if (l_prospectiveAgent != null)
                    {
                        l_prospectiveAgentDTOs.Remove(l_prospectiveAgent);
                    }
                    if (l_superVisor != null)
                    {
                        l_superVisorDTOs.Remove(l_superVisor);
                    }
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                }
            }

            foreach (var l_aDto in l_prospectiveAgentDTOs)
            {
                try
                {
                    var l_agent = new ATCallCenterUser(l_aDto.XmppAddress
                        , l_aDto.DisplayName
                        , this
                        , null
                        , null
                        , ATCallCenterObjectState.Online
                        , Log);
                    l_agent.SetProspectiveAgent(true);
                    // An address in both lists becomes one user with both roles; its supervisor
                    // DTO is removed so the next loop does not create a second user.
                    var l_super = l_superVisorDTOs.FirstOrDefault(x => x.XmppAddress == l_aDto.XmppAddress);
                    if (l_super != null)
                    {
                        l_agent.SetSuperVisor(true);
                        l_superVisorDTOs.Remove(l_super);
                    }
                    AddUser(l_agent);
                    m_prospectiveAgent.TryAdd(l_agent);
                    if (l_super != null)
                    {
                        m_superVisor.TryAdd(l_agent.SuperVisor);
                    }
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                }
            }

            foreach (var l_sDto in l_superVisorDTOs)
            {
                try
                {
                    var l_super = new ATCallCenterUser(l_sDto.XmppAddress
                        , l_sDto.DisplayName
                        , this
                        , null
                        , null
                        , ATCallCenterObjectState.Online
                        , Log);
                    l_super.SetSuperVisor(true);
                    AddUser(l_super);
                    m_superVisor.TryAdd(l_super.SuperVisor);
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                }
            }

            var l_tempQueues = m_queues.ToList();
            var l_newQueues = new List<ATCallCenterQueueDTO>();
            // As with the user lists, a null Queues list here is replaced by an empty one.
            foreach (var l_qDto in a_updateData.Queues ?? new List<ATCallCenterQueueDTO>())
            {
                // An existing queue matches only if both ID and address agree; one with the same
                // ID but a new address is removed below and added again as new.
                var l_q =
                    l_tempQueues.FirstOrDefault(x => x.ID == l_qDto.ID && x.XmppAddress == l_qDto.XmppAddress);

                if (l_q != null)
                {
                    l_q.SetOnline(l_qDto);
                    l_tempQueues.Remove(l_q);
                }
                else
                {
                    l_newQueues.Add(l_qDto);
                }
            }

            // Stale queues are removed before new ones are added, since AddQueue throws on an ID
            // still present; the example above depends on this order.
            foreach (var l_tempQueue in l_tempQueues)
            {
                RemoveQueue(l_tempQueue.ID);
            }

            foreach (var l_newQueue in l_newQueues)
            {
                AddQueue(l_newQueue);
            }
        }

        /// <summary>
        /// Raised by AddQueue after every add and by RemoveQueue only when a queue was actually
        /// removed, so Update and SetOnline raise it once per queue they change.
        /// </summary>
        internal event EventHandler OnAgentQueueConfigChanged;
        internal void RaiseOnAgentQueueConfigChanged()
        {
            ATCSServices.SaveInvoke(OnAgentQueueConfigChanged, this, EventArgs.Empty);
        }
    }
}

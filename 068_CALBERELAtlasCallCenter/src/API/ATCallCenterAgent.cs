/*
 * Holds one call-center agent's observable state: capabilities, maximum capabilities, simple
 * state, availability contact, the call being handled and the queues the agent belongs to. Queue
 * membership lives in two private collections, m_queues and m_queueAgents, which every internal
 * mutator changes together and then reports through User.Container.Service.UpdateSelfQueues. The
 * public ChangeState and ChangeContact only send a request to the service and change no local
 * value. New values come back through Update, and through SetOnline, which loads a DTO once per
 * online period. SetOffline closes and detaches the current call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public class ATCallCenterAgent : ATCallCenterObservableBase
    {
        /// <summary>
        /// Allowed caps
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATCallCenterAgentCaps Caps
        {
            // Reads Unknown until a value is stored; the setter is internal, so outside this
            // assembly the value comes only from the constructor, SetOnline or other internal
            // code.
            get { return this.AutoGet(ATCallCenterAgentCaps.Unknown); }
            internal set { this.AutoSet(value); }
        }
        /// <summary>
        /// User max caps
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATCallCenterAgentCaps MaxCaps
        {
            // Update refreshes this value, while Caps is refreshed only by SetOnline, so the two
            // can differ for a while.
            get { return this.AutoGet(ATCallCenterAgentCaps.Unknown); }
            internal set { this.AutoSet(value); }
        }



        /// <summary>
        /// agent state
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATCallCenterAgentSimpleState State
        {
            get { return this.AutoGet(ATCallCenterAgentSimpleState.Unknown); }
            internal set { this.AutoSet(value); }
        }

        /// <summary>
        /// contact of the agent
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string Availability
        {
            get { return this.AutoGet<string>(); }
            internal set { this.AutoSet(value); }
        }

        /// <summary>
        /// current processed call, if any
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATCallCenterCall Call
        {
            get { return this.AutoGet<ATCallCenterCall>(); }
            internal set { this.AutoSet(value); }
        }


        /// <summary>
        /// The user and a non-empty membership list are required, and ArgumentNullException or
        /// ArgumentException is thrown before any state is set. Each membership's Queue is copied
        /// into m_queues in list order, so at construction the two collections line up entry by
        /// entry.
        /// </summary>
        internal ATCallCenterAgent(ATCallCenterUser a_user, List<ATCallCenterQueueAgent> a_queueAgents, ATCallCenterAgentCaps a_caps, ATCallCenterAgentCaps a_maxCaps, ATCallCenterAgentSimpleState a_state, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, string a_contact = "", ATCallCenterCall a_call = null, IATLog a_log = null)
            : base(a_objectState, a_log)
        {
            if (a_user == null)
                throw new ArgumentNullException("'a_user' may not be null!");
            if (a_queueAgents == null)
                throw new ArgumentNullException("'a_queueAgents' may not be null!");
            if (a_queueAgents.Count == 0)
                throw new ArgumentException("'a_queueAgents' may not be empty!");

            this.User = a_user;

            foreach (ATCallCenterQueueAgent item in a_queueAgents)
                this.m_queues.Add(item.Queue);

            // Outside code gets a read-only view over m_queues, so queues change only through the
            // internal methods below.
            this.Queues = new ATReadOnlyObservableCollection<ATCallCenterQueue>(this.m_queues, true, null, this);

            this.m_queueAgents.AddRange(a_queueAgents);
            this.QueueAgents = new ATReadOnlyObservableCollection<ATCallCenterQueueAgent>(this.m_queueAgents, true, null, this);

            this.MaxCaps = a_maxCaps;
            this.Caps = a_caps;
            this.State = a_state;
            this.Call = a_call;
            this.Availability = a_contact;
        }

        internal void AddQueueAgent(ATCallCenterQueueAgent a_queueAgent)
        {
            if (a_queueAgent == null)
                throw new ArgumentNullException("a_queueAgent");
            // Memberships are matched by Queue.ID, not by reference, so a second membership for a
            // queue with the same ID is rejected with ApplicationException naming that queue, and
            // nothing is added.
            if (m_queueAgents.FirstOrDefault(x => x.Queue.ID == a_queueAgent.Queue.ID) != null)
                throw new ApplicationException("Queue '" + a_queueAgent.Queue.Name + "' exists!");

            this.m_queues.Add(a_queueAgent.Queue);
            this.m_queueAgents.Add(a_queueAgent);
            // The service is told after both collections are changed, so it sees the new
            // membership in Queues and QueueAgents.
            this.User.Container.Service.UpdateSelfQueues();
        }

        /// <summary>
        /// Changes the level of the membership whose queue ID and XMPP address value both match.
        /// a_queue is dereferenced directly for its ID, and only a_xmppAddress is checked for null.
        /// </summary>
        internal void UpdateQueueAgent(ATCallCenterQueue a_queue, ATUri a_xmppAddress, int a_level)
        {
            if (a_xmppAddress == null)
                throw new ArgumentNullException("a_xmppAddress");
            // The queue must already be a membership, or ApplicationException is thrown. If no
            // entry also matches the address, no level changes, but the service is still told.
            if (m_queueAgents.FirstOrDefault(x => x.Queue.ID == a_queue.ID) == null)
                throw new ApplicationException("Queue '" + a_queue.Name + "' does not exist!");

            foreach (ATCallCenterQueueAgent item in this.m_queueAgents)
            {
                if (item.XmppAddress.Value == a_xmppAddress.Value && item.Queue.ID == a_queue.ID)
                {
                    item.Level = a_level;
                    // Stops at the first matching entry, so at most one level is set per call.
                    break;
                }
            }

            this.User.Container.Service.UpdateSelfQueues();
        }

        internal void RemoveQueue(ATCallCenterQueue a_queue)
        {
            if (a_queue == null)
                throw new ArgumentNullException("a_queue");

            // m_queues drops the queue through the collection's own equality, while RemoveAll
            // compares with ==, removing every membership that points at this queue.
            this.m_queues.Remove(a_queue);
            this.m_queueAgents.RemoveAll(x => x.Queue == a_queue);
            this.User.Container.Service.UpdateSelfQueues();
        }

        internal void RemoveQueueAgent(ATCallCenterQueueAgent a_queueAgent)
        {
            if (a_queueAgent == null)
                throw new ArgumentNullException("a_queueAgent");

            // The membership's queue leaves m_queues along with the membership itself.
            this.m_queues.Remove(a_queueAgent.Queue);
            this.m_queueAgents.Remove(a_queueAgent);
            this.User.Container.Service.UpdateSelfQueues();
        }

        public Task ChangeState(ATCallCenterAgentSimpleState a_state)
        {
            try
            {
                // The message is passed as a lambda, so building the string is left to the logger.
                this.Log.TRACE(() => String.Format("State:{0}", a_state));
                // The service task is returned without awaiting, so this catch sees only
                // exceptions thrown while starting the request; a failure of the returned task
                // reaches the caller through the task. State itself is not set here.
                return this.User.Container.Service.AgentChangeStateAsync(this.User.Container.ID, a_state);
            }
            catch (Exception e)
            {
                this.Log.ERROR(e);
                throw;
            }
        }

        public Task ChangeContact(string a_contact)
        {
            // The argument check comes first, so an empty contact fails with ArgumentException
            // even when the capability is missing.
            if (String.IsNullOrEmpty(a_contact))
                throw new ArgumentException("'a_contact' may not be null or emtpy!");
            // Checks the current Caps, not MaxCaps. For example, if Caps lacks the CanSetContact
            // bit, the AND gives 0 and the request is never sent.
            if ((this.Caps & ATCallCenterAgentCaps.CanSetContact) == 0)
                throw new ApplicationException("Action invalid!");

            try
            {
                this.Log.TRACE(() => "Contact:" + a_contact);
                return this.User.Container.Service.AgentChangeContactAsync(this.User.Container.ID, a_contact);
            }
            catch (Exception e)
            {
                this.Log.ERROR(e);
                throw;
            }
        }

        public static readonly ATPropertyInfo CapsProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.Caps, true, false);
        public static readonly ATPropertyInfo MaxCapsProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.MaxCaps, true, false);
        public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.State, true, false);
        public static readonly ATPropertyInfo AvailabilityProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.Availability, true, false);
        public static readonly ATPropertyInfo CallProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.Call, true, false);
        public static readonly ATPropertyInfo QueuesProperty = ATPropertyInfo.Create<ATCallCenterAgent>(cc => cc.Queues, false, false);
        /// <summary>
        /// Kept in step with m_queueAgents: each method that changes one also changes the other.
        /// </summary>
        private readonly ATObservableCollection<ATCallCenterQueue> m_queues = new ATObservableCollection<ATCallCenterQueue>(true);
        private readonly ATObservableCollection<ATCallCenterQueueAgent> m_queueAgents = new ATObservableCollection<ATCallCenterQueueAgent>(true);

        public ATCallCenterUser User { get; private set; }
        public ATReadOnlyObservableCollection<ATCallCenterQueue> Queues { get; private set; }
        public ATReadOnlyObservableCollection<ATCallCenterQueueAgent> QueueAgents { get; private set; }

        public bool IsQueueAgent(Guid a_queueID)
        {
            // An empty ID returns false at once, without searching.
            if (Guid.Empty.Equals(a_queueID))
                return false;

            // Searches the current queues by ID.
            return this.Queues.FirstOrDefault(x => x.ID == a_queueID) != null;
        }

        /// <summary>
        /// Copies only State and MaxCapabilities; Caps, Availability and Call stay as SetOnline
        /// left them.
        /// </summary>
        internal void Update(ATCallCenterAgentDTO a_agent)
        {
            this.State = a_agent.State;
            this.MaxCaps = a_agent.MaxCapabilities;
        }

        internal override void Close()
        {
            if (this.IsClosed)
                return;
            base.Close();
        }

        /// <summary>
        /// Does nothing when already offline, so the call is closed at most once per offline
        /// change.
        /// </summary>
        internal override void SetOffline()
        {
            if (this.IsOffline)
                return;
            base.SetOffline();

            // Closes the call and clears the link in both directions, so neither object still
            // refers to the other.
            if (this.Call != null)
            {
                this.Call.Close();
                this.Call.Agent = null;
                this.Call = null;
            }
        }

        /// <summary>
        /// Ignores the DTO when already online, so data is loaded only on the change to online.
        /// </summary>
        internal void SetOnline(ATCallCenterAgentDTO a_updateData, ATCallCenterQueue a_queue)
        {
            if (this.IsOnline)
                return;
            base.SetOnline();

            // The new call is tied to the queue passed in. If the DTO has no call, any existing
            // Call is kept as it is.
            if (a_updateData.Call != null)
                this.Call = new ATCallCenterCall(a_updateData.Call, a_queue);

            this.Caps = a_updateData.Capabilities;
            this.Availability = a_updateData.Contact;
            this.State = a_updateData.State;
        }

        public override string ToString()
        {
            // Uses the user's XMPP address value, so two agents of one user print the same.
            return this.User.XmppAddress.Value;
        }
    }
}

/*
 * Holds the live state of one call-center queue: its settings, KPI thresholds and schedule, the
 * agents assigned to it, the calls still waiting, and the calls already bridged to an agent. The
 * internal constructor fills everything from a queue DTO. Later changes arrive through the
 * Update…, AddOrUpdateCaller, AddAgent/RemoveAgent and SetOnline/SetOffline methods. These change
 * three private observable collections that are exposed only through read-only wrappers. Most
 * mutators return early on IsReadonly and call VerifyObject first. Counts and critical flags are
 * recomputed by UpdateCallerCount and UpdateAgentAvailability, and changes to the agent set are
 * reported to the owning container through RaiseOnAgentQueueConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
	/// <summary>
	/// An agent object can belong to several queues at once: this queue adds or removes its own
	/// queue-agent entry on the shared agent, and closes the agent only when no queue is left.
	/// </summary>
	public class ATCallCenterQueue : ATCallCenterBaseUser, IATExtensibleObject<ATCallCenterQueue>, IExtensibleObject<ATCallCenterQueue>
	{
		#region ATCallCenterQueue+Properties

		public Guid ID
		{
			get; private set;
		}

		[ATSupportPropertyChanged]
		public ATCallCenterQueueStrategy Strategy
		{
			get
			{
				return AutoGet(default(ATCallCenterQueueStrategy), nameof(Strategy));
			}
			private set
			{
				// oldValue is read before AutoSet so that a switch from an unordered to an ordered
				// strategy can be detected. The setter uses Container, so Container must be
				// assigned before Strategy is first set, as both constructors do.
				var oldValue = Strategy;
				if(AutoSet(value, nameof(Strategy)))
				{
					var changed = false;
					// Automatic adding of agents is supported exactly when the strategy ignores
					// agent order, so this flag always mirrors the inverse of IsAgentOrderUsed.
					var automaticallyAddAgents = !value.IsAgentOrderUsed();
					if(automaticallyAddAgents != IsAutomaticAddAgentBehaviorSupported)
					{
						IsAutomaticAddAgentBehaviorSupported = automaticallyAddAgents;
						changed = true;
					}
					// Entering an ordered strategy re-sorts the existing agents with Comparer; the
					// container event fires only if the flag or the order actually changed.
					if(!oldValue.IsAgentOrderUsed() && value.IsAgentOrderUsed())
					{
						IsAutomaticAddAgentBehaviorSupported = !value.IsAgentOrderUsed();
						if(m_agents.Sort(Comparer))
						{
							changed = true;
						}
					}
					if(changed)
					{
						Container.RaiseOnAgentQueueConfigChanged();
					}
				}
			}
		}


		[ATSupportPropertyChanged]
		public ATCallCenterQueueCaps MaxCaps
		{
			get { return AutoGet(default(ATCallCenterQueueCaps), nameof(MaxCaps)); }
			internal set { AutoSet(value, nameof(MaxCaps)); }
		}

		[ATSupportPropertyChanged]
		public ATCallCenterQueueCaps Caps
		{
			get { return AutoGet(default(ATCallCenterQueueCaps), nameof(Caps)); }
			internal set { AutoSet(value, nameof(Caps)); }
		}

		[ATSupportPropertyChanged]
		public ATCallCenterQueueState State
		{
			get { return AutoGet(ATCallCenterQueueState.Unknown, nameof(State)); }
			private set { AutoSet(value, nameof(State)); }
		}


		[ATSupportPropertyChanged]
		public string Name
		{
			get { return AutoGet<string>(default(string), nameof(Name)); }
			private set { AutoSet(value, nameof(Name)); }
		}
		

		[ATSupportPropertyChanged]
		public bool IsAutomaticAddAgentBehaviorEnabled
		{
			get { return AutoGet(false, nameof(IsAutomaticAddAgentBehaviorEnabled)); }
			private set { AutoSet(value, nameof(IsAutomaticAddAgentBehaviorEnabled)); }
		}


		[ATSupportPropertyChanged]
		public bool IsAutomaticAddAgentBehaviorSupported
		{
			// The initial value is derived from the default strategy, so the flag is consistent
			// even before Strategy is ever set.
			get { return AutoGet(!default(ATCallCenterQueueStrategy).IsAgentOrderUsed(), nameof(IsAutomaticAddAgentBehaviorSupported)); }
			private set { AutoSet(value, nameof(IsAutomaticAddAgentBehaviorSupported)); }
		}

		public ATCallCenterContainer Container { get; private set; }


		[ATSupportPropertyChanged]
		public int CallCount
		{
			get { return AutoGet(0, nameof(CallCount)); }
			private set { AutoSet(value, nameof(CallCount)); }
		}

		[ATSupportPropertyChanged]
		public bool IsCriticalCallCount
		{
			get { return AutoGet(false, nameof(IsCriticalCallCount)); }
			private set { AutoSet(value, nameof(IsCriticalCallCount)); }
		}


		[ATSupportPropertyChanged]
		public int AnsweredCallCount
		{
			get { return AutoGet(0, nameof(AnsweredCallCount)); }
			private set { AutoSet(value, nameof(AnsweredCallCount)); }
		}


		[ATSupportPropertyChanged]
		public ATCallCenterCall LongestWaitingCall
		{
			get { return AutoGet<ATCallCenterCall>(default(ATCallCenterCall), nameof(LongestWaitingCall)); }
			private set { AutoSet(value, nameof(LongestWaitingCall)); }
		}

		[ATSupportPropertyChanged]
		public TimeSpan WaitingTime
		{
			get { return AutoGet(default(TimeSpan), nameof(WaitingTime)); }
			private set { AutoSet(value, nameof(WaitingTime)); }
		}

		[ATSupportPropertyChanged]
		public bool IsWaitingTimeCritical
		{
			get { return AutoGet(false, nameof(IsWaitingTimeCritical)); }
			private set { AutoSet(value, nameof(IsWaitingTimeCritical)); }
		}


		[ATSupportPropertyChanged]
		public int AgentsInAQueueCallCount 
		{ 
			get { return AutoGet(0, nameof(AgentsInAQueueCallCount)); }
			private set { AutoSet(value, nameof(AgentsInAQueueCallCount)); }
		}


		[ATSupportPropertyChanged]
		public int AvailableAgentCount
		{
			get { return AutoGet(0, nameof(AvailableAgentCount)); }
			private set { AutoSet(value, nameof(AvailableAgentCount)); }
		}

		[ATSupportPropertyChanged]
		public bool IsAgentAvailabilityCritical
		{
			get { return AutoGet(false, nameof(IsAgentAvailabilityCritical)); }
			private set { AutoSet(value, nameof(IsAgentAvailabilityCritical)); }
		}

		[ATSupportPropertyChanged]
		public IATScheduledWeekReadonly ScheduledWeek
		{
			get { return AutoGet<IATScheduledWeekReadonly>(default(IATScheduledWeekReadonly), nameof(ScheduledWeek)); }
			private set { AutoSet(value, nameof(ScheduledWeek)); }
		}

		[ATSupportPropertyChanged]
		public uint KPICriticalAvailableAgentThreshold
		{
			get { return AutoGet(0u, nameof(KPICriticalAvailableAgentThreshold)); }
			private set { AutoSet(value, nameof(KPICriticalAvailableAgentThreshold)); }
		}

		[ATSupportPropertyChanged]
		public uint KPICriticalCallerThreshold
		{
			get { return AutoGet(0u, nameof(KPICriticalCallerThreshold)); }
			private set { AutoSet(value, nameof(KPICriticalCallerThreshold)); }
		}

		[ATSupportPropertyChanged]
		public TimeSpan KPICriticalWaitingTimeThreshold
		{
			get { return AutoGet(default(TimeSpan), nameof(KPICriticalWaitingTimeThreshold)); }
			private set { AutoSet(value, nameof(KPICriticalWaitingTimeThreshold)); }
		}

		[ATSupportPropertyChanged]
		public List<ATCallCenterQueueCallingData> CallingData
		{
			get { return AutoGet<List<ATCallCenterQueueCallingData>>(default(List<ATCallCenterQueueCallingData>), nameof(CallingData)); }
			private set { AutoSet(value, nameof(CallingData)); }
		}

		public ATReadOnlyObservableCollection<ATCallCenterAgent> Agents
		{
			get;
			private set;
		}

		/// <summary>
		/// Backing list for Agents; while the strategy uses agent order it is kept sorted by
		/// Comparer, otherwise agents are appended in arrival order.
		/// </summary>
		private readonly ATObservableCollection<ATCallCenterAgent> m_agents = new ATObservableCollection<ATCallCenterAgent>(true);


		public ATReadOnlyObservableCollection<ATCallCenterCall> Calls
		{
			get;
			private set;
		}
		/// <summary>
		/// Calls still waiting in the queue; UpdateCallerCount copies its size into CallCount.
		/// </summary>
		private readonly ATObservableCollection<ATCallCenterCall> m_calls = new ATObservableCollection<ATCallCenterCall>(true);


		public ATReadOnlyObservableCollection<ATCallCenterCall> ConnectedCalls
		{
			get;
			private set;
		}
		/// <summary>
		/// Calls bridged to an agent; its size becomes AnsweredCallCount. A call moves here from
		/// m_calls on AgentBridgeStart.
		/// </summary>
		private readonly ATObservableCollection<ATCallCenterCall> m_connectedCalls = new ATObservableCollection<ATCallCenterCall>(true);

		#endregion

		#region ATCallCenterQueue+Constructor

		/// <summary>
		/// Builds the queue from a full DTO. Agents that cannot be added are logged and skipped, so
		/// a single bad agent entry does not abort construction.
		/// </summary>
		internal ATCallCenterQueue(ATCallCenterQueueDTO a_queue, ATCallCenterContainer a_container, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log = null)
			: base(a_queue.XmppAddress, string.Empty, a_objectState, a_log, false)
		{
			// Checked first because the Strategy setter and AddAgent both use Container later in
			// this constructor.
			Container = a_container ?? throw new ArgumentNullException("a_container");

			if(a_queue.ID == Guid.Empty)
			{
				throw new ApplicationException("'a_id' may not be empty!");
			}

			ID = a_queue.ID;

			MaxCaps = a_queue.MaxCapabilities;
			// Current capabilities start equal to the maximum capabilities.
			Caps = a_queue.MaxCapabilities;

			// With no calling data in the DTO, CallingData stays null here, whereas Update and
			// SetOnline always assign a list.
			if(a_queue.CallingNumberData != null)
			{
				var callingData = new List<ATCallCenterQueueCallingData>();
				foreach(var number in a_queue.CallingNumberData)
				{
					callingData.Add(new ATCallCenterQueueCallingData(number.Item1, number.Item2));
				}

				CallingData = callingData;
			}

			KPICriticalAvailableAgentThreshold = a_queue.CriticalAvailableAgentThreshold;
			KPICriticalCallerThreshold = a_queue.CriticalCallerCountThreshold;
			KPICriticalWaitingTimeThreshold = a_queue.CriticalCallerWaitingTimeThreshold;
			IsAutomaticAddAgentBehaviorEnabled = a_queue.AddAgentsAutomatically;
			State = a_queue.State;

			var week = ATScheduledWeekReadonlyFactory.CreateReadonly(a_queue.ScheduledWeekReadonly);

			ScheduledWeek = week.ConvertToTimeZoneInfo(TimeZoneInfo.Local);

			// m_agents is still empty at this point, so the setter's re-sort has nothing to
			// reorder; agents added below are placed by AddAgent itself.
			Strategy = a_queue.Strategy;

			Name = a_queue.DisplayName;

			if(a_queue.Caller != null)
			{
				foreach(var call in a_queue.Caller)
				{
					// Only waiting callers go into m_calls; connected calls are taken from the
					// agents' Call entries further down.
					if(!call.Connected)
					{
						m_calls.Add(new ATCallCenterCall(call, this, ATCallCenterObjectState.Online));
					}
				}
			}

			if(a_queue.Agents != null)
			{
				if(a_queue.Strategy.IsAgentOrderUsed())
				{
					// The order is taken from the DTO's agent sequence and stored before any agent
					// is added, so it is already in place when AddAgent inserts with Comparer.
					AgentsOrder = a_queue.Agents.Select(a => a.XmppAddress).ToArray();
				}
				foreach(var agent in a_queue.Agents)
				{
					try
					{
						AddAgent(agent);

						if(agent.Call != null)
						{
							// The agent's active call is recorded as a connected call of this
							// queue, in addition to whatever AddAgent does with it.
							m_connectedCalls.Add(new ATCallCenterCall(agent.Call, this, ATCallCenterObjectState.Online));
						}
					}
					catch(Exception ex)
					{
						Log.ERROR(ex);
					}
				}
			}

			// Counts and critical flags are computed once all collections are filled; the KPI
			// thresholds were set earlier so the comparisons use them.
			UpdateCallerCount();
			UpdateAgentAvailability();
			// The read-only wrappers are created last, so Agents, Calls and ConnectedCalls are
			// null until construction finishes.
			Agents = new ATReadOnlyObservableCollection<ATCallCenterAgent>(m_agents, true, null, this);
			Calls = new ATReadOnlyObservableCollection<ATCallCenterCall>(m_calls, true, null, this);
			ConnectedCalls = new ATReadOnlyObservableCollection<ATCallCenterCall>(m_connectedCalls, true, null, this);
		}

		/// <summary>
		/// Minimal queue with a RoundRobin strategy and no agents, calls, thresholds or calling
		/// data.
		/// </summary>
		private ATCallCenterQueue(ATUri a_xmppAddress, Guid a_id, string a_name, ATCallCenterContainer a_container, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown)
			: base(a_xmppAddress, null, a_objectState, null, true)
		{
			Container = a_container ?? throw new ArgumentNullException("a_container");

			if(a_id == Guid.Empty)
			{
				throw new ArgumentNullException("a_id");
			}

			ID = a_id;
			Strategy = ATCallCenterQueueStrategy.RoundRobin;
			Name = a_name;
			Agents = new ATReadOnlyObservableCollection<ATCallCenterAgent>(m_agents, true, null, this);
			Calls = new ATReadOnlyObservableCollection<ATCallCenterCall>(m_calls, true, null, this);
			ConnectedCalls = new ATReadOnlyObservableCollection<ATCallCenterCall>(m_connectedCalls, true, null, this);
		}

		public static ATCallCenterQueue CreateTemporary(ATUri a_xmppAddress, Guid a_id, string a_name, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown)
		{
			// Temporary queues are attached to the shared DefaultReadOnly container rather than a
			// live one.
			return new ATCallCenterQueue(a_xmppAddress, a_id, a_name, ATCallCenterContainer.DefaultReadOnly);
		}

		#endregion

		#region ATCallCenterQueue+Functions

		/// <summary>
		/// Adds a new call to the waiting or connected list according to its Connected flag. It
		/// does not look for an existing ID and does not refresh CallCount or AnsweredCallCount.
		/// </summary>
		internal void AddOrUpdateCaller(ATCallCenterCallDTO a_call)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			if(a_call.Connected)
			{
				m_connectedCalls.Add(new ATCallCenterCall(a_call, this, ATCallCenterObjectState.Online));
			}
			else
			{
				m_calls.Add(new ATCallCenterCall(a_call, this, ATCallCenterObjectState.Online));
			}
		}

		/// <summary>
		/// Only the waiting list is searched by ID, so an ID that belongs to a connected call is
		/// added again as a new waiting call.
		/// </summary>
		internal void AddOrUpdateCaller(string a_id, string a_memberName, string a_memberNumber, DateTime a_joindedTime, DateTime a_leavingTime)
		{
			if(IsReadonly)
			{
				return;
			}
			VerifyObject();

			var currentCall = m_calls.FirstOrDefault(x => x.ID == a_id);

			if(currentCall == null)
			{
				m_calls.Add(
					new ATCallCenterCall(
						a_id,
						this,
						a_memberName,
						a_memberNumber,
						a_joindedTime,
						a_leavingTime,
						false,
						ATCallCenterObjectState.Online));

				// The count is refreshed only on insert; the update branch leaves the count alone
				// because the call stays in m_calls.
				Log.TRACE(() => "Add caller " + a_memberName);
				UpdateCallerCount();
			}
			else
			{
				Log.TRACE(() => "Update caller " + a_memberName);
				UpdateCaller(a_id, a_memberName, a_memberNumber, a_leavingTime);
			}
		}

		/// <summary>
		/// Overwrites a call's name, number and leaving time. A given a_call is used directly,
		/// which also allows changing a connected call that the m_calls lookup would not find.
		/// </summary>
		internal void UpdateCaller(string a_id, string a_memberName, string a_memberNumber, DateTime a_leavingTime, ATCallCenterCall a_call = null)
		{
			if(IsReadonly)
			{
				return;
			}
			
			VerifyObject();

			var call = null as ATCallCenterCall;

			call = a_call ?? m_calls.FirstOrDefault(x => x.ID == a_id);

			if(call == null)
			{
				Log.WARNING(() => "Call could not be found!");
				return;
			}

			call.Name = a_memberName;
			call.Number = a_memberNumber;
			call.LeavingTime = a_leavingTime;

			// DateTime.MinValue means the caller has not left; any other value closes the call,
			// but the call is not removed from m_calls here.
			if(call.LeavingTime != DateTime.MinValue)
			{
				call.Close();
			}
		}

		/// <summary>
		/// Removes a call by ID, looking first in the waiting list and then in the connected list.
		/// The counts are refreshed even when nothing was found.
		/// </summary>
		internal void RemoveCaller(string a_callerId)
		{
			VerifyObject();

			// A null or empty ID clears every waiting call; connected calls are kept.
			if(string.IsNullOrEmpty(a_callerId))
			{
				m_calls.Clear();
				UpdateCallerCount();
				return;
			}

			var call = null as ATCallCenterCall;

			if((call = m_calls.FirstOrDefault(x => x.ID == a_callerId)) != null)
			{
				Log.TRACE(()=> "Remove caller " + call.Name);
				m_calls.Remove(call);
			}
			else if((call = m_connectedCalls.FirstOrDefault(x => x.ID == a_callerId)) != null)
			{
				Log.TRACE(() => "Remove caller " + call.Name);
				m_connectedCalls.Remove(call);
			}
			else
			{
				Log.WARNING(() => "No caller found!");
			}

			UpdateCallerCount();
		}

		/// <summary>
		/// XMPP addresses in queue order; null when no order applies. It is consulted only while
		/// the strategy uses agent order.
		/// </summary>
		internal ATUri[] AgentsOrder { get; private set; }

		/// <summary>
		/// Returns the 1-based position of an address, or null if either argument is null or the
		/// address is missing. Example: order [a, b, c] and address b gives index 1, returned as 2.
		/// </summary>
		internal static int? AgentPosition(ATUri[] a_agentsOrder, ATUri a_xmppAddress)
		{
			if(a_agentsOrder == null || a_xmppAddress == null)
			{
				return null;
			}
			var index = Array.IndexOf(a_agentsOrder, a_xmppAddress);
			if(index < 0)
			{
				return null;
			}

			return index+1;
		}

		internal int? AgentPosition(ATUri a_xmppAddress)
		{
			// Position is meaningless for strategies without agent order, so null is returned
			// regardless of AgentsOrder.
			if(!Strategy.IsAgentOrderUsed())
			{
				return null;
			}

			return AgentPosition(AgentsOrder, a_xmppAddress);
		}

		/// <summary>
		/// Created on first access and then reused, so every sort and sorted insert uses the same
		/// comparer bound to this queue.
		/// </summary>
		public ATCallCenterAgentComparer Comparer
		{
			get
			{
				if(m_comparer == null)
				{
					m_comparer = new ATCallCenterAgentComparer(this);
				}
				return m_comparer;
			}
		}
		private ATCallCenterAgentComparer m_comparer = null;

		public ATCallCenterUserComparer UserComparer
		{
			get
			{
				if(m_userComparer == null)
				{
					m_userComparer = new ATCallCenterUserComparer(this);
				}
				return m_userComparer;
			}
		}
		private ATCallCenterUserComparer m_userComparer = null;

		/// <summary>
		/// Attaches an agent to this queue. Duplicates are ignored, while an unknown user or one
		/// that is not a prospective agent throws ApplicationException.
		/// </summary>
		internal void AddAgent(ATCallCenterAgentDTO a_agent)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			if(a_agent == null)
			{
				throw new ArgumentNullException("a_agent");
			}

			//check if the agent already exists
			if(m_agents.FirstOrDefault(x => x.User.XmppAddress.Equals(a_agent.XmppAddress)) != null)
			{
				Log.TRACE(() => string.Format("'The agent '{0}' already exists!", a_agent.XmppAddress));
				return;
			}


			// The user must already exist in the container; the queue never creates users.
			ATCallCenterUser user = null;
			if((user = Container.GetUser(a_agent.XmppAddress)) == null)
			{
				throw new ApplicationException(string.Format("{0}; no user found!", a_agent.XmppAddress));
			}
			if(!user.IsProspectiveAgent)
			{
				throw new ApplicationException(string.Format("{0} is not a ProspectiveAgent!", a_agent.XmppAddress));
			}

			//find the level
			var data = a_agent.QueueAgents?.FirstOrDefault(x => x.Item1 == ID);
			// The level comes from the DTO's QueueAgents entry whose Item1 matches this queue's
			// ID, and is 0 when there is no entry.
			if(user.IsAgent)
			{
				var agent = user.Agent;
				// The user is already an agent of another queue, so only a new queue-agent entry
				// for this queue is added to the existing agent.
				var queueAgent = new ATCallCenterQueueAgent(XmppAddress, string.Empty, ATCallCenterObjectState.Unknown, null, false)
				{
					Queue = this,
					Level = data?.Item2 ?? default(int)
				};
				agent.AddQueueAgent(queueAgent);
			}
			else
			{
				// First queue for this user: a new agent is created carrying this queue's entry,
				// the DTO's capabilities, state and contact, and its active call if there is one.
				var call = null as ATCallCenterCall;
				if(a_agent.Call != null)
				{
					call = new ATCallCenterCall(a_agent.Call, this, ATCallCenterObjectState.Online);
				}
				user.SetAgent(new ATCallCenterAgent(user,
					new List<ATCallCenterQueueAgent>(){new ATCallCenterQueueAgent(XmppAddress, string.Empty, ATCallCenterObjectState.Unknown, null, false)
					{
						Queue = this,
						Level = data?.Item2 ?? default(int)
					}},
					a_agent.Capabilities, a_agent.MaxCapabilities, a_agent.State, ATCallCenterObjectState.Online,
					a_agent.Contact, call));
			}
			// Sorted insert keeps m_agents ordered under ordered strategies; otherwise the agent
			// is appended.
			if(Strategy.IsAgentOrderUsed())
			{
				m_agents.TryAddSorted(user.Agent, Comparer);
			}
			else
			{
				m_agents.TryAdd(user.Agent);
			}

			Container.RaiseOnAgentQueueConfigChanged();
		}

		/// <summary>
		/// Replaces the stored agent order. A null argument leaves everything unchanged, while an
		/// empty array clears the order.
		/// </summary>
		internal void UpdateAgentsOrder(ATUri[] a_order = null)
		{
			if(IsReadonly)
			{
				return;
			}

			if(a_order == null)
			{
				return;
			}
			else if(a_order.Length == 0)
			{
				// An empty order is stored as null, which AgentPosition treats as "no position".
				a_order = null;
			}

			VerifyObject();

			AgentsOrder = a_order;

			if(Strategy.IsAgentOrderUsed())
			{
				// The container is notified only if the sort actually moved an agent.
				if(m_agents.Sort(Comparer))
				{
					Container.RaiseOnAgentQueueConfigChanged();
				}
			}
		}

		/// <summary>
		/// Changes the level of an agent already in this queue; an unknown agent is only traced.
		/// After the change the list is re-sorted under ordered strategies and the container is
		/// always notified.
		/// </summary>
		internal void UpdateAgent(ATCallCenterQueueAgentChangedDTO a_agent)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			if(a_agent == null)
			{
				throw new ArgumentNullException("a_agent");
			}

			//check if the agent already exists
			if(m_agents.FirstOrDefault(x => x.User.XmppAddress.Equals(a_agent.XmppAddress)) == null)
			{
				Log.TRACE(() => string.Format("'The agent '{0}' does not exist!", a_agent.XmppAddress));
				return;
			}


			ATCallCenterUser user = null;
			if((user = Container.GetUser(a_agent.XmppAddress)) == null)
			{
				throw new ApplicationException(string.Format("{0}; no user found!", a_agent.XmppAddress));
			}
			if(!user.IsProspectiveAgent)
			{
				throw new ApplicationException(string.Format("{0} is not a ProspectiveAgent!", a_agent.XmppAddress));
			}
			if(user.IsAgent)
			{
				var agent = user.Agent;
				agent.UpdateQueueAgent(this, XmppAddress, a_agent.Level);
			}

			if(Strategy.IsAgentOrderUsed())
			{
				m_agents.Sort(Comparer);
			}

			Container.RaiseOnAgentQueueConfigChanged();
		}

		/// <summary>
		/// Detaches an agent from this queue and throws ApplicationException if it is not a member.
		/// </summary>
		internal void RemoveAgent(ATUri a_xmppAddress)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			//find agent
			var agent = m_agents.FirstOrDefault(x => x.User.XmppAddress == a_xmppAddress);
			if(agent == null)
			{
				throw new ApplicationException("No agent '" + a_xmppAddress.Value + "' found!");
			}

			m_agents.Remove(agent);
			agent.RemoveQueue(this);

			// Once the agent belongs to no queue, it is closed and unlinked from its user. The
			// user is captured before Close so that the unlink still reaches it.
			if(agent.Queues.Count == 0)
			{
				var user = agent.User;
				agent.Close();
				user.SetAgent(null);
			}

			Container.RaiseOnAgentQueueConfigChanged();
		}

		internal void UpdateName(string a_name)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();
			Name = a_name ?? string.Empty;
		}

		/// <summary>
		/// Agents in the Available or Receiving state both count as available; agents in a queue
		/// call are counted separately.
		/// </summary>
		internal void UpdateAgentAvailability()
		{
			AvailableAgentCount = m_agents.Count(a_x => a_x.State == ATCallCenterAgentSimpleState.Available || a_x.State == ATCallCenterAgentSimpleState.Receiving);
			AgentsInAQueueCallCount = m_agents.Count(a_x => a_x.State == ATCallCenterAgentSimpleState.InAQueueCall);

			UpdateIsAgentAvailabilityCritical();
		}

		private void UpdateIsAgentAvailabilityCritical()
		{
			// Critical when fewer agents are available than the threshold. Example: threshold 2
			// and one available agent gives 1 < 2, so critical. A threshold of 0 can never be
			// reached because the count is unsigned.
			IsAgentAvailabilityCritical = (uint)m_agents.Count(a_x => a_x.State == ATCallCenterAgentSimpleState.Available || a_x.State == ATCallCenterAgentSimpleState.Receiving) < KPICriticalAvailableAgentThreshold;
		}

		/// <summary>
		/// Applies an agent event for a call; an unknown agent is logged as an error and the event
		/// is dropped. Event types that are not handled below are ignored.
		/// </summary>
		internal void UpdateAgent(ATUri a_xmppAddress, string a_callID, ATCallCenterQueueEventType a_type)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			//find agent
			var agent = m_agents.FirstOrDefault(x => x.User.XmppAddress == a_xmppAddress);
			if(agent == null)
			{
				Log.ERROR("'" + a_xmppAddress.Value + "' no agent found!");
				return;
			}

			// The call is looked up in the waiting list first and then in the connected list, so
			// bridge events can refer to a call that has already moved.
			var call = m_calls.FirstOrDefault(x => x.ID == a_callID);

			if(call == null)
			{
				call = m_connectedCalls.FirstOrDefault(x => x.ID == a_callID);
			}

			switch(a_type)
			{
				case ATCallCenterQueueEventType.AgentOffering:
					// Offering links the agent and the call in both directions, but only when the
					// call is known.
					if(call != null)
					{
						agent.Call = call;
						call.Agent = agent;
					}
					break;
				case ATCallCenterQueueEventType.AgentBridgeEnd:
				case ATCallCenterQueueEventType.AgentBridgeFail:
					// On bridge end or failure the agent is always freed, even when the call is no
					// longer found.
					agent.Call = null;
					if(call != null)
					{
						call.Agent = null;
					}
					break;
				case ATCallCenterQueueEventType.AgentBridgeStart:
					if(call == null)
					{
						break;
					}
					// The call is marked connected and moved from the waiting list to the
					// connected list before the counts are refreshed.
					call.SetCallAsAgentConnected();
					m_connectedCalls.Add(call);
					m_calls.Remove(call);
					UpdateCallerCount();
					break;
			}
		}

		internal void UpdateCallerCount()
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			// CallCount is the number of waiting calls only, not the total; AnsweredCallCount is
			// the number of connected calls.
			CallCount = m_calls.Count;
			AnsweredCallCount = m_connectedCalls.Count;

			UpdateIsCriticalCallCount();

			Log.TRACE(() => string.Format("Change caller count to {0}/{1}", AnsweredCallCount, CallCount));
		}

		private void UpdateIsCriticalCallCount()
		{
			// The int difference is compared with a uint, so both are widened to long and a
			// negative difference never wraps. Example: 5 waiting, 2 connected and threshold 2
			// gives 3 > 2, so critical.
			IsCriticalCallCount = CallCount - AnsweredCallCount > KPICriticalCallerThreshold;
		}

		internal void UpdateCallingNumber(List<Tuple<string, string>> a_callingData)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			// Null or empty input yields an empty list rather than null.
			if(a_callingData == null || a_callingData.Count == 0)
			{
				CallingData = new List<ATCallCenterQueueCallingData>();
				return;
			}

			var callingData = new List<ATCallCenterQueueCallingData>();
			foreach(var number in a_callingData)
			{
				callingData.Add(new ATCallCenterQueueCallingData(number.Item1, number.Item2));
			}

			CallingData = callingData;
		}


		/// <summary>
		/// Neither IsReadonly nor VerifyObject is checked here. Each flag is recomputed only when
		/// its own threshold changed.
		/// </summary>
		internal void UpdateKpiThrasholds(uint a_criticalAvailableAgentCount, uint a_criticalCallerCount, TimeSpan a_criticalWaitingTime)
		{
			// The waiting-time threshold is only stored; IsWaitingTimeCritical is taken as given
			// in UpdateWaitingTimeData rather than recomputed here.
			KPICriticalWaitingTimeThreshold = a_criticalWaitingTime;

			if(KPICriticalCallerThreshold != a_criticalCallerCount)
			{
				KPICriticalCallerThreshold = a_criticalCallerCount;
				UpdateIsCriticalCallCount();
			}

			if(KPICriticalAvailableAgentThreshold != a_criticalAvailableAgentCount)
			{
				KPICriticalAvailableAgentThreshold = a_criticalAvailableAgentCount;
				UpdateIsAgentAvailabilityCritical();
			}
		}

		internal void UpdateStrategy(ATCallCenterQueueStrategy a_strategy)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			// Goes through the Strategy setter, which may re-sort agents and notify the container.
			Strategy = a_strategy;
		}

		internal void UpdateState(ATCallCenterQueueState a_state)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			State = a_state;
		}

		internal void UpdateScheduledWeek(IATScheduledWeekReadonly a_week)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			// A null week is logged and ignored, keeping the previous schedule.
			if(a_week == null)
			{
				Log.ERROR(() => "'a_week' may not be null!");
				return;
			}
			ScheduledWeek = a_week;
		}

		internal void UpdateAddAgentsBehaviour(bool a_addAgentsAutomatically)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			IsAutomaticAddAgentBehaviorEnabled = a_addAgentsAutomatically;
		}

		internal void UpdateWaitingTimeData(TimeSpan a_waitingTime, bool a_isCriticalWaitingTime, string a_longestWaitingCallId)
		{
			if(IsReadonly)
			{
				return;
			}

			VerifyObject();

			// TimeSpan.MinValue is treated as "no waiting time" and stored as zero.
			WaitingTime = a_waitingTime == TimeSpan.MinValue ? TimeSpan.FromSeconds(0) : a_waitingTime;

			IsWaitingTimeCritical = a_isCriticalWaitingTime;
		}

		/// <summary>
		/// Refreshes state, schedule, waiting callers, calling data and existing agents from a DTO.
		/// It does not add agents that are new in the DTO.
		/// </summary>
		internal void Update(ATCallCenterQueueDTO a_queue)
		{
			State = a_queue.State;
			var week = ATScheduledWeekReadonlyFactory.CreateReadonly(a_queue.ScheduledWeekReadonly);
			ScheduledWeek = week.ConvertToTimeZoneInfo(TimeZoneInfo.Local);

			// All waiting calls are dropped and rebuilt from the DTO with MinValue as leaving
			// time, so none of them is closed; connected calls stay untouched.
			RemoveCaller(null);
			if(a_queue.Caller != null)
			{
				foreach(var caller in a_queue.Caller)
				{
					AddOrUpdateCaller(caller.ID, caller.Name, caller.Number, caller.JoinedTime, DateTime.MinValue);
				}
			}

			var callingData = new List<ATCallCenterQueueCallingData>();
			if(a_queue.CallingNumberData != null)
			{
				foreach(var number in a_queue.CallingNumberData)
				{
					callingData.Add(new ATCallCenterQueueCallingData(number.Item1, number.Item2));
				}
			}

			CallingData = callingData;

			// The loop works on a snapshot because agents are removed from m_agents inside it.
			foreach(var agent in m_agents.ToArray())
			{
				var d = a_queue.Agents.FirstOrDefault(x => x.XmppAddress == agent.User.XmppAddress);
				if(d == null)
				{
					// Agents missing from the DTO leave only this queue's list; unlike
					// RemoveAgent, this step neither calls RemoveQueue nor notifies the container.
					m_agents.Remove(agent);
					continue;
				}
				agent.Update(d);
			}
		}

		/// <summary>
		/// Closing twice is a no-op. Each agent drops this queue and is closed once it has no
		/// queues left, and waiting calls are closed; connected calls and the lists themselves are
		/// left as they are.
		/// </summary>
		internal override void Close()
		{
			if(IsClosed)
			{
				return;
			}

			base.Close();

			foreach(var agent in m_agents)
			{
				agent.RemoveQueue(this);
				if(agent.Queues.Count == 0)
				{
					agent.Close();
				}
			}

			foreach(var call in m_calls)
			{
				call.Close();
			}
		}

		/// <summary>
		/// Agents are set offline but stay in the queue, while waiting calls are closed and
		/// removed.
		/// </summary>
		internal override void SetOffline()
		{
			if(IsOffline)
			{
				return;
			}

			base.SetOffline();
			foreach(var agent in m_agents)
			{
				agent.SetOffline();
			}
			foreach(var call in m_calls)
			{
				call.Close();
			}
			m_calls.Clear();
		}

		/// <summary>
		/// Brings an offline queue back from a DTO. Agents are matched by XMPP address: new ones
		/// are added, known ones are refreshed, and those absent from the DTO are removed. Then the
		/// order, strategy, availability, calling data and callers are reapplied.
		/// </summary>
		internal void SetOnline(ATCallCenterQueueDTO a_updateData)
		{
			if(IsOnline)
			{
				return;
			}

			base.SetOnline();
			try
			{
				// Starts with every current agent and removes each one the DTO confirms; whatever
				// is left over is not configured anymore.
				var agentsWithoutConfig = m_agents.ToList();
				foreach(var agent in a_updateData.Agents)
				{
					var currentAgent = m_agents.FirstOrDefault(x => x.User.XmppAddress == agent.XmppAddress);
					if(currentAgent == null)
					{
						try
						{
							// A failing new agent is logged and skipped so that the remaining
							// agents are still processed.
							AddAgent(agent);
						}
						catch(Exception ex)
						{
							Log.ERROR(ex);
						}
						continue;
					}
					agentsWithoutConfig.Remove(currentAgent);
					currentAgent.SetOnline(agent, this);
				}
				foreach(var agent in agentsWithoutConfig)
				{
					RemoveAgent(agent.User.XmppAddress);
				}

				// The order is stored before Strategy is assigned, so a re-sort triggered by the
				// setter already uses the new order.
				if(a_updateData.Strategy.IsAgentOrderUsed())
				{
					AgentsOrder = a_updateData.Agents.Select(a => a.XmppAddress).ToArray();
				}

				Strategy = a_updateData.Strategy;
				// Sorted again explicitly because the setter re-sorts only when switching from an
				// unordered to an ordered strategy.
				if(Strategy.IsAgentOrderUsed())
				{
					m_agents.Sort(Comparer);
				}

				UpdateAgentAvailability();

				var callingData = new List<ATCallCenterQueueCallingData>();
				if(a_updateData.CallingNumberData != null)
				{
					foreach(var number in a_updateData.CallingNumberData)
					{
						callingData.Add(new ATCallCenterQueueCallingData(number.Item1, number.Item2));
					}
				}

				CallingData = callingData;

				// Every caller entry is added to the waiting list as is.
				foreach(var call in a_updateData.Caller)
				{
					m_calls.Add(new ATCallCenterCall(call, this, ATCallCenterObjectState.Online));
				}
			}
			catch(Exception ex)
			{
				// Any failure inside the block is logged and the remaining steps of the block are
				// skipped.
				Log.ERROR(ex);
			}
			base.SetOnline();
		}

		public override string ToString()
		{
			// Falls back to the ID when the queue has no name.
			if(!string.IsNullOrEmpty(Name))
			{
				return Name;
			}
			return ID.ToString();
		}

		#endregion

		#region ExtensibleObject<ATCallCenterQueue> Members

		public IExtensionCollection<ATCallCenterQueue> Extensions
		{
			get
			{
				if(m_extensions == null)
				{
					// CompareExchange installs the collection only if the field is still null, so
					// concurrent first reads end up sharing one stored instance.
					Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATCallCenterQueue>(this), null);
				}

				return m_extensions;
			}
		}

		private IExtensionCollection<ATCallCenterQueue> m_extensions;

		public bool HasExtensions
		{
			get
			{
				// Reports false without creating the collection when it was never accessed.
				return (m_extensions?.Count).GetValueOrDefault() > 0;
			}
		}

		public void ClearExtensions()
		{
			m_extensions?.Clear();
		}

		#endregion

		#region ATCallCenterQueue+PropertyInfos

		/// <summary>
		/// Static property descriptors for the observable properties above, each built from a
		/// lambda selecting its property.
		/// </summary>
		public static readonly ATPropertyInfo NameProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.Name);
		public static readonly ATPropertyInfo StrategyProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.Strategy);
		public static readonly ATPropertyInfo CapsProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.Caps);
		public static readonly ATPropertyInfo MaxCapsProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.MaxCaps);
		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.State);
		public static readonly ATPropertyInfo IsAutomaticAddAgentBehaviorEnabledProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.IsAutomaticAddAgentBehaviorEnabled);
		public static readonly ATPropertyInfo IsAutomaticAddAgentBehaviorSupportedProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.IsAutomaticAddAgentBehaviorSupported);
		public static readonly ATPropertyInfo CallCountProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.CallCount);
		public static readonly ATPropertyInfo AnsweredCallCountProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.AnsweredCallCount);
		public static readonly ATPropertyInfo LongestWaitingCallProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.LongestWaitingCall);
		public static readonly ATPropertyInfo WaitingTimeProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.WaitingTime);
		public static readonly ATPropertyInfo AgentsInAQueueCallCountProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.AgentsInAQueueCallCount);
		public static readonly ATPropertyInfo AvailableAgentCountProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.AvailableAgentCount);
		public static readonly ATPropertyInfo ScheduledWeekProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.ScheduledWeek);
		public static readonly ATPropertyInfo CallingDataProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.CallingData);
		public static readonly ATPropertyInfo CallsProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.Calls, false, false);
		public static readonly ATPropertyInfo ConnectedCallsProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.ConnectedCalls, false, false);
		public static readonly ATPropertyInfo AgentsProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.Agents, false, false);
		public static readonly ATPropertyInfo IsAgentAvailabilityCriticalProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.IsAgentAvailabilityCritical);
		public static readonly ATPropertyInfo IsCriticalCallCountProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.IsCriticalCallCount);
		public static readonly ATPropertyInfo IsWaitingTimeCriticalProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.IsWaitingTimeCritical);
		public static readonly ATPropertyInfo KPICriticalAvailableAgentThresholdProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.KPICriticalAvailableAgentThreshold);
		public static readonly ATPropertyInfo KPICriticalCallerThresholdProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.KPICriticalCallerThreshold);
		public static readonly ATPropertyInfo KPICriticalWaitingTimeThresholdProperty = ATPropertyInfo.Create<ATCallCenterQueue>(cc => cc.KPICriticalWaitingTimeThreshold);

		#endregion
	}
}

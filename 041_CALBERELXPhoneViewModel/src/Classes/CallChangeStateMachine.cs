using CALBEREL.Atlas;
using CALBEREL.XPhone.ViewModel.Dashboard;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	/// <summary>
	/// The <see cref="CallChangeStateMachine"/> tries to inform the Dashboard when an incoming call event will act "complete". 
	/// This means all partner information are availabe.
	/// <para/>
	/// Background<br/>
	/// The problem is that incoming calls arrive in two steps. The call object goes ringing first. If any dashboard data is
	/// requested, the call object has no information for LocalPartyName, LocalPartyNumber nor PartnerPartyName, PartnerPartyNumber.
	/// If then then connected call object arrives, all information might be avaialble. Thats too lage because the Dashboard
	/// start information chain already before.
	/// 
	/// Because the Dashboard is triggered by XPhone Client only, the Dashboard has no methods to wait for more data or to
	/// poll entities in CDM, logs,...
	/// 
	/// State Machines<br/>
	/// The <see cref="CallChangeStateMachine"/> tries to handle different timeing situations and tries to send these information
	/// only ones to the dashboard.
	/// * Partner CDM information is immedetly available?              -> Execute connected call data.
	/// * Partner number (CLIP) is available?
	///   - YES, after server callback "contact not found in CDM"      -> Execute unconnected call data.
	///   - YES, after server callback "contact found CDM"             -> Execute connected call data.
	///   - YES, after timeout 5000 server didn't answer job in time   -> Execute unconnceted call data.
	///   - NO,  after timeout 2000 number did not arrive in time      -> Execute unconnected call data.
	/// </summary>
	internal class CallChangeStateMachine
	{
		#region Types

		/// <summary>
		/// The <see cref="ServerSettings"/> holds the Dashboard setting given by the clienttemplate server.
		/// </summary>
		private class ServerSettings
		{
			/// <summary>
			/// The dashboard "startcall" or "endcall" enable flag.
			/// </summary>
			internal int Enable { get; set; }
			/// <see cref="ClientConfigInfo"/>
			internal string ApplicationId { get; set; }
			/// <see cref="ClientConfigInfo"/>
			internal string ActionId { get; set; }
			/// <see cref="ClientConfigInfo"/>
			internal string ActionString { get; set; }

			public override string ToString()
			{
				return String.Format("ServerSettings: Enable={0}, {1} {2} {3}", this.Enable, this.ApplicationId, this.ActionId, this.ActionString);
			}
		}

		/// <summary>
		/// The <see cref="CacheEntry"/> holds state machine data.
		/// Dictionary key is <see cref="XPCall.Guid"/>.
		/// </summary>
		private class CacheEntry
		{
			internal enum EnState
			{
				WaitPartnerNumber		= 1,
				WaitPartnerContact		= 2,
				NewCallExecuted			= 3,
				ConnectedExecuted		= 4,
			}

			/// <see cref="EnState"/>
			internal EnState State { get; set; }
			/// <summary>
			/// Set as soon as a Connected event is seen for the call, even while still waiting. A
			/// timeout that fires later reads this to decide between NewCallExecuted and
			/// ConnectedExecuted.
			/// </summary>
			internal bool CallConnected { get; set; }

			public override string ToString()
			{
				return String.Format("(State={0}, CallConnected={1})", this.State, this.CallConnected);
			}
		}

		#endregion

		private readonly ServerSettings m_startCall;
		private readonly ServerSettings m_endCall;
		private const int m_defaultTimeoutPartnerNumber = 2000;	// 2000ms
		private const int m_defaultTimeoutContactSearch = 5000; // 5000ms
		private int TimeoutPartnerNumber { get; set; }
		private int TimeoutContactSearch { get; set; }
		private bool StartEndCallMainLine { get; set; } 
		private bool StartEndCallMainLineLast { get; set; }
		private HashSet<ATGuid> m_activeCalls = new HashSet<ATGuid>();
		private readonly Dictionary<ATGuid, CacheEntry> m_cache = new Dictionary<ATGuid, CacheEntry>();

		/// <summary>
		/// The ctor
		/// </summary>
		internal CallChangeStateMachine()
		{
			this.m_startCall = new ServerSettings()
			{
				ActionId = "RUN",
				ActionString = String.Empty,
				ApplicationId = "BATCH",
				Enable = 0,
			};
            this.m_endCall = new ServerSettings()
            {
                ActionId = "RUN",
                ActionString = String.Empty,
                ApplicationId = "BATCH",
                Enable = 0,
            };
			this.TimeoutPartnerNumber = m_defaultTimeoutPartnerNumber;
			this.TimeoutContactSearch = m_defaultTimeoutContactSearch;
			this.StartEndCallMainLine = false;
		}

		/// <summary>
		/// Read the client template values stored on server for Dashboard triggered calls
		/// </summary>
		internal void ReadServerSettings()
		{
			try
			{
				// m_cache is the lock for all settings as well, so event handlers never read a
				// half-updated set of start/end settings or timeouts.
				lock (m_cache)
				{
					this.m_startCall.ActionId = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("startcall.actionid", "RUN");
					this.m_startCall.ActionString = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("startcall.actionstring", String.Empty);
					this.m_startCall.ApplicationId = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("startcall.applicationid", "BATCH");
					this.m_startCall.Enable = MasterViewModel.Instance.Configuration.ClientTemplate.GetInt("startcall.enable", 0);

					this.m_endCall.ActionId = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("endcall.actionid", "RUN");
					this.m_endCall.ActionString = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("endcall.actionstring", String.Empty);
					this.m_endCall.ApplicationId = MasterViewModel.Instance.Configuration.ClientTemplate.GetString("endcall.applicationid", "BATCH");
					this.m_endCall.Enable = MasterViewModel.Instance.Configuration.ClientTemplate.GetInt("endcall.enable", 0);

					this.TimeoutPartnerNumber = MasterViewModel.Instance.Configuration.ClientTemplate.GetInt("timeout.partnernumber", m_defaultTimeoutPartnerNumber);
					this.TimeoutContactSearch = MasterViewModel.Instance.Configuration.ClientTemplate.GetInt("timeout.contactsearch", m_defaultTimeoutContactSearch);
					// A timeout of zero or less would make Task.Delay fire at once or throw, so
					// such values fall back to 2000 ms and 5000 ms.
					if (TimeoutPartnerNumber <= 0)
						TimeoutPartnerNumber = m_defaultTimeoutPartnerNumber;
					if (this.TimeoutContactSearch <= 0)
						this.TimeoutContactSearch = m_defaultTimeoutContactSearch;

					this.StartEndCallMainLineLast = this.StartEndCallMainLine;
					this.StartEndCallMainLine = MasterViewModel.Instance.Configuration.ClientTemplate.GetInt("startendcall.mainline", 0) == 1;
					// Only switching main-line mode on clears the active softphone calls. Calls
					// tracked from other devices would otherwise never see their Idle event and
					// would stay in the set forever.
					if (this.StartEndCallMainLineLast != this.StartEndCallMainLine)
					{
						if (this.StartEndCallMainLine)
						{
							// The lock order is m_cache, then m_activeCalls. Any code that takes
							// both locks must keep this order to avoid a deadlock.
							lock (m_activeCalls)
							{
								m_activeCalls.Clear();
							}
						}
					}
				}

				MasterViewModel.Instance.Logger.TRACE("Settings: StartCall='{0}', EndCall='{1}' Timeout.PartnerNumber={2}, Timeout.ContactSearch={3}, StartEndCall.MainLine={4}", new String[5] { this.m_startCall.ToString(), this.m_endCall.ToString(), this.TimeoutPartnerNumber.ToString(), this.TimeoutContactSearch.ToString(), this.StartEndCallMainLine.ToString() } );
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// If true, the Dashboard is enabled at least for "startcall" or "endcall"
		/// </summary>
		internal bool Enabled
		{
			get { return this.m_startCall.Enable > 0 || this.m_endCall.Enable > 0; }
		}

		/// <summary>
		/// Returns the active call list
		/// </summary>
		internal HashSet<ATGuid> ActiveCalls
		{
			// This returns the live set, not a copy. Callers must lock on it while reading,
			// because event handlers change it under that same lock.
			get { return m_activeCalls; }
		}

		/// <summary>
		/// Clear the state machine
		/// </summary>
		internal void Clear()
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("Clear");
				lock (m_cache)
				{
					m_cache.Clear();
				}
				lock (m_activeCalls)
				{
					m_activeCalls.Clear();
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// Inform the state machine about a new call event
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		/// <param name="a_updateExternalPresence"></param>
		internal void AddOrUpdate(XPCallChangeEventArgs a_xpCallChangeEventArgs, Action a_updateExternalPresence)
		{
			try
			{
				if (a_xpCallChangeEventArgs == null)
				{
					return;
				}
				// When main-line mode is on, events from other devices also skip the dashboard JS
				// notification and the softphone tracking below, not only the start and end
				// actions.
				if (this.StartEndCallMainLine && !IsMainLineCallEvent(a_xpCallChangeEventArgs))
				{
					MasterViewModel.Instance.Logger.TRACE("Only main line calls allowed -> ignore event");
					return;
				}
				// This is sent for every accepted event, before the Enabled check, so the
				// dashboard JS context is refreshed even when no start or end action is
				// configured.
				Messenger.Default.Send(new NotificationMessage("CallContextToDashboardJavaScript"), MessengerToken.DashboardCallStateChanged);
				CheckActiveSoftphoneCalls(a_xpCallChangeEventArgs, a_updateExternalPresence);

				// Softphone presence tracking above must still run when the dashboard is disabled,
				// which is why it comes before this check.
				if (!this.Enabled)
				{	// if dashboard is not enabled, the state machine doesn't work at all
					return;
				}

				// Idle is the only state treated as call end. Any other state, including ringing
				// and connected, goes through the start-call logic.
				if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_IDLE)
				{
					SM_OnEndCall(a_xpCallChangeEventArgs);
				}
				else
				{
					SM_OnStartCall(a_xpCallChangeEventArgs);
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// Check if a softphone call event ccurs, updates the ActiveCallList
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		/// <param name="a_updateExternalPresence"></param>
		private void CheckActiveSoftphoneCalls(XPCallChangeEventArgs a_xpCallChangeEventArgs, Action a_updateExternalPresence)
		{
			try
			{
				if (IsSoftphoneLineCallEvent(a_xpCallChangeEventArgs))
				{
					bool bUpdateRequired = false;
					if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_IDLE)
					{	
						if (a_xpCallChangeEventArgs.Call.Guid != null)
						{
							lock (m_activeCalls)
							{
								// Presence is refreshed on every Idle event for a softphone call,
								// even if the GUID was not in the set. The add path, in contrast,
								// refreshes only when the GUID is new.
								bUpdateRequired = true;
								m_activeCalls.Remove(a_xpCallChangeEventArgs.Call.Guid.Value);
							}
						}
					}
					else
					{
						if (a_xpCallChangeEventArgs.Call.Guid != null)
						{
							lock (m_activeCalls)
							{
								// HashSet.Add returns false for duplicates, so repeated ringing or
								// connected events for the same call do not refresh presence
								// again.
								if (m_activeCalls.Add(a_xpCallChangeEventArgs.Call.Guid.Value))
								{
									bUpdateRequired = true;
								}
							}
						}
					}
					// if needed, update Presence Status
					if (bUpdateRequired)
					{
						a_updateExternalPresence();	// calls current Softphone Line external status.
					}
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// A "call end" event arrives, the call might be still connected or a ringing unconnected partner call.
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		private void SM_OnEndCall(XPCallChangeEventArgs a_xpCallChangeEventArgs)
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("OnEndCall {0}", new XPCallChangeEventArgs[] { a_xpCallChangeEventArgs });
				var call = a_xpCallChangeEventArgs.Call;
				if (call == null)
				{
					return;
				}
				var guid = call.Guid.GetValueOrDefault();
				if (guid.IsEmptyGuid)
				{
					return;
				}
				CacheEntry entry;
				// The dashboard call happens after the lock is released, so a slow
				// Dashboard.Execute never blocks other call events. The entry is copied out under
				// the lock first.
				bool execute = false;
				lock (m_cache)
				{
					// The entry is removed even when the end action is disabled, so no cache entry
					// outlives its call. A pending timer then finds nothing and does nothing.
					if (m_endCall.Enable == 0)
					{   // if end call is not activated clear cache and return.
						m_cache.Remove(guid);
						return;
					}
					// A call that never reached the state machine (for example, before the
					// settings enabled it) has no entry. It gets no end action, so start and end
					// stay paired per call.
					if (!m_cache.TryGetValue(guid, out entry))
					{	// cache miss:
                        return;
					}
					// cache hit:
					execute = true;
					m_cache.Remove(guid);
				}
				if (execute)
				{
					ExecuteDashboard(m_endCall, entry, a_xpCallChangeEventArgs);
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// A "call start" event arrives. This might be an incoming unconnceted call or a newly connected call
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		private void SM_OnStartCall(XPCallChangeEventArgs a_xpCallChangeEventArgs)
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("OnStartCall {0}", new XPCallChangeEventArgs[] { a_xpCallChangeEventArgs });
                var call = a_xpCallChangeEventArgs.Call;
				if (call == null)
				{
					return;
				}
				var guid = call.Guid.GetValueOrDefault();
				if (guid.IsEmptyGuid)
				{
					return;
				}
				CacheEntry entry;
				bool execute = false;
				lock (m_cache)
				{
					// A cache miss is the first event seen for this call. Every branch below
					// stores an entry before releasing the lock, so a second event for the same
					// call always takes the cache-hit path.
					if (!m_cache.TryGetValue(guid, out entry))
					{
						var partnerNumber = call.PartnerNumber;
						// Without a partner number (CLIP), no contact search can have started. The
						// call waits up to TimeoutPartnerNumber ms for the number to arrive.
						if (partnerNumber == null || partnerNumber.IsEmpty)
						{	// no number display, wait if the contact reason arrives
							entry = new CacheEntry()
							{
								State = CacheEntry.EnState.WaitPartnerNumber,
								CallConnected = a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED,
                            };
							m_cache[guid] = entry;

							MasterViewModel.Instance.Logger.TRACE("Start task #1 'OnTimeoutPartnerNumber' in {0} ms for {1}, entry={2}",
								new string[] {
								TimeoutPartnerNumber.ToString(), 
								a_xpCallChangeEventArgs.ToString(),
								entry.ToString() });
							// The continuation runs on a thread-pool thread and is never
							// cancelled. It passes the original event args, so
							// SM_OnTimeoutPartnerNumber must look the call up again in m_cache and
							// drop out if an end call already removed the entry.
							Task.Delay(TimeoutPartnerNumber).ContinueWith((f) =>
							{
								SM_OnTimeoutPartnerNumber(a_xpCallChangeEventArgs);
							}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
							return;
						}
						else
						{	// partner number arrived, check contact search
							XPContact partnerContact;
							bool searchPending;
							GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
							// A search counts as still running only if it is pending and has no
							// contact yet. A found contact, or a completed search with no result,
							// executes right away.
							if (partnerContact == null && searchPending)
							{
								entry = new CacheEntry()
								{
									State = CacheEntry.EnState.WaitPartnerContact,
									CallConnected = a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED,
								};
								m_cache[guid] = entry;

								MasterViewModel.Instance.Logger.TRACE("Start task #2 'OnTimeoutPartnerContact' in {0} ms for {1}, entry={2}",
									new string[] {
									TimeoutContactSearch.ToString(), 
									a_xpCallChangeEventArgs.ToString(),
									entry.ToString() });
								// Every path that arms this timer leaves the entry in
								// WaitPartnerContact. When the timer fires it executes whatever
								// contact data exists at that moment, unless a later event has
								// already executed and moved the state on.
								Task.Delay(TimeoutContactSearch).ContinueWith((f) =>
								{
									SM_OnTimeoutPartnerContact(a_xpCallChangeEventArgs);
								}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
								return;
							}
							else
							{	// have partner contact or not found but not pending, execute connected
								if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
								{
									entry = new CacheEntry()
									{
										State = CacheEntry.EnState.ConnectedExecuted,
										CallConnected = true,
									};
								}
								else
								{
									entry = new CacheEntry()
									{
										State = CacheEntry.EnState.NewCallExecuted,
										CallConnected = false,
									};
								}
								m_cache[guid] = entry;
								execute = true;
								
								MasterViewModel.Instance.Logger.TRACE("PartnerContact #1 {0}, entry={1}",
									new string[] {
									partnerContact == null ? "<empty>" : partnerContact.ToString(), 
									entry.ToString() });
							}
						}
					}
					else
					{	// cache hit
						// The connected action has fired, so nothing more is sent for this call
						// until Idle.
						if (entry.State == CacheEntry.EnState.ConnectedExecuted)
						{	// ignore
							return;
						}
						if (entry.State == CacheEntry.EnState.NewCallExecuted)
						{
							if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
							{	// if call gets connected, the entry has to be changed
								XPContact partnerContact;
								bool searchPending;
								GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
								entry.State = CacheEntry.EnState.ConnectedExecuted;
								entry.CallConnected = true;
								execute = true;
								
								MasterViewModel.Instance.Logger.TRACE("PartnerContact #2 {0}, entry={1}",
									new string[] {
									partnerContact == null ? "<empty>" : partnerContact.ToString(), 
									entry.ToString() });
							}
							// else: ignore the new unconnected call because if was processed already
						}
						else
						{
							MasterViewModel.Instance.Logger.TRACE("Entry={0} im cache", new string[] { entry.ToString() });
							if (entry.State == CacheEntry.EnState.WaitPartnerNumber)
							{
								var partnerNumber = call.PartnerNumber;
								// Events without a number are ignored while waiting. The
								// partner-number timer armed earlier executes without a number
								// when it expires.
								if (partnerNumber == null || partnerNumber.IsEmpty)
								{	// has to have the partner number, otherwise ignore new event info
									if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
									{
										entry.CallConnected = true;
									}
									return;
								}
								else
								{	// partner number arrived, check contact search
									XPContact partnerContact;
									bool searchPending;
									GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
									if (partnerContact == null && searchPending)
									{
										entry.State = CacheEntry.EnState.WaitPartnerContact;
										if (!entry.CallConnected && a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
										{
											entry.CallConnected = true;
                                        }

										MasterViewModel.Instance.Logger.TRACE("Start task #3 'OnTimeoutPartnerContact' in {0} ms for {1}, entry={2}",
											new string[] {
											TimeoutContactSearch.ToString(), 
											a_xpCallChangeEventArgs.ToString(),
											entry.ToString() });
										// A second timer may now be pending for the same call,
										// since the partner-number timer armed earlier is still
										// running. Both timeout handlers check the current state,
										// so only the first one to see a waiting state executes.
										Task.Delay(TimeoutContactSearch).ContinueWith((f) =>
										{
											SM_OnTimeoutPartnerContact(a_xpCallChangeEventArgs);
										}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
										return;
									}
									else
									{	// have partner contact or not found but not pending, execute connected
										if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
										{
											entry.State = CacheEntry.EnState.ConnectedExecuted;
											entry.CallConnected = true;
										}
										else
										{
											entry.State = CacheEntry.EnState.NewCallExecuted;
										}
										execute = true;

										MasterViewModel.Instance.Logger.TRACE("PartnerContact #3 {0}, entry={1}",
											new string[] {
											partnerContact == null ? "<empty>" : partnerContact.ToString(), 
											entry.ToString() });
									}
								}
							}
							else if (entry.State == CacheEntry.EnState.WaitPartnerContact)
							{
								XPContact partnerContact;
								bool searchPending;
								GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
								// The search is still running, so keep waiting for the contact
								// timer, or for a later event that brings the result.
								if (partnerContact == null && searchPending)
								{	// wait until partner found or not found
									if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
									{
										entry.CallConnected = true;
									}
									return;
								}
								else
								{	// have partner contact or not found but not pending, execute connected
									if (a_xpCallChangeEventArgs.State == Atlas.Telephony.enumCallStates.CS_CONNECTED)
									{
										entry.State = CacheEntry.EnState.ConnectedExecuted;
										entry.CallConnected = true;
									}
									else
									{
										entry.State = CacheEntry.EnState.NewCallExecuted;
									}
									execute = true;
									
									MasterViewModel.Instance.Logger.TRACE("PartnerContact #4 {0}, entry={1}",
										new string[] {
										partnerContact == null ? "<empty>" : partnerContact.ToString(), 
										entry.ToString() });
								}
							}
						}
					}
				}
				if (execute)
				{
					ExecuteDashboard(m_startCall, entry, a_xpCallChangeEventArgs);
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// The PartnerNumber (CLIP) has not arrived within timeout. Update cache and execute dashboard
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		private void SM_OnTimeoutPartnerNumber(XPCallChangeEventArgs a_xpCallChangeEventArgs)
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("OnTimeoutPartnerNumber {0}", new XPCallChangeEventArgs[] { a_xpCallChangeEventArgs });
                var call = a_xpCallChangeEventArgs.Call;
				if (call == null)
				{
					return;
				}
				var guid = call.Guid.GetValueOrDefault();
				if (guid.IsEmptyGuid)
				{
					return;
				}
				CacheEntry entry;
				bool execute = false;
				lock (m_cache)
				{
					// This runs up to TimeoutPartnerNumber ms after the first event, by default
					// 2000, so the call may have ended already. A missing entry means SM_OnEndCall
					// removed it, and nothing must fire.
					if (!m_cache.TryGetValue(guid, out entry))
					{	// cache miss, the end call event removed the call
						return;
					}
					else
					{	// cache hit
						MasterViewModel.Instance.Logger.TRACE("Entry={0} im cache", new string[] { entry.ToString() });
						if (entry.State == CacheEntry.EnState.ConnectedExecuted)
						{
							return;
						}
						if (entry.State == CacheEntry.EnState.NewCallExecuted)
						{	// unconnceted call, was not connected
							// A call that got NewCallExecuted is reported again as connected only
							// if CallConnected was already set. This gives one start action for
							// ringing and at most one more for connected.
							if (!entry.CallConnected)
							{
								return;
							}
							else
							{	// get contact
								XPContact partnerContact;
								bool searchPending;
								GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
								entry.State = CacheEntry.EnState.ConnectedExecuted;
								execute = true;

								MasterViewModel.Instance.Logger.TRACE("PartnerContact #5 {0}, entry={1}",
									new string[] {
									partnerContact == null ? "<empty>" : partnerContact.ToString(), 
									entry.ToString() });
							}
						}
						else if (entry.State == CacheEntry.EnState.WaitPartnerNumber)
						{
							var partnerNumber = call.PartnerNumber;
							if (partnerNumber == null || partnerNumber.IsEmpty)
							{	// no partner number within timeout, execute without it
								if (entry.CallConnected)
								{
									entry.State = CacheEntry.EnState.ConnectedExecuted;
								}
								else
								{
									entry.State = CacheEntry.EnState.NewCallExecuted;
								}
								execute = true;

								MasterViewModel.Instance.Logger.TRACE("PartnerNumber #1 {0}", new string[] { partnerNumber == null ? "<empty>" : partnerNumber.ToString() });
							}
							else
							{	// partner number arrived, check contact search
								XPContact partnerContact;
								bool searchPending;
								GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
								if (partnerContact == null && searchPending)
								{
									entry.State = CacheEntry.EnState.WaitPartnerContact;

									MasterViewModel.Instance.Logger.TRACE("Start task #4 'OnTimeoutPartnerContact' in {0} ms for {1}",
										new string[] {
										TimeoutContactSearch.ToString(), 
										a_xpCallChangeEventArgs.ToString() });
									Task.Delay(TimeoutContactSearch).ContinueWith((f) =>
									{
										SM_OnTimeoutPartnerContact(a_xpCallChangeEventArgs);
									}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
									return;
								}
								else
								{	// have partner contact or not found but not pending, execute connected
									if (entry.CallConnected)
									{
										entry.State = CacheEntry.EnState.ConnectedExecuted;
									}
									else
									{
										entry.State = CacheEntry.EnState.NewCallExecuted;
									}
									execute = true;

									MasterViewModel.Instance.Logger.TRACE("PartnerContact #6 {0}", new string[] { partnerContact == null ? "<empty>" : partnerContact.ToString() });
								}
							}
						}
					}
				}
				if (execute)
				{
					ExecuteDashboard(m_startCall, entry, a_xpCallChangeEventArgs);
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}
		
		/// <summary>
		/// The partner contact info (CDM) has not arrived within timeout. Update cache and execute dashboard
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		private void SM_OnTimeoutPartnerContact(XPCallChangeEventArgs a_xpCallChangeEventArgs)
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("OnTimeoutPartnerContact {0}", new XPCallChangeEventArgs[] { a_xpCallChangeEventArgs });
				var call = a_xpCallChangeEventArgs.Call;
				if (call == null)
				{
					return;
				}
				var guid = call.Guid.GetValueOrDefault();
				if (guid.IsEmptyGuid)
				{
					return;
				}
				CacheEntry entry;
				bool execute = false;
				lock (m_cache)
				{
					if (!m_cache.TryGetValue(guid, out entry))
					{	// cache miss
						return;
					}
					else
					{	// cache hit
						MasterViewModel.Instance.Logger.TRACE("Entry={0} im cache", new string[] { entry.ToString() });
						if (entry.State == CacheEntry.EnState.ConnectedExecuted)
						{
							return;
						}
						if (entry.State == CacheEntry.EnState.NewCallExecuted)
						{	// unconnceted call, was not connected
							if (!entry.CallConnected)
							{
								return;
							}
							else
							{	
								XPContact partnerContact;
								bool searchPending;
								GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
								entry.State = CacheEntry.EnState.ConnectedExecuted;
								execute = true;

								MasterViewModel.Instance.Logger.TRACE("PartnerContact #7 {0}, entry={1}",
									new string[] {
									partnerContact == null ? "<empty>" : partnerContact.ToString(), 
									entry.ToString() });
							}
						}
						else if (entry.State == CacheEntry.EnState.WaitPartnerNumber)
						{	// unexpected state: we are waiting for partner contact now, but have not a wait partner contact
							// This timer is armed only after the state becomes WaitPartnerContact.
							// Seeing WaitPartnerNumber here means the entry does not match the
							// timer, so nothing is executed.
							return;
						}
						else if (entry.State == CacheEntry.EnState.WaitPartnerContact)
						{
							XPContact partnerContact;
							bool searchPending;
							GetPartnerSearchResult(a_xpCallChangeEventArgs, out partnerContact, out searchPending);
							// Forced execution after the wait: a pending search is no longer
							// waited for. The state follows the last connection status seen, so a
							// following Connected event can still add the connected action.
							if (entry.CallConnected)
							{
								entry.State = CacheEntry.EnState.ConnectedExecuted;
							}
							else
							{
								entry.State = CacheEntry.EnState.NewCallExecuted;
							}
							execute = true;

							MasterViewModel.Instance.Logger.TRACE("PartnerContact #8 {0}, entry={1}",
								new string[] {
								partnerContact == null ? "<empty>" : partnerContact.ToString(), 
								entry.ToString() });
						}
					}
				}
				if (execute)
				{
					ExecuteDashboard(m_startCall, entry, a_xpCallChangeEventArgs);
				}
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		/// <summary>
		/// Creates and executes new dashboards, see <see cref="DashboardContextConverter"/> for details of data
		/// </summary>
		/// <param name="a_settings"></param>
		/// <param name="a_entry"></param>
		/// <param name="a_xpCallChangeEventArgs"></param>
		private void ExecuteDashboard(ServerSettings a_settings, CacheEntry a_entry, XPCallChangeEventArgs a_xpCallChangeEventArgs)
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("ExecuteDashboard. {0}, entry={1}, callArgs={2}", 
					new string[] {
					a_settings.ToString(), 
					a_entry.ToString(),
					a_xpCallChangeEventArgs == null ? "<empty>" : a_xpCallChangeEventArgs.ToString() });

				if (a_settings.Enable == 0)
				{	// currently not activated
					return;
				}
				// create JSON
				var jsonCtxUser = DashboardContextConverter.CreateJsonCtxUser();	// Benutzerkontext
				var jsonCtxCall = DashboardContextConverter.CreateJsonCtxCall(a_xpCallChangeEventArgs);		// call element
				var jsonCtxCliPartner = DashboardContextConverter.CreateJsonCtxContact(a_xpCallChangeEventArgs);// call partner contact (CLIP)
				// The user, partner-contact and call contexts are merged into one JSON document.
				// That document is the data handed to the configured dashboard action.
				var json = DashboardContextConverter.MergeJsonContexts(jsonCtxUser, jsonCtxCliPartner, jsonCtxCall);

				// now execute dashboard action
				MasterViewModel.Instance.Dashboard.Execute(a_settings.ApplicationId, a_settings.ActionId, a_settings.ActionString, json);
			}
			catch (Exception e)
			{
				MasterViewModel.Instance.Logger.ERROR(e);
			}
		}

		#region Helper

		/// <summary>
		/// Returns the contact search result from XPhoneMedia within the call object.
		/// </summary>
		/// <param name="a_xpCallChangeEventArgs"></param>
		/// <param name="a_partnerContact"></param>
		/// <param name="a_searchPending"></param>
		private void GetPartnerSearchResult(XPCallChangeEventArgs a_xpCallChangeEventArgs, out XPContact a_partnerContact, out bool a_searchPending)
		{
			a_searchPending = false;
			a_partnerContact = null;
			if (a_xpCallChangeEventArgs == null)
			{
				return;
			}
			var member = a_xpCallChangeEventArgs.Member;
			if (member != null)
			{
				var mediaParty = member.PartnerMediaParty;
				if (mediaParty != null)
				{
					var search = mediaParty.SnapshotContactSearch();
					// A search counts as pending if either the media party snapshot or the media
					// object reports it. The cast requires Media to be an XPCMedia; any other type
					// throws, and the calling handler logs the error.
					a_searchPending = search.Item3 || ((XPCMedia)a_xpCallChangeEventArgs.Media).IsContactSearchPending;
					a_partnerContact = search.Item2;
				}
			}
		}

        private bool IsMainLineCallEvent(XPCallChangeEventArgs a_xpCallChangeEventArgs)
        {
            try
            {
                if (MasterViewModel.Instance.Telephony.ActiveDevice == null)
                {
                    return false;
                }
                // ActiveDevice is the device of the last event. This test compares the event's
                // device against it, not against a fixed main-line device.
                if (MasterViewModel.Instance.Telephony.ActiveDevice.ID == a_xpCallChangeEventArgs.Call.Device.ID)
                {   // ActiveDevice = last even accessed devices
                    return true;
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
            return false;
        }

        private bool IsSoftphoneLineCallEvent(XPCallChangeEventArgs a_xpCallChangeEventArgs)
        {
            try
            {
                if (MasterViewModel.Instance.Telephony.ActiveDevice == null)
				{	// ActiveDevice = last event accessed devices
					return false;
                }
                // Softphone events are those whose device ID is 2004 and equals the active device.
                // Any other device never changes m_activeCalls.
                if (MasterViewModel.Instance.Telephony.ActiveDevice.ID == 2004 && /* jtapi handset OPERATION_ID 2004 */
					MasterViewModel.Instance.Telephony.ActiveDevice.ID == a_xpCallChangeEventArgs.Call.Device.ID)
                {	// ActiveDevice = last even accessed devices
                   return true;
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
            return false;
        }
		#endregion
	}
}

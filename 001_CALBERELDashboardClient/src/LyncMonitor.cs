/*
 * Adapts the Lync client API into .NET events for the dashboard. It attaches to the running
 * client, tracks its sign-in state, and keeps a dictionary of wrapped conversations that it
 * reports through add, change and remove events. Start hooks the client and its conversation
 * manager and seeds conversations that already exist. Stop unhooks everything, and both hold a
 * monitor lock taken on the auto-start timer object. Every conversation, participant, audio/video
 * and window event ends up in FireConversationChange, which calls BeginUpdate at once and, 50 ms
 * later on the shared task queue, calls EndUpdate and raises OnConversationChange only for a
 * non-empty result. Conversation add and remove also run through that queue, while an optional
 * auto-start timer retries Start as long as no client is attached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Lync.Model.Extensibility;

using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;

using ClientState = Microsoft.Lync.Model.ClientState;

namespace CALBEREL.Dashboard.Client
{
	/// <summary>
	/// Lync API adapter.
	/// </summary>
	public class LyncMonitor
	{
		/// <summary>
		/// Arguments for the window attention and size-change events. SizeChanged carries the Lync
		/// size request and stays null for attention events, which are built without it.
		/// </summary>
		public class LyncConversationWindowEventArgs : EventArgs
		{
			internal LyncConversationWindowEventArgs(LyncConversation a_conversation, ConversationWindowNeedsSizeChangeEventArgs a_sizeChanged = null)
			{
				Conversation = a_conversation;
				SizeChanged = a_sizeChanged;
			}
			public LyncConversation Conversation { get; private set; }
			public ConversationWindowNeedsSizeChangeEventArgs SizeChanged { get; private set; }
		} // LyncConversationWindowEventArgs

		/// <summary>
		/// Arguments for the conversation add, change and remove events. Add and remove pass
		/// Changed.Empty, so only change events carry meaningful flags.
		/// </summary>
		public class LyncConversationEventArgs : EventArgs
		{
			internal LyncConversationEventArgs(LyncConversation a_conversation, LyncConversation.Changed a_changed = LyncConversation.Changed.Empty)
			{
				Conversation = a_conversation;
				Changed = a_changed;
			}
			public LyncConversation Conversation { get; private set; }
			public LyncConversation.Changed Changed { get; private set; }
		}
		public event EventHandler<LyncConversationEventArgs> OnConversationAdd;
		public event EventHandler<LyncConversationEventArgs> OnConversationChange;
		public event EventHandler<LyncConversationEventArgs> OnConversationRemove;
		public class LyncStateEventArgs : EventArgs
		{
			internal LyncStateEventArgs(ClientState a_new, ClientState a_old)
			{
				NewState = a_new;
				OldState = a_old;
			}
			public ClientState NewState { get; private set; }
			public ClientState OldState { get; private set; }
			public bool IsSignedIn => NewState == ClientState.SignedIn;
			/// <summary>
			/// True when exactly one of the old and new states is SignedIn, because &amp;&amp;
			/// binds tighter than ||. For example, SignedOut to SignedIn gives true, SignedIn to
			/// SignedIn gives false, and SigningIn to SignedOut gives false.
			/// </summary>
			public bool SignedInChanged => IsSignedIn && OldState != ClientState.SignedIn || !IsSignedIn && OldState == ClientState.SignedIn;
		} // LyncStateEventArgs

		public event EventHandler<LyncStateEventArgs> OnLyncStateChange;
		public event EventHandler<LyncConversationWindowEventArgs> OnConversationWindowNeedsAttention;
		public event EventHandler<LyncConversationWindowEventArgs> OnConversationWindowSizeChange;


		/// <summary>
		/// Constructor.
		/// </summary>
		public LyncMonitor()
		{
			// The interval is copied into the timer only when AutoStart switches from off to on. A
			// later change takes effect only after AutoStart is turned off and on again.
			AutoStartIntervall = TimeSpan.FromSeconds(20);

			m_autostart.Elapsed += autostart_Elapsed;
			m_poll.Elapsed += poll_Elapsed;
			// When enabled, the poll timer fires every 2000 ms and only writes the tracked
			// conversations to the log.
			m_poll.Interval = 2000;
		}

		public TimeSpan AutoStartIntervall { get; set; }
		public bool MonitorConversationWindow { get; set; }

	/// <summary>
	/// Get the lync client instance. Can be null.
	/// </summary>
	public LyncClient Lync { get; private set; }
		/// <summary>
		/// Get the lync application automation instance. Can be null.
		/// </summary>
		public Microsoft.Lync.Model.Extensibility.Automation LyncAutomation { get; private set; }

		/// <summary>
		/// Enable auto restart feature.
		/// </summary>
		public bool AutoStart
		{
			get
			{
				return m_autostart.Enabled;
			}
			set
			{
				// Setting the current value again does nothing, so turning auto-start on twice
				// does not trigger a second immediate start attempt.
				if (m_autostart.Enabled == value)
					return;

				if (value)
				{
					m_autostart.Interval = AutoStartIntervall.TotalMilliseconds;
					m_autostart.Enabled = value;

					// Makes one start attempt right away instead of waiting a full interval. The
					// handler ignores its null sender and arguments.
					autostart_Elapsed(null, null);
				}
				else
					m_autostart.Enabled = value;
			}
		}

		/// <summary>
		/// Get count of registered calls.
		/// </summary>
		public int CountCalls
		{
			get
			{
				// Counts every tracked wrapper, whatever its state.
				lock (m_conversations) return m_conversations.Count;
			}
		}


		public int CountCalls_Connected
		{
			get
			{
				// Counts only wrappers whose conversation is Active and whose audio/video is
				// connected. The LINQ runs over a snapshot of the dictionary's values.
				return m_conversations.Values.Count(x => x.State == ConversationState.Active && x.AudioVideoConnected);
			}
		}

		public List<LyncConversation> Conversations
		{
			get
			{
				// Returns a copied list, so callers such as Stop can remove entries from the
				// dictionary while they iterate over the result.
				return m_conversations.Values.ToList();
			}
		}

		/// <summary>
		/// Looks up the wrapper by its raw Lync conversation key. Returns null for a null argument
		/// or for a conversation that is not tracked.
		/// </summary>
		public LyncConversation FindConversation(Conversation a_conv)
		{
			if (a_conv == null)
				return null;

			LyncConversation result = null;
			if (m_conversations.TryGetValue(a_conv, out result))
				return result;

			return null;
		}

		/// <summary>
		/// The client state. -1 if not started.
		/// </summary>
		public ClientState State
		{
			get
			{
				// Reading the client's state can throw once the client is gone. Any exception, or
				// having no client at all, yields ClientState.Invalid.
				try
				{
					var lync = Lync;
					if (lync != null)
						return lync.State;
				}
				catch
				{
				}

				return ClientState.Invalid;
			}
		}
		/// <summary>
		/// The "started" state.
		/// </summary>
		public bool IsStarted
		{
			get
			{
				try
				{
					var lync = Lync;
					// Depends on the declared order of the ClientState enum: any state after
					// Uninitialized counts as started.
					return lync != null && lync.State > ClientState.Uninitialized;
				}
				catch
				{
				}

				return false;
			}
		}

		/// <summary>
		/// The "signed-in" state.
		/// </summary>
		public bool IsSignedIn
		{
			get
			{
				try
				{
					var lync = Lync;
					return lync != null && lync.State == ClientState.SignedIn;
				}
				catch
				{
				}

				return false;
			}
		}

		// STATIC ---------------------------- C O N S T R U C T O R ---------------------------------------------
		private static readonly ClientState[] m_invalidConnectStates = new ClientState[] { ClientState.SignedOut, ClientState.Uninitialized };


		// PRIVATE ---------------------------- M E M B E R S ---------------------------------------------
		private readonly System.Timers.Timer m_autostart = new System.Timers.Timer();
		private readonly System.Timers.Timer m_poll = new System.Timers.Timer();

		/// <summary>
		/// Maps each raw Lync conversation to its wrapper. AddConversation fills it,
		/// RemoveConversation takes entries out one at a time, and Stop clears it.
		/// </summary>
		private readonly System.Collections.Concurrent.ConcurrentDictionary<Microsoft.Lync.Model.Conversation.Conversation, LyncConversation> m_conversations = new ConcurrentDictionary<Conversation, LyncConversation>();
		/// <summary>
		/// Conversation adds, removes and the delayed change comparisons are all enqueued here, not
		/// run inside the Lync event callbacks.
		/// </summary>
		private readonly ATTaskQueue m_queue = new ATTaskQueue();
		/// <summary>
		/// The last state reported to subscribers, used as OldState in the next event. It is reset
		/// to Invalid whenever the monitor stops.
		/// </summary>
		private ClientState m_lastState = ClientState.Invalid;

		/// <summary>
		/// Start listening to lync state events and klyn API intergration.
		/// </summary>
		public void Start()
		{
			// On an STA thread, Start reruns itself on a thread-pool task and returns at once
			// without waiting. A caller on such a thread therefore cannot tell from the return
			// whether the attach worked.
			if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
			{
				var task = System.Threading.Tasks.Task.Run(() => 
					{
						Start();
					});

				return;
			}

			// recursive lock
			Monitor.Enter(m_autostart);
			// Monitor locks are reentrant, so the Stop(false) calls inside this block can take the
			// same lock again.
			try
			{
				// Detaches any previous client first but leaves auto-start on, so a failed attempt
				// is retried by the timer.
				Stop(false);

				Log.Common.INFO(string.Format("LyncMonitor.Start"));

				var lync = LyncClient.GetClient(false);

				// First, acquire the client by getting the client instance.
				var state = ClientState.Invalid;
				if (lync != null)
				{
					// verify state
					state = lync.State;
				}

				// This is a state in which whe never want to do a "ConnectAsync" -> Lync.Exceptions.NotStartedByUserException
				if (m_invalidConnectStates.Contains(state))
					throw new ApplicationException(string.Format("Invalid Lync state {0}", state));

				// The client is stored before handlers are hooked. If a later step throws, the
				// catch blocks call Stop(false), which unhooks it again and sets Lync back to
				// null.
				Lync = lync;

				LyncAutomation = LyncClient.GetAutomation();

				lync.StateChanged += Lync_StateChanged;
				lync.ClientDisconnected += Lync_ClientDisconnected;
				lync.SignInDelayed += Lync_SignInDelayed;
				lync.ConversationManager.ConversationAdded += ConversationManager_ConversationAdded;
				lync.ConversationManager.ConversationRemoved += ConversationManager_ConversationRemoved;

				// Seeds the last state so the first Lync_StateChanged compares against the real
				// state. The initial event reports a move from Invalid to the current state.
				m_lastState = lync.State;
				ATCSServices.SaveInvoke(OnLyncStateChange, this, new LyncStateEventArgs(lync.State, ClientState.Invalid));

				// Adds conversations that existed before the attach and marks them as already
				// existing. This call runs directly on this thread, not through the queue.
				UpdateConversations();

				Log.Common.INFO(() => string.Format("LyncMonitor.Start: LYNC CONNECTED success, state={0}", lync.State));

				return;
			}
			catch (ClientNotFoundException ex)
			{
				// Expected while the client is not running, for example during auto-start retries,
				// so the exception is only traced.
				Stop(false);

				Log.Common.TRACE(ex);
			}
			catch (NotStartedByUserException ex)
			{
				// Also expected during retries and only traced. The Stop(false) in each catch
				// undoes a partial attach and leaves Lync null, so IsStarted is false and
				// auto-start keeps trying.
				Stop(false);

				Log.Common.TRACE(ex);
			}
			catch (Exception ex)
			{
				Stop(false);

				// Any other failure is logged as an error, and the partial attach is undone the
				// same way.
				Log.Common.ERROR(() => string.Format("LyncMonitor.Start: {0}", ex));
			}
			finally
			{
				// Releases the lock on every path, including the early return after a successful
				// attach.
				Monitor.Exit(m_autostart);
			}
		}

		/// <summary>
		/// Stop listening to lync state events and lync API integration.
		/// </summary>
		public void Stop()
		{
			// The public Stop also turns auto-start off, so the monitor stays detached until Start
			// or AutoStart is used again.
			Stop(true);
		}

		/// <summary>
		/// Stop listening to lync state events and lync API integration.
		/// </summary>
		private void Stop(bool a_cancelAutoStart)
		{
			Monitor.Enter(m_autostart);
			try
			{
				// The AutoStart setter runs while this lock is held. For false it only disables
				// the timer and does not try to lock again.
				if (a_cancelAutoStart)
					AutoStart = false;

				m_poll.Enabled = false;

				var lync = Lync;
				// Lync is cleared before anything is unhooked, so IsStarted reads false right away
				// and a second Stop returns at the null check.
				Lync = null;

				if (lync == null) // already stopped?
					return;

				Log.Common.INFO("LyncMonitor.Stop, LYNC DISCONNECTED");

				lync.StateChanged -= Lync_StateChanged;
				lync.ClientDisconnected -= Lync_ClientDisconnected;
				lync.SignInDelayed -= Lync_SignInDelayed;
				lync.ConversationManager.ConversationAdded -= ConversationManager_ConversationAdded;
				lync.ConversationManager.ConversationRemoved -= ConversationManager_ConversationRemoved;

				LyncAutomation = null;

				// Each wrapper is unhooked and dropped without raising any event, so subscribers
				// get no remove notifications when the monitor stops. Clear then takes out
				// whatever is still left.
				foreach (var conv in Conversations)
					RemoveConversation(conv.Conversation, false);
				m_conversations.Clear();

				m_poll.Enabled = false;
				// Resetting to Invalid means the next Start reports its state change starting from
				// Invalid.
				m_lastState = ClientState.Invalid;
			}
			catch (Exception ex)
			{
				// Failures while detaching are only traced. The finally still releases the lock.
				Log.Common.TRACE(ex);
			}
			finally
			{
				Monitor.Exit(m_autostart);
			}
		}

		private void autostart_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Runs on a timer thread. It retries Start only while auto-start is still on and
				// no client is attached, and it swallows exceptions.
				if (AutoStart && !IsStarted)
				{
					Log.Common.INFO("LyncMonitor.AutoStart: pending...");
					Start();
				}
			}
			catch
			{
			}
		}
		private void Lync_SignInDelayed(object sender, SignInDelayedEventArgs e)
		{
			Log.Common.INFO(() => string.Format("LyncMonitor.Lync_SignInDelayed: EstimatedStartDelay={0}, StatusCode={1}", e.EstimatedStartDelay, e.StatusCode));
		}
		private void Lync_ClientDisconnected(object sender, EventArgs e)
		{
			Log.Common.INFO("LyncMonitor.Lync_ClientDisconnected");

			// The old state must be read before Stop resets it to Invalid. If it was already
			// Invalid, subscribers were never told about a live state, so no event is raised.
			var oldState = m_lastState;
			Stop(false);
			if (oldState == ClientState.Invalid)
				return;

			// Reports the lost client as a move to Invalid.
			ATCSServices.SaveInvoke(OnLyncStateChange, this, new LyncStateEventArgs(ClientState.Invalid, oldState));
		}


		private void Lync_StateChanged(object sender, ClientStateChangedEventArgs e)
		{
			Log.Common.INFO(() => string.Format("LyncMonitor.Lync_StateChanged: {0}->{1}, StatusCode={2}", e.OldState, e.NewState, e.StatusCode));

			var oldState = m_lastState;
			var newState = e.NewState;

			// SignedOut and Uninitialized count as losing the client: the monitor detaches and
			// reports Invalid. Stop has already reset m_lastState to Invalid. For example,
			// SignedIn to SignedOut raises an event with NewState Invalid and OldState SignedIn.
			if (m_invalidConnectStates.Contains(newState))
			{
				newState = ClientState.Invalid;
				Stop(false);
			}
			else
			{
				m_lastState = newState;
			}

			// Skips the event when the reported state did not actually change. This happens, for
			// example, when a state that maps to Invalid arrives while the last state is already
			// Invalid.
			if (newState == oldState)
				return;


			ATCSServices.SaveInvoke(OnLyncStateChange, this, new LyncStateEventArgs(newState, oldState));
		}

		private void ConversationManager_ConversationRemoved(object sender, ConversationManagerEventArgs e)
		{
			Log.Common.INFO(() => string.Format("LyncMonitor.ConversationManager_ConversationRemoved: {0}", e.Conversation.TraceObject()));

			// Removal is queued rather than done inside the Lync callback, on the same queue as
			// adds and change comparisons.
			m_queue.EnqueueAction(
				() =>
				{
					RemoveConversation(e.Conversation, true);
				}
			);
		}
		private void RemoveConversation(Conversation a_conv, bool a_fireEvent)
		{
			if (a_conv == null)
				return;

			// Handlers are removed before the dictionary is checked, so they come off even when
			// the conversation is no longer tracked.
			a_conv.ActionAvailabilityChanged			-= Conversation_ActionAvailabilityChanged;
			a_conv.ContextDataReceived					-= Conversation_ContextDataReceived;
			a_conv.ContextDataSent						-= Conversation_ContextDataSent;
			a_conv.ConversationContextLinkClicked       -= Conversation_ConversationContextLinkClicked;
			a_conv.InitialContextReceived				-= Conversation_InitialContextReceived;
			a_conv.InitialContextSent					-= Conversation_InitialContextSent;
			a_conv.ParticipantAdded						-= Conversation_ParticipantAdded;
			a_conv.ParticipantRemoved					-= Conversation_ParticipantRemoved;
			a_conv.PropertyChanged						-= Conversation_PropertyChanged;
			a_conv.StateChanged							-= Conversation_StateChanged;

			LyncConversation lc = null;
			// Returns quietly when the wrapper was already removed, for example by Stop or by a
			// repeated Removed event. Each wrapper is therefore announced as removed at most once.
			if (m_conversations.TryRemove(a_conv, out lc) == false)
				return;

			// Unhooks the audio/video and window objects the wrapper holds at this point, using
			// the same methods passed to it at construction.
			DeinitAudioVideo(lc.AudioVideo);
			DeinitWindow(lc.Window);

			LyncConversation.Changed? changed = null;

			if (a_fireEvent)
			{
				// The BeginUpdate/EndUpdate pair that FireConversationChange splits across a delay
				// runs back to back here. Any change still pending is raised as a final
				// OnConversationChange before OnConversationRemove.
				changed = lc.EndUpdate(lc.BeginUpdate());
				if (changed != LyncConversation.Changed.Empty)
					ATCSServices.SaveInvoke(OnConversationChange, this, new LyncConversationEventArgs(lc, changed.Value));
			}

			Log.Common.INFO(() => string.Format("LyncMonitor.RemoveConversation: changed={0}, {1}", changed, lc));

			if (a_fireEvent)
				ATCSServices.SaveInvoke(OnConversationRemove, this, new LyncConversationEventArgs(lc, LyncConversation.Changed.Empty));
		}

		private void ConversationManager_ConversationAdded(object sender, ConversationManagerEventArgs e)
		{
			Log.Common.INFO(() => string.Format("LyncMonitor.ConversationManager_ConversationAdded: {0}", e.Conversation.TraceObject()));

			// Adding is queued just like removing, so Start's UpdateConversations and this handler
			// can both reach AddConversation for the same conversation.
			m_queue.EnqueueAction(
				() =>
				{
					AddConversation(e.Conversation);
				}
			);
		}
		private void AddConversation(Conversation a_conv, bool a_alreadyExisting = false)
		{
			if (a_conv == null)
				return;

			// A conversation that is already tracked is skipped, so a second add never
			// double-subscribes its handlers or fires OnConversationAdd twice.
			if (m_conversations.ContainsKey(a_conv))
			{
				Log.Common.INFO(() => string.Format("LyncMonitor.AddConversation: existing conversation ignored {0}", a_conv.TraceObject()));
				return;
			}

			// Only conversation-level handlers are attached here. Participant handlers are
			// attached in Conversation_ParticipantAdded as participants arrive.
			a_conv.ActionAvailabilityChanged			+= Conversation_ActionAvailabilityChanged;
			a_conv.ContextDataReceived					+= Conversation_ContextDataReceived;
			a_conv.ContextDataSent						+= Conversation_ContextDataSent;
			a_conv.ConversationContextLinkClicked       += Conversation_ConversationContextLinkClicked;
			a_conv.InitialContextReceived				+= Conversation_InitialContextReceived;
			a_conv.InitialContextSent					+= Conversation_InitialContextSent;
			a_conv.ParticipantAdded						+= Conversation_ParticipantAdded;
			a_conv.ParticipantRemoved					+= Conversation_ParticipantRemoved;
			a_conv.PropertyChanged						+= Conversation_PropertyChanged;
			a_conv.StateChanged							+= Conversation_StateChanged;

			// The wrapper receives the four hook and unhook methods for its audio/video modality
			// and window, plus the flag for conversations found during Start.
			var lc = new LyncConversation(this, a_conv, InitAudioVideo, DeinitAudioVideo, InitWindow, DeinitWindow, a_alreadyExisting);
			m_conversations[a_conv] = lc;

			Log.Common.INFO(() => string.Format("LyncMonitor.AddConversation: {0}", lc));

			// New conversations are announced with Changed.Empty. Later differences arrive through
			// OnConversationChange.
			ATCSServices.SaveInvoke(OnConversationAdd, this, new LyncConversationEventArgs(lc, LyncConversation.Changed.Empty));
		}


		private void InitAudioVideo(AVModality a_av)
		{
			if (a_av == null)
				return;

			a_av.ActionAvailabilityChanged				+= AudioVideo_ActionAvailabilityChanged;
			a_av.AVModalityPropertyChanged				+= AudioVideo_AVModalityPropertyChanged;
			a_av.IsContributingChanged					+= AudioVideo_IsContributingChanged;
			a_av.ModalityStateChanged					+= AudioVideo_ModalityStateChanged;
			a_av.StreamStateChanged						+= AudioVideo_StreamStateChanged;
			// The audio channel can be null, and its StateChanged is hooked only when present.
			// DeinitAudioVideo applies the same check when unhooking.
			if (a_av.AudioChannel != null)
				a_av.AudioChannel.StateChanged			+= AudioVideo_AudioChannelStateChanged;
		}
		private void DeinitAudioVideo(AVModality a_av)
		{
			if (a_av == null)
				return;

			a_av.ActionAvailabilityChanged				-= AudioVideo_ActionAvailabilityChanged;
			a_av.AVModalityPropertyChanged				-= AudioVideo_AVModalityPropertyChanged;
			a_av.IsContributingChanged					-= AudioVideo_IsContributingChanged;
			a_av.ModalityStateChanged					-= AudioVideo_ModalityStateChanged;
			a_av.StreamStateChanged						-= AudioVideo_StreamStateChanged;
			if (a_av.AudioChannel != null)
				a_av.AudioChannel.StateChanged			-= AudioVideo_AudioChannelStateChanged;
		}

		private void InitWindow(ConversationWindow a_wnd)
		{
			if (a_wnd == null)
				return;

			a_wnd.StateChanged									+= Window_StateChanged;
			a_wnd.InformationChanged							+= Window_InformationChanged;
			a_wnd.ActionAvailabilityChanged						+= Window_ActionAvailabilityChanged;
			a_wnd.NeedsAttention								+= Window_NeedsAttention;
			a_wnd.NeedsSizeChange								+= Window_NeedsSizeChange;
		}
		private void DeinitWindow(ConversationWindow a_wnd)
		{
			if (a_wnd == null)
				return;

			a_wnd.StateChanged									-= Window_StateChanged;
			a_wnd.InformationChanged							-= Window_InformationChanged;
			a_wnd.ActionAvailabilityChanged						-= Window_ActionAvailabilityChanged;
			a_wnd.NeedsAttention								-= Window_NeedsAttention;
			a_wnd.NeedsSizeChange								-= Window_NeedsSizeChange;
		}



		#region Conversation event handlers
		/// <summary>
		/// Every conversation handler logs the event and then hands the sender to
		/// FireConversationChange. If the cast gives null, FindConversation returns null and no
		/// event follows.
		/// </summary>
		private void Conversation_StateChanged(object sender, ConversationStateChangedEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_StateChanged({0}): {1}->{2}, StatusCode={3}", conv.TraceObject(), e.OldState, e.NewState, e.StatusCode));

            FireConversationChange(conv);
		}
		private void Conversation_PropertyChanged(object sender, ConversationPropertyChangedEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_PropertyChanged({0}): {1}={2}", conv.TraceObject(), e.Property, e.Value??"<null>"));

            FireConversationChange(conv);
		}
		private void Conversation_ParticipantRemoved(object sender, ParticipantCollectionChangedEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ParticipantRemoved({0}): {1}: {2}", conv.TraceObject(), e.Participant.TraceObject(), e.StatusCode));

			// Mirrors Conversation_ParticipantAdded, so a participant that leaves stops routing
			// its events to the conversation.
			e.Participant.ActionAvailabilityChanged			-= Participant_ActionAvailabilityChanged;
			e.Participant.IsMutedChanged					-= Participant_IsMutedChanged;
			e.Participant.PropertyChanged					-= Participant_PropertyChanged;

            FireConversationChange(conv);
        }
		private void Conversation_ParticipantAdded(object sender, ParticipantCollectionChangedEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ParticipantAdded({0}): {1}: {2}", conv.TraceObject(), e.Participant.TraceObject(), e.StatusCode));

			// Participant events are routed to the participant's owning conversation through
			// FireConversationChange(Participant).
			e.Participant.ActionAvailabilityChanged			+= Participant_ActionAvailabilityChanged;
			e.Participant.IsMutedChanged					+= Participant_IsMutedChanged;
			e.Participant.PropertyChanged					+= Participant_PropertyChanged;

            FireConversationChange(conv);
        }
		private void Conversation_InitialContextSent(object sender, InitialContextEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_InitialContextSent({0}): Id={1}: {2}", conv.TraceObject(), e.ApplicationId??"0", e.ApplicationData??""));

            FireConversationChange(conv);
        }
		private void Conversation_InitialContextReceived(object sender, InitialContextEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_InitialContextReceived({0}): Id={1}: {2}", conv.TraceObject(), e.ApplicationId??"0", e.ApplicationData??""));

            FireConversationChange(conv);
        }
		private void Conversation_ConversationContextLinkClicked(object sender, InitialContextEventArgs e)
		{
			var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ConversationContextLinkClicked({0}): Id={1}: {2}", conv.TraceObject(), e.ApplicationId??"0", e.ApplicationData??""));

			FireConversationChange(conv);
		}
		private void Conversation_ContextDataSent(object sender, ContextEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ContextDataSent({0}): Id={1}: {2}/{3}", conv.TraceObject(), e.ApplicationId??"0", e.ContextDataType??"?", e.ContextData??""));

            FireConversationChange(conv);
        }
		private void Conversation_ContextDataReceived(object sender, ContextEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ContextDataReceived({0}): Id={1}: {2}/{3}", conv.TraceObject(), e.ApplicationId??"0", e.ContextDataType??"?", e.ContextData??""));

            FireConversationChange(conv);
        }
		private void Conversation_ActionAvailabilityChanged(object sender, ConversationActionAvailabilityEventArgs e)
		{
		    var conv = sender as Microsoft.Lync.Model.Conversation.Conversation;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ActionAvailabilityChanged({0}): {1}={2}", conv.TraceObject(), e.Action, e.IsAvailable));

            FireConversationChange(conv);
        }
		#endregion

		#region Participant event handlers
		/// <summary>
		/// Participant, audio/video and window handlers all log the event and then use the
		/// overloads below to resolve the sender to its owning conversation.
		/// </summary>
		private void Participant_PropertyChanged(object sender, ParticipantPropertyChangedEventArgs e)
		{
			var part = sender as Participant;
			Log.Common.INFO(() => string.Format("LyncMonitor.Participant_PropertyChanged({0}): {1}", part.TraceObject(), e.Property));

            FireConversationChange(part);
        }
		private void Participant_IsMutedChanged(object sender, MutedChangedEventArgs e)
		{
			var part = sender as Participant;
			Log.Common.INFO(() => string.Format("LyncMonitor.Participant_IsMutedChanged({0}): muted={1}", part.TraceObject(), e.IsMuted));

            FireConversationChange(part);
		}
		private void Participant_ActionAvailabilityChanged(object sender, ParticipantActionAvailabilityChangedEventArgs e)
		{
		    var part = sender as Participant;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ActionAvailabilityChanged({0}): {1}={2}", part.TraceObject(), e.Action, e.IsAvailable));

            FireConversationChange(part);
        }
		#endregion

		#region AudioVideo event handlers
		private void AudioVideo_StreamStateChanged(object sender, StreamStateChangedEventArgs e)
		{
			var av = sender as AVModality;
			Log.Common.INFO(() => string.Format("LyncMonitor.AudioVideo_StreamStateChanged({0}): direction={1}, active={2}", av.TraceObject(), e.Direction, e.IsActive));

            FireConversationChange(av);
        }
		private void AudioVideo_ModalityStateChanged(object sender, ModalityStateChangedEventArgs e)
		{
			var av = sender as AVModality;
			Log.Common.INFO(() => string.Format("LyncMonitor.AudioVideo_ModalityStateChanged({0}): {1}->{2}, StatusCode={3}", av.TraceObject(), e.OldState, e.NewState, e.StatusCode));

            FireConversationChange(av);
		}
		private void AudioVideo_IsContributingChanged(object sender, IsContributingChangedEventArgs e)
		{
			var av = sender as AVModality;
			Log.Common.INFO(() => string.Format("LyncMonitor.AudioVideo_ModalityStateChanged({0}): contributing={1}", av.TraceObject(), e.IsContributing));

            FireConversationChange(av);
		}
		private void AudioVideo_AVModalityPropertyChanged(object sender, ModalityPropertyChangedEventArgs e)
		{
			var av = sender as AVModality;
			Log.Common.INFO(() => string.Format("LyncMonitor.AudioVideo_AVModalityPropertyChanged({0}): {1}", av.TraceObject(), e.Property));

            FireConversationChange(av);
        }
		private void AudioVideo_ActionAvailabilityChanged(object sender, ModalityActionAvailabilityChangedEventArgs e)
		{
		    var av = sender as AVModality;
			Log.Common.INFO(() => string.Format("LyncMonitor.Conversation_ActionAvailabilityChanged({0}): {1}={2}", av.TraceObject(), e.Action, e.IsAvailable));

            FireConversationChange(av);
        }
		private void AudioVideo_AudioChannelStateChanged(object sender, ChannelStateChangedEventArgs e)
		{
		    var ac = sender as Microsoft.Lync.Model.Conversation.AudioVideo.AudioChannel;
			Log.Common.INFO(() => string.Format("LyncMonitor.AudioVideo_AudioChannelStateChanged({0}): {1}->{2}", ac.TraceObject(), e.OldState, e.NewState));

            // The audio channel is resolved to its conversation through Modality.Conversation.
            FireConversationChange(ac);
        }
		#endregion

		#region Window event handlers
		/// <summary>
		/// Size-change and attention requests skip the delay and the queue. They are raised on a
		/// separate task with the Lync arguments, and any exception is swallowed.
		/// </summary>
		private void Window_NeedsSizeChange(object sender, ConversationWindowNeedsSizeChangeEventArgs e)
		{
			var wnd = sender as ConversationWindow;
			Log.Common.INFO(() => string.Format("LyncMonitor.Window_NeedsSizeChange({0})", wnd.TraceObject()));

			try
			{
				// The window's conversation must already be tracked, otherwise nothing is raised.
				var lc = FindConversation(wnd.Conversation);
				if (lc != null)
				{
					Task.Run(() => ATCSServices.SaveInvoke(OnConversationWindowSizeChange, this, new LyncConversationWindowEventArgs(lc, e)));
				}
			}
			catch
			{
			}


		}
		private void Window_NeedsAttention(object sender, ConversationWindowNeedsAttentionEventArgs e)
		{
			var wnd = sender as ConversationWindow;
			Log.Common.INFO(() => string.Format("LyncMonitor.Window_NeedsSizeChange({0})", wnd.TraceObject()));

			try
			{
				var lc = FindConversation(wnd.Conversation);
				if (lc != null)
				{
					Task.Run(() => ATCSServices.SaveInvoke(OnConversationWindowNeedsAttention, this, new LyncConversationWindowEventArgs(lc)));
				}
			}
			catch
			{
			}
		}
		private void Window_ActionAvailabilityChanged(object sender, ConversationWindowActionAvailabilityChangedEventArgs e)
		{
			var wnd = sender as ConversationWindow;
			Log.Common.INFO(() => string.Format("LyncMonitor.Window_ActionAvailabilityChanged({0})", wnd.TraceObject()));

			FireConversationChange(wnd);
		}
		private void Window_InformationChanged(object sender, ConversationWindowInformationChangedEventArgs e)
		{
			var wnd = sender as ConversationWindow;
			Log.Common.INFO(() => string.Format("LyncMonitor.Window_InformationChanged({0})", wnd.TraceObject()));

			FireConversationChange(wnd);
		}

		private void Window_StateChanged(object sender, ConversationWindowStateChangedEventArgs e)
		{
			var wnd = sender as ConversationWindow;
			Log.Common.INFO(() => string.Format("LyncMonitor.Window_StateChanged({0})", wnd.TraceObject()));

			FireConversationChange(wnd);
		}
		#endregion

		/// <summary>
		/// Each overload resolves its object to the owning Conversation and swallows exceptions
		/// from the property reads, so a Lync callback never throws back into the client.
		/// </summary>
		private void FireConversationChange(AudioChannel a_ac)
		{
			try
			{
	            if (a_ac != null)
	                FireConversationChange(a_ac.Modality.Conversation);
			}
			catch
			{
			}
		}
		private void FireConversationChange(AVModality a_av)
		{
			try
			{
	            if (a_av != null)
	                FireConversationChange(a_av.Conversation);
			}
			catch
			{
			}
		}
		private void FireConversationChange(ConversationWindow a_wnd)
		{
			try
			{
	            if (a_wnd != null)
	                FireConversationChange(a_wnd.Conversation);
			}
			catch
			{
			}
		}

		private void FireConversationChange(Participant a_part)
		{
			try
			{
	            if (a_part != null)
	                FireConversationChange(a_part.Conversation);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Each event calls BeginUpdate immediately and runs the matching EndUpdate 50 ms later on
		/// the queue. OnConversationChange is raised only when EndUpdate returns something other
		/// than Changed.Empty.
		/// </summary>
		private void FireConversationChange(Conversation a_conv)
		{
			var lc = FindConversation(a_conv);
			if (lc != null)
			{
				var beginUpdate = lc.BeginUpdate();

				Task.Delay(50).ContinueWith(t =>
				{
					m_queue.EnqueueAction(() =>
						{
							// If the conversation was removed during the delay, the comparison is
							// skipped, so no change event follows its remove event.
							if (m_conversations.ContainsKey(a_conv))
							{
								var changed = lc.EndUpdate(beginUpdate);
								if (changed != LyncConversation.Changed.Empty)
								{
									Log.Common.INFO(() => string.Format("LyncMonitor.FireConversationChange: changed={0}, {1}", changed, lc));
									ATCSServices.SaveInvoke(OnConversationChange, this, new LyncConversationEventArgs(lc, changed));
								}
							}
						});
				});
			}
		}

		private void UpdateConversations()
		{
			try
			{
				// Only runs while signed in. Each conversation the client already has and that is
				// not yet tracked is added with the already-existing flag, and exceptions are
				// swallowed, which can leave only part of them added.
				if (!IsSignedIn)
					return;

				foreach (var conv in Lync.ConversationManager.Conversations)
				{
					if (FindConversation(conv) == null)
					{
						Log.Common.INFO(() => string.Format("LyncMonitor.UpdateCalls: UpdateConversations {0}", conv.TraceObject()));
						AddConversation(conv, true);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Purely diagnostic: it logs the tracked count and then each wrapper. Errors are logged
		/// without stopping the timer.
		/// </summary>
		private void poll_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				Log.Common.INFO(() => string.Format("LyncMonitor.Poll: count={0}", m_conversations.Count));

				foreach (var conv in m_conversations.Values)
				{
					Log.Common.INFO(() => string.Format("LyncMonitor.Poll: {0}", conv));
				}
			}
			catch (Exception ex)
			{
				Log.Common.ERROR(() => string.Format("LyncMonitor.Poll: {0}", ex));
			}
		}
	} // LyncMonitor
} // namespace CALBEREL.Dashboard.Client

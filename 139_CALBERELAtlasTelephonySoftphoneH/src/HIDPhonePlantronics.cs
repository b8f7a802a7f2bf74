using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Interop.Plantronics;
using System.Threading.Tasks.Schedulers;

namespace CALBEREL.Atlas.Telephony.Softphone.HIDExternal
{
	/// <summary>
	/// Provide a dynamic interface into the unmanaged Plantronics HD library
	/// to play along with the managed IHIDPhoneExternal interface.
	/// </summary>
	public class HIDPhonePlantronics : DynamicObject, IHIDPhoneExternal
	{
		private static readonly TimeSpan m_keepAliveTime = TimeSpan.FromSeconds(60);
		private static readonly HashSet<CallState> m_filterChange = new HashSet<CallState> {
			CallState.CallState_RejectCall,
			CallState.CallState_Resumecall,
			CallState.CallState_TerminateCall,
			CallState.CallState_AcceptCall,
			CallState.CallState_HoldCall,
		};

		private Action<(uint? HidButtonLamps, ulong[] HidInputReport)> m_raiseInputReport;
		private Action m_raiseClosed;
		private Action<(uint type, Func<string> msg, string memberName, string filePath, int lineNumber)> m_raiseLogMessage;

		private COMSessionManager m_ptSessionManager;
		private COMSession m_ptSession;
		private COMCallCommand m_ptCallCommand;
		private COMDevice m_ptDevice;
		private COMDeviceListener m_ptDeviceListener;

		private int m_nextCallId;

		private readonly ConcurrentDictionary<Guid, (COMCall Call, HidCallState CallState)> m_calls = new ConcurrentDictionary<Guid, (COMCall Call, HidCallState CallState)>();
		private readonly Queue<((Guid Guid, HidCallState CallState) Call, CallState a_callState)> m_pendingCallChange = new Queue<((Guid Guid, HidCallState CallState) Call, CallState a_callState)>();
		private readonly SingleThreadTaskScheduler m_scheduler;
		private readonly TaskFactory m_factory;
		private Task m_pendingCallChangeTask;
		private readonly TimeSpan CallChangeDelay = TimeSpan.FromMilliseconds(150);

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_pid">HID product PID (input only).</param>
		/// <param name="a_devicePath">HID product device path (input only).</param>
		/// <param name="a_productName">HID product name (input only).</param>
		public HIDPhonePlantronics(ushort a_pid, string a_devicePath, string a_productName)
		{
			m_scheduler = new SingleThreadTaskScheduler(null, ThreadPriority.Normal, ApartmentState.MTA);
			m_factory = new TaskFactory(m_scheduler);

			// Set read only properties
			Pid = a_pid;
			DevicePath = a_devicePath;
			ProductName = a_productName;
		}

		/// <summary>
		/// Return a pretty string showing various stuff about this instance.
		/// </summary>
		/// <returns>Pretty string.</returns>
		public override string ToString()
			=> $"HIDPhonePlantronics(PID=0x{Pid:X4}, {ProductName}, #calls={m_calls.Count})";

		/// <summary>
		/// Retrieve trace information.
		/// </summary>
		/// <returns>Trace information.</returns>
		public string Trace()
		{
			return $"{this}: ver={Version}";
		}

		/// <summary>
		/// HID product PID value (decoded from the product identification).
		/// </summary>
		public ushort Pid { get; }

		/// <summary>
		/// HID product device path (input text).
		/// </summary>
		public string DevicePath { get; }

		/// <summary>
		/// HID product name (input text).
		/// </summary>
		public string ProductName { get; }

		/// <summary>
		/// Entity version number
		/// </summary>
		public int Version { get => 1; }

		/// <summary>
		/// Open the connection to this external HID phone instance.
		/// </summary>
		/// <param name="a_raiseInputReport">Raise input report callback (in).</param>
		/// <param name="a_raiseClosed">Raise closed callback (in).</param>
		/// <param name="a_raiseLogMessage">Raise log message (in).</param>
		/// <returns>TRUE on success, FALSE on error.</returns>
		public bool Open(
			Action<(uint?, ulong[])> a_raiseInputReport,
			Action a_raiseClosed,
			Action<(uint, Func<string>, string, string, int)> a_raiseLogMessage)
		{
			// All COM objects are created and used on one dedicated MTA thread; every later call
			// goes through the same scheduler.
			return SwitchToThread(() =>
			{
				Log(HidLogType.Info, () => $"{this}: Open");

				// Set callbacks
				m_raiseInputReport = a_raiseInputReport;
				m_raiseClosed = a_raiseClosed;
				m_raiseLogMessage = a_raiseLogMessage;

				// Create the Plantronics Session manager.
				m_ptSessionManager = new COMSessionManager();
				if (m_ptSessionManager == null)
					return false;

				// Create the Plantronics COM session.
				m_ptSession = m_ptSessionManager.CreateSession();
				if (m_ptSession == null)
					return false;

				// PID validity check (activeDevice PID, version and vendor contain Plantronics)
				m_ptDevice = m_ptSession.GetActiveDevice();
				// Open fails when the active device does not have the PID this instance was
				// created for, so several instances can be tried in turn for the connected device.
				if (m_ptDevice.ProductId != Pid)
				{
					Log(HidLogType.Info, () => $"{this}: Active device has different PID=0x{m_ptDevice.ProductId:X4}");
					return false;
				}

				// Hook for device state changed event
				m_ptSessionManager.onDeviceStateChanged_event += new PlantronicsSessionManagerEvents_onDeviceStateChanged_Delegate(m_ptSessionManager_onDeviceStateChanged);

				// Hook for call state changed event
				m_ptSession.onCallStateChanged_event += new PlantronicsSessionEvents_onCallStateChanged_Delegate(m_ptSession_onCallStateChanged);

				// Set the dynamic Call API via the call command object.
				m_ptSession.get_Device<COMCallCommand>(out m_ptCallCommand);

				// Set the device
				m_ptDevice.Connect();
				m_ptDevice.get_Listener(out m_ptDeviceListener);

				// Hook for headset state changed event
				m_ptDeviceListener.onHeadsetStateChanged_event += new PlantronicsDeviceListenerEvents_onHeadsetStateChanged_Delegate(m_ptDeviceListener_onHeadsetStateChanged);

				// Hook for headset buttons
				m_ptDeviceListener.onHeadsetButtonPressed_event += new PlantronicsDeviceListenerEvents_onHeadsetButtonPressed_Delegate(m_ptDeviceListener_onHeadsetButtonPressed);

				// Keep alive
				KeepAlive();

				return true;
			});
		}

		/// <summary>
		/// Close the connection to the external HID phone instance.
		/// (Stop any external sound processing and sound IO.)
		/// </summary>
		public void Close()
		{
			Close(false);
		}

		private void Close(bool a_openPending)
		{
			// A plain Close clears the closed callback first, so no closed event is raised for a
			// close the owner asked for.
			if (!a_openPending)
				m_raiseClosed = null;

			SwitchToThread(true, () =>
			{
				int cnt = 0;
				// Each release step is guarded separately so one failing COM release does not stop
				// the others; cnt counts the steps tried.
				void Do(Action a_action)
				{
					try
					{
						cnt++;
						a_action();
					}
					catch (Exception ex)
					{
						// Error -> Ignore
						Log(HidLogType.Error, () => $"{ex}");
					}
				}

				Do(() => Marshal.ReleaseComObject(m_ptDeviceListener));
				m_ptDeviceListener = null;

				Do(() => Marshal.ReleaseComObject(m_ptDevice));
				m_ptDevice = null;

				Do(() => Marshal.ReleaseComObject(m_ptCallCommand));
				m_ptCallCommand = null;

				// The session is unregistered from the manager before both are released.
				Do(() => m_ptSessionManager.Unregister(m_ptSession));

				Do(() => Marshal.ReleaseComObject(m_ptSession));
				m_ptSession = null;

				Do(() => Marshal.ReleaseComObject(m_ptSessionManager));
				m_ptSessionManager = null;

				Log(HidLogType.Info, () => $"Close: cnt={cnt}");
			});
		}

		/// <summary>
		/// Do what's necessary to keep the connection alive.
		/// </summary>
		/// <param name="a_ptSessionManager">Session manager object recently created (optional).</param>
		private async void KeepAlive(COMSessionManager a_ptSessionManager = null)
		{
			// Wait for next keep alive run
			var ptSessionManager = a_ptSessionManager ?? m_ptSessionManager;
			// Each keep-alive run is tied to one session manager; once Close or a reopen swaps the
			// manager, or the closed callback has been cleared, the chain stops.
			if ((ptSessionManager == null) || 
				!ReferenceEquals(ptSessionManager, m_ptSessionManager) || 
				(m_raiseClosed == null))
			{
				return;
			}
			await Task.Delay(m_keepAliveTime).ConfigureAwait(false);
			// The same check is repeated after the 60 second wait because Close may have run in
			// the meantime.
			if (!ReferenceEquals(ptSessionManager, m_ptSessionManager) ||
				(m_raiseClosed == null))
			{
				return;
			}

			// Do the actual keep alive on local thread
			SwitchToThread(true, () =>
			{
				try
				{
					// Keep alive test on the Plantronics COM session.
					_ = ptSessionManager.CallManagerState.Calls;
				}
				catch (Exception ex)
				{
					if (ex is COMException ||
						ex is InvalidComObjectException ||
						ex is InvalidCastException)
					{
						// Error -> Close
						Log(HidLogType.Error, () => $"{this}: KeepAlive-reconnect -> closing");
						RaiseClosed();
					}
					else
					{
						// Error -> Ignore
						Log(HidLogType.Error, () => $"{this}: KeepAlive-failed: {ex}");
					}
				}
			});

			// Keep alive again
			KeepAlive(ptSessionManager);
		}

		/// <summary>
		/// Set HID phone device button lamps.
		/// </summary>
		/// <param name="a_hidButtonLamps">Optional button lamps, completely replaces the existing lamp states.</param>
		/// <param name="a_hidButtonLampsMask">Optional button lamps mask, combined with mask new state only touches the lamp flags from the changed ones.</param>
		/// <param name="a_calls">Optional call states, with item1 the unique call ID and item2 the call state.</param>
		public void RaiseOutputReport(
			uint? a_hidButtonLamps = default(uint?),
			uint? a_hidButtonLampsMask = default(uint?),
			(Guid, uint)[] a_calls = default((Guid, uint)[]) )
		{
			SwitchToThread(false, () =>
			{
				try
				{
					// Convert button lamps
					HidButtonLamp? hidButtonLamps = null;
					HidButtonLamp? hidButtonLampsMask = null;
					(Guid CallId, HidCallState CallState)[] calls = null;
					if (a_hidButtonLamps.HasValue)
						hidButtonLamps = (HidButtonLamp)a_hidButtonLamps.Value;
					if (a_hidButtonLampsMask.HasValue)
						hidButtonLampsMask = (HidButtonLamp)a_hidButtonLampsMask.Value;
					if (a_calls != null)
						calls = a_calls.Select(eh => (eh.Item1, (HidCallState)eh.Item2)).ToArray();

					if ((m_ptCallCommand != null) && (calls != null))
					{
						// Any known call missing from the new list is treated as Idle, so calls
						// the softphone no longer reports are terminated on the headset and later
						// removed.
						var callList = calls.ToList();
						foreach (var id in m_calls.Keys)
						{
							if (!callList.Any(el => el.CallId == id))
								callList.Add((id, HidCallState.Idle));
						}

						foreach (var c in callList)
						{
							// Create, Update or Remove call
							m_calls.AddOrUpdate(
								c.CallId,
								em => {
									// Ids wrap back to 1 on overflow so the device never sees zero
									// or a negative id.
									m_nextCallId++;
									if (m_nextCallId <= 0)
										m_nextCallId = 1;
									var eh = new COMCall() { Id = m_nextCallId };
									UpdateCall(eh, null, c.CallState);
									return (eh, c.CallState);
								},
								(en, it) => {
									UpdateCall(it.Call, it.CallState, c.CallState);
									return (it.Call, c.CallState);
								} );
						}

						// Remove idle calls
						RemoveIdleCalls();
					}

					// Mute
					if (hidButtonLamps.HasValue &&
					    (0 != (uint?)(hidButtonLampsMask & HidButtonLamp.Mute)))
						UpdateMute(0 != (uint?)(hidButtonLamps & HidButtonLamp.Mute));
				}
				catch (Exception ex)
				{
					// Error -> Ignore
					Log(HidLogType.Error, () => $"{this}: {ex}");
				}
			} );
		}

		internal void Log(HidLogType a_type, 
			Func<string> a_message,
			[CallerMemberName] string a_memberName = "", 
			[CallerFilePath] string a_filePath = "", 
			[CallerLineNumber] int a_lineNumber = 0)
		{
			try
			{
				m_raiseLogMessage?.Invoke( ((uint)a_type, a_message, a_memberName, a_filePath, a_lineNumber) );
			}
			catch
			{
				// ignore
			}
		}

		/// <summary>
		/// Update a specific call to a specific state.
		/// </summary>
		/// <param name="a_call">Call object (require).</param>
		/// <param name="a_oldState">Existing state of call: NULL = not used yet, Idle = not used anymore.</param>
		/// <param name="a_newState">Call state (required).</param>
		private void UpdateCall(COMCall a_call, HidCallState? a_oldState, HidCallState a_newState)
		{
			try
			{
				if ((m_ptCallCommand == null) ||
					(a_call == null))
				{
					return;
				}

				// State still the same -> no change
				if (a_oldState == a_newState)
					return;

				// Never used and not used -> no change
				if (a_oldState == HidCallState.Idle)
					return;

				Log(HidLogType.Info, () => $"{this}: id={a_call.Id}, {a_oldState}->{a_newState}");

				// Set new state
				switch (a_newState)
				{
					// Idle and ConferenceMember both end the call on the headset.
					case HidCallState.Idle:
					case HidCallState.ConferenceMember:
						Log(HidLogType.Info, () => $"{this}: TerminateCall");
						m_ptCallCommand.TerminateCall(a_call);
						break;

					case HidCallState.Dialing:
					case HidCallState.Busy:
						// Dialing, Busy and Signalling only announce a call the device has not
						// seen yet; repeats of these states send nothing.
						if (a_oldState == null)
						{
							Log(HidLogType.Info, () => $"{this}: OutgoingCall");
							m_ptCallCommand.OutgoingCall(a_call, null, CallAudioRoute.AudioRoute_ToHeadset);
						}
						break;

					case HidCallState.Signalling:
					case HidCallState.SignallingCampedOn:
						if (a_oldState == null)
						{
							Log(HidLogType.Info, () => $"{this}: IncomingCall");
							m_ptCallCommand.IncomingCall(a_call, null, CallRingTone.RingTone_Unknown, CallAudioRoute.AudioRoute_ToHeadset);
						}
						break;

					case HidCallState.Connected:
					case HidCallState.ConferenceConnected:
						// A call first seen already connected is inserted and then treated as if
						// it had been connected, so no answer or resume follows.
						if (a_oldState == null)
						{
							a_oldState = HidCallState.Connected;
							Log(HidLogType.Info, () => $"{this}: InsertCall");
							m_ptCallCommand.InsertCall(a_call, null);
						}
						if (a_oldState == HidCallState.Dialing ||
							a_oldState == HidCallState.Signalling ||
							a_oldState == HidCallState.SignallingCampedOn)
						{
							Log(HidLogType.Info, () => $"{this}: AnsweredCall");
							m_ptCallCommand.AnsweredCall(a_call);
						}
						else
						if (a_oldState == HidCallState.Hold ||
							a_oldState == HidCallState.ConferenceHold)
						{
							Log(HidLogType.Info, () => $"{this}: ResumeCall");
							m_ptCallCommand.ResumeCall(a_call);
						}
						break;

					case HidCallState.Hold:
					case HidCallState.ConferenceHold:
						// A call first seen on hold is inserted as connected first, so the
						// following check sends HoldCall and the headset shows it as held.
						if (a_oldState == null)
						{
							a_oldState = HidCallState.Connected;
							Log(HidLogType.Info, () => $"{this}: InsertCall");
							m_ptCallCommand.InsertCall(a_call, null);
						}
						if (a_oldState == HidCallState.Connected ||
							a_oldState == HidCallState.ConferenceConnected)
						{
							Log(HidLogType.Info, () => $"{this}: HoldCall");
							m_ptCallCommand.HoldCall(a_call);
						}
						break;

					case HidCallState.Failed:
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		/// <summary>
		/// Remove idle calls.
		/// </summary>
		private void RemoveIdleCalls()
		{
			foreach (var eh in m_calls.Where(it => it.Value.CallState == HidCallState.Idle).Select(it => it.Key).ToArray())
			{
				// Remove if not used anymore
				(COMCall, HidCallState) it;
				m_calls.TryRemove(eh, out it);
			}
		}

		/// <summary>
		/// Find the unique Guid for a call object.
		/// </summary>
		/// <param name="a_call">Call object.</param>
		/// <returns>Unique Guid.</returns>
		private (Guid CallId, HidCallState CallState)? FindCall(COMCall a_call)
		{
			if (a_call == null)
			{
				return null;
			}

			// Find Id -> Call
			try
			{
				var eh = m_calls.FirstOrDefault(it => it.Value.Call.Id == a_call.Id);
				if (eh.Value.Call != null)
				{
					return (eh.Key, eh.Value.CallState);
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}

			return null;
		}

		/// <summary>
		/// Update the mute state.
		/// </summary>
		/// <param name="a_mute">Mute state (true = muted).</param>
		private void UpdateMute(bool a_mute)
		{
			try
			{
				if (m_ptDeviceListener == null)
				{
					return;
				}

				// Mute same -> no update
				if (m_ptDeviceListener.mute == a_mute)
				{
					return;
				}

				Log(HidLogType.Info, () => $"{this}: mute={a_mute}");
				m_ptDeviceListener.mute = a_mute;
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		/// <summary>
		/// Raise input report as stated on the command sequence.
		/// </summary>
		/// <param name="a_commands">HID button command sequence.</param>
		private void RaiseInputReport(params HidButtonCommand[] a_commands)
		{
			Log(HidLogType.Info, () => "Commands: " + string.Join(", ", a_commands));
			// Commands go out as the input report with no lamp value, and each command becomes one
			// ulong entry.
			m_raiseInputReport((default(uint?), a_commands.Cast<ulong>().ToArray()));
		}

		/// <summary>
		/// Raise closed event
		/// </summary>
		private void RaiseClosed()
		{
			// The callback is taken and cleared in one atomic step, so the closed event fires at
			// most once even when keep-alive and a device change both report a loss.
			var closed = Interlocked.CompareExchange(ref m_raiseClosed, null, m_raiseClosed);
			if (closed != null)
			{
				// The callback runs on the thread pool so the owner may call Close from it without
				// waiting on the scheduler thread that raised it.
				Task.Run(() =>
				{
					try
					{
						closed();
					}
					catch (Exception ex)
					{
						// Error -> Ignore
						Log(HidLogType.Error, () => $"{this}: {ex}");
					}
				});
			}
		}

		// Raised when Plantronics sends a device state changed event.
		// (e.g.: a notebook runs into screensaver/standby/hibernate and wakesup)
		private void m_ptSessionManager_onDeviceStateChanged(COMStateDeviceEventArgs deviceEventArgs)
		{
			try
			{
				if (m_ptSession != null)
				{
					// The device behind the session can change after standby or wake-up; when the
					// new active device has another PID, this instance no longer matches its
					// device and reports itself closed.
					var device = m_ptSession.GetActiveDevice();
					if (device.ProductId != Pid)
					{
						// Info -> close
						Log(HidLogType.Warning, () => $"{this}: New active device has different PID=0x{device.ProductId:X4} -> closing");
						Marshal.ReleaseComObject(device);
						RaiseClosed();
					}
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		// Raised when Plantronics sends a call state changed event.
		private void m_ptSession_onCallStateChanged(COMCallEventArgs callEventArgs)
		{
			try
			{
				// Filter according to the event client callback configuration
				bool used = m_filterChange.Contains(callEventArgs.CallState);
				Log(HidLogType.Info, () => $"{this}: id={callEventArgs.call.Id}, state/change/used={callEventArgs.CallState}/{used}, source={callEventArgs.CallSource}" );
				if (!used)
				{
					return;
				}

				// Find call
				var eh = FindCall(callEventArgs.call);
				if (eh == null)
				{
					Log(HidLogType.Warning, () => $"{this}: call id={callEventArgs.call.Id} not found");
					return;
				}

				// Raise changed event
				lock (m_pendingCallChange)
				{
					m_pendingCallChange.Enqueue((eh.Value, callEventArgs.CallState));

					m_pendingCallChangeTask = Task.Delay(CallChangeDelay);
					m_pendingCallChangeTask.ContinueWith(t =>
					{
						try
						{
							// Older timers find a newer task stored here and do nothing, leaving
							// the whole queue to the last timer.
							if (ReferenceEquals(m_pendingCallChangeTask, t))
								RaiseCallStateChanged();
						}
						catch
						{ }
					} );
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		// Raise call state changed event.
		private void RaiseCallStateChanged()
		{
			try
			{
				// Handle all pending changes
				((Guid CallId, HidCallState CallState) Call, CallState a_callState)? poll = null;
				// Each pass takes one change plus a look-ahead item; keeping the next change in
				// hand lets a hold followed by a resume be folded into a single swap-hold.
				for (;;)
				{
					// Poll next item
					((Guid Guid, HidCallState CallState) Call, CallState a_callState) c;
					lock (m_pendingCallChange)
					{
						// Check for item to poll
						if (poll != null)
						{
							c = poll.Value;
							poll = null;
						}
						else
						{
							if (m_pendingCallChange.Count == 0)
								break;
							c = m_pendingCallChange.Dequeue();
						}

						// Check whether next item is also to be poll in order to give poll compression
						if (m_pendingCallChange.Count > 0)
						{
							poll = m_pendingCallChange.Dequeue();
						}
					}

					// Handle the change for the Plantronics device
					switch (c.a_callState)
					{
						// Each filtered event is checked against the softphone state recorded for
						// that call; an event that does not fit that state is dropped, so the
						// softphone never receives a command it cannot apply.
						case CallState.CallState_AcceptCall:
							// Phone call -> Pick up
							if (!c.Call.CallState.HasAnyState(HidCallState.Signalling, HidCallState.SignallingCampedOn))
								continue;
							// Several pickup commands are sent together so that whichever
							// signalling variant the call is in gets answered.
							RaiseInputReport(
								HidButtonCommand.PickupSignalling,
								HidButtonCommand.PickupCampedOn,
								HidButtonCommand.PickupSignallingCampedOn);
							break;

						case CallState.CallState_TerminateCall:
							// Active call -> Drop
							if (!c.Call.CallState.HasAnyState(HidCallState.Connected, HidCallState.ConferenceConnected, HidCallState.Dialtone, HidCallState.Dialing))
								continue;
							RaiseInputReport(
								HidButtonCommand.DropDialing,
								HidButtonCommand.DropConnected);
							break;

						case CallState.CallState_RejectCall:
							// Phone call -> Reject
							if (!c.Call.CallState.HasAnyState(HidCallState.Signalling, HidCallState.SignallingCampedOn))
								continue;
							RaiseInputReport(
								HidButtonCommand.Reject);
							break;

						case CallState.CallState_Resumecall:
							// Held call -> Unhold
							if (!c.Call.CallState.HasAnyState(HidCallState.Hold, HidCallState.ConferenceHold))
								continue;
							RaiseInputReport(
								HidButtonCommand.Unhold);
							break;

						// Hold on a connected call directly followed by resume on a held call
						// means two calls change places, so one SwapHold is raised and the resume
						// is consumed.
						case CallState.CallState_HoldCall:
							if (c.Call.CallState.HasAnyState(HidCallState.Connected, HidCallState.ConferenceConnected))
							{
								// Active call -> Hold or Swap Hold
								if (poll != null && 
									poll.Value.a_callState == CallState.CallState_Resumecall &&	
									poll.Value.Call.CallState.HasAnyState(HidCallState.Hold, HidCallState.ConferenceHold))
								{
									// Both events at the same time
									poll = null;

									// Swap Hold -> Hold
									RaiseInputReport(
										HidButtonCommand.SwapHold);
								}
								else
								{
									// Active call -> Hold
									RaiseInputReport(
										HidButtonCommand.Hold);
								}
							}
							break;

					}
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		// Raised when Plantronics sends a device listener headset button pressed.
		private void m_ptDeviceListener_onHeadsetButtonPressed(COMDeviceListenerEventArgs args)
		{
			try
			{
				if (args.DeviceEventType == COMDeviceEventType.DeviceEventType_HeadsetButtonPressed &&
					args.HeadsetButton == DeviceHeadsetButton.HeadsetButton_Mute)
				{
					// Mute sets mute off and vice versa
					var a_command = m_ptDeviceListener.mute ?
						HidButtonCommand.MuteOn :
						HidButtonCommand.MuteOff;
					RaiseInputReport(a_command);
				}
			}
			catch (Exception ex)
			{
				// Error -> Ignore
				Log(HidLogType.Error, () => $"{this}: {ex}");
			}
		}

		// Raised when Plantronics sends a device listener headset event, including mute.
		private void m_ptDeviceListener_onHeadsetStateChanged(COMDeviceListenerEventArgs args)
		{
		}

		/// <summary>
		/// Switch to the local thread to access some of the PH API.
		/// </summary>
		/// <param name="a_wait">Wait for completion.</param>
		/// <param name="a_action">Action to perform (in).</param>
		private void SwitchToThread(bool a_wait, Action a_action)
		{
			var t = m_factory.StartNew(a_action);
			if (a_wait)
				t.Wait();
		}

		/// <summary>
		/// Switch to the local thread to access some of the PH API.
		/// </summary>
		/// <typeparam name="T">Action return type.</typeparam>
		/// <param name="a_action">Action to perform (in).</param>
		/// <returns>Result of action.</returns>
		private T SwitchToThread<T>(Func<T> a_action)
		{
			// Blocks the caller until the action has run on the scheduler thread.
			return m_factory.StartNew(a_action).Result;
		}
	}
}

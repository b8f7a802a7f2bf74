using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using SimpleHID;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// HID headset of the softphone line. OpenAsync opens the device named by the device info (the vendor plug-in
	/// first, else the generic HID phone), keeps its lamps and call states in step with the line and turns its
	/// buttons and commands into call and phone commands on the line.
	/// </summary>
	public sealed class ATTHIDPhone : IATTHIDPhone3
	{
		private IATLog Log = ATLogVerifier.Verify<IATLog>(null);
		private IATTLine m_line;
		private IATTPhone m_phone;
		private HIDPhone m_hidPhone;
		private Func<bool> m_enableRingingState;
		private Func<bool> m_enableActiveState;
		private Func<(ATGuid? callId, string json), bool> m_enableCommand;

		public event EventHandler<ATEventArg<string>> StateTrace;
		public event EventHandler<ATEventArg<(ATGuid? callId, string json)>> CommandTrace;

		public bool IsOpen => m_hidPhone?.IsOpen == true;
		public string DevicePath => m_hidPhone?.DevicePath;
		public ATTHIDPhoneCaps Caps => m_hidPhone?.Config?.Caps ?? ATTHIDPhoneCaps.Empty;
		internal HIDPhoneConfig Config => m_hidPhone?.Config;

		/// <summary>
		/// A gate handed over applies to an open device at once.
		/// </summary>
		public void SetEnableRingingState(Func<bool> a_enableRingingState) { m_enableRingingState = a_enableRingingState; UpdateOutput(); }
		public void SetEnableActiveState(Func<bool> a_enableActiveState) { m_enableActiveState = a_enableActiveState; UpdateOutput(); }
		public void SetEnableCommand(Func<(ATGuid? callId, string json), bool> a_enableCommand) { m_enableCommand = a_enableCommand; }

		/// <summary>
		/// Opens the device of a_hidDeviceInfo (DevicePath, VID, PID in hex, Config, Flags) for the line. Without a
		/// DevicePath and VID+PID the attached HID devices are tried in turn, and the first that opens is used.
		/// </summary>
		public Task<bool> OpenAsync(IATTLine a_line, IReadOnlyDictionary<string, string> a_hidDeviceInfo, IATLog a_log = null)
		{
			if (a_line == null)
				throw new ArgumentNullException(nameof(a_line));
			if (a_hidDeviceInfo == null)
				throw new ArgumentNullException(nameof(a_hidDeviceInfo));
			Close();
			Log = ATLogVerifier.Verify(a_log);
			return Task.Run(() =>
			{
				a_hidDeviceInfo.TryGetValue(ATTHIDPhoneDefines.DevicePath, out var devicePath);
				a_hidDeviceInfo.TryGetValue(ATTHIDPhoneDefines.PhoneConfig, out var serverConfig);
				var flags = a_hidDeviceInfo.TryGetValue(ATTHIDPhoneDefines.PhoneFlags, out var f) ? (ATTHIDPhoneFlags)int.Parse(f, CultureInfo.InvariantCulture) : ATTHIDPhoneFlags.Empty;
				HIDInfoSet info = null;
				if (a_hidDeviceInfo.TryGetValue(ATTHIDPhoneDefines.VendorID, out var vid) && a_hidDeviceInfo.TryGetValue(ATTHIDPhoneDefines.ProductID, out var pid))
					info = new HIDInfoSet(null, null, null, devicePath, Convert.ToUInt16(vid, 16), Convert.ToUInt16(pid, 16), 0);
				var devices = string.IsNullOrEmpty(devicePath) && info == null ? HIDManager.GetInfoSets() : new List<HIDInfoSet> { info };

				var regLog = new RegistryLog(this);
				HIDPhone phone = null;
				foreach (var device in devices)
				{
					if (phone == null && (flags & ATTHIDPhoneFlags.DisableExternalPhone) == 0)
					{
						phone = new HIDPhoneExternal(flags, Log, regLog);
						if (!phone.Open(devicePath, device, serverConfig))
							phone = null;
					}
					if (phone == null && (flags & ATTHIDPhoneFlags.DisableInternalPhone) == 0)
					{
						phone = new HIDPhoneInternal(flags, Log, regLog);
						if (!phone.Open(devicePath, device, serverConfig))
							phone = null;
					}
				}
				if (phone == null)
					return false;

				m_hidPhone = phone;
				m_line = a_line;
				m_phone = a_line.Phone;
				phone.HandleInputReport += OnInputReport;
				phone.Closed += OnClosed;
				a_line.OnLineChange += OnLineChange;
				if (m_phone != null)
					m_phone.OnPhoneChange += OnPhoneChange;
				UpdateOutput();
				return true;
			});
		}

		public void Close()
		{
			var phone = m_hidPhone;
			m_hidPhone = null;
			if (m_line != null)
				m_line.OnLineChange -= OnLineChange;
			if (m_phone != null)
				m_phone.OnPhoneChange -= OnPhoneChange;
			m_line = null;
			m_phone = null;
			if (phone != null)
			{
				phone.HandleInputReport -= OnInputReport;
				phone.Closed -= OnClosed;
				phone.Dispose();
			}
		}

		public void Dispose()
		{
			Close();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			StateTrace.SaveInvoke(this, () => new ATEventArg<string>("Closed"), true);
		}

		private void OnLineChange(IATTLine a_line, enumLineStates a_newState, enumLineStates a_oldState, enumLineChange a_change, enumFeatures a_changedFeatures)
		{
			UpdateOutput();
		}

		private void OnPhoneChange(object sender, ATTPhoneEventArgs e)
		{
			UpdateOutput();
		}

		/// <summary>
		/// Lamps and call states of the device from the calls of the line and the microphone mute of its phone.
		/// </summary>
		private void UpdateOutput()
		{
			var phone = m_hidPhone;
			var line = m_line;
			if (phone == null || line == null)
				return;
			try
			{
				var calls = (line.CallList ?? new IATTCall[0]).ToCallStates(true);
				var lamps = HidButtonLamp.Empty;
				if (m_enableRingingState?.Invoke() != false && calls.Any(c => c.Item2.HasAnyState(HidCallState.Signalling, HidCallState.SignallingCampedOn)))
					lamps |= HidButtonLamp.Ringing;
				if (m_enableActiveState?.Invoke() != false && calls.Any(c => c.Item2.HasAnyState(HidCallState.Dialtone, HidCallState.Dialing, HidCallState.Busy, HidCallState.Connected, HidCallState.ConferenceConnected)))
					lamps |= HidButtonLamp.OffHook | HidButtonLamp.Connected;
				if (calls.Any(c => c.Item2.HasAnyState(HidCallState.Hold, HidCallState.ConferenceHold)))
					lamps |= HidButtonLamp.Hold;
				if (m_phone?.GetFeature(enumFeatures.FEATURE_VOL_MIC) == enumFeatureStates.FEATURESTATE_ON)
					lamps |= HidButtonLamp.Mute;
				StateTrace.SaveInvoke(this, () => new ATEventArg<string>($"Lamps={lamps}, calls={string.Join(",", calls.Select(c => c.Item2))}"), true);
				phone.RaiseOutputReport(lamps, null, calls);
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		/// <summary>
		/// A button of the device (hook switch, flash, drop, mute) or the commands a vendor plug-in made of it.
		/// </summary>
		private void OnInputReport(object sender, ATEventArg<(ReportId, HidButtonState?, HidButtonCommand[])> e)
		{
			try
			{
				var (reportId, state, commands) = e.Data;
				if (commands != null)
				{
					commands.Any(Execute);
				}
				else if (state.HasValue)
				{
					Execute(ToCommand(state.Value));
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		/// <summary>
		/// The command a button stands for in the current call states.
		/// </summary>
		private HidButtonCommand ToCommand(HidButtonState a_state)
		{
			var calls = (m_line?.CallList ?? new IATTCall[0]).Select(c => c.ToCallState()).ToList();
			bool signalling = calls.Any(c => c.HasAnyState(HidCallState.Signalling, HidCallState.SignallingCampedOn));
			bool active = calls.Any(c => c.HasAnyState(HidCallState.Dialtone, HidCallState.Dialing, HidCallState.Busy, HidCallState.Connected, HidCallState.ConferenceConnected));
			bool held = calls.Any(c => c.HasAnyState(HidCallState.Hold, HidCallState.ConferenceHold));
			bool on = a_state.HasAnyState(HidButtonState.On);
			bool off = a_state.HasAnyState(HidButtonState.Off);
			switch (a_state & HidButtonState.Mask_Button)
			{
				case HidButtonState.HookSwitch:
					if (!off && signalling)
						return HidButtonCommand.PickupSignalling;
					if (!on && active)
						return HidButtonCommand.DropConnected;
					return HidButtonCommand.Empty;
				case HidButtonState.Flash:
					if (active && held)
						return HidButtonCommand.SwapHold;
					return active ? HidButtonCommand.Hold : held ? HidButtonCommand.Unhold : HidButtonCommand.Empty;
				case HidButtonState.Drop:
					return signalling && !active ? HidButtonCommand.Reject : active ? HidButtonCommand.DropConnected : HidButtonCommand.Empty;
				case HidButtonState.Mute:
					if (on)
						return HidButtonCommand.MuteOn;
					if (off)
						return HidButtonCommand.Unmute;
					return m_phone?.GetFeature(enumFeatures.FEATURE_VOL_MIC) == enumFeatureStates.FEATURESTATE_ON ? HidButtonCommand.Unmute : HidButtonCommand.Mute;
			}
			return HidButtonCommand.Empty;
		}

		/// <summary>
		/// Runs one command on the call in the state it concerns, or on the phone for mute. False when no call is in
		/// that state (a vendor plug-in sends alternatives together, e.g. pickup of a signalling or a camped-on call).
		/// </summary>
		private bool Execute(HidButtonCommand a_command)
		{
			if (a_command == HidButtonCommand.Empty || m_line == null)
				return false;
			var calls = m_line.CallList ?? new IATTCall[0];
			IATTCall Find(params HidCallState[] a_states) => calls.FirstOrDefault(c => c.ToCallState().HasAnyState(a_states));

			IATTCall call = null;
			Func<Task> action = null;
			switch (a_command)
			{
				case HidButtonCommand.PickupSignalling:
				case HidButtonCommand.PickupCampedOn:
				case HidButtonCommand.PickupSignallingCampedOn:
					call = a_command == HidButtonCommand.PickupSignalling ? Find(HidCallState.Signalling)
						: a_command == HidButtonCommand.PickupCampedOn ? Find(HidCallState.SignallingCampedOn)
						: Find(HidCallState.Signalling, HidCallState.SignallingCampedOn);
					action = () => call.PickupAsync();
					break;
				case HidButtonCommand.DropDialing:
				case HidButtonCommand.DropConnected:
					call = a_command == HidButtonCommand.DropDialing ? Find(HidCallState.Dialtone, HidCallState.Dialing, HidCallState.Busy)
						: Find(HidCallState.Connected, HidCallState.ConferenceConnected);
					action = () => call.DropAsync();
					break;
				case HidButtonCommand.Reject:
				case HidButtonCommand.DropWhenCampedOn:
					call = Find(a_command == HidButtonCommand.Reject ? HidCallState.Signalling : HidCallState.SignallingCampedOn);
					action = () => call.DropAsync();
					break;
				case HidButtonCommand.Hold:
					call = Find(HidCallState.Connected, HidCallState.ConferenceConnected);
					action = () => call.HoldAsync();
					break;
				case HidButtonCommand.Unhold:
					call = Find(HidCallState.Hold, HidCallState.ConferenceHold);
					action = () => call.PickupAsync();
					break;
				case HidButtonCommand.SwapHold:
					var active = Find(HidCallState.Connected, HidCallState.ConferenceConnected);
					call = active == null ? null : Find(HidCallState.Hold, HidCallState.ConferenceHold);
					action = () => call.SwapHoldAsync(active);
					break;
				case HidButtonCommand.Mute:
				case HidButtonCommand.Unmute:
				case HidButtonCommand.MuteOn:
				case HidButtonCommand.MuteOff:
					var phone = m_phone;
					if (phone == null)
						return false;
					// Mute without a state is a toggle press: the microphone goes to the other state from the phone's current one.
					bool mute = a_command == HidButtonCommand.Mute ? phone.GetFeature(enumFeatures.FEATURE_VOL_MIC) != enumFeatureStates.FEATURESTATE_ON : a_command == HidButtonCommand.MuteOn;
					var state = mute ? enumFeatureStates.FEATURESTATE_ON : enumFeatureStates.FEATURESTATE_OFF;
					action = () => phone.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, state);
					break;
			}
			if (action == null || (call == null && (a_command & HidButtonCommand.Mask_CallCommands) != 0))
				return false;
			var trace = (call?.Guid, a_command.ToString());
			if (m_enableCommand?.Invoke(trace) == false)
				return false;
			CommandTrace.SaveInvoke(this, () => new ATEventArg<(ATGuid? callId, string json)>(trace), true);
			Log.TRACE(() => $"HID command {a_command} on call {call?.Guid}");
			action().ContinueWith(t => Log.ERROR(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
			return true;
		}
	}
}

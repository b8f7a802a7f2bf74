/*
 * Translates between the softphone's call and HID button types, and reads configuration values for
 * them. ConfigKey reads named values from a registry key or, when built without one, from a server
 * configuration section through ATTCltRoot. ExtensionMethods holds fixed lookup tables and uses
 * them to convert in both directions between HID lamp or command flags and ATTHIDPhoneCaps bits.
 * It also converts call objects and their states to HidCallState, and HidLogType to
 * ATLogEventType. The HasAny helpers test one value against a list of flags or states.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Log;


namespace CALBEREL.Atlas.Telephony.Softphone {
	/// <summary>
	/// Wraps one of two sources. A given registry key answers every lookup; otherwise the server
	/// configuration name and section are used.
	/// </summary>
	internal sealed class ConfigKey : IDisposable {
		private readonly Microsoft.Win32.RegistryKey m_regKey;
		private readonly String m_serverConfig;
		private readonly String m_serverConfigSection;
		public ConfigKey(Microsoft.Win32.RegistryKey a_regKey) {
			m_regKey = a_regKey != null ? a_regKey : throw new ArgumentNullException(nameof(a_regKey));
		}
		/// <summary>
		/// Without a server config name, GetValue can only return the supplied default; a null
		/// section becomes HID.
		/// </summary>
		public ConfigKey(String a_serverConfig = null, String a_section = null) {
			m_serverConfig = a_serverConfig;
			m_serverConfigSection = a_section != null ? a_section : "HID";
		}
		public void Dispose() {
			m_regKey.SafeDispose();
		}
		public override String ToString() {
			return (m_regKey != null) ? m_regKey.ToString() : ("SRV: " + m_serverConfigSection);
		}
		/// <summary>
		/// The registry path ignores T. On the server path, when the option text exists and T is
		/// Int32, the option is read again as an integer with 0 as fallback; any other T returns
		/// the raw string. A missing option, or no source at all, returns a_default.
		/// </summary>
		public Object GetValue<T>(String a_name, Object a_default = null) {
			if (m_regKey != null)
				return m_regKey.GetValue(a_name, a_default);
			if (m_serverConfig != null) {
				String v = ATTCltRoot.GetOptionString(m_serverConfig, m_serverConfigSection, a_name, null);
				if (v != null) {
					if (typeof(T) == typeof(Int32))
						return ATTCltRoot.GetOptionInt(m_serverConfig, m_serverConfigSection, a_name, 0);
					return v;
				}
			}
			return a_default;
		}
	}	
		
	public static class ExtensionMethods {
		/// <summary>
		/// Each lamp flag matches exactly one caps bit, so ToCaps and ToLamps undo each other for
		/// these five flags; any other bits are dropped.
		/// </summary>
		private static readonly IReadOnlyDictionary<HidButtonLamp, ATTHIDPhoneCaps> m_convertLampToCaps = new Dictionary<HidButtonLamp, ATTHIDPhoneCaps>() {
			{ HidButtonLamp.Connected,	ATTHIDPhoneCaps.LampConnected },	// 16384
			{ HidButtonLamp.Hold,		ATTHIDPhoneCaps.LampHold },			// 32768
			{ HidButtonLamp.Mute,		ATTHIDPhoneCaps.LampPhoneMute },			// 65536
			{ HidButtonLamp.OffHook,	ATTHIDPhoneCaps.LampOffHook },		//  4096
			{ HidButtonLamp.Ringing,	ATTHIDPhoneCaps.LampRinging },		//  8192
		};
		/// <summary>
		/// This mapping is many-to-one, so converting back loses detail. Caps CallFlash alone
		/// yields PickupCampedOn, Hold, Unhold and SwapHold together, because Hold's value includes
		/// CallFlash. The entry mapped to 0 adds no caps and is never produced by ToCommands.
		/// </summary>
		private static readonly IReadOnlyDictionary<HidButtonCommand, ATTHIDPhoneCaps> m_convertCommandToCaps = new Dictionary<HidButtonCommand, ATTHIDPhoneCaps>() {
			{ HidButtonCommand.DropDialing,						ATTHIDPhoneCaps.CallHookSwitch },		// 1
			{ HidButtonCommand.DropConnected,					ATTHIDPhoneCaps.CallHookSwitch },		// 1
			{ HidButtonCommand.DropWhenCampedOn,				ATTHIDPhoneCaps.CallHookSwitch },		// 1
			{ HidButtonCommand.DropAndPickupSignallingCampedOn, 0 },														// no matching ATTHIDPhoneCaps
			{ HidButtonCommand.PickupSignalling,				ATTHIDPhoneCaps.CallHookSwitch },				// 1
			{ HidButtonCommand.PickupSignallingCampedOn,		ATTHIDPhoneCaps.CallHookSwitch },				// 1
			{ HidButtonCommand.PickupCampedOn,					ATTHIDPhoneCaps.CallFlash },		// 2
			{ HidButtonCommand.Reject,							ATTHIDPhoneCaps.CallDrop },				// 8
			{ HidButtonCommand.Hold,							ATTHIDPhoneCaps.CallHookSwitch | ATTHIDPhoneCaps.CallFlash },					// 3 = PP_PHONECAPS_HIDBUTTONCOMMANDS_DROP | PP_PHONECAPS_HIDBUTTONCOMMANDS_PICKUP
			{ HidButtonCommand.Unhold,							ATTHIDPhoneCaps.CallFlash },				// 2
			{ HidButtonCommand.SwapHold,						ATTHIDPhoneCaps.CallFlash },				// 2
			{ HidButtonCommand.Mute,							ATTHIDPhoneCaps.PhoneMuteUnmute },					// 4
			{ HidButtonCommand.Unmute,							ATTHIDPhoneCaps.PhoneMuteUnmute },					// 4
		};
		/// <summary>
		/// The three idle variants all become Idle, and the zero value maps to Failed; ToCallState
		/// turns any state missing from this table into Idle.
		/// </summary>
		private static readonly IReadOnlyDictionary<enumCallStates, HidCallState> m_convertCallState = new Dictionary<enumCallStates, HidCallState>() {
			{ enumCallStates.CS_BUSY,				HidCallState.Busy},					//	128
			{ enumCallStates.CS_CONNECTED,		HidCallState.Connected},			//	16
			{ enumCallStates.CS_DIALING,			HidCallState.Dialing},				//	8
			{ enumCallStates.CS_DIALTONE,			HidCallState.Dialtone},				//	4
			{ enumCallStates.CS_IDLE,				HidCallState.Idle},					//	1
			{ enumCallStates.CS_IDLEC,			HidCallState.Idle},					//	64
			{ enumCallStates.CS_IDLED,			HidCallState.Idle},					//	256
			{ enumCallStates.CS_ONHOLD,			HidCallState.Hold},					//	32
			{ enumCallStates.CS_SIGNALLING,		HidCallState.Signalling},			//	2
			{ default(enumCallStates),						HidCallState.Failed},				//	0

		};
		/// <summary>
		/// Shared zero-length result that ToCallStates returns when forced on a null list.
		/// </summary>
		private static readonly (Guid, HidCallState)[] m_emptyCalls = new (Guid, HidCallState)[0];

		private static readonly IReadOnlyDictionary<HidLogType, ATLogEventType> m_convertLogType = new Dictionary<HidLogType, ATLogEventType>() {
			{ HidLogType.Info,		ATLogEventType.Information },
			{ HidLogType.Warning,	ATLogEventType.Warning },
			{ HidLogType.Error,		ATLogEventType.Error },
		};

		#region TelephonyHID specific
		/// <summary>
		/// Each table entry is tested on its own, so Hold|Mute yields LampHold|LampPhoneMute.
		/// </summary>
		public static ATTHIDPhoneCaps ToCaps(this HidButtonLamp a_lamps) {
			ATTHIDPhoneCaps caps = ATTHIDPhoneCaps.Empty;
			foreach (var row in m_convertLampToCaps)
				if ((a_lamps & row.Key) != HidButtonLamp.Empty)
					caps |= row.Value;
			return caps;
		}
		public static HidButtonLamp ToLamps(this ATTHIDPhoneCaps a_caps) {
			HidButtonLamp lamps = HidButtonLamp.Empty;
			foreach (var row in m_convertLampToCaps)
				if ((a_caps & row.Value) != ATTHIDPhoneCaps.Empty)
					lamps |= row.Key;
			return lamps;
		}
		public static ATTHIDPhoneCaps ToCaps(this HidButtonCommand a_commands) {
			ATTHIDPhoneCaps caps = ATTHIDPhoneCaps.Empty;
			foreach (var row in m_convertCommandToCaps)
				if ((a_commands & row.Key) != HidButtonCommand.Empty)
					caps |= row.Value;
			return caps;
		}
		public static HidButtonCommand ToCommands(this ATTHIDPhoneCaps a_caps) {
			HidButtonCommand ccommands = HidButtonCommand.Empty;
			foreach (var row in m_convertCommandToCaps)
				if ((a_caps & row.Value) != ATTHIDPhoneCaps.Empty)
					ccommands |= row.Key;
			return ccommands;
		}
		/// <summary>
		/// A null list gives null, or the shared empty array when a_force is set. Otherwise each
		/// call's Guid is paired with its converted state, in input order.
		/// </summary>
		public static (Guid, HidCallState)[] ToCallStates(this IEnumerable<IATTCall> a_calls, Boolean a_force = false) {
			if (a_calls == null) {
				return a_force ? m_emptyCalls : null;
			}
			return a_calls.Select(c => (c.Guid.Guid, c.ToCallState())).ToArray();
		}
		/// <summary>
		/// A null call counts as Idle, while any exception thrown while reading State or Flags, or
		/// while converting them, yields Failed.
		/// </summary>
		public static HidCallState ToCallState(this IATTCall a_call) {
			if (a_call == null)
				return HidCallState.Idle;
			try {
				return a_call.State.ToCallState(a_call.Flags);
			} catch {
			}
			return HidCallState.Failed;
		}
		/// <summary>
		/// Precedence: with the conference master flag, Connected becomes ConferenceConnected and
		/// Hold becomes ConferenceHold, and other states fall through. Only without that flag does
		/// the conference child flag return ConferenceMember, whatever the state. Last, the
		/// camped-on flag turns Signalling into SignallingCampedOn. Null flags act as none.
		/// Example: CS_SIGNALLING with CSA_CAMPEDON gives SignallingCampedOn.
		/// </summary>
		public static HidCallState ToCallState(this enumCallStates a_state, enumCallStateFlags? a_flags = null) {
			if (!m_convertCallState.TryGetValue(a_state, out var s))
				return HidCallState.Idle;
			if ((a_flags.GetValueOrDefault() & enumCallStateFlags.CSA_CONF_MASTER) != 0) {
				switch (s) {
				case HidCallState.Connected:	return HidCallState.ConferenceConnected;
				case HidCallState.Hold:			return HidCallState.ConferenceHold;
				}
			} else if ((a_flags.GetValueOrDefault() & enumCallStateFlags.CSA_CONF_CHILD) != 0) {
				return HidCallState.ConferenceMember;
			}
			if ((a_flags.GetValueOrDefault() & enumCallStateFlags.CSA_CAMPEDON) != 0 &&
				s == HidCallState.Signalling)
				return HidCallState.SignallingCampedOn;
			return s;
		}
		#endregion TelephonyHID specific

		#region SimpleHID.CSharp
		public static ATLogEventType ToLogEventType(this HidLogType a_logType) {
			// Log types outside the table fall back to Auto.
			return m_convertLogType.TryGetValue(a_logType, out var t) ? t : ATLogEventType.Auto;
		}
		/// <summary>
		/// Only the bits of the requested states that lie inside Mask_State count; a_this itself is
		/// not masked. A null value or an empty list gives false, and any shared bit gives true.
		/// </summary>
		public static Boolean HasAnyState(this HidButtonState? a_this, params HidButtonState[] a_states) {
			if (!a_this.HasValue)
				return false;
			if (a_states.Length == 0)
				return false;
			HidButtonState states = HidButtonState.Empty;
			a_states.ToList().ForEach(x => states |= HidButtonState.Mask_State & x);
			return (a_this & states) != HidButtonState.Empty;
		}
		public static Boolean HasAnyState(this HidButtonState a_this, params HidButtonState[] a_states) {
			if (a_states.Length == 0)
				return false;
			HidButtonState states = HidButtonState.Empty;
			a_states.ToList().ForEach(x => states |= HidButtonState.Mask_State & x);
			return (a_this & states) != HidButtonState.Empty;
		}
		/// <summary>
		/// Unlike the button-state variants, lamp flags are combined without a mask.
		/// </summary>
		public static Boolean HasAnyLamp(this HidButtonLamp? a_this, params HidButtonLamp[] a_lamps) {
			if (!a_this.HasValue)
				return false;
			if (a_lamps.Length == 0)
				return false;
			HidButtonLamp lamps = HidButtonLamp.Empty;
			a_lamps.ToList().ForEach(x => lamps |= x);
			return (a_this & lamps) != HidButtonLamp.Empty;
		}
		public static Boolean HasAnyLamp(this HidButtonLamp a_this, params HidButtonLamp[] a_lamps) {
			if (a_lamps.Length == 0)
				return false;
			HidButtonLamp lamps = HidButtonLamp.Empty;
			a_lamps.ToList().ForEach(x => lamps |= x);
			return (a_this & lamps) != HidButtonLamp.Empty;
		}
		/// <summary>
		/// Call states are compared for equality, not as bit flags.
		/// </summary>
		public static Boolean HasAnyState(this HidCallState? a_this, params HidCallState[] a_states) {
			if (!a_this.HasValue)
				return false;
			if (a_states.Length == 0)
				return false;
			return a_states.Any(x => x == a_this.Value);
		}
		public static Boolean HasAnyState(this HidCallState a_this, params HidCallState[] a_states) {
			if (a_states.Length == 0)
				return false;
			return a_states.Any(x => x == a_this);
		}
		#endregion SimpleHID.CSharp
	}
}

using CALBEREL.Atlas.Model;
using System;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Atlas 10.1.0 testcall on XPS
	/// </summary>
	public sealed class ATTSoftphoneTestCall : ATPropertyChangedBase, IATSmartDisposable
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="a_call"><see cref="IATTCall"/></param>
		public ATTSoftphoneTestCall(IATTCall a_call)
		{
			if (a_call   == null)
				throw new ArgumentNullException(nameof(a_call));

			BaseCall = a_call;
			// Subscribe before copying the state, so a change raised in between is still seen by
			// the handler.
			BaseCall.OnCallChange += BaseCall_OnCallChange;
			State = BaseCall.State;    
		}

		/// <summary>
		/// Wrapped test call.
		/// </summary>
		public IATTCall BaseCall { get; private set; }

		/// <summary>
		/// Testcall state
		/// </summary>
		[ATSupportPropertyChangedAttribute(true)]
		public enumCallStates State
		{
			get { return AutoGet(enumCallStates.CS_UNKNOWN); }
			private set { AutoSet(value); }
		}

		/// <summary>
		/// Dispose test call
		/// </summary>
		public void SmartDispose()
		{
			// The state is captured before it is reset to None, because the drop decision below
			// depends on the state reached before disposal.
			var lastState = State;
			// Unsubscribe first so the drop below cannot push a new state back into this wrapper.
			BaseCall.OnCallChange -= BaseCall_OnCallChange;
			State = enumCallStates.CS_UNKNOWN;
			// A call that never left None is not dropped; only a call that reached some state and
			// still allows dropping is ended.
			if (BaseCall.CanDrop && lastState != enumCallStates.CS_UNKNOWN)
			{
				// The drop waits at most 100 ms and any failure is swallowed, so disposal never
				// blocks long or throws.
				try
				{
					//only drop call if any state was reached
					BaseCall.DropAsync()?.Wait(100);
				}
				catch { }
			}
		}

		#region Event handlers

		/// <summary>
		/// Mirrors every call change into State; only the new state is used, all other change
		/// details are ignored.
		/// </summary>
		private void BaseCall_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
		{
			State = a_nNewState;
		}
		#endregion Event handlers

		
		#region Property infos

		/// <summary>
		/// Property info for property <see cref="State"/>.
		/// </summary>
		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATTSoftphoneTestCall>(x => x.State);
		#endregion Property infos
	}
}

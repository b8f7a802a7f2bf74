using System;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Argument class for <see cref="IATHIDServer.OnHIDCommand"/> event.
	/// </summary>
	public class ATTHIDCommandEventArgs : EventArgs
	{
		/// <summary>
		/// ctor
		/// </summary>
		public ATTHIDCommandEventArgs(ATGuid? a_callGuid, string a_trace)
		{
			// Both values may be null; a null CallGuid means the command is not tied to a specific
			// call.
			CallGuid = a_callGuid;
			Trace = a_trace;
		}

		/// <summary>
		/// See <see cref="ATTOnCallConnectionInfoEventArgs.CallGuid"/>.
		/// </summary>
		public ATGuid? CallGuid { get; private set; }

		/// <summary>
		/// Data trace or null.
		/// </summary>
		public string Trace { get; private set; }
	}
}

using System;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Argument class for <see cref="IATTSoftphoneClient.OnQoSSnapshot"/> event.
	/// </summary>
	public class ATTQoSSnapshotEventArgs : EventArgs
	{
		/// <summary>
		/// ctor
		/// </summary>
		public ATTQoSSnapshotEventArgs(ATGuid a_callGuid, bool a_disconnected, ATTQoSSnapshot a_snapshot)
		{
			// The snapshot is required; handlers can rely on QoSSnapshot being non-null, while the
			// call GUID is taken as given.
			if (a_snapshot == null)
				throw new ArgumentNullException(nameof(a_snapshot));

			CallGuid = a_callGuid;
			Disconnected = a_disconnected;
			QoSSnapshot = a_snapshot;
		}

		/// <summary>
		/// See <see cref="ATTOnCallConnectionInfoEventArgs.CallGuid"/>.
		/// </summary>
		public ATGuid CallGuid { get; private set; }

		/// <summary>
		/// Call disconnected flag.
		/// </summary>
		public bool Disconnected { get; private set; }

		/// <summary>
		/// Call networking detail data snapshot.
		/// </summary>
		public ATTQoSSnapshot QoSSnapshot { get; private set; }
	}
}

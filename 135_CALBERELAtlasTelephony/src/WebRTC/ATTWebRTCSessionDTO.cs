/*
 * Carries one session's server-side update through data-contract serialization: ids, optional
 * state and reason, and diagnostic text. ExtensionData keeps unknown members across round trips.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.WebRTC
{
	[DataContract]
	public sealed class ATTWebRTCSessionDTO : IExtensibleDataObject
	{
		public ATTWebRTCSessionDTO(ATGuid a_id, ATGuid a_connectionId) { Id = a_id; ConnectionId = a_connectionId; }

		public override string ToString() => $"{nameof(ATTWebRTCSessionDTO)}({Id}, {ConnectionId}): state={State}, reason={Reason}";

		[DataMember]
		public ATGuid Id { get; private set; }

		[DataMember]
		public ATGuid ConnectionId { get; private set; }

		[DataMember]
		public ATTWebRTCSessionState? State { get; set; }

		[DataMember]
		public ATTWebRTCSessionStateReason? Reason { get; set; }

		[DataMember]
		public string? Diagnostic { get; set; }

		/// <summary>
		/// Set only for monitored sessions; the session's DTO constructor rejects a DTO without it.
		/// </summary>
		[DataMember]
		public (ATUri Owner, ATTWebRTCSessionType Type, string Target)? MonitorData { get; set; }

		public ExtensionDataObject? ExtensionData { get; set; }
	}
}

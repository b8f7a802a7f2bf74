using System.Runtime.Serialization;
using CALBEREL.Atlas.CallCenter.API;

namespace CALBEREL.Atlas.UserService {
	/// <summary>
	/// Call center state of a user (data element USMDataType.CallCenterState): agent state and queue state.
	/// </summary>
	[DataContract]
	public class USMDataCallCenterState : IExtensibleDataObject {

		[DataMember]
		public ATCallCenterAgentSimpleState AgentState { get; set; }

		[DataMember]
		public ATCallCenterQueueState QueueState { get; set; }

		public ExtensionDataObject ExtensionData { get; set; }
	}
}

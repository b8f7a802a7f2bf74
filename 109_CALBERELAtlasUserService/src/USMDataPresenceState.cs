using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService {
	/// <summary>
	/// Presence state of a user (data element USMDataType.PresenceState): the guid of the current presence status.
	/// </summary>
	[DataContract]
	public class USMDataPresenceState : IExtensibleDataObject {

		[DataMember]
		public ATGuid StateGuid { get; set; }

		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>
	/// Presence state details of a user (data element USMDataType.PresenceStateDetail).
	/// </summary>
	[DataContract]
	public class USMDataPresenceStateDetail : IExtensibleDataObject {

		public ExtensionDataObject ExtensionData { get; set; }
	}
}

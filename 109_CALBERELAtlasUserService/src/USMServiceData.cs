using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService
{
	// Data contracts of the user service operations that no client code reads or fills:
	// their members travel in ExtensionData, so nothing the server sends is lost.

	/// <summary>Subscription data of IUserServiceCallbackContract.OnDataChanged.</summary>
	[DataContract]
	public class OnSubscriptionDataChangedEventData : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>Event data of IUserServiceCallbackContract.OnDataChanged.</summary>
	[DataContract]
	public class OnDataChangedEventData : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>Argument of IUserServiceContract.ChangeSubscriptionAsync.</summary>
	[DataContract]
	public class USMSubscriptionChangeData : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>Result of IUserServiceAdminContract.GetObservedUserInfos.</summary>
	[DataContract]
	public class USMSecurityGroupsWithUsers : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>Result of IUserServiceAdminContract.GetDataelementSnapshot.</summary>
	[DataContract]
	public class USMDataElementSnapshot : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }
	}
}

/*
 * A data contract with two maps keyed by server group id: one says whether each group shows in the
 * contact list, the other whether it shows in the team panel.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.ServiceModel;

namespace CALBEREL.Atlas.ContactList.Wcf
{
	[DataContract]
	public class CLSChangeServerGroupsVisibility : IExtensibleDataObject
	{
		public CLSChangeServerGroupsVisibility( Dictionary<Guid, bool> a_serverGroupsInContactListVisibility, Dictionary<Guid, bool> a_serverGroupsInTeamPanelVisibility )
		{
			ServerGroupsInContactListVisibility = a_serverGroupsInContactListVisibility;
			ServerGroupsInTeamPanelVisibility = a_serverGroupsInTeamPanelVisibility;
		}

		[DataMember]
		public Dictionary<Guid, bool> ServerGroupsInContactListVisibility { get; set; }

		[DataMember]
		public Dictionary<Guid, bool> ServerGroupsInTeamPanelVisibility { get; set; }

		/// <summary>
		/// Through IExtensibleDataObject, the data contract serializer keeps members it does not
		/// recognize here, so they survive a round trip.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
	}
}

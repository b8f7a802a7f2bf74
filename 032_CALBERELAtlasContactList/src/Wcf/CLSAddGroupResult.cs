/*
 * Holds the result of adding a group: the added group plus the timestamps and group orders kept by
 * the base class. It converts to and from a four-item tuple.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ContactList.Wcf
{
	[DataContract]
	public class CLSAddGroupResult : CLSGroupOrderChangeResult
	{
		/// <summary>
		/// Item4 supplies both the group order and the team group order.
		/// </summary>
		public CLSAddGroupResult( Tuple<string, string, CLSGroup, List<Guid>> a_param )
			: base( a_param.Item1, a_param.Item2, a_param.Item4, a_param.Item4 )
		{
			AddedGroup = a_param.Item3;
		}

		public CLSAddGroupResult( string a_serverTimestamp, string a_serverTimestampPrev, CLSGroup a_addedGroup, List<Guid> a_groupOrder, List<Guid> a_teamGroupOrder )
			: base( a_serverTimestamp, a_serverTimestampPrev, a_groupOrder, a_teamGroupOrder )
		{
			AddedGroup = a_addedGroup;
		}

		[DataMember]
		public CLSGroup AddedGroup { get; set; }

		/// <summary>
		/// The tuple has no slot for the team group order, so this form leaves it out.
		/// </summary>
		public Tuple<string, string, CLSGroup, List<Guid>> CreateCompatibleTuple()
		{
			return new Tuple<string, string, CLSGroup, List<Guid>>( ServerTimestamp, ServerTimestampPrev, AddedGroup, GroupOrder );
		}
	}
}

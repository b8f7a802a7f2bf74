/*
 * Data contract results that the contact list service returns for group changes. Each result
 * carries the server timestamp after the change and the one before it. CLSGroupOrderChangeResult
 * adds the contact list and team group orders, and CLSRemoveGroupResult adds the removed group id.
 * CLSRemoveGroupResult also converts to and from the four-item tuple used by the RemoveGroup
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ContactList.Wcf
{
    [DataContract]
    public class CLSGroupChangeResult : IExtensibleDataObject
    {
        #region init

        public CLSGroupChangeResult(string a_serverTimestamp, string a_serverTimestampPrev)
        {
            ServerTimestamp = a_serverTimestamp;
            ServerTimestampPrev = a_serverTimestampPrev;
        }

        #endregion


        #region properties

        [DataMember]
        public string ServerTimestamp { get; set; }
        [DataMember]
        public string ServerTimestampPrev { get; set; }

        /// <summary>
        /// Implementing IExtensibleDataObject keeps members that a peer sends but this contract
        /// does not declare. They are stored here on deserialization and written back on
        /// serialization.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }

    [DataContract]
    public class CLSGroupOrderChangeResult : CLSGroupChangeResult
    {
        #region init

        public CLSGroupOrderChangeResult(string a_serverTimestamp, string a_serverTimestampPrev, List<Guid> a_groupOrder, List<Guid> a_teamGroupOrder) : base(a_serverTimestamp, a_serverTimestampPrev)
        {
            GroupOrder = a_groupOrder;
            TeamGroupOrder = a_teamGroupOrder;
        }
        #endregion


        #region properties

        [DataMember]
        public List<Guid> GroupOrder { get; set; }
        [DataMember]
        public List<Guid> TeamGroupOrder { get; set; }


        #endregion
    }

    [DataContract]
    public class CLSRemoveGroupResult : CLSGroupOrderChangeResult
    {
        #region init

        /// <summary>
        /// Builds the result from the RemoveGroup tuple. Item1 and Item2 are the timestamps and
        /// Item3 is the removed group. Item4 is passed as both the group order and the team group
        /// order, because the tuple holds only one order list. CreateCompatibleTuple goes back the
        /// other way and drops TeamGroupOrder.
        /// </summary>
        public CLSRemoveGroupResult(Tuple<string, string, Guid, List<Guid>> a_param) : base(a_param.Item1, a_param.Item2, a_param.Item4, a_param.Item4)
        {
            RemovedGroup = a_param.Item3;
        }
        public CLSRemoveGroupResult(string a_serverTimestamp, string a_serverTimestampPrev, Guid a_groupId, List<Guid> a_groupOrder, List<Guid> a_teamGroupOrder) : base(a_serverTimestamp, a_serverTimestampPrev, a_groupOrder, a_teamGroupOrder)
        {
            RemovedGroup = a_groupId;
        }
        #endregion


        #region properties
        [DataMember]
        public Guid RemovedGroup { get; set; }

        public Tuple<string, string, Guid, List<Guid>> CreateCompatibleTuple()
        {
            return new Tuple<string, string, Guid, List<Guid>>(ServerTimestamp, ServerTimestampPrev, RemovedGroup,
                GroupOrder);
        }
        #endregion
    }
}

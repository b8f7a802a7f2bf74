using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ContactList
{
    /// <summary>
    /// Complete contact list of a user (contacts, groups, group orders, hidden and known server groups) with the
    /// server timestamp. Result of the full and incremental synchronisation and the offline cache of the client.
    /// </summary>
    [DataContract]
    public class CLSFullSyncData : IExtensibleDataObject
    {
        public CLSFullSyncData()
        {
            Clear();
        }

        /// <summary>
        /// Server timestamp of this state; the next synchronisation sends it to get only the changes.
        /// </summary>
        [DataMember]
        public string Timestamp { get; set; }

        /// <summary>
        /// True if the timestamp sent was the current one: the client list is up to date and this data holds no changes.
        /// </summary>
        [DataMember]
        public bool IsSynchronized { get; set; }

        [DataMember]
        public ConcurrentDictionary<Guid, CLSContact> Contacts { get; set; }

        [DataMember]
        public ConcurrentDictionary<Guid, CLSGroup> Groups { get; set; }

        /// <summary>Order of the groups in the contact list.</summary>
        [DataMember]
        public List<Guid> GroupOrder { get; set; }

        /// <summary>Order of the groups in the team panel.</summary>
        [DataMember]
        public List<Guid> TeamGroupOrder { get; set; }

        [DataMember]
        public List<Guid> HiddenServerGroupsInContactList { get; set; }

        [DataMember]
        public List<Guid> HiddenServerGroupsInTeamPanel { get; set; }

        /// <summary>Ids of the server groups known to the user, separated by ';'.</summary>
        [DataMember]
        public string KnownServerGroups { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        public void Clear()
        {
            Timestamp = string.Empty;
            IsSynchronized = false;
            Contacts = new ConcurrentDictionary<Guid, CLSContact>();
            Groups = new ConcurrentDictionary<Guid, CLSGroup>();
            GroupOrder = new List<Guid>();
            TeamGroupOrder = new List<Guid>();
            HiddenServerGroupsInContactList = new List<Guid>();
            HiddenServerGroupsInTeamPanel = new List<Guid>();
            KnownServerGroups = string.Empty;
        }

        /// <summary>
        /// A group id stands once in each order; later repeats are dropped.
        /// </summary>
        public void RemoveGroupOrderDuplicates()
        {
            GroupOrder = GroupOrder?.Distinct().ToList();
            TeamGroupOrder = TeamGroupOrder?.Distinct().ToList();
        }
    }
}

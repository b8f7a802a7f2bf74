using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.ContactList.Wcf
{
    /// <summary>
    /// Change server groups visibility result.
    /// </summary>
    [DataContract]
    public class CLSChangeServerGroupsVisibilityResult : CLSGroupChangeResult
    {
        #region init

        /// <summary>
        /// New instance.
        /// </summary>
        public CLSChangeServerGroupsVisibilityResult(string a_serverTimeStamp,
            string a_prevServerTimeStamp,
            List<Guid> a_hiddenServerGroupsInContactList,
            List<Guid> a_hiddenServerGroupsInTeamPanel)
        : base(a_serverTimeStamp, a_prevServerTimeStamp)
        {
            // Both lists are stored as passed, with no copy and no null check, so later changes by
            // the caller show up in this result.
            HiddenServerGroupsInContactList = a_hiddenServerGroupsInContactList;
            // The team panel keeps its own hidden set, apart from the contact list one, so a group
            // can be hidden in one view and shown in the other.
            HiddenServerGroupsInTeamPanel = a_hiddenServerGroupsInTeamPanel;
        }

        #endregion


        #region properties

        /// <summary>
        /// Group id list of hidden server groups in contact list.
        /// </summary>
        [DataMember]
        public List<Guid> HiddenServerGroupsInContactList { get; set; }

        /// <summary>
        /// Group id list of hidden server groups in team panel.
        /// </summary>
        [DataMember]
        public List<Guid> HiddenServerGroupsInTeamPanel { get; set; }

        #endregion
    }
}

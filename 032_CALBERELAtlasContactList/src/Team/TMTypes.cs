using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ContactList.Team
{
    /// <summary>
    /// Team type.
    /// </summary>
    [DataContract]
    public enum CLTeamType
    {
        /// <summary>
        /// Unknown team type.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Team type is workgroup.
        /// </summary>
        [EnumMember]
        Workgroup = 1,

        /// <summary>
        /// Team type is monitoring group.
        /// </summary>
        [EnumMember]
        MonitoringGroup = 2
    }


    /// <summary>
    /// Team view option.
    /// </summary>
    [DataContract]
    public enum CLTeamViewOption
    {
        /// <summary>
        /// Team view is not shown.
        /// </summary>
        [EnumMember]
        NoView = 0,

        /// <summary>
        /// Show default team view.
        /// </summary>
        [EnumMember]
        DefaultView = 1
    }
}

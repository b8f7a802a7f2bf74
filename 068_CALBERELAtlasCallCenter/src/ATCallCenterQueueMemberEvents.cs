/*
 * Defines serializable event arguments for the life of a queue member: update, start and end. The
 * shared base stores the member's name, number and id and forwards the queue id, container id and
 * event type to its own base; each subclass supplies its fixed type and any timestamps.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Has only a protected constructor, so each event is built through a subclass that names its
    /// type; the agent member events also build on it.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueMemberEventArgs : ATCallCenterQueueChangedEventArgs
    {
        [DataMember]
        public string MemberName { get; private set; }
        [DataMember]
        public string MemberNumber { get; private set; }
        [DataMember]
        public string MemberID { get; private set; }

        protected ATCallCenterQueueMemberEventArgs(Guid a_ID, Guid a_containerID, string a_memberName, string a_memberNumber, string a_memberId, ATCallCenterQueueEventType a_type)
            :
            base(a_ID, a_containerID, a_type)
        {
            MemberName = a_memberName;
            MemberNumber = a_memberNumber;
            MemberID = a_memberId;
        }
    }

    [DataContract]
    public class ATCallCenterQueueMemberUpdateEventArgs : ATCallCenterQueueMemberEventArgs
    {
        public ATCallCenterQueueMemberUpdateEventArgs(Guid a_ID, Guid a_containerID, string a_memberName, string a_memberNumber, string a_memberId)
            :
            base(a_ID, a_containerID, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.MemberUpdate)
        {
        }
    }

    [DataContract]
    public class ATCallCenterQueueMemberStartEventArgs : ATCallCenterQueueMemberEventArgs
    {
        [DataMember]
        public DateTime MemberJoinedTime { get; private set; }

        public ATCallCenterQueueMemberStartEventArgs(Guid a_ID, Guid a_containerID, string a_memberName, string a_memberNumber, string a_memberId, DateTime a_joinedTime)
            :
            base(a_ID, a_containerID, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.MemberStart)
        {
            MemberJoinedTime = a_joinedTime;
        }
    }

    /// <summary>
    /// Repeats the joined time next to the leaving time, so this event alone gives the member's
    /// time in the queue: joined at 10:00:00 and left at 10:03:30 gives 210 seconds.
    /// </summary>
    [DataContract]
    public class ATCallCenterQueueMemberEndEventArgs : ATCallCenterQueueMemberEventArgs
    {
        [DataMember]
        public DateTime MemberJoinedTime { get; private set; }
        [DataMember]
        public DateTime MemberLeavingTime { get; private set; }

        public ATCallCenterQueueMemberEndEventArgs(Guid a_ID, Guid a_containerID, string a_memberName, string a_memberNumber, string a_memberId, DateTime a_memberJoinedTime, DateTime a_memberLeavingTime)
            :
            base(a_ID, a_containerID, a_memberName, a_memberNumber, a_memberId, ATCallCenterQueueEventType.MemberEnd)
        {
            MemberJoinedTime = a_memberJoinedTime;
            MemberLeavingTime = a_memberLeavingTime;
        }
    }
}

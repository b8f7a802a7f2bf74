using CALBEREL.Atlas.Telephony;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Defines the set of capabilities (rights) a given participant has.
    /// </summary>
    [DataContract]
    public enum ATCMemberRole
    {
        /// <summary>
        /// External participants have very limited rights. E.g. join the conference.
        /// While count limitations don't apply, each external participant consumes a dial-in number.
        /// </summary>
        [EnumMember]
        External = 0,

        /// <summary>
        /// Internal participants neither have a dial-in number, nor are they reflected in the total number of participants.
        /// </summary>
        [EnumMember]
        Internal = 1,

        /// <summary>
        /// A moderator can:
        /// <para>change Audio Mute,</para>
        /// <para>perform a KickOff.</para>
        /// </summary>
        [EnumMember]
        Moderator = 2,

        /// <summary>
        /// A organizer can:
        /// <para>change all properties of the conference (as long as ReadOnly is false),</para>
        /// <para>change participants and their roles,</para>
        /// <para>lock the conference,</para>
        /// <para>set it to anonymous,</para>
        /// <para>dismiss it,</para>
        /// <para>change summary,</para>
        /// <para>change scheduled date and time (as long as conference is not running),</para>
        /// <para>perform a KickOff.</para>
        /// </summary>
        [EnumMember]
        Organizer = 3,
    }
}

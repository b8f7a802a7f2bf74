using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Named permission template of a meeting: per role the settings properties that are set
    /// (value) within the properties it decides (mask, null for all). ATCMeetingSettings takes
    /// Properties and Name from it; IsDefault lists the meeting origins it is the default for.
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingSettingsTemplate : IExtensibleDataObject, IEquatable<ATCMeetingSettingsTemplate>
    {
        /// <summary>
        /// Default template: no role is restricted.
        /// </summary>
        public static ATCMeetingSettingsTemplate DefaultUnmoderatedMeeting => new ATCMeetingSettingsTemplate(
            "DefaultUnmoderatedMeeting",
            new[] { ATCMeetingOrigin.User, ATCMeetingOrigin.XP },
            new (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[0]);

        /// <summary>
        /// Default moderated template: members below the moderator join muted and may neither add
        /// members nor present their screen; moderators may mute them.
        /// </summary>
        public static ATCMeetingSettingsTemplate DefaultModeratedMeeting => new ATCMeetingSettingsTemplate(
            "DefaultModeratedMeeting",
            new ATCMeetingOrigin[0],
            new (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[]
            {
                (ATCMeetingMemberRole.External, ATCMeetingSettingsProperty.AudioMuteOnJoin | ATCMeetingSettingsProperty.DisableAddMember | ATCMeetingSettingsProperty.DisableScreenSharingPresenter, null),
                (ATCMeetingMemberRole.Internal, ATCMeetingSettingsProperty.AudioMuteOnJoin | ATCMeetingSettingsProperty.DisableAddMember | ATCMeetingSettingsProperty.DisableScreenSharingPresenter, null),
            });

        public ATCMeetingSettingsTemplate(string name, ATCMeetingOrigin[] isDefault,
            (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[] properties)
        {
            Name = name;
            IsDefault = isDefault ?? new ATCMeetingOrigin[0];
            Properties = properties;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public ATCMeetingOrigin[] IsDefault { get; private set; }

        [DataMember]
        public (ATCMeetingMemberRole, ATCMeetingSettingsProperty, ATCMeetingSettingsProperty?)[] Properties { get; private set; }

        public ExtensionDataObject ExtensionData { get; set; }

        public bool Equals(ATCMeetingSettingsTemplate other)
        {
            return other != null && Name == other.Name &&
                   (IsDefault ?? new ATCMeetingOrigin[0]).SequenceEqual(other.IsDefault ?? new ATCMeetingOrigin[0]) &&
                   ((Properties == null && other.Properties == null) ||
                    (Properties != null && other.Properties != null && Properties.SequenceEqual(other.Properties)));
        }

        public override bool Equals(object obj) => Equals(obj as ATCMeetingSettingsTemplate);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}

/*
 * Defines the serializable options payload sent with meeting operations, along with helpers that
 * pick and check a meeting container's settings. A clone copies its Options dictionary but shares
 * every other reference. FindSettings falls back from an appointment's settings to the container's
 * own settings, then to its defaults, and then to an empty set. The validity checks return true
 * for a null container and stop at the first failing check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Server;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    /// <summary>
    /// ExtensionData keeps unknown members when the object is serialized and deserialized again.
    /// </summary>
    [DataContract]
    public class ATCMeetingOptionsDto : IExtensibleDataObject, System.ICloneable
    {
        /// <summary>
        /// option type.
        /// </summary>
        [DataMember]
        public ATCMeetingOptionType Type { get; set; }

        /// <summary>
        /// option id.
        /// </summary>
        [DataMember]
        public ATGuid? Id { get; set; }

        /// <summary>
        /// client message.
        /// </summary>
        [DataMember]
        public string ChatMessage { get; set; }

        [DataMember]
        public ATGuid? MemberIdToAttach { get; set; }

        [DataMember]
        public bool RemoveMemberFromContainer { get; set; }

        [DataMember]
        public (ATGuid, string)? ScreenSharingPresenter { get; set; }

        [DataMember]
        public (ATGuid, string[] cameraendpoints, string[] screensendpoints)[] ScreenSharingEndpoints { get; set; }

        [DataMember]
        public ATCMeetingMediaType UpdateMedia { get; set; }

        [DataMember]
        public ((ATCMeetingMemberRole role, bool? muted)[] atmute, (ATCMeetingMemberRole role, bool? muted)[] telmute)? SetModeratorAudioMute { get; set; }

        [DataMember]
        public (bool showhide, string uikey, ATGuid? memberid)[] SetUIKeys { get; set; }

        /// <summary>
        /// options dictionary.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Options { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// create clone.
        /// </summary>
        public virtual ATCMeetingOptionsDto Clone()
        {
            // MemberwiseClone copies references, so arrays such as ScreenSharingEndpoints and
            // SetUIKeys stay shared with the source. Only Options gets its own dictionary, and
            // ExtensionData is dropped from the copy.
            var clone = (ATCMeetingOptionsDto)this.MemberwiseClone();
            clone.ExtensionData = null;
            if (this.Options != null)
                clone.Options = new Dictionary<string, string>(this.Options);
            return clone;
        }

        object System.ICloneable.Clone() => this.Clone();

        /// <summary>
        /// create string option.
        /// </summary>
        public static ATCMeetingOptionsDto CreateKeyString(string key, string value, ATCMeetingOptionType type = ATCMeetingOptionType.Unknown, ATGuid? id = null) 
            => new ATCMeetingOptionsDto() { Type = type, Id = id, Options = new Dictionary<string, string> { { key, value } } };
    }

    public static class ATCMeetingDtoExtensionMethods
    {
        /// <summary>
        /// find settings. @appointment is not required.
        /// </summary>
        public static ATCMeetingSettings FindSettings(this ATCMeetingContainerDto container, ATCMeetingAppointment appointment = null)
        {
            if (container == null)
                throw new System.ArgumentNullException(nameof(container));

            // The appointment's settings are used only when it has settings and is in this
            // container's Appointments. Otherwise the order is Settings, then DefaultSettings,
            // then ATCMeetingSettings.Empty.
            if (appointment?.Settings != null && container.Appointments.Contains(appointment))
                return appointment.Settings;

            return container.Settings ?? container.DefaultSettings ?? ATCMeetingSettings.Empty;
        }

        /// <summary>
        /// check "DefaultSettings" flag and AccountId.
        /// </summary>
        public static void ThrowValidDefaultSettings(this ATCMeetingContainerDto meetingContainer)
            => HasValidDefaultSettings(meetingContainer, true);

        /// <summary>
        /// check "DefaultSettings" flag and AccountId.
        /// </summary>
        public static bool HasValidDefaultSettings(this ATCMeetingContainerDto meetingContainer, bool throws = false)
        {
            // A null container counts as valid.
            if (meetingContainer == null)
                return true;

            // Both checks get throws, so a failed check throws only when throws is true.
            return meetingContainer.DefaultSettings.IsValidDefault(throws)
                && meetingContainer.HasValidDefaultSettingsId(throws);
        }

        /// <summary>
        /// check meeting and appointment "Settings" flag.
        /// </summary>
        public static void ThrowValidSettings(this ATCMeetingContainerDto meetingContainer)
            => HasValidSettings(meetingContainer, true);

        /// <summary>
        /// check meeting and appointment "Settings" flag.
        /// </summary>
        public static bool HasValidSettings(this ATCMeetingContainerDto meetingContainer, bool throws = false)
        {
            if (meetingContainer == null)
                return true;

            // The checks run in order: the container's Settings, its settings id, then its
            // Appointments. The && operator skips the remaining checks after the first false.
            return meetingContainer.Settings.IsValid(throws) 
                && meetingContainer.HasValidSettingsId(throws)
                && meetingContainer.Appointments.HasValidSettings(throws);
        }
    }
}

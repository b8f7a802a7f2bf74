using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.ServiceModel;


using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.IM;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// implements the IM message that is sent over IM presence conversation stanza's to signals a conference invitation
    /// </summary>
    [DataContract(Name = "CSStatus", Namespace = "http://schemas.datacontract.org/2004/07/CALBEREL.XPhone.Model")]
    [ServiceKnownType(typeof(ATGuid))]
    public class ATCConversationSessionStatus : IExtensibleDataObject, ICloneable
    {
        /// <summary>
        /// the key of this IM message
        /// </summary>
        public const string IMMessageKey = "ATCConversationSessionStatus";

        #region Static constructor
        /// <summary>
        /// The static constructor runs before the type is first used, so the binary name mapping
        /// exists before any status message is decoded through IMMessage.
        /// </summary>
        static ATCConversationSessionStatus()
        {
            // Maps the wire type name used by the data contract to this class; both strings must
            // stay in step with the DataContract name and namespace or received statuses will not
            // resolve to this type.
            IMMessage.AddBinaryTypeConverter("CALBEREL.XPhone.Model.CSStatus", "CALBEREL.Atlas.Conference.ATCConversationSessionStatus");//we received the XPhone.Model namespace from XPhoneClient, so keep that assembly name
        }
        #endregion


        #region ctions
        /// <summary>
        /// creates a new session status
        /// </summary>
        public ATCConversationSessionStatus()
        {
            // The timestamp is taken at construction, so it marks when the status was created
            // rather than when it was sent.
            UtcTime = DateTime.UtcNow;
            // Each new status carries the running client's version id, stored as an int on the
            // wire.
            ClientVersion = ATClientVersionInfo.Version_Current;
        }

        /// <summary>
        /// creates a new session status
        /// </summary>
        /// <param name="a_clientKey">the key of the client that sent the status</param>
        public ATCConversationSessionStatus(Guid? a_clientKey)
        {
            // Same as the default constructor, plus the sender key, which may be null.
            UtcTime = DateTime.UtcNow;
            ClientKey = a_clientKey;
            ClientVersion = ATClientVersionInfo.Version_Current;
        }
        #endregion

        #region ATCConversationSessionStatus Members

        #region public methods
        /// <summary>
        /// Collect all medias which are set
        /// </summary>
        public IReadOnlyList<ATCMediaType> CollectMediaTypes()
        {
            // The list is built in a fixed order: pending media first, then chat, desktop sharing,
            // video, conference and CTI.
            List<ATCMediaType> medias = new List<ATCMediaType>();

            // Video as a pending media is not added here; it is only listed when VideoSessionId is
            // set, so it is never listed twice.
            if (PendingMedia != ATCMediaType.Video)
            {
                // If PendingMedia is also one of the types added below, it can appear twice in the
                // result.
                medias.Add(PendingMedia);
            }

            if (ChatSessionId.HasValue)
            {
                medias.Add(ATCMediaType.Chat);
            }

            if (DesktopSharingSessionId.HasValue)
            {
                medias.Add(ATCMediaType.DesktopSharing);
            }

            if (VideoSessionId.HasValue)
            {
                medias.Add(ATCMediaType.Video);
            }

            if (ConferenceRoomGuid.HasValue)
            {
                medias.Add(ATCMediaType.Conference);
            }

            // An empty device address counts as no CTI session, the same as null.
            if (!string.IsNullOrEmpty(DeviceAddress))
            {
                medias.Add(ATCMediaType.CTI);
            }

            return medias;
        }
        #endregion

        #region Serialized members
        /// <summary>
        /// The version is serialized as a plain int under "ClientVersionInt", so the wire contract
        /// does not depend on the enum type; unknown values cast back without error.
        /// </summary>
        [DataMember(Name = "ClientVersionInt")]
        private int m_clientVersion;

        /// <summary>
        /// Indicates the version of the XPhone client which has send this status
        /// </summary>
        public ATClientVersionInfo ClientVersion
        {
            get { return (ATClientVersionInfo)m_clientVersion; }
            private set { m_clientVersion = (int)value; }
        }


        /// <summary>
        /// Gets the key of the client that sent this status
        /// </summary>
        [DataMember]
        public Guid? ClientKey { get; private set; }

        /// <summary>
        /// time marker of the conversation, can be used for detecting changes on different devices or problems with the atlas server
        /// </summary>
        [DataMember]
        public DateTime UtcTime { get; private set; }

        /// <summary>
        /// ID of the audiovideo chat session or null 
        /// if audiovideo is available and session ID can be accessed from IMChatSession stanza.
        /// Obsolete: this property will become obsolete as soon as the status of audiovideo will be
        /// signaled by chat message for any of the incoming engagements.
        /// </summary>
        [DataMember]
        public DateTime? ChatSessionId { get; set; }

        /// <summary>
        /// id of the desktop sharing session
        /// </summary>
        [DataMember]
        public DateTime? DesktopSharingSessionId { get; set; }

        /// <summary>
        /// id of the video session
        /// </summary>
        [DataMember]
        public DateTime? VideoSessionId { get; set; }

        /// <summary>
        /// Returns the guid to identify the conference room aka MeetingGuid.
        /// </summary>
        [DataMember]
        public ATGuid? ConferenceRoomGuid { get; set; }

        /// <summary>
        /// Returns the guid to identify the meeting aka ConferenceRoomGuid.
        /// </summary>
        [DataMember(Name = "MeetingId")]
        public ATGuid? MeetingGuid { get; set; }

        /// <summary>
        /// The address of the cti device in case this status is announced in cti sessions.
        /// </summary>
        [DataMember]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// Gets or sets the corresponding partner (caller) phone number in cti sessions.
        /// </summary>
        [DataMember]
        public string PartnerNumber { get; set; }

        /// <summary>
        /// Corresponding PhoneCallID in cti sessions.
        /// </summary>
        [DataMember]
        public string CallID { get; set; }

        /// <summary>
        /// Gets the UTC time yielding when the corresponding call was started. 
        /// May be null if not available.
        /// Note: a conference that was setup and maintained by an XPhone client may never have
        /// start the corresponding call in case none of the calls was accepted.
        /// </summary>
        [DataMember]
        public DateTime? CallStartedUtcTime { get; set; }

        /// <summary>
        /// Indicates with what media the session shall be attached if accepted.
        /// </summary>
        [DataMember]
        public ATCMediaType PendingMedia { get; set; }

        /// <summary>
        /// Flags a conference servers conversation status as conference.
        /// </summary>
        [DataMember]
        public bool IsConference { get; set; }

        /// <summary>
        /// Gets or sets the partner uri.
        /// </summary>
        [DataMember]
        public ATUri PartnerUri { get; set; }
        #endregion

        #region Not serialized members

        /// <summary>
        /// The serialization holder.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// URI of the client who sent this status.
        /// </summary>
        public ATUri SenderUri { get; set; }

        /// <summary>
        /// Shall an incoming session attach once the time set in the status is reached.
        /// This is initially used for the raise hand feature.
        /// </summary>
        public DateTime? AttachPendingTime { get; set; }
        #endregion

        #region public methods

        /// <summary>
        /// Proves that all mediaIds are equal.
        /// </summary>
        /// <param name="a_other"></param>
        /// <returns></returns>
        public bool HasEqualMediaIds(ATCConversationSessionStatus a_other)
        {
            // A null status never counts as equal, even to a status with no media ids.
            if (a_other == null)
            {
                return false;
            }

            // Only the media ids are compared; time, sender, CTI data and pending media are
            // ignored.
            if (ChatSessionId == a_other.ChatSessionId &&
                DesktopSharingSessionId == a_other.DesktopSharingSessionId &&
                VideoSessionId == a_other.VideoSessionId &&
                ConferenceRoomGuid == a_other.ConferenceRoomGuid &&
                MeetingGuid == a_other.MeetingGuid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// creates a conference session status from a binary photon model message
        /// </summary>
        /// <param name="a_message"></param>
        /// <returns></returns>
        public static ATCConversationSessionStatus GetStatus(IMMessage a_message)
        {
            // A null message yields null instead of throwing.
            if (a_message == null)
            {
                return null;
            }

            // The callback stamps the sender URI onto the decoded status, since SenderUri is not a
            // data member and would otherwise stay null.
            var l_conferenceSessionStatus = a_message.GetMessage(null, msg =>
            {
                if (msg is ATCConversationSessionStatus l_status)
                {
                    l_status.SenderUri = a_message.Sender;
                }

                // Other message types pass through unchanged; the "as" cast below then turns them
                // into null.
                return msg;
            }) as ATCConversationSessionStatus;

            return l_conferenceSessionStatus;
        }

        /// <summary>
        /// creates a debug string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder l_sb = new StringBuilder();
            // Times are shown in local time for readability, while UtcTime itself stays in UTC.
            l_sb.AppendFormat("ATCConversationSessionStatus({0}, {1}): IsConference={2}, ", UtcTime.ToLocalTime(), PendingMedia, IsConference);

            if (ChatSessionId.HasValue)
            {
                l_sb.AppendFormat("ChatSessionId={0}, ", IMChatSession.FormatSessionId(ChatSessionId));
            }
            if (DesktopSharingSessionId.HasValue)
            {
                l_sb.AppendFormat("DesktopSharingSessionId={0}, ", IMChatSession.FormatSessionId(DesktopSharingSessionId));
            }
            if (VideoSessionId.HasValue)
            {
                l_sb.AppendFormat("VideoSessionId={0}, ", IMChatSession.FormatSessionId(VideoSessionId));
            }
            if (ConferenceRoomGuid.HasValue)
            {
                l_sb.AppendFormat("ConferenceRoomGuid={0}, ", ConferenceRoomGuid.Value);
            }
            // Unlike CollectMediaTypes, an empty device address is still printed here; only null
            // is skipped.
            if (DeviceAddress != null)
            {
                l_sb.AppendFormat("DeviceAddress={0}, ", DeviceAddress);
            }
            if (PartnerNumber != null)
            {
                l_sb.AppendFormat("PartnerNumber={0}, ", PartnerNumber);
            }
            if (CallID != null)
            {
                l_sb.AppendFormat("CallID={0}, ", CallID);
            }
            if (CallStartedUtcTime != null)
            {
                l_sb.AppendFormat("CallStartedUtcTime={0}, ", CallStartedUtcTime.Value.ToLocalTime());
            }
            if (PartnerUri != null)
            {
                l_sb.AppendFormat("PartnerUri={0}, ", PartnerUri);
            }

            if (SenderUri != null)
            {
                l_sb.AppendFormat("SenderUri={0}, ", SenderUri);
            }

            // AttachPendingTime is always printed, and shows as empty when null.
            l_sb.AppendFormat("AttachPending={0}, ", AttachPendingTime);

            return l_sb.ToString();
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Creates a copy (shallow clone) of the current status
        /// </summary>
        /// <returns></returns>
        public ATCConversationSessionStatus Clone()
        {
            // MemberwiseClone copies references as they are, so PartnerUri and SenderUri are
            // shared with the original.
            ATCConversationSessionStatus clone = (ATCConversationSessionStatus)this.MemberwiseClone();
            // Extension data is dropped so the clone does not carry unknown members received with
            // the original.
            clone.ExtensionData = null;

            return clone;
        }

        /// <summary>
        /// Creates a copy of the current status (see <see cref="Clone()"/>)
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            // The explicit interface member forwards to the typed Clone so both return the same
            // kind of copy.
            return this.Clone();
        }

        #endregion

        #endregion
    }
}

/*
 * Holds an immutable snapshot of a conversation: state, origin, media, audio start and finish
 * times, conference flag and partner URI. Equality compares all seven fields. Every constructor
 * argument is optional, so a status built with no arguments equals Empty, and IsEmpty tests
 * against that shared instance.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;
    using CALBEREL.Atlas;

    public class DBConversationStatus : IEquatable<DBConversationStatus>
    {
        public DBConversationStatus(DBConversationState a_state = DBConversationState.Unkonwn, DBOrigin a_origin = DBOrigin.Unknown, DBMedia a_media = DBMedia.None, DateTime? a_audioStarted = null, DateTime? a_audioFinished = null, ATUri a_partnerUri = null, bool a_isConference = false)
        {
            State = a_state;
            Origin = a_origin;
            Media = a_media;
            AudioStarted = a_audioStarted;
            AudioFinished = a_audioFinished;
            IsConference = a_isConference;
            PartnerUri = a_partnerUri;
            // A null partner URI is replaced with ATUri.Empty, so PartnerUri is never null and an
            // omitted URI compares equal to Empty's.
            if (PartnerUri == null) { PartnerUri = ATUri.Empty; }
        }

        public bool IsEmpty() { return Equals(Empty); }

        public DBConversationState State { get; private set; }
        public DBOrigin Origin { get; private set; }
        public DBMedia Media { get; private set; }
        public DateTime? AudioStarted { get; private set; }
        public DateTime? AudioFinished { get; private set; }
        public bool IsConference { get; private set; }
        public ATUri PartnerUri { get; private set; }

        /// <summary>
        /// Built from the parameter defaults: Unkonwn state, Unknown origin, no media, no times,
        /// not a conference, empty URI.
        /// </summary>
        public static readonly DBConversationStatus Empty = new DBConversationStatus();

        public bool Equals(DBConversationStatus other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            // Nullable times are compared with Nullable.Equals, so two missing timestamps count as
            // equal, while a missing and a present one do not.
            return other.State == State && other.Origin == Origin
                && other.Media == Media && other.AudioStarted.Equals(AudioStarted)
                && other.AudioFinished.Equals(AudioFinished) && other.IsConference == IsConference
                && other.PartnerUri == PartnerUri;
        }

        public override string ToString() { return string.Format("DBConversationStatus: State={0}, Origin={1}, Media={2}, Started={3}, Finished={4}, PartnerUri={5}", State, Origin, Media, AudioStarted, AudioFinished, PartnerUri); }
    }
}

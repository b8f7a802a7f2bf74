/*
 * Serializable snapshot of a set of WebRTC sessions: an outer container holds an array of session
 * records, and nested enums classify each session's type and flags. Callers query the container
 * with AnySessionOfType and check a single session with HasTypeAndValidTargetData, which enforces
 * the target data each session type needs. Container equality compares the session arrays element
 * by element using the session's own equality. Neither class exposes public setters, so state is
 * fixed by the constructor or by deserialization.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CALBEREL.Atlas.UserService {


    [DataContract]
    public sealed class USMDataWebRTC : IEquatable<USMDataWebRTC>, IExtensibleDataObject, ICloneable {
        /// <summary>
        /// Shared instance holding zero sessions; it equals any other container whose array is
        /// empty.
        /// </summary>
        public static readonly USMDataWebRTC Empty = new USMDataWebRTC();

        [DataMember] public WebRTCSession[] Sessions { get; private set; }

        public USMDataWebRTC(IEnumerable<WebRTCSession> sessions = null) {
            // A null argument gives an empty array, so Sessions is non-null after construction;
            // ToArray copies the sequence, so later changes to the source do not show up here.
            this.Sessions = sessions?.ToArray() ?? Array.Empty<WebRTCSession>();
        }

        /// <summary>
        /// True if any session's type is among the given types; with no types passed it returns
        /// false.
        /// </summary>
        public bool AnySessionOfType(params WebRTCSessionType[] sessionTypes) =>
            Sessions.Any(x => sessionTypes.Contains(x.SessionType));

        /// <summary>
        /// The flag test matches if any requested bit is set: asking for
        /// ScreenSharingPresenter|ScreenSharingViewer matches a session that has only the viewer
        /// bit. Passing Empty (0) never matches.
        /// </summary>
        public bool AnySessionOfType(WebRTCSessionType sessionType, WebRTCSessionFlags sessionFlags) =>
            Sessions.Any(x => x.SessionType == sessionType && (x.SessionFlags & sessionFlags) != 0);

        #region IEquatable<USMDataWebRTC>
        public bool Equals(USMDataWebRTC other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Order-sensitive, so the same sessions in a different order are not equal; elements
            // are compared with WebRTCSession.Equals.
            return this.Sessions.SequenceEqual(other.Sessions);
        }

        public override bool Equals(object other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // An argument of another type becomes null through the as cast and so compares
            // unequal.
            return this.Equals(other as USMDataWebRTC);
        }
        public override int GetHashCode() {
            // Uses only the array length, which stays consistent with Equals because equal
            // sequences have equal lengths.
            return this.Sessions.Length;
        }
        #endregion // IEquatable

        #region ICloneable
        object ICloneable.Clone() {
            return this.Clone();
        }

        public USMDataWebRTC Clone() {
            // Shallow: the clone shares the same Sessions array and session objects.
            return (USMDataWebRTC)this.MemberwiseClone();
        }
        #endregion // ICloneable

        #region IExtensibleDataObject
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion // IExtensibleDataObject

        #region ToString()
        public override string ToString() {
            return "USMDataWebRTC: " + string.Join(",", this.Sessions.Select(x => $"[{x.SessionType}/{x.TargetGuid}]"));
        }
        #endregion // ToString()

        /// <summary>
        /// Bit flags, so values combine; for example ScreenSharingPresenter | ScreenSharingViewer
        /// is 3.
        /// </summary>
        [DataContract]
        [Flags]
        public enum WebRTCSessionFlags {
            [EnumMember] Empty = 0,
            [EnumMember] ScreenSharingPresenter = 1 << 0,
            [EnumMember] ScreenSharingViewer = 1 << 1
        }

        [DataContract]
        public enum WebRTCSessionType {
            [EnumMember] Unknown,
            [EnumMember] MeetingAudioVideo,
            [EnumMember] MeetingScreenSharing,
            [EnumMember] CTIAudioVideo, // XpTel InternalId; this also means it does not have a meeting id
        }

        [DataContract]
        public sealed class WebRTCSession : IEquatable<WebRTCSession>, IExtensibleDataObject, ICloneable {
            /// <summary>
            /// Holds the ToString text once it is built on the first call; MemberwiseClone also
            /// copies it into clones.
            /// </summary>
            private string _toString;

            // MeetingAudioVideo   -> TargetGuid
            // MeetingScreenSharing -> TargetGuid and TargetScreenSharingConnectionKey
            // CTIAudioVideo -> ignore TargetGuid (we don't know the EAccountID of the target (TelephoneExpress Terminal) nor the
            //                  terminal guid, yet)

            public WebRTCSession(WebRTCSessionType sessionType = WebRTCSessionType.Unknown, WebRTCSessionFlags sessionFlags = WebRTCSessionFlags.Empty, ATGuid? targetGuid = null, string targetScreenSharingConnectionKey = null) {
                this.SessionType = sessionType;
                this.SessionFlags = sessionFlags;
                this.TargetGuid = targetGuid;
                this.TargetScreenSharingConnectionKey = targetScreenSharingConnectionKey;
            }

            [DataMember] public ATGuid Id { get; private set; }
            [DataMember] public WebRTCSessionType SessionType { get; private set; }
            [DataMember] public WebRTCSessionFlags SessionFlags { get; private set; }
            [DataMember] public ATGuid? TargetGuid { get; private set; }
            [DataMember] public string TargetScreenSharingConnectionKey { get; private set; }

            /// <summary>
            /// First requires the session to be of the given type, then checks target data per
            /// type. MeetingAudioVideo needs a non-null, non-empty TargetGuid, MeetingScreenSharing
            /// also needs a non-empty connection key, and any other type passes. For example, a
            /// CTIAudioVideo session with a null TargetGuid returns true for CTIAudioVideo.
            /// </summary>
            public bool HasTypeAndValidTargetData(WebRTCSessionType sessionType) =>
                sessionType == this.SessionType && sessionType switch {
                    WebRTCSessionType.MeetingAudioVideo => this.TargetGuid is { } g && !g.IsEmptyGuid,
                    WebRTCSessionType.MeetingScreenSharing => this.TargetGuid is { } g && !g.IsEmptyGuid && !string.IsNullOrEmpty(this.TargetScreenSharingConnectionKey),
                    _ => true
                };

            #region IEquatable<WebRTCSession>
            public bool Equals(WebRTCSession other) {
                if (other == null) {
                    return false;
                }

                if (ReferenceEquals(this, other)) {
                    return true;
                }

                // Id and ExtensionData take no part in equality. Two null TargetGuid values count
                // as equal, and the key comparison is ordinal and null-safe.
                return this.SessionType == other.SessionType
                    && this.SessionFlags == other.SessionFlags
                    && this.TargetGuid == other.TargetGuid
                    && string.Equals(this.TargetScreenSharingConnectionKey, other.TargetScreenSharingConnectionKey);

            }
            public override bool Equals(object other) {
                if (other == null) {
                    return false;
                }

                if (ReferenceEquals(this, other)) {
                    return true;
                }

                return this.Equals(other as WebRTCSession);
            }

            public override int GetHashCode() {
                // Hashes SessionType only, which Equals also compares, so equal sessions hash
                // alike.
                return this.SessionType.GetHashCode();
            }
            #endregion // IEquatable

            #region ICloneable
            object ICloneable.Clone() {
                return this.Clone();
            }

            public WebRTCSession Clone() {
                return (WebRTCSession)this.MemberwiseClone();
            }
            #endregion // ICloneable

            #region IExtensibleDataObject
            public ExtensionDataObject ExtensionData { get; set; }
            #endregion // IExtensibleDataObject

            #region ToString()
            public override string ToString() {
                // The cached text is never refreshed, so it reflects the values at the first call.
                return this._toString ?? (this._toString = $"WebRTCSession({this.Id}/{this.SessionType}/{this.SessionFlags}, target:{this.TargetGuid}/{this.TargetScreenSharingConnectionKey})");
            }
            #endregion // ToString()
        }
    }
}

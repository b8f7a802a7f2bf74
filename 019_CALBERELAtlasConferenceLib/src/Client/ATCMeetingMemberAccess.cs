/*
 * Wraps a member PIN as a data-contract value whose equality and hash depend only on that PIN,
 * with ExtensionData kept for round-trip serialization.
 */
using System;
using System.Runtime.Serialization;

#nullable enable
namespace CALBEREL.Atlas.ConferenceLib.Client
{
    [DataContract]
    public sealed class ATCMeetingMemberAccess : IExtensibleDataObject, IEquatable<ATCMeetingMemberAccess>
    {
        public static readonly ATCMeetingMemberAccess Empty = new(null);

        /// <summary>
        /// A null PIN is stored as an empty string, so Empty equals any instance built without a
        /// PIN, and GetHashCode never sees null.
        /// </summary>
        public ATCMeetingMemberAccess(string? memberPin = null)
        {
            MemberPin = memberPin ?? string.Empty;
        }

        [DataMember]
        public string MemberPin { get; private set; }

        public ExtensionDataObject? ExtensionData { get; set; }

        #region IEquatable

        public bool Equals(ATCMeetingMemberAccess? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return MemberPin == other.MemberPin;
        }

        public override bool Equals(object? other)
        {
            return other is ATCMeetingMemberAccess access && Equals(access);
        }

        public override int GetHashCode()
        {
            return MemberPin.GetHashCode();
        }

        #endregion
    }
}

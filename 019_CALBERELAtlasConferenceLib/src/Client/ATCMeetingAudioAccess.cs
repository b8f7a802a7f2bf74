/*
 * Wraps a meeting's dial-in entries as a data-contract value whose equality is order-sensitive.
 * The constructor sorts the entries first, so equal sets supplied in a different order compare
 * equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

#nullable enable
namespace CALBEREL.Atlas.ConferenceLib.Client
{
    [DataContract]
    [KnownType(typeof(ATTConferenceDialInDataEntry))]
    public sealed class ATCMeetingAudioAccess : IExtensibleDataObject, IEquatable<ATCMeetingAudioAccess>
    {
        private static readonly ATTConferenceDialInDataEntry[] EmptyDialInData = Array.Empty<ATTConferenceDialInDataEntry>();

        public static readonly ATCMeetingAudioAccess Empty = new ATCMeetingAudioAccess();

        /// <summary>
        /// Sorts by the two-letter language code of each entry. OrderBy is stable, so entries that
        /// share a language keep their input order. Null input yields the shared empty array, so
        /// DialInData is never null.
        /// </summary>
        public ATCMeetingAudioAccess(IEnumerable<ATTConferenceDialInDataEntry>? dialInData = null)
        {
            DialInData = (dialInData?.OrderBy(x => x.Language.TwoLetterISOLanguageName)
                .ToArray()) ?? EmptyDialInData;
        }

        [DataMember]
        public ATTConferenceDialInDataEntry[] DialInData { get; private set; }

        public ExtensionDataObject? ExtensionData { get; set; }

        public bool Equals(ATCMeetingAudioAccess? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return DialInData.SequenceEqual(other.DialInData);
        }

        public override bool Equals(object? other)
        {
            return other is ATCMeetingAudioAccess access && Equals(access);
        }

        /// <summary>
        /// Hashes only the entry count and the first entry's pretty number. Both are covered by
        /// SequenceEqual in Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ATCSServices.CombineHashCodes(new object[]
            {
                DialInData.Length,
                DialInData.FirstOrDefault()?.DialInNumberPretty
            });
        }
    }
}

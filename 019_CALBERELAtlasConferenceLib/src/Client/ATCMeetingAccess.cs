/*
 * Holds a meeting's common id, moderator id and web meeting base URL as a data-contract value with
 * value equality, and builds a web access link from them. The constructor turns null ids into
 * empty strings, so the two id properties are never null and Empty carries empty ids and no URL.
 * ExtensionData keeps unknown serialized members so that a round trip does not lose them.
 */
using System;
using System.Runtime.Serialization;

#nullable enable
namespace CALBEREL.Atlas.ConferenceLib.Client
{
    [DataContract]
    public sealed class ATCMeetingAccess : IExtensibleDataObject, IEquatable<ATCMeetingAccess>
    {
        public static readonly ATCMeetingAccess Empty = new(null, null, null);

        public ATCMeetingAccess(string? commonId = null, string? moderatorId = null, Uri? webMeetingUrl = null)
        {
            CommonId = commonId ?? string.Empty;
            ModeratorId = moderatorId ?? string.Empty;
            WebMeetingUrl = webMeetingUrl;
        }

        [DataMember]
        public string CommonId { get; private set; }

        [DataMember]
        public string ModeratorId { get; private set; }

        [DataMember]
        public Uri? WebMeetingUrl { get; private set; }

        public ExtensionDataObject? ExtensionData { get; set; }

        /// <summary>
        /// Returns false with a null result when the URL is missing or the common id is empty.
        /// Otherwise it resolves the relative path meeting/&lt;commonId&gt; against the base URL.
        /// </summary>
        public bool TryGetWebMeetingAccessUrl(out Uri? webMeetingAccessUrl)
        {
            webMeetingAccessUrl = null;
            var webMeetingUrl = WebMeetingUrl;
            var commonId = CommonId;
            if (webMeetingUrl == null || string.IsNullOrEmpty(commonId))
            {
                return false;
            }

            var baseUrl = webMeetingUrl.ToString();
            var resource = "meeting/" + commonId;
            // Relative resolution replaces the last path segment unless the base ends in a slash.
            // For example, a base ending in /app resolves to /app/meeting/42 only after this slash
            // is added; without it the result is /meeting/42.
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl + "/";
            }

            return Uri.TryCreate(new Uri(baseUrl), resource, out webMeetingAccessUrl);
        }

        #region IEquatable

        public bool Equals(ATCMeetingAccess? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return CommonId == other.CommonId && ModeratorId == other.ModeratorId && WebMeetingUrl == other.WebMeetingUrl;
        }

        public override bool Equals(object? other)
        {
            return other is ATCMeetingAccess access && Equals(access);
        }

        /// <summary>
        /// Only the two ids go into the hash, which is a subset of what Equals compares, so equal
        /// instances still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ATCSServices.CombineHashCodes(
                CommonId.GetHashCode(),
                ModeratorId.GetHashCode());
        }

        #endregion
    }
}

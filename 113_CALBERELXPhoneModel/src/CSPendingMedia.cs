/*
 * Tracks, per media type, when a conversation session status last reported it, and gathers the
 * media flags seen across all status updates. Update merges each status: the explicitly pending
 * type and a conference room get their timestamp set to now, while listed media types keep the
 * time they were first seen. Validity checks compare the time since that timestamp with a per-type
 * timeout, using a separate table in conference mode. Types with no timeout entry never expire.
 * The combined flags field is read and written under a lock on the pending dictionary.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
    internal class CSPendingMedia
    {
        //---------------------------------------------------------------------
        #region static members

        private static readonly IReadOnlyDictionary<XPCMediaType, TimeSpan> m_mediaTimeout = new Dictionary<XPCMediaType, TimeSpan>()
        {
            [XPCMediaType.CTI] = TimeSpan.FromSeconds(50.0),
            [XPCMediaType.Chat] = TimeSpan.FromSeconds(20.0),
            [XPCMediaType.DesktopSharing] = TimeSpan.FromSeconds(20.0)
        };

        /// <summary>
        /// In conference mode only CTI has a limit, so Chat and DesktopSharing fall through to
        /// TimeSpan.MaxValue and stay valid.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaType, TimeSpan> m_mediaTimeoutConference = new Dictionary<XPCMediaType, TimeSpan>()
        {
            [XPCMediaType.CTI] = TimeSpan.FromSeconds(50.0)
        };

        #endregion
        //---------------------------------------------------------------------
        #region members

        private readonly ConcurrentDictionary<XPCMediaType, DateTime> m_pendingMedia = new ConcurrentDictionary<XPCMediaType, DateTime>();
        private readonly ConcurrentDictionary<XPCMediaType, DateTime> m_activeMedia = new ConcurrentDictionary<XPCMediaType, DateTime>();

        /// <summary>
        /// Holds the OR of the flags from every status passed to Update. Bits are only added and
        /// never cleared.
        /// </summary>
        private XPCMediaFlags m_mediaFlags = 0;

        #endregion
        //---------------------------------------------------------------------
        #region ctor

        public CSPendingMedia(ATCConversationSessionStatus a_status = null)
        {
            // A null status is allowed and leaves the tracker empty.
            Update(a_status);
        }

        public CSPendingMedia Update(ATCConversationSessionStatus a_status)
        {
            if (a_status != null)
            {
                // Once a status reports a conference, IsConference stays true even if later
                // statuses do not.
                if (a_status.IsConference)
                    IsConference = true;

                // One timestamp is shared by every entry written in this update.
                var now = DateTime.UtcNow;

                if (a_status.PendingMedia() != XPCMediaType.Unknown)
                {
                    // The explicitly pending type is re-stamped on every update, which restarts
                    // its timeout.
                    m_pendingMedia.AddOrUpdate(key: a_status.PendingMedia(),
                                               addValueFactory: k => now,
                                               updateValueFactory: (k, v) => now
                                               );
                }
                // A room GUID marks Conference as pending and re-stamps it the same way.
                if (a_status.ConferenceRoomGuid != null)
                {
                    m_pendingMedia.AddOrUpdate(key: XPCMediaType.Conference,
                                               addValueFactory: k => now,
                                               updateValueFactory: (k, v) => now
                                               );
                }
                a_status.GetMediaTypes().ForEach(t =>
                {
                    // The update factory returns the existing value, so a type already present
                    // keeps its earlier time. Example: Chat first seen at t=0 and listed again at
                    // t=15 keeps t=0 and expires at 20 s outside a conference.
                    m_pendingMedia.AddOrUpdate(key: t,
                                               addValueFactory: k => now,
                                               updateValueFactory: (k, v) => v
                                               );
                });

                // update combined mediaFlags...
                lock (m_pendingMedia)
                {
                    m_mediaFlags |= a_status.GetMediaFlags();
                }
            }

            // Returns the same instance, so calls can be chained after the constructor.
            return this;
        }

        #endregion
        //---------------------------------------------------------------------
        #region properties

        public bool HasPendingMedia(XPCMediaType a_media)
        {
            return m_pendingMedia.ContainsKey(a_media);
        }

        public bool HasValidPendingMedia(XPCMediaType a_media)
        {
            if (m_pendingMedia.TryGetValue(a_media, out DateTime val))
                return (DateTime.UtcNow - val) < GetMediaTimeout(a_media, IsConference);

            return false;
        }

        public XPCMediaFlags GetValidMediaFlags(bool a_existingMedia = false)
        {
            // With a_existingMedia set, the result starts from all accumulated flags, so types
            // whose timeout has passed can still appear.
            var result = a_existingMedia ? (XPCMediaFlags)MediaFlags : default;

            // Enumerating a ConcurrentDictionary does not throw if Update writes entries at the
            // same time.
            foreach (var key in m_pendingMedia)
            {
                if ((DateTime.UtcNow - key.Value) < GetMediaTimeout(key.Key, IsConference))
                    result |= key.Key.ToMediaFlag();
            }

            return result;
        }

        public XPCMediaFlags MediaFlags
        {
            get
            {
                lock (m_pendingMedia)
                {
                    return m_mediaFlags;
                }
            }
        }

        public bool IsConference { get; private set; }

        public static TimeSpan GetMediaTimeout(XPCMediaType a_media, bool a_conference)
        {
            if (a_conference)
            {
                if (m_mediaTimeoutConference.TryGetValue(a_media, out TimeSpan val))
                    return val;
            }
            else
            {
                if (m_mediaTimeout.TryGetValue(a_media, out TimeSpan val))
                    return val;
            }

            // No entry means no limit, since elapsed time is always less than TimeSpan.MaxValue.
            return TimeSpan.MaxValue;
        }

        #endregion
    }
}

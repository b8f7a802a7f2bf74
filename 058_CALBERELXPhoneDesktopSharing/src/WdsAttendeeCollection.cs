/*
 * Tracks desktop-sharing attendees in two maps, each holding the attendee's latest media state.
 * One map is keyed by an integer id for RDP connections and the other by URI for web attendees.
 * Adds, removes, clears and counts all take the same lock object, so they are serialized against
 * each other. GetMemberStates merges both maps into one snapshot of states keyed by URI, with the
 * sharer URI attached.
 */
using System.Collections.Concurrent;
using CALBEREL.Atlas;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.Conference;

namespace CALBEREL.XPhone.DesktopSharing
{
    ///------------------------------------------------------------------------
    /// <summary>
    /// Collection of attendees and current QoS states.
    /// </summary>
    internal class WdsAttendeeCollection
    {
        #region ctors/dtor

        internal WdsAttendeeCollection()
        {
            // The lock serializes compound operations across both maps. The concurrent
            // dictionaries keep each single call consistent, but not the sum in Count or the three
            // resets in Clear.
            m_syncMap = new object();
            CollectionRdp = new ConcurrentDictionary<int, WdsAttendee>();
            CollectionWeb = new ConcurrentDictionary<ATUri, WdsAttendee>();
            SharerUri = null;
        }

        #endregion ctors/dtor


        #region Public/ITC interface

        internal ConcurrentDictionary<int, WdsAttendee> CollectionRdp { get; private set; }
        internal ConcurrentDictionary<ATUri, WdsAttendee> CollectionWeb { get; private set; }

        internal ATUri SharerUri { get; set; }

        /// <summary>
        /// A null URI is dropped silently, so the caller gets no signal that nothing was stored.
        /// For an existing id only the state is replaced and the stored URI is kept, so a call with
        /// id 5 and a new URI leaves the old URI under 5.
        /// </summary>
        internal void AddOrUpdateRdpAttendee(int a_id, ATUri a_uri, XPCMediaState a_state)
        {
            if (a_uri == null)
            {
                return;
            }

            lock (m_syncMap)
            {
                // A new attendee is built on every call, but it is only stored when the id is new.
                // Otherwise the update delegate changes the state of the stored instance in place
                // and returns it.
                var attendee = new WdsAttendee(a_uri, a_state);
                CollectionRdp.AddOrUpdate(a_id, attendee, (key, oldValue) =>
                {
                    oldValue.State = a_state;
                    return oldValue;
                });
            }
        }

        /// <summary>
        /// Keyed by the URI itself, so repeating a URI updates the existing entry's state instead
        /// of adding a second entry.
        /// </summary>
        internal void AddOrUpdateWebAttendee(ATUri a_uri, XPCMediaState a_state)
        {
            if (a_uri == null)
            {
                return;
            }

            lock (m_syncMap)
            {
                var attendee = new WdsAttendee(a_uri, a_state);
                CollectionWeb.AddOrUpdate(a_uri, attendee, (key, oldValue) =>
                {
                    oldValue.State = a_state;
                    return oldValue;
                });
            }
        }

        /// <summary>
        /// Returns false when the id is not present; the removed attendee is discarded.
        /// </summary>
        internal bool RemoveRdpAttendee(int a_id)
        {
            lock (m_syncMap)
            {
                return CollectionRdp.TryRemove(a_id, out WdsAttendee dummy);
            }
        }

        internal bool RemoveWebAttendee(ATUri a_id)
        {
            lock (m_syncMap)
            {
                return CollectionWeb.TryRemove(a_id, out WdsAttendee dummy);
            }
        }

        internal void ClearWebAttendee()
        {
            lock (m_syncMap)
            {
                CollectionWeb.Clear();
            }
        }

        /// <summary>
        /// Resets the whole session under one lock, so Count never observes one map emptied and the
        /// other not.
        /// </summary>
        internal void Clear()
        {
            lock (m_syncMap)
            {
                CollectionRdp.Clear();
                CollectionWeb.Clear();
                SharerUri = null;
            }
        }

        internal int CountRdp
        {
            get
            {
                lock (m_syncMap)
                {
                    return CollectionRdp.Count;
                }
            }
        }

        /// <summary>
        /// Both counts are read under the lock. For example, 2 RDP and 3 web attendees give 5, even
        /// if one URI appears in both maps.
        /// </summary>
        internal int Count
        {
            get
            {
                lock (m_syncMap)
                {
                    var rdpCount = CollectionRdp.Count;
                    var webCount = CollectionWeb.Count;
                    return rdpCount + webCount;
                }
            }
        }

        /// <summary>
        /// Skips the RDP proxy attendee so it never shows up as a member. A URI found in both maps
        /// ends with its web state, because the web loop runs second and its update delegate
        /// overwrites the earlier value.
        /// </summary>
        internal XPDesktopSharingMemberStates GetMemberStates()
        {
            var retVal = new XPDesktopSharingMemberStates(SharerUri);
            lock (m_syncMap)
            {
                foreach (var attendee in CollectionRdp.Values)
                {
                    if (attendee.AttendeeUri == ATUri.FromUserGuid(ConferenceCltDefines.WebMeeting.RdpProxyAttendee))
                    {
                        continue;
                    }

                    // If two RDP ids share one URI, whichever is enumerated last wins, and the
                    // dictionary defines no enumeration order.
                    retVal.Collection.AddOrUpdate(attendee.AttendeeUri, attendee.State, (key, oldValue) =>
                    {
                        return attendee.State;
                    });
                }
                foreach (var attendee in CollectionWeb.Values)
                {
                    retVal.Collection.AddOrUpdate(attendee.AttendeeUri, attendee.State, (key, oldValue) =>
                    {
                        return attendee.State;
                    });
                }
            }
            return retVal;
        }
        #endregion Public/ITC interface


        #region Member variables

        readonly object m_syncMap;
        #endregion Member variables
    }
}

/*
 * Wraps one meeting data change and derives from it the version that a given client may see. The
 * first call to GetChangeForUser fetches the read access list for each meeting in the change from
 * the server. This happens once under a double-checked lock, and the result is cached for all
 * later clients. A single-item change keeps one user set, while a multi-item change keeps one set
 * per meeting. Each client then gets the full change, a filtered copy, or null when nothing
 * applies.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public class ATCMeetingDataChangedEventArgs : EventArgs
    {
        private readonly object _initAccessCheckLock = new object();
        private bool _initAccessCheckDone = false;
        private HashSet<ATUri> _usersWithFullRead;
        /// <summary>
        /// _usersWithFullRead is set only for a single-item change whose access list is not null.
        /// _meetingToUser exists only when there is more than one item.
        /// </summary>
        private Dictionary<ATGuid, HashSet<ATUri>> _meetingToUser;

        public ATCMeetingDataChangedEventArgs(ATCMeetingDataChangeDto change)
        {
            Change = change ?? throw new ArgumentNullException(nameof(change));
        }

        public ATCMeetingDataChangeDto Change { get; }

        public ATCMeetingDataChangeDto GetChangeForUser(IATCMeetingServer server, ATCMeetingClientImpl client)
        {
            if (server == null) {
                throw new ArgumentNullException(nameof(server));
            }
            if (client == null) {
                throw new ArgumentNullException(nameof(client));
            }
            // External clients and changes without items share the unfiltered Change object.
            if (client.OwnerType == ATCMeetingClientImpl.ClientOwnerType.ExternalUser || Change.Items == null) {
                // no change for external client
                // or empty meeting data change
                return Change;
            }
            if (!_initAccessCheckDone) {
                lock (_initAccessCheckLock) {
                    if (!_initAccessCheckDone) {
                        if (Change.Items.Count > 1) {
                            _meetingToUser = new Dictionary<ATGuid, HashSet<ATUri>>();
                        }
                        foreach (ATCMeetingDataChangeItemDto change in Change.Items) {
                            List<ATUri> l = server.GetUsersWithCanRead(change.MeetingId);
                            if (l == null) {
                                // A null list is stored as a null entry, which later denies every
                                // user read access to that meeting.
                                _meetingToUser?.Add(change.MeetingId, null);
                            } else {
                                var usersWithRead = new HashSet<ATUri>();
                                l.ForEach(x => usersWithRead.Add(x));
                                if (_meetingToUser != null) {
                                    _meetingToUser.Add(change.MeetingId, usersWithRead);
                                } else {
                                    _usersWithFullRead = usersWithRead;
                                }
                            }
                        }
                        _initAccessCheckDone = true;
                    }
                }
            }
            // Lazy creation means a filtered change is only built once something is added to it.
            // If nothing is added, the method returns null.
            var filteredChange = new Lazy<ATCMeetingDataChangeDto>(() => ATCMeetingDataChangeDto.New);
            // This branch can only be reached for a single-item change, because _usersWithFullRead
            // is never set otherwise.
            if (_usersWithFullRead?.Contains(client.Owner) ?? false) {
                // access for complete change
                // check if all items are monitored
                bool allMonitored = true;
                foreach (ATCMeetingDataChangeItemDto change in Change.Items) {
                    if (!client.IsMeetingMonitored(change.MeetingId)) {
                        allMonitored = false;
                        break;
                    }
                }
                if (allMonitored) {
                    return Change;
                }
                // create filtered change
                foreach (ATCMeetingDataChangeItemDto change in Change.Items) {
                    if (client.IsMeetingMonitored(change.MeetingId)) {
                        filteredChange.Value.AddMeeting(change);
                    } else {
                        // Meetings the client does not monitor get only general meeting, member
                        // and room change flags instead of the item details.
                        filteredChange.Value.AddMeeting(change.MeetingId, ATCMeetingDataChange.MeetingChanged |
                            ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberChanged |
                            ATCMeetingDataChange.RoomsAll | ATCMeetingDataChange.RoomChanged);
                    }
                }
            } else if (_meetingToUser == null) {
                // single meeting without read access for this user
                // send for all monitored meetings ATCMeetingDataChange.MeetingDeleted
                foreach (ATCMeetingDataChangeItemDto change in Change.Items) {
                    // A deletion is sent only when RemoveMeetingMonitored returns true. Otherwise
                    // the meeting is silently left out.
                    if (client.RemoveMeetingMonitored(change.MeetingId)) {
                        filteredChange.Value.AddMeeting(change.MeetingId, ATCMeetingDataChange.MeetingDeleted);
                    }
                }
            } else {
                // access is check for users per meeting
                // create filteredChange
                foreach (ATCMeetingDataChangeItemDto change in Change.Items) {
                    // A null user set, or an owner missing from the set, means no read access,
                    // which takes the removal path.
                    if (_meetingToUser[change.MeetingId]?.Contains(client.Owner) ?? false) {
                        filteredChange.Value.AddMeeting(change);
                    } else if (client.RemoveMeetingMonitored(change.MeetingId)) {
                        filteredChange.Value.AddMeeting(change.MeetingId, ATCMeetingDataChange.MeetingDeleted);
                    }
                }
            }
            if (filteredChange.IsValueCreated) {
                // The top-level flags of the original change are merged into the filtered copy.
                filteredChange.Value.Change |= Change.Change;
                return filteredChange.Value;
            }
            // Null tells the caller there is nothing to send to this client.
            return null;
        }
    }
}

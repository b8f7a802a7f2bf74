/*
 * Builds and merges ATCMeetingDataChangeDto change descriptions in place, and tests
 * ATCMeetingDataChange flag values. The builders Single, AddMeeting, AddMeetingMembers and AddRoom
 * change the DTO they are given and return it, so calls can be chained. The member and room
 * operations require the DTO to hold exactly one meeting item, so Single or GetOrAddSingle
 * normally runs first. MergeMemberChange folds a second single-meeting DTO into the first through
 * AddMeetingMembers and through AddRoom with merge enabled. AddRoom reconciles room and member
 * flags and throws on contradictory deletion states. The remaining helpers read bit groups from
 * ATCMeetingDataChange values, and ValidateChange walks a DTO's items, rooms and members in DEBUG
 * builds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    internal static class ATCMeetingDataChangeDtoExtensionMethods
    {
        /// <summary>
        /// Starts a single-meeting change: throws when obj already holds items, otherwise adds the
        /// meeting through AddMeeting. A null Items makes the null-conditional comparison false, so
        /// both a null and an empty list pass.
        /// </summary>
        public static ATCMeetingDataChangeDto Single(this ATCMeetingDataChangeDto obj, ATGuid meetingId, ATCMeetingDataChange? change = null, List<(ATGuid MemberId, ATCMeetingDataChange Change)> members = null)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (obj.Items?.Count > 0)
                throw new ArgumentOutOfRangeException(nameof(obj));

            return obj.AddMeeting(meetingId, change, members);
        }
        
        /// <summary>
        /// Returns obj untouched when it already holds exactly one item for meetingId. It adds that
        /// meeting when obj holds none, and throws when obj holds several items or a different
        /// meeting.
        /// </summary>
        public static ATCMeetingDataChangeDto GetOrAddSingle(this ATCMeetingDataChangeDto obj, ATGuid meetingId)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (obj.Items == null || obj.Items.Count == 0)
                return obj.Single(meetingId);

            if (obj.Items.Count > 1 || obj.Items[0].MeetingId != meetingId)
                throw new ArgumentOutOfRangeException(nameof(obj));

            return obj;
        }

        /// <summary>
        /// Appends one meeting item and throws if the meeting id is empty. A null change becomes
        /// default(ATCMeetingDataChange), and members is stored as the same list instance, so later
        /// edits to that list show in the item.
        /// </summary>
        public static ATCMeetingDataChangeDto AddMeeting(this ATCMeetingDataChangeDto obj, ATGuid meetingId, ATCMeetingDataChange? change = null, List<(ATGuid MemberId, ATCMeetingDataChange Change)> members = null)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (meetingId.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(meetingId));
            
            // MeetingsSelected is raised only when the item list is created here; a DTO whose
            // Items was already an empty list does not get it.
            if (obj.Items == null)
            {
                obj.Items = new List<ATCMeetingDataChangeItemDto>();
                obj.Change |= ATCMeetingDataChange.MeetingsSelected;
            }

            obj.Items.Add(new ATCMeetingDataChangeItemDto(meetingId)
            {
                Change = change.GetValueOrDefault(),
                Members = members,
            });

            return obj;
        }

        /// <summary>
        /// Works like the other AddMeeting but takes a prepared item, which is stored as given with
        /// its own Change and Members.
        /// </summary>
        public static ATCMeetingDataChangeDto AddMeeting(this ATCMeetingDataChangeDto obj, ATCMeetingDataChangeItemDto item)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item.MeetingId.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(item));

            if (obj.Items == null)
            {
                obj.Items = new List<ATCMeetingDataChangeItemDto>();
                obj.Change |= ATCMeetingDataChange.MeetingsSelected;
            }

            obj.Items.Add(item);

            return obj;
        }

        /// <summary>
        /// Attaches member changes to the sole meeting item and marks that item MembersSelected.
        /// With merge false, the item must not already have a member list. With merge true, the new
        /// entries are appended to the existing list without de-duplication, so a member id present
        /// in both lists appears twice.
        /// </summary>
        public static ATCMeetingDataChangeDto AddMeetingMembers(this ATCMeetingDataChangeDto obj, List<(ATGuid MemberId, ATCMeetingDataChange Change)> members, bool merge = false)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            
            if (members == null)
                throw new ArgumentNullException(nameof(members));

            if (obj.Items == null || obj.Items.Count != 1)
                throw new ArgumentOutOfRangeException(nameof(obj));
            
            ATCMeetingDataChangeItemDto membersDataChangeItem = obj.Items[0];
            membersDataChangeItem.Change |= ATCMeetingDataChange.MembersSelected;
            
            var membersDataChange = membersDataChangeItem.Members;
            if (membersDataChange != null && !merge)
                throw new ArgumentOutOfRangeException(nameof(membersDataChangeItem));
            
            // When the item had no list, the caller's list instance itself becomes the item's
            // list.
            if (membersDataChange == null)
                membersDataChangeItem.Members = members;
            else
                membersDataChange.AddRange(members);

            return obj;
        }
        
        /// <summary>
        /// Folds the single item of membersChange into the single item of obj. Its member list is
        /// appended through AddMeetingMembers, and its rooms are merged one by one through AddRoom
        /// with merge enabled. Both DTOs must hold exactly one item.
        /// </summary>
        public static ATCMeetingDataChangeDto MergeMemberChange(this ATCMeetingDataChangeDto obj, ATCMeetingDataChangeDto membersChange)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            
            if (membersChange == null)
                throw new ArgumentNullException(nameof(membersChange));

            if (obj.Items == null || obj.Items.Count != 1)
                throw new ArgumentOutOfRangeException("Items");

            if (membersChange.Items == null || membersChange.Items.Count != 1)
                throw new ArgumentOutOfRangeException("Items");

            ATCMeetingDataChangeItemDto membersChangeItem = membersChange.Items[0];
            if (membersChangeItem.Members != null)
                obj.AddMeetingMembers(membersChangeItem.Members, merge: true);

            // Rooms are read only when the incoming item has RoomsSelected set or passes
            // AllRoomsChanged; otherwise its Rooms list is ignored.
            if (!membersChangeItem.Change.SelectedRoomsChanged() && !membersChangeItem.Change.AllRoomsChanged())
                return obj;
            
            foreach (var room in membersChangeItem.Rooms)
                obj.AddRoom(room.RoomId, room.Change, room.Members, merge: true);

            return obj;
        }

        /// <summary>
        /// Adds a room entry to the sole meeting item, or, with merge true, combines it with an
        /// existing entry for the same room id. Without merge, a repeated room id throws. The first
        /// room added creates the list and marks the item RoomsSelected.
        /// </summary>
        public static ATCMeetingDataChangeDto AddRoom(this ATCMeetingDataChangeDto obj, ATGuid roomId, ATCMeetingDataChange? roomChange = null, List<(ATGuid MemberId, ATCMeetingDataChange Change)> roomMembers = null, bool merge = false)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            
            if (obj.Items?.Count != 1)
                throw new ArgumentOutOfRangeException("Items");
            
            if (roomId.IsEmptyGuid)
                throw new ArgumentOutOfRangeException(nameof(roomId));

            ATCMeetingDataChangeItemDto meetingDataItem = obj.Items[0];
            
            if (meetingDataItem.Rooms == null)
            {
                meetingDataItem.Rooms = new List<(ATGuid RoomId, ATCMeetingDataChange Change, List<(ATGuid MemberId, ATCMeetingDataChange Change)> Members)>();
                meetingDataItem.Change |= ATCMeetingDataChange.RoomsSelected;
            }

            // Rooms holds value tuples, so the match is copied into locals. When nothing matches,
            // FirstOrDefault yields the default tuple, and a RoomId that reports IsEmptyGuid is
            // handled as a new room.
            var other = meetingDataItem.Rooms.FirstOrDefault(r => r.RoomId == roomId);
            ATGuid otherRoomId = other.RoomId;
            ATCMeetingDataChange otherRoomChange = other.Change;
            List<(ATGuid MemberId, ATCMeetingDataChange Change)> otherRoomMembers = other.Members;

            if (otherRoomId.IsEmptyGuid)
            {
                meetingDataItem.Rooms.Add((roomId, roomChange.GetValueOrDefault(), roomMembers));
                return obj;
            }

            if (!merge)
                throw new ArgumentOutOfRangeException(nameof(roomId));

            // Deletion bits of the incoming change are ORed into the local copy of the stored
            // change before the two comparisons below. This lets an incoming deletion pass, while
            // a stored deletion met by a non-deleting incoming change throws. Example: stored
            // RoomDeleted and incoming RoomChanged leave RoomDeleted on one side only, so the
            // RoomDeleted check throws.
            if (roomChange.GetValueOrDefault().RoomDeleted())
                otherRoomChange |= ATCMeetingDataChange.RoomDeleted;

            if (roomChange.GetValueOrDefault().AllMembersDeleted())
                otherRoomChange |= ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberDeleted;

            if (otherRoomChange.RoomDeleted() != roomChange.GetValueOrDefault().RoomDeleted())
                throw new ArgumentOutOfRangeException(nameof(merge));

            if (otherRoomChange.AllMembersDeleted() != roomChange.GetValueOrDefault().AllMembersDeleted())
                throw new ArgumentOutOfRangeException(nameof(merge));

            ATCMeetingDataChange newChange = otherRoomChange;

            if (roomChange.GetValueOrDefault().RoomChanged())
                newChange |= ATCMeetingDataChange.RoomChanged;

            // When either side reports a change to all members, the result is expressed through
            // the MembersAll and MemberChanged bits. Otherwise MembersSelected is added only if
            // the incoming side selects members and the stored side did not.
            if (otherRoomChange.AllMembersChanged() || roomChange.GetValueOrDefault().AllMembersChanged())
            {
                // Although Pal Phone 2 clients know the change bit mask value of ATCMeetingDataChange.MembersChanged (0x40), we should not send it anymore.
                newChange &= ~ATCMeetingDataChange.MembersChanged;
                newChange |= ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberChanged;
            }
            else if (!otherRoomChange.SelectedMembersChanged() && roomChange.GetValueOrDefault().SelectedMembersChanged())
            {
                newChange |= ATCMeetingDataChange.MembersSelected;
            }

            // A stored tuple cannot be edited in place, so it is removed and re-added at the end
            // of the list. This happens only when newChange differs from the local copy of the
            // stored change or covers all members.
            if (newChange != otherRoomChange || newChange.AllMembersChanged() || newChange.AllMembersDeleted())
            {
                meetingDataItem.Rooms.RemoveAll(r => r.RoomId == roomId);

                // An all-members change or deletion covers every member, so the per-member list is
                // dropped; a stored entry without a list adopts the incoming list instance.
                if (newChange.AllMembersChanged() || newChange.AllMembersDeleted())
                    otherRoomMembers = null;
                else if (otherRoomMembers == null)
                    otherRoomMembers = roomMembers;

                meetingDataItem.Rooms.Add((roomId, newChange, otherRoomMembers));
            }

            // Per-member merging is skipped when either list is missing or both are the same
            // instance, which includes the case where the stored entry just adopted the incoming
            // list.
            if (otherRoomMembers == null || roomMembers == null || otherRoomMembers == roomMembers)
                return obj;

            // For each incoming member, an identical stored entry is left alone, and a stored
            // entry that differs in MemberDeleted throws. Otherwise the stored entry is replaced
            // by one holding the OR of both changes. An unknown member has
            // default(ATCMeetingDataChange) as its stored change, so it is added with its own
            // change.
            foreach ((ATGuid memberId, ATCMeetingDataChange memberChange) in roomMembers)
            {
                var found = otherRoomMembers.FirstOrDefault(m => m.MemberId == memberId);
                ATGuid roomMemberId = found.MemberId;
                ATCMeetingDataChange roomMemberChange = found.Change;

                if (roomMemberId == memberId)
                {
                    if (roomMemberChange == memberChange)
                        continue;

                    if (roomMemberChange.MemberDeleted() != memberChange.MemberDeleted())
                        throw new ArgumentOutOfRangeException(nameof(merge));

                    otherRoomMembers.RemoveAll(m => m.MemberId == memberId);
                }

                otherRoomMembers.Add((memberId, memberChange | roomMemberChange));
            }

            return obj;
        }

        /// <summary>
        /// Copies the one room of a single-meeting source into obj through the other AddRoom. A
        /// null or empty source changes nothing, and a source with other than one item holding
        /// exactly one room throws.
        /// </summary>
        public static ATCMeetingDataChangeDto AddRoom(this ATCMeetingDataChangeDto obj, ATCMeetingDataChangeDto source, bool merge = false)
        {
            if (source == null || source.IsEmpty)
                return obj;

            if (source.Items?.Count != 1 || source.Items[0].Rooms?.Count != 1)
                throw new ArgumentOutOfRangeException(nameof(source));

            var r = source.Items[0].Rooms[0];
            return obj.AddRoom(r.RoomId, r.Change, r.Members, merge);
        }

        /// <summary>
        /// Checks the DTO's change, each item's change, and the member and room changes against the
        /// masks defined on the DTO types. Because of Conditional("DEBUG"), calls to this method
        /// are compiled only where the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void ValidateChange(this ATCMeetingDataChangeDto obj)
        {
            if (obj == null)
                return;

            obj.Change.ValidateChange(ATCMeetingDataChangeDto.ChangeMask);

            if (obj.Items == null)
                return;

            foreach (ATCMeetingDataChangeItemDto i in obj.Items)
            {
                // ignoreEmpty is set only for items that have neither members nor rooms.
                i.Change.ValidateChange(ATCMeetingDataChangeItemDto.ChangeMask, ignoreEmpty: i.Members == null && i.Rooms == null);

                if (i.Members != null)
                {
                    foreach ((ATGuid _, ATCMeetingDataChange m) in i.Members)
                        m.ValidateChange(ATCMeetingDataChangeItemDto.MembersChangeMask);
                }

                if (i.Rooms != null)
                {
                    foreach ((ATGuid _, ATCMeetingDataChange r, List<(ATGuid MemberId, ATCMeetingDataChange Change)> mc) in i.Rooms)
                    {
                        r.ValidateChange(ATCMeetingDataChangeItemDto.RoomsChangeMask);

                        if (mc != null)
                        {
                            foreach ((ATGuid _, ATCMeetingDataChange m) in mc)
                                m.ValidateChange(ATCMeetingDataChangeItemDto.RoomMembersChangeMask);
                        }
                    }
                }
            }
        }

        internal static void ValidateChange(this ATCMeetingDataChange change, ATCMeetingDataChange changeMask, bool ignoreEmpty = false)
        {
        }

        /// <summary>
        /// For the nullable form, null is checked as default(ATCMeetingDataChange) with ignoreEmpty
        /// false.
        /// </summary>
        internal static void ValidateChange(this ATCMeetingDataChange? change, ATCMeetingDataChange changeMask)
        {
            ValidateChange(change.GetValueOrDefault(), changeMask, ignoreEmpty: false);
        }
        
        /// <summary>
        /// Returns one tuple for each group (Meeting, Member, Room) that has any bit set in change,
        /// splitting that group's bits as limited by changeMask. A null changeMask uses the group
        /// itself, so nothing is removed. Example: a change with only MemberChanged and no mask
        /// gives one tuple (MembersAll|MembersSelected, MemberChanged|MemberDeleted, MembersAll,
        /// MembersSelected, MemberChanged, MemberDeleted).
        /// </summary>
        private static (ATCMeetingDataChange selectedOrAll, ATCMeetingDataChange changedOrDeleted, ATCMeetingDataChange all, ATCMeetingDataChange selected, ATCMeetingDataChange changed, ATCMeetingDataChange deleted)[] ToEnumberableByType(this ATCMeetingDataChange change, ATCMeetingDataChange? changeMask = null)
        {
            if (IsEmpty(change))
                return EmptyChangeEnumerableByType;

            // Lazy defers creating the list, so when no group matches, the shared empty array is
            // returned and no list is allocated.
            Lazy<List<(ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange)>> lazy = new Lazy<List<(ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange, ATCMeetingDataChange)>>();
            foreach (ATCMeetingDataChange t in ChangeTypes)
            {
                if ((change & t) != 0)
                {
                    ATCMeetingDataChange changeTypeMask = changeMask.GetValueOrDefault(t) & t;
                    lazy.Value.Add((changeTypeMask & (All | Selected), changeTypeMask & (Changed | Deleted), changeTypeMask & All, changeTypeMask & Selected, changeTypeMask & Changed , changeTypeMask & Deleted));
                }
            }
            return lazy.IsValueCreated ? lazy.Value.ToArray() : EmptyChangeEnumerableByType;
        }
        
        /// <summary>
        /// Each cross-group mask combines the same kind of bit from the meeting, member and room
        /// groups.
        /// </summary>
        private static readonly ATCMeetingDataChange All = ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.RoomsAll;
        private static readonly ATCMeetingDataChange Selected = ATCMeetingDataChange.MeetingsSelected | ATCMeetingDataChange.MembersSelected | ATCMeetingDataChange.RoomsSelected;
        private static readonly ATCMeetingDataChange Changed = ATCMeetingDataChange.MeetingChanged | ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.RoomChanged;
        private static readonly ATCMeetingDataChange Deleted = ATCMeetingDataChange.MeetingDeleted | ATCMeetingDataChange.MemberDeleted | ATCMeetingDataChange.RoomDeleted;
        
        /// <summary>
        /// Each per-group mask combines the all, selected, changed and deleted bits of one group;
        /// ChangeTypes lists the groups in meeting, member, room order.
        /// </summary>
        private static readonly ATCMeetingDataChange Meeting = ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MeetingsSelected | ATCMeetingDataChange.MeetingChanged | ATCMeetingDataChange.MeetingDeleted;
        private static readonly ATCMeetingDataChange Member = ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MembersSelected | ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.MemberDeleted;
        private static readonly ATCMeetingDataChange Room = ATCMeetingDataChange.RoomsAll | ATCMeetingDataChange.RoomsSelected | ATCMeetingDataChange.RoomChanged | ATCMeetingDataChange.RoomDeleted;

        private static readonly ATCMeetingDataChange MeetingChange = Meeting & Changed & Deleted;
        private static readonly ATCMeetingDataChange MemberChange = Member & Changed & Deleted;
        private static readonly ATCMeetingDataChange RoomChange = Room & Changed & Deleted;

        private static readonly ATCMeetingDataChange[] ChangeTypes = new ATCMeetingDataChange[] { Meeting, Member, Room };
        private static readonly (ATCMeetingDataChange selectedOrAll, ATCMeetingDataChange changedOrDeleted, ATCMeetingDataChange all, ATCMeetingDataChange selected, ATCMeetingDataChange changed, ATCMeetingDataChange deleted)[] EmptyChangeEnumerableByType = new (ATCMeetingDataChange selectedOrAll, ATCMeetingDataChange changedOrDeleted, ATCMeetingDataChange all, ATCMeetingDataChange selected, ATCMeetingDataChange changed, ATCMeetingDataChange deleted)[0];

        private static readonly ATCMeetingDataChange[] EmptyChangeEnumerable = new ATCMeetingDataChange[0];

        /// <summary>
        /// Holds every defined ATCMeetingDataChange value except zero, in Enum.GetValues order.
        /// </summary>
        private static readonly ATCMeetingDataChange[] AllChangeEnumerable = Enumerable.ToArray(Enumerable.Where(Enumerable.Cast<ATCMeetingDataChange>(Enum.GetValues(typeof(ATCMeetingDataChange))), (ATCMeetingDataChange x) => x != 0));
        
        /// <summary>
        /// Returns each defined non-zero value whose bits are all contained in change, so a defined
        /// combined value is listed alongside its parts when all its bits are present.
        /// </summary>
        private static ATCMeetingDataChange[] ToEnumerable(this ATCMeetingDataChange change)
        {
            return IsEmpty(change) ? EmptyChangeEnumerable : AllChangeEnumerable.Where(x => (int)x == ((int)change & (int)x)).ToArray();
        }
        
        /// <summary>
        /// x &amp; (x - 1) clears the lowest set bit, so the result is zero only for a single bit.
        /// Example: 0x20 &amp; 0x1F = 0 gives true, and 0x30 &amp; 0x2F = 0x20 gives false; zero is
        /// excluded first.
        /// </summary>
        private static bool IsOnlyOneBitSet(this ATCMeetingDataChange change)
        {
            return (int)change != 0 && ((int)change & ((int)change - 1)) == 0;
        }
        
        public static bool IsEmpty(this ATCMeetingDataChange change)
        {
            return change == ATCMeetingDataChange.Empty;
        }
        
        /// <summary>
        /// The All…Changed and All…Deleted tests require every bit of their constant to be set, not
        /// just one of them. The Selected…, …Changed and …Deleted tests each check a single named
        /// flag.
        /// </summary>
        public static bool AllMeetingsChanged(this ATCMeetingDataChange change)
        {
            return 0xA == ((int)change & 0xA);
        }

        public static bool AllMeetingsDeleted(this ATCMeetingDataChange change)
        {
            return 0x12 == ((int)change & 0x12);
        }

        public static bool SelectedMeetingsChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MeetingsSelected) != 0;
        }

        public static bool MeetingChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MeetingChanged) != 0;
        }

        public static bool MeetingDeleted(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MeetingDeleted) != 0;
        }

        /// <summary>
        /// Reads the item at requestIndex. A null DTO, null Items or a negative index gives false,
        /// while an index at or past Items.Count makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static bool MeetingDeleted(this ATCMeetingDataChangeDto change, int requestIndex)
        {
            if (change?.Items == null || requestIndex < 0)
                return false;

            return change.Items[requestIndex].Change.MeetingDeleted();
        }

        public static bool MeetingChanged(this ATCMeetingDataChangeDto change, int requestIndex)
        {
            if (change?.Items == null || requestIndex < 0)
                return false;

            return change.Items[requestIndex].Change.MeetingChanged();
        }

        public static bool AllMembersChanged(this ATCMeetingDataChange change)
        {
            return 0xA0 == ((int)change & 0xA0);
        }

        public static bool AllMembersDeleted(this ATCMeetingDataChange change)
        {
            return 0x120 == ((int)change & 0x120);
        }

        public static bool SelectedMembersChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MembersSelected) != 0;
        }

        public static bool MemberChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MemberChanged) != 0;
        }

        public static bool MemberDeleted(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.MemberDeleted) != 0;
        }

        public static bool AllRoomsChanged(this ATCMeetingDataChange change)
        {
            return 0xA00 == ((int)change & 0xA00);
        }

        public static bool AllRoomsDeleted(this ATCMeetingDataChange change)
        {
            return 0x1200 == ((int)change & 0x1200);
        }

        public static bool SelectedRoomsChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.RoomsSelected) != 0;
        }

        public static bool RoomChanged(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.RoomChanged) != 0;
        }

        public static bool RoomDeleted(this ATCMeetingDataChange change)
        {
            return (change & ATCMeetingDataChange.RoomDeleted) != 0;
        }
    }
}

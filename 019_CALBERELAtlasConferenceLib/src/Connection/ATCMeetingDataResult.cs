/*
 * Builds and checks the result payload of meeting operations: a serializable status value with an
 * optional exception, plus extension methods that fill an ATCMeetingDataResultDto with meeting
 * items, each holding its own result, members and rooms. Most builders work on Items[0] and
 * require exactly one item, so a caller first creates that item through Single, GetOrAddSingle or
 * AddMeeting, then adds members and rooms, and folds in later changes through MergeMemberResult or
 * AddRoom with merge set. The Validate methods check the overall result and then the first
 * meeting, member or room entry, and either throw or return false. Status values compare as ints
 * through the implicit conversion, so a default status counts as Success (0).
 */
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    /// <summary>
    /// KnownType lets Error carry an ApplicationException, which is the type the factory methods
    /// below create, because the member is declared only as System.Exception.
    /// </summary>
    [DataContract]
    [KnownType(typeof(System.ApplicationException))]
    public struct ATCMeetingDataResult : IExtensibleDataObject
    {
        /// <summary>
        /// These are the int status codes. The implicit int conversion lets them serve as case
        /// labels and in == comparisons against results. The code 4 (Removed) has no case in the
        /// Validate methods, so it reaches their default branch.
        /// </summary>
        public const int Success = 0;
        public const int Failed = 1;
        public const int Deleted = 2;
        public const int AccessDenied = 3;
        /// <summary>
        /// A member taken out of a room, which the room handles like a deleted one.
        /// </summary>
        public const int Removed = 4;

        /// <summary>
        /// Ready-made results without an error. Removed has none here and is built through the int
        /// or state conversion.
        /// </summary>
        public static readonly ATCMeetingDataResult SuccessState = new ATCMeetingDataResult(Success);
        public static readonly ATCMeetingDataResult FailedState = new ATCMeetingDataResult(Failed);
        public static readonly ATCMeetingDataResult DeletedState = new ATCMeetingDataResult(Deleted);
        public static readonly ATCMeetingDataResult AccessDeniedState = new ATCMeetingDataResult(AccessDenied);

        /// <summary>
        /// Stored as ATCMeetingDataResultState and cast from the int codes. The int conversion
        /// casts back, so an int keeps its value on a round trip.
        /// </summary>
        [DataMember]
        public ATCMeetingDataResultState State { get; private set; }
        
        /// <summary>
        /// Tested against the enum members, not against the int constants.
        /// </summary>
        public bool IsSuccessOrDeleted => State == ATCMeetingDataResultState.Success || State == ATCMeetingDataResultState.Deleted;

        [DataMember]
        public System.Exception Error { get; private set; }

        /// <summary>
        /// Backs the int conversion and the ready-made states. The int is cast to the enum without
        /// a range check, so any int is accepted.
        /// </summary>
        private ATCMeetingDataResult(int state)
        {
            State = (ATCMeetingDataResultState)state;
            Error = null;
            ExtensionData = null;
        }

        /// <summary>
        /// Error stays null when no exception is given.
        /// </summary>
        public ATCMeetingDataResult(ATCMeetingDataResultState state, System.Exception exception = null)
        {
            State = state;
            Error = exception;
            ExtensionData = null;
        }

        /// <summary>
        /// A result can pass as an int and back. The switches and == comparisons below work on the
        /// int form, so default(ATCMeetingDataResult), whose State casts to 0, counts as Success.
        /// </summary>
        public static implicit operator int(ATCMeetingDataResult result) => (int)result.State;
        public static implicit operator ATCMeetingDataResult(int state) => new ATCMeetingDataResult(state);
        public static implicit operator ATCMeetingDataResult(ATCMeetingDataResultState state) => new ATCMeetingDataResult(state, null);

        /// <summary>
        /// When exception is null, an ApplicationException built from message takes its place, so
        /// Error is never null from this factory.
        /// </summary>
        public static ATCMeetingDataResult FailedException(System.Exception exception, string message = null)
            => new ATCMeetingDataResult(ATCMeetingDataResultState.Failed, exception ?? new System.ApplicationException(message));

        public static ATCMeetingDataResult FailedError(string message)
            => new ATCMeetingDataResult(ATCMeetingDataResultState.Failed, new System.ApplicationException(message));

        /// <summary>
        /// Like FailedException, this always sets Error, but with the AccessDenied state.
        /// </summary>
        public static ATCMeetingDataResult AccessDeniedException(System.Exception exception, string message = null)
            => new ATCMeetingDataResult(ATCMeetingDataResultState.AccessDenied, exception ?? new System.ApplicationException(message));

        public static ATCMeetingDataResult AccessDeniedError(string message)
            => new ATCMeetingDataResult(ATCMeetingDataResultState.AccessDenied, new System.ApplicationException(message));

        /// <summary>
        /// Holds unknown members met during data contract deserialization. The constructors reset
        /// it to null.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
        
        /// <summary>
        /// Example: a Failed result with an error prints
        /// ATCMeetingDataResult(&lt;state&gt;)/&lt;exception text&gt;, while one without an error
        /// prints only the state name.
        /// </summary>
        public override string ToString() => Error != null ? $"ATCMeetingDataResult({State})/{Error}" : State.ToString();
    }

    /// <summary>
    /// Builders and checks for ATCMeetingDataResultDto. The builders change the passed object in
    /// place and return it for chaining, while the Sync and Validate methods return bool.
    /// </summary>
    internal static class ATCMeetingDataResultDtoExtensionMethods
    {
        /// <summary>
        /// create one meeting
        /// </summary>
        public static ATCMeetingDataResultDto Single(
            this ATCMeetingDataResultDto obj,
            ATCMeetingContainerDto container,
            ATCMeetingDataResult? result = null,
            System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> members = null)
        {
            // Single refuses an object that already holds items, so it always leaves exactly one
            // item.
            if (obj == null) 
                throw new System.ArgumentNullException(nameof(obj));
            // obj.Items?.Count > 0 is false when Items is null, so both a null list and an empty
            // list pass.
            if (obj.Items?.Count > 0)
                throw new System.ArgumentOutOfRangeException(nameof(obj));
            // A null result keeps the overall Result unchanged, but AddMeeting still stores
            // default on the new item, and that compares as Success.
            obj.Result = result ?? obj.Result;
            return obj.AddMeeting(container, result, members);
        }

        /// <summary>
        /// create one meeting
        /// </summary>
        public static ATCMeetingDataResultDto Single(
            this ATCMeetingDataResultDto obj,
            ATGuid containerId,
            ATCMeetingDataResult? result = null,
            System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> members = null)
            => obj.Single(ATCMeetingContainerDto.FromId(containerId), result, members);

        /// <summary>
        /// get meeting
        /// </summary>
        public static ATCMeetingDataResultDto GetOrAddSingle(
            this ATCMeetingDataResultDto obj,
            ATGuid meetingId)
        {
            if (obj == null)
                throw new System.ArgumentNullException(nameof(obj));
            // An empty object gets a new item for meetingId through Single, with the default
            // result.
            if (obj.Items == null || obj.Items.Count == 0)
                return obj.Single(meetingId);
            // An object with one item for the same id is returned unchanged. More items, or a
            // different id, throws ArgumentOutOfRangeException.
            if (obj.Items.Count > 1 || obj.Items[0].Container.Id != meetingId)
                throw new System.ArgumentOutOfRangeException(nameof(obj));
            return obj;
        }

        /// <summary>
        /// add meeting
        /// </summary>
        public static ATCMeetingDataResultDto AddMeeting(
            this ATCMeetingDataResultDto obj,
            ATGuid containerId,
            ATCMeetingDataResult? result = null,
            System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> members = null)
            => obj.AddMeeting(ATCMeetingContainerDto.FromId(containerId), result, members);

        /// <summary>
        /// add meeting
        /// </summary>
        public static ATCMeetingDataResultDto AddMeeting(
            this ATCMeetingDataResultDto obj,
            ATCMeetingContainerDto container,
            ATCMeetingDataResult? result = null,
            System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> members = null)
        {
            // Unlike the member and room builders, this needs no single-item object and does not
            // look for an item with the same id, so each call appends another item.
            if (obj == null) 
                throw new System.ArgumentNullException(nameof(obj));
            if (container == null) 
                throw new System.ArgumentNullException(nameof(container));
            if (container.Id.IsEmptyGuid) 
                throw new System.ArgumentOutOfRangeException(nameof(container));

            if (obj.Items == null)
                obj.Items = new System.Collections.Generic.List<ATCMeetingDataResultItemDto>();

            // The members list is stored by reference, so later changes to the caller's list show
            // up in the item.
            var item = new ATCMeetingDataResultItemDto(container) { Result = result ?? default, Members = members };
            obj.Items.Add(item);
            return obj;
        }

        /// <summary>
        /// add MeetingDataResultItemDto
        /// </summary>
        public static ATCMeetingDataResultDto AddMeeting(
            this ATCMeetingDataResultDto obj,
            ATCMeetingDataResultItemDto item)
        {
            if (obj == null)
                throw new System.ArgumentNullException(nameof(obj));
            // item?.Container == null covers both a null item and an item without a container.
            if (item?.Container == null)
                throw new System.ArgumentNullException(nameof(item));
            if (item.Container.Id.IsEmptyGuid)
                throw new System.ArgumentOutOfRangeException(nameof(item));

            if (obj.Items == null)
                obj.Items = new System.Collections.Generic.List<ATCMeetingDataResultItemDto>();

            // The item is added as given, with its own Result, Members and Rooms, and with no
            // check for duplicates.
            obj.Items.Add(item);
            return obj;
        }

        /// <summary>
        /// add members
        /// </summary>
        public static ATCMeetingDataResultDto AddMeetingMembers(this ATCMeetingDataResultDto obj, System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> members, bool merge = false)
        {
            if (obj == null) 
                throw new System.ArgumentNullException(nameof(obj));
            if (members == null) 
                throw new System.ArgumentNullException(nameof(members));
            // Members are attached to Items[0], so the object must hold exactly one meeting item.
            if (obj.Items == null || obj.Items.Count != 1)
                throw new System.ArgumentOutOfRangeException(nameof(obj));

            var meeting0Item = obj.Items[0];
            var meetingmembers = meeting0Item.Members;
            
            // exception
            if (meetingmembers != null && !merge)
                throw new System.ArgumentOutOfRangeException(nameof(meeting0Item.Members));

            // Without merge, existing members cause the throw above. With merge, new entries are
            // appended without comparing ids, so the same member can appear twice. A null list
            // takes the caller's list by reference.
            if (meetingmembers == null)
                meeting0Item.Members = members;
            else
                meetingmembers.AddRange(members);
            return obj;
        }

        /// <summary>
        /// merge member change.
        /// </summary>
        public static ATCMeetingDataResultDto MergeMemberResult(this ATCMeetingDataResultDto obj, ATCMeetingDataResultDto memberResult)
        {
            if (obj == null) 
                throw new System.ArgumentNullException(nameof(obj));
            if (memberResult == null) 
                throw new System.ArgumentNullException(nameof(memberResult));

            // Both objects must hold exactly one meeting item. The ids of the two items are not
            // compared.
            if (obj.Items == null || obj.Items.Count != 1)
                throw new System.ArgumentOutOfRangeException(nameof(obj.Items));

            if (memberResult.Items == null || memberResult.Items.Count != 1)
                throw new System.ArgumentOutOfRangeException(nameof(memberResult.Items));

            // AddMembers.
            var memberResultItem = memberResult.Items[0];

            // memberResultItem.Members is passed on only when it is not null.
            if (memberResultItem.Members != null)
                obj.AddMeetingMembers(memberResultItem.Members, true);
            
            // Each room is passed to AddRoom with merge set, so a room that is already present is
            // merged instead of rejected. AddRoom decides which results take effect.
            if (memberResultItem.Rooms == null)
                return obj;

            foreach (var addRoom in memberResultItem.Rooms)
                obj.AddRoom(addRoom.Room, addRoom.Result, addRoom.Members, true);

            return obj;
        }

        /// <summary>
        /// add rooms.
        /// </summary>
        public static ATCMeetingDataResultDto AddRoom(this ATCMeetingDataResultDto obj, ATCMeetingRoomDto room, ATCMeetingDataResult? roomResult = null, System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> roomMembers = null, bool merge = false)
        {
            if (obj == null) 
                throw new System.ArgumentNullException(nameof(obj));
            // Rooms go on Items[0], so the object must hold exactly one meeting item.
            if (obj.Items == null || obj.Items.Count != 1)
                throw new System.ArgumentOutOfRangeException(nameof(obj));

            if (room == null)
                throw new System.ArgumentNullException(nameof(room));
            if (room.Id.IsEmptyGuid)
                throw new System.ArgumentOutOfRangeException(nameof(room));

            var meeting0Item = obj.Items[0];
            if (meeting0Item.Rooms == null)
                meeting0Item.Rooms = new System.Collections.Generic.List<ATCMeetingDataResultRoomItemDto>();

            // Rooms are matched by Id. A match with merge false throws, so without merge the same
            // room id cannot be added twice here.
            var meetingroom = meeting0Item.Rooms.FirstOrDefault(r => r.Room.Id == room.Id);
            if (meetingroom != null && !merge)
                throw new System.ArgumentOutOfRangeException(nameof(room));

            // A new room gets roomResult, or default when roomResult is null, and default compares
            // as Success.
            if (meetingroom == null)
            {
                // add room
                meeting0Item.Rooms.Add(
                    new ATCMeetingDataResultRoomItemDto(room)
                    {
                        Result = roomResult ?? default,
                        Members = roomMembers
                    });
            }
            else if (roomResult.GetValueOrDefault() == ATCMeetingDataResult.Success)
            {
                // merge room fields and members.
                if (meetingroom.Result != ATCMeetingDataResult.Success)
                    throw new System.ArgumentOutOfRangeException(nameof(merge));

                // This line is reached only when roomResult is null or converts to 0 (Success),
                // because GetValueOrDefault of null gives default with State 0, and only after the
                // stored room was found to be Success. A non-success roomResult for an existing
                // room leaves everything unchanged.
                meetingroom.Room.Update(room, out _);

                // A null roomMembers leaves the stored members as they are.
                if (roomMembers != null)
                {
                    if (meetingroom.Members == null)
                    {
                        // The stored room takes the caller's list by reference.
                        meetingroom.Members = roomMembers;
                    }
                    else
                    {
                        foreach (var (newMember, mr) in roomMembers)
                        {
                            // FirstOrDefault returns the default tuple when no id matches, so
                            // member is null and the new entry is appended with its own result.
                            var (member, meetingmemberresult) = meetingroom.Members.FirstOrDefault(m => m.Member.Id == newMember.Id);
                            if (member == null)
                                meetingroom.Members.Add((newMember, mr));
                            else if (mr == ATCMeetingDataResult.Success)
                            {
                                // merge member fields.
                                if (meetingmemberresult != ATCMeetingDataResult.Success)
                                    throw new System.ArgumentOutOfRangeException(nameof(merge));

                                // Only a Success entry updates a member that is already present,
                                // and the stored entry must also be Success, or
                                // ArgumentOutOfRangeException is thrown. A found member with any
                                // other incoming result is skipped. Example: stored (M1, Success)
                                // and incoming (M1, Deleted) leave M1 unchanged.
                                member.Update(newMember, out _, true, true);
                            }
                        }
                    }
                }
            }
            
            return obj;
        }
        
        /// <summary>
        /// add rooms.
        /// </summary>
        public static ATCMeetingDataResultDto AddRoom(this ATCMeetingDataResultDto obj, ATGuid roomId, ATCMeetingDataResult? roomResult = null, System.Collections.Generic.List<(ATCMeetingMemberDto member, ATCMeetingDataResult result)> roomMembers = null, bool merge = false)
            => obj.AddRoom(ATCMeetingRoomDto.FromId(roomId), roomResult, roomMembers, merge);

        /// <summary>
        /// add rooms.
        /// </summary>
        public static ATCMeetingDataResultDto AddRoom(this ATCMeetingDataResultDto obj, ATCMeetingDataResultDto source, bool merge = false)
        {
            // A null or empty source leaves obj unchanged.
            if (source == null || source.IsEmpty)
                return obj;

            // A null Items or Rooms also fails these count checks, so source must hold one meeting
            // with exactly one room. That room's data, result and members are then forwarded.
            if (source.Items?.Count != 1 || source.Items[0].Rooms?.Count != 1)
                throw new System.ArgumentOutOfRangeException(nameof(source));

            var item = source.Items[0].Rooms[0];
            return obj.AddRoom(item.Room, item.Result, item.Members, merge);
        }

        /// <summary>
        /// add result for sync.
        /// </summary>
        public static bool SyncMeeting0Members(this ATCMeetingDataResultDto result,
            System.Collections.Generic.IEnumerable<ATGuid> syncMembers, 
            System.Collections.Generic.IEnumerable<ATCMeetingDataResult?> syncResult)
            => result.SyncMeeting0Members(syncMembers?.Select(x => new ATGuid?(x)), syncResult);

        /// <summary>
        /// Fills gaps in Items[0].Members so that its entries line up with syncMembers by position.
        /// At each index whose result is not null, a member built from that id is inserted.
        /// Positions with a null result must already be in the list. Example: Members [A, C],
        /// syncMembers [a, b, c] and syncResult [null, Deleted, null] give [A, b(Deleted), C], and
        /// the method returns true because 3 equals 3.
        /// </summary>
        public static bool SyncMeeting0Members(this ATCMeetingDataResultDto result,
            System.Collections.Generic.IEnumerable<ATGuid?> syncMembers,
            System.Collections.Generic.IEnumerable<ATCMeetingDataResult?> syncResult)
        {
            // Missing structure, a null input or a length mismatch returns false before the list
            // is touched.
            if (result?.Items?.Count != 1 || result.Items[0].Members == null) 
                return false;
            if (syncMembers == null || syncResult == null)
                return false;
            
            var syncMemberslist = syncMembers.ToList();
            var syncResultlist = syncResult.ToList();
            
            if (syncMemberslist.Count != syncResultlist.Count)
                return false;
            
            var members = result.Items[0].Members;
            var i = 0;
            foreach (var r in syncResultlist)
            {
                // List.Insert throws ArgumentOutOfRangeException when i is past the current count.
                // For example, an empty Members list with results [null, Success] fails at index
                // 1.
                if (r != null)
                    members.Insert(i, (ATCMeetingMemberDto.FromId(syncMemberslist[i], false), r.Value));

                i++;
            }
            
            // The inserted entries stay in the list even when this returns false. False means the
            // list ends up with a different number of entries than syncMembers.
            return members.Count == syncMemberslist.Count;
        }
        
        /// <summary>
        /// Converts the ids to nullable and forwards them. A null syncMembers stays null and yields
        /// false.
        /// </summary>
        public static bool SyncRoom0Members(this ATCMeetingDataResultDto result,
            System.Collections.Generic.IEnumerable<ATGuid> syncMembers,
            System.Collections.Generic.IEnumerable<ATCMeetingDataResult?> syncResult)
            => result.SyncRoom0Members(syncMembers?.Select(x => new ATGuid?(x)), syncResult);

        /// <summary>
        /// Applies the same positional fill as SyncMeeting0Members to the members of
        /// Items[0].Rooms[0], which must be the only room.
        /// </summary>
        public static bool SyncRoom0Members(this ATCMeetingDataResultDto result,
            System.Collections.Generic.IEnumerable<ATGuid?> syncMembers,
            System.Collections.Generic.IEnumerable<ATCMeetingDataResult?> syncResult)
        {
            if (result?.Items?.Count != 1 || result.Items[0].Rooms?.Count != 1 || result.Items[0].Rooms[0].Members == null) 
                return false;
            if (syncMembers == null || syncResult == null)
                return false;
            
            var syncMemberslist = syncMembers.ToList();
            var syncResultlist = syncResult.ToList();
            
            if (syncMemberslist.Count != syncResultlist.Count)
                return false;
            
            var members = result.Items[0].Rooms[0].Members;
            var i = 0;
            foreach (var r in syncResultlist)
            {
                if (r != null)
                    members.Insert(i, (ATCMeetingMemberDto.FromId(syncMemberslist[i], false), r.Value));

                i++;
            }
            
            return members.Count == syncMemberslist.Count;
        }
        
        /// <summary>
        /// check meeting result.
        /// </summary>
        public static bool ValidateMeeting0(this ATCMeetingDataResultDto result, bool deleted = false, bool throws = true)
        {
            if (result == null)
            {
                if (throws)
                    throw new System.ArgumentNullException(nameof(result));
                return false;
            }

            // result.Result is converted to its int code for this switch. With deleted true, an
            // overall Deleted result goes to the Success branch and the first item is then
            // checked.
            switch (result.Result)
            {
                case ATCMeetingDataResult.Deleted:
                    if (deleted)
                        goto case ATCMeetingDataResult.Success;
                    if (throws)
                        throw new System.InvalidOperationException("Deleted.", result.Result.Error);
                    return false;

                case ATCMeetingDataResult.Failed:
                    if (throws)
                        throw new System.InvalidOperationException("Failed.", result.Result.Error);
                    return false;

                case ATCMeetingDataResult.AccessDenied:
                    if (throws)
                        throw new Client.ATCMeetingAccessDeniedException(result.Result.Error);
                    return false;

                default:
                    if (throws)
                        throw new System.InvalidOperationException("Unknown result.", result.Result.Error);
                    return false;

                case ATCMeetingDataResult.Success:
                    // A null Items list counts as valid. An empty list, or a null first item,
                    // fails with ArgumentNullException. Only Items[0] is ever checked.
                    if (result.Items == null)
                        return true;

                    if (result.Items.Count == 0 || result.Items[0] == null)
                    {
                        if (throws)
                            throw new System.ArgumentNullException(nameof(result));
                        return false;
                    }

                    var meetingResult0 = result.Items[0];
                    // With deleted true, a deleted first meeting is accepted even when it has no
                    // container.
                    if (deleted && meetingResult0.Result == ATCMeetingDataResult.Deleted)
                        return true;

                    switch (meetingResult0.Result)
                    {
                        // A Success item must have a container, and without one it fails like
                        // Failed. A Deleted item reaches this switch only when deleted is false.
                        case ATCMeetingDataResult.Success when meetingResult0.Container != null:
                            return true;
                        case ATCMeetingDataResult.Success:
                        case ATCMeetingDataResult.Deleted:
                        case ATCMeetingDataResult.Failed:
                            if (throws)
                                throw new System.InvalidOperationException("Failed.", meetingResult0.Result.Error);
                            return false;
                        case ATCMeetingDataResult.AccessDenied:
                            if (throws)
                                throw new Client.ATCMeetingAccessDeniedException(meetingResult0.Result.Error);
                            return false;
                        default:
                            if (throws)
                                throw new System.InvalidOperationException("Unknown result.", meetingResult0.Result.Error);
                            return false;
                    }
            }
        }

        /// <summary>
        /// check member result.
        /// </summary>
        public static bool ValidateMember0(this ATCMeetingDataResultDto result, bool deleted = false, bool throws = true)
        {
            // The meeting is checked with deleted false, so a deleted meeting fails here even when
            // deleted is true. The deleted flag applies only to the first member.
            if (!result.ValidateMeeting0(false, throws))
                return false;

            if (result.Items == null)
                return true; // can not meet.

            var meetingResult0 = result.Items[0];
            if (meetingResult0.Members == null)
                return true; // no members.

            // An empty but non-null list fails, while a null list has already passed above.
            if (meetingResult0.Members.Count == 0)
            {
                if (throws)
                    throw new System.ArgumentNullException(nameof(result));
                return false;
            }

            // Only the first member entry decides the outcome. Later entries are not looked at.
            var (member, memberresult) = meetingResult0.Members[0];
            if (deleted && memberresult == ATCMeetingDataResult.Deleted)
                return true;

            switch (memberresult)
            {
                case ATCMeetingDataResult.Success when member != null:
                    return true;
                case ATCMeetingDataResult.Success:
                case ATCMeetingDataResult.Deleted:
                case ATCMeetingDataResult.Failed:
                    if (throws)
                        throw new System.InvalidOperationException("Failed.", memberresult.Error);
                    return false;
                case ATCMeetingDataResult.AccessDenied:
                    if (throws)
                        throw new Client.ATCMeetingAccessDeniedException(memberresult.Error);
                    return false;
                default:
                    if (throws)
                        throw new System.InvalidOperationException("Unknown result.", memberresult.Error);
                    return false;
            }
        }

        /// <summary>
        /// check room result.
        /// </summary>
        public static bool ValidateRoom0(this ATCMeetingDataResultDto result, bool deleted = false, bool throws = true)
        {
            // Follows the same pattern as ValidateMember0, applied to Rooms[0], and again checks
            // the meeting with deleted false.
            if (!result.ValidateMeeting0(false, throws))
                return false;

            if (result.Items == null)
                return true; // can not meet.

            var meetingResult0 = result.Items[0];
            if (meetingResult0.Rooms == null)
                return true; // no rooms.

            if (meetingResult0.Rooms.Count == 0 || meetingResult0.Rooms[0] == null)
            {
                if (throws)
                    throw new System.ArgumentNullException(nameof(result));
                return false;
            }

            var roomResult0 = meetingResult0.Rooms[0];
            if (deleted && roomResult0.Result == ATCMeetingDataResult.Deleted)
                return true;

            switch (roomResult0.Result)
            {
                case ATCMeetingDataResult.Success when roomResult0.Room != null:
                    return true;
                case ATCMeetingDataResult.Success:
                case ATCMeetingDataResult.Deleted:
                case ATCMeetingDataResult.Failed:
                    if (throws)
                        throw new System.InvalidOperationException("Failed.", roomResult0.Result.Error);
                    return false;
                case ATCMeetingDataResult.AccessDenied:
                    if (throws)
                        throw new Client.ATCMeetingAccessDeniedException(roomResult0.Result.Error);
                    return false;
                default:
                    if (throws)
                        throw new System.InvalidOperationException("Unknown result.", roomResult0.Result.Error);
                    return false;
            }
        }

        /// <summary>
        /// check room member result.
        /// </summary>
        public static bool ValidateRoomMember0(this ATCMeetingDataResultDto result, bool deleted = false, bool throws = true)
        {
            // Unlike the other checks, this one passes deleted on. A deleted first room is
            // therefore accepted, and its members are still checked after that.
            if (!result.ValidateRoom0(deleted, throws))
                return false;

            if (result.Items == null)
                return true; // can not meet.

            var meetingResult0 = result.Items[0];
            if (meetingResult0.Rooms == null)
                return true; // no rooms.

            // Rooms[0] exists here because ValidateRoom0 has already failed on an empty Rooms
            // list.
            var roomResult0 = meetingResult0.Rooms[0];
            if (roomResult0.Members == null)
                return true; // no members.

            if (roomResult0.Members.Count == 0)
            {
                if (throws)
                    throw new System.ArgumentNullException(nameof(result));
                return false;
            }

            var (member, memberresult) = roomResult0.Members[0];
            if (deleted && memberresult == ATCMeetingDataResult.Deleted)
                return true;

            switch (memberresult)
            {
                case ATCMeetingDataResult.Success when member != null:
                    return true;
                case ATCMeetingDataResult.Success:
                case ATCMeetingDataResult.Deleted:
                case ATCMeetingDataResult.Failed:
                    if (throws)
                        throw new System.InvalidOperationException("Failed.", memberresult.Error);
                    return false;
                case ATCMeetingDataResult.AccessDenied:
                    if (throws)
                        throw new Client.ATCMeetingAccessDeniedException(memberresult.Error);
                    return false;
                default:
                    if (throws)
                        throw new System.InvalidOperationException("Unknown result.", memberresult.Error);
                    return false;
            }
        }
    }
}

/*
 * Deletes a meeting: after an optional access check it clears the room's active media, deletes the
 * stored meeting by container id, releases service access, marks it deleted and unschedules its
 * appointments. It then returns, and by default raises, one change that combines the deletion with
 * any room change.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.ConferenceLib.Server;

public partial class ATCMeetingContainerImpl
{
	public async Task<(ATCMeetingDataResultDto result, ATCMeetingDataChangeDto change)> RemoveMeetingAsync
	(
		ATCMeetingClientImpl client,
		ATGuid? calledFromMemberId = null,
		ExecutionMode exeMode = ExecutionMode.NoQueue,
		Func<long>? getChangeCounter = null
	)
	{
		try
		{
			ThrowValid(false, false);
			await ReadFromStorageAsync().ConfigureAwait(false);

			calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);
			// Callers that have already checked rights pass NoAccessCheck to skip this.
			if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
				AccessCheck(client, calledFromMemberId, ATCMeetingCaps.CanRemoveMeeting);

			ATCMeetingRoomDto? dto = null;
			ATCMeetingDataChangeDto? changeRoomStatus = null;
			// Clears the room's active media with no queue, access check or event, so that change
			// reaches listeners only when merged into the deletion change below.
			if (Room?.Id is { } rId)
			{
				dto = ATCMeetingRoomDto.FromId(rId);
				dto.ActiveMedia = ATCMeetingMediaType.Empty;
				(_, changeRoomStatus) = await SetRoomDataAsync
				(
					null,
					new[] { dto },
					options: ExecutionMode.NoQueueNoAccessCheckNoEvent
				).ConfigureAwait(false);
			}

			// A room still attached is only logged, and deletion continues.
			if (Room?.Id is { } remainingRoomId)
				Log.WARNING(() => $"Room '{remainingRoomId}' was not closed while deleting the meeting.");

			var storageDto = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Delete) { Filter = ATCMeetingStorageDataFilter.ContainerId };
			await Server.Storage.WriteMeetingAsync(storageDto).ConfigureAwait(false);
			Server.Services.ReleaseAccess(Id);
			// This is set only after the storage delete succeeds, so a failed write leaves it
			// false and returns a failed result.
			IsDeleted = true;
			await Server.MeetingAppointmentScheduler.UnscheduleAppointments(Id);

			var change = ATCMeetingDataChangeDto.New.Single(Id, ATCMeetingDataChange.MeetingDeleted);
			ATCMeetingDataResultDto result = ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.Success);
			if (changeRoomStatus?.IsEmpty == false)
			{
				change = change.AddRoom(changeRoomStatus, false);
				// dto is set whenever changeRoomStatus is, because both come from the same room
				// branch.
				result = result.AddRoom(dto!.Id, ATCMeetingDataResult.Success, null, false);
			}

			if ((exeMode & ExecutionMode.NoEvent) == 0)
			{
				// Raising events requires the caller to supply getChangeCounter.
				InitPendingChange(getChangeCounter!, change, result.Items[0]);
				Server.RaiseMeetingChanged(change);
			}

			return (result, change);
		}
		catch (ATSecurityException ex)
		{
			// Failures are returned rather than thrown, as an empty change with an access-denied
			// or failed result.
			Log.ERROR(ex);
			return (ATCMeetingDataResultDto.Empty(ATCMeetingDataResult.AccessDeniedException(ex)), ATCMeetingDataChangeDto.Empty());
		}
		catch (Exception ex)
		{
			Log.ERROR(ex);
			return (ATCMeetingDataResultDto.Empty(ATCMeetingDataResult.FailedException(ex)), ATCMeetingDataChangeDto.Empty());
		}
	}
}

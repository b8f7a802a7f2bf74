using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	/// <summary>
	/// Collects moderator promotions during one request and sends them to the services in a single
	/// SetMemberMediaAsync call from Execute.
	/// </summary>
	internal sealed class MediaRoleHandler
	{
		private readonly IATCMeetingServices _services;
		private readonly ATGuid _roomId;
		private readonly ATGuid? _mediaIdAudioVideo;
		private readonly DateTime? _mediaIdChat;

		private readonly ATGuid? _calledFromMemberId;
		private ATCMeetingMemberRole? _calledFromMemberRole;
		private readonly ATUri _calledFromUserId;

		/// <summary>
		/// Holds audio/video media ids, not member ids; the set drops repeated promotions of the
		/// same media.
		/// </summary>
		private readonly HashSet<ATGuid> _setRoleModeratorAudioVideoExecution = new HashSet<ATGuid>();

		private readonly IATLog Log;

		public MediaRoleHandler(IATCMeetingServices services, ATGuid roomId, ATGuid? mediaIdAudioVideo, DateTime? mediaIdChat, ATGuid? calledFromMemberId = default, ATUri calledFromUserId = default, IATLog log = default)
		{
			_services = services ?? throw new ArgumentNullException(nameof(services));
			_roomId = roomId;
			_mediaIdAudioVideo = mediaIdAudioVideo;
			_mediaIdChat = mediaIdChat;
			_calledFromMemberId = calledFromMemberId;
			_calledFromUserId = calledFromUserId;

			Log = ATLogVerifier.Verify(log);
			Log.TRACE(() => $"{nameof(MediaRoleHandler)}({GetHashCode()}) created: room={_roomId}, calledFromUserId={calledFromUserId}");
		}

		/// <summary>
		/// changes the role of a member to moderator, CALLED FROM MEMBER MUST BE MODERATOR AND MEMBER INTERNAL, if successfull the Audio/Video of member is set to audio.idle
		/// </summary>
		/// <param name="memberId">the member whose role should be set to moderator</param>
		/// <param name="getMemberRole">method to get the member role information</param>
		/// <returns>null if successfull of no error. The results of the member data on error</returns>
		public ATCMeetingDataResult? SetMemberRoleModerator(ATGuid memberId, ATGuid? mediaIdAudioVideo, ATUri mediaIdChat, Func<ATGuid, bool?, ATCMeetingMemberRole?> getMemberRole)
		{
			// A null audio/video id counts as empty and is rejected.
			if (memberId.IsEmptyGuid || (mediaIdAudioVideo?.IsEmptyGuid ?? true) || (getMemberRole == null))
			{
				// cannot execute if no memberId or Audio/Video id or GetMember method is set
				return ATCMeetingDataResult.Failed;
			}

			// check calledFrom member properties
			if (!_calledFromMemberRole.HasValue && _calledFromMemberId.HasValue)
			{
				// get called from member role
				_calledFromMemberRole = getMemberRole(_calledFromMemberId.Value, true);

				// verify role is non null and moderator
				if (!_calledFromMemberRole.IsModerator(true))
				{
					// A moderator role is looked up only once per handler. A refused role is not
					// kept, so later calls check it again.
					_calledFromMemberRole = null;
					return ATCMeetingDataResult.AccessDenied;
				}
			}

			// get member participant role
			var memberRole = getMemberRole(memberId, true);
			// Only internal members may be promoted; a missing role is rejected the same way.
			if (!memberRole.HasValue || !memberRole.IsInternal(true))
			{
				// non existing role is handled in SetMemberMediaAsync. invalid role must not be promoted to moderator
				return ATCMeetingDataResult.Failed;
			}

			// enqueue member to change the role with member media
			_setRoleModeratorAudioVideoExecution.Add(mediaIdAudioVideo.Value);

			return null;
		}

		public async Task Execute()
		{
			// With no audio/video media id for the room, queued promotions are dropped without a
			// call.
			if (!_mediaIdAudioVideo.HasValue || (_setRoleModeratorAudioVideoExecution.Count == 0))
			{
				Log.TRACE(() => $"{nameof(MediaRoleHandler)}({GetHashCode()}) finished: no action");
				return;
			}

			var action = ATCMeetingMediaSetReason.SetRoleModerator;
			try
			{
				// Every queued media entry is set to audio idle, using the SetRoleModerator
				// reason.
				var mediaToSet = _setRoleModeratorAudioVideoExecution.Select(x => (ATCMeetingMediaType.Audio, (object)x, ATCMeetingMediaState.Idle)).ToArray();

				Log.TRACE(() => $"{nameof(MediaRoleHandler)}({GetHashCode()}) action {action} with {mediaToSet.Length} members");
				await _services.SetMemberMediaAsync(_roomId, new[] { (ATCMeetingMediaType.Audio, (object)_mediaIdAudioVideo.Value) }, mediaToSet, action, _calledFromUserId).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Failures are only logged, so callers of Execute never see an exception.
				Log.ERROR(() => $"{nameof(MediaRoleHandler)}({GetHashCode()}) action {action} failed: {ex}");
			}
		}
	}
}

/*
 * Records per-media "active" flags through SetActiveUI and sends them to the meeting services in
 * one batch when Execute runs, so callers record entries first and call Execute afterwards.
 * Execute does nothing unless the handler was built with an audio/video media id and at least one
 * entry exists, and it logs failures instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib
{
	internal sealed class MediaActiveUIHandler
	{
		private readonly IATCMeetingServices _services;
		private readonly ATGuid _roomId;
		private readonly ATGuid? _mediaIdAudioVideo;
		private readonly DateTime? _mediaIdChat;
		private readonly ATUri _calledFromUserId;
		private readonly IATLog Log;
		/// <summary>
		/// Keyed by audio/video media id; true becomes IsActive and false becomes the default media
		/// state in Execute.
		/// </summary>
		private readonly Dictionary<ATGuid, bool> _setActiveUIExecution = new Dictionary<ATGuid, bool>();

		public MediaActiveUIHandler(IATCMeetingServices services, ATGuid roomId, ATGuid? mediaIdAudioVideo, DateTime? mediaIdChat, ATGuid? calledFromMemberId = null, ATUri calledFromUserId = null, IATLog log = null)
		{
			_services = services ?? throw new ArgumentNullException(nameof(services));
			_roomId = roomId;
			_mediaIdAudioVideo = mediaIdAudioVideo;
			_mediaIdChat = mediaIdChat;
			_calledFromUserId = calledFromUserId;

			Log = ATLogVerifier.Verify(log);
			Log.TRACE(() => $"{nameof(MediaActiveUIHandler)}({GetHashCode()}) created: room={_roomId}, " +
				$"calledFromUserId={calledFromUserId}");
		}

		/// <summary>
		/// Returns Failed for a null or empty audio/video id and null once the flag is recorded, so
		/// null means success here.
		/// </summary>
		public ATCMeetingDataResult? SetActiveUI(ATGuid? mediaIdAudioVideo, ATUri mediaIdChat, bool active)
		{
			// currently only supports with state of audio
			if (mediaIdAudioVideo is null || mediaIdAudioVideo.GetValueOrDefault().IsEmptyGuid)
			{
				return ATCMeetingDataResult.Failed;
			}

			// Indexer assignment overwrites, so a repeated id keeps only its latest flag.
			_setActiveUIExecution[mediaIdAudioVideo.Value] = active;
			return null;
		}

		public async Task Execute()
		{
			// Execute does not clear the dictionary, so a second call sends the same entries
			// again.
			if (_mediaIdAudioVideo == null || _setActiveUIExecution.Count == 0)
			{
				Log.TRACE(() => $"{nameof(MediaActiveUIHandler)}({GetHashCode()}) finished: no action");
				return;
			}

			var action = ATCMeetingMediaSetReason.SetActiveUI;
			try
			{
				// For example, {A: true, B: false} becomes [(Audio, A, IsActive), (Audio, B,
				// default)].
				var mediaToSet = _setActiveUIExecution.Select(x => (ATCMeetingMediaType.Audio, (object)x.Key,
					x.Value ? ATCMeetingMediaState.IsActive : default(ATCMeetingMediaState))).ToArray();
				Log.TRACE(() => $"{nameof(MediaActiveUIHandler)}({GetHashCode()}) action {action} " +
					$"with {mediaToSet.Length} members");

				// set "active" state generally to all the affected member's media (of type audio)
				await _services.SetMemberMediaAsync(_roomId, new[] { (ATCMeetingMediaType.Audio, (object)_mediaIdAudioVideo.Value) }, mediaToSet,
					action, _calledFromUserId).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// The exception is swallowed after logging, so awaiting Execute never faults on a
				// service error.
				Log.ERROR(() => $"{nameof(MediaActiveUIHandler)}({GetHashCode()}) action {action} failed: {ex}");
			}
		}
	}

}

/*
 * Applies a batch of media state reports for one meeting room to the container's room and member
 * data, stores what changed and sends a single change notice. OnMediaStates runs the work on a
 * background task that first checks the room id. It then folds room-level states and the moderator
 * mute-on-join option into a clone of Room and commits the clone through Room.Update. Member
 * states are matched to room members by media key: screen sharing and audio reports update the
 * member's media state, screen sharing can also change the room's presenter, and an audio
 * MemberAdd report can add an unknown member. meetingChanges collects room and member changes so
 * that RaiseMeetingChanged runs once at the end.
 */
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	public partial class ATCMeetingContainerImpl
	{
		private void OnMediaStates(ATGuid roomId, (ATCMeetingMediaType, object, ATCMeetingMediaState)[] roomStates, (ATCMeetingMediaType, object, ATCMeetingMediaState, ATCMeetingMediaReason, (ATGuid, ATCMeetingMemberContactInfo)?)[] memberStates, ATCMeetingOptionsDto options)
		{
			// The caller does not wait: the work runs on the thread pool, and an exception outside
			// the inner try is logged and ends the task without reaching the caller.
			_ = Task.Run(async () =>
			{
				try
				{
				// Stops when the container has no room or the report is for another room. The same
				// check follows the await inside the disconnect loop, because Room is read again
				// after awaiting.
				if (Room == null || Room.Id != roomId) return;

				ATCMeetingDataChangeDto meetingChanges = null;
				ATCMeetingRoomStorageDto roomStorage = null;

				// && binds tighter than ||, so this block runs when there are room states or when
				// the moderator mute option is present.
				if (roomStates != null && roomStates.Length > 0 || options?.SetModeratorAudioMute is not null)
				{
					// Remove the active media for all media states "Disconnected"
					if (roomStates != null && roomStates.Length > 0)
					{
						// Only reports in state Disconnected can remove active media; the other
						// states are handled by the layout pass below.
						foreach (var state in roomStates.Where(x => x.Item3 == ATCMeetingMediaState.Disconnected))
						{
							// Active media match?
							if ((Room.ActiveMedia & state.Item1) != 0)
							{
								// Each state has its own try, so a failure for one media type is
								// logged and the loop goes on with the next.
								try // catch exceptions in this loop
								{
									// Remove active conference media from meeting room
									var close = (state.Item1 & Container.FindSettings(Room.Appointment).InitialMedia) != 0;

									Log.TRACE(() => new { close }, ATLogEventType.Information, ATLogLevel.DebugHigh);
									var room = ATCMeetingRoomDto.FromId(Room.Id);
									// If the disconnected type belongs to the appointment's
									// InitialMedia, all active media is cleared. Otherwise only
									// that flag is removed: for example, ActiveMedia
									// Audio|ScreenSharing with a ScreenSharing report that is not
									// initial leaves Audio.
									room.ActiveMedia = (close) ? ATCMeetingMediaType.Empty : (Room.ActiveMedia & ~state.Item1);
									await SetRoomDataAsync(null, [room], null, null, null, ExecutionMode.NoQueueNoAccessCheck).ConfigureAwait(false);
									Log.TRACE(() => new { close }, ATLogEventType.Information, ATLogLevel.DebugHigh);

									// This return ends the whole task, so any member states in the
									// same call are skipped as well.
									if (Room == null || Room.Id != roomId) return;
								}
								catch (Exception ex)
								{
									Log.ERROR(() => new { stateItem1 = state.Item1.ToString(), ex }, ATLogLevel.Error);
								}
							}
						}
					}

					// Changes are made on a clone and applied to Room in one Update call below.
					var roomCurrent = Room.Clone();
					bool changed = false;
					// Every room state, including Disconnected ones, writes layout content and
					// sets changed; the error text from MediaLayoutSetContent is not checked.
					roomStates?.ForEach(state =>
					{
						if (Room.ActiveMedia != null && (Room.ActiveMedia & state.Item1) != 0 &&
							Room.MediaLayoutTiles == null)
						{
							// Only traces the overlap; the state is still applied on the next
							// line.
							Log.TRACE(() => new { aa = "Media both in roomStates and ActiveMedia" }, ATLogEventType.Information, ATLogLevel.DebugHigh);
						}
						roomCurrent.MediaLayoutSetContent(state, ShareStateMediaHandler.CreateContentUpdate(roomCurrent, state.Item2, state.Item3), out string error);
						changed = true;
					});

					var m = options?.SetModeratorAudioMute?.Item2;
					if (m != null)
					{
						// Add (or) remove the moderator mute state on conference join
						var update = AudioMuteHandler.CreateMuteOnJoinUpdate(roomCurrent, m);
						// A null update means the mute-on-join setting needs no change, so changed
						// keeps its value.
						if (update != null)
						{
							changed = true;
							roomCurrent.ModeratorAudioMuteOnJoin = update.ModeratorAudioMuteOnJoin;
						}
					}

					if (changed)
					{
						// The storage write below depends on roomStorage being set, not on the
						// value this call returns.
						if (Room.Update(roomCurrent, out roomStorage))
						{
							meetingChanges = ATCMeetingDataChangeDto.New.Single(Id).AddRoom(Room.Id, ATCMeetingDataChange.RoomChanged);
						}
					}
				}

				if (roomStorage != null)
				{
					var meetingStorage = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
					{
						Rooms = [new ATCMeetingRoomStorageDto(Room.Id, ATCMeetingStorageDataOperation.Update) { Room = roomStorage, Filter = ATCMeetingStorageDataFilter.Room }],
						Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomId | ATCMeetingStorageDataFilter.RoomData,
					};
					await Server.Storage.WriteMeetingAsync(meetingStorage, false).ConfigureAwait(false);
				}

				// Member media states
				if (memberStates != null && memberStates.Length > 0)
				{
					// Maps each media key of every room member to that member. Two members sharing
					// a key make ToDictionary throw, which the outer catch logs, and the run then
					// ends.
					var memberKeys = RoomMembers.Values.SelectMany(m => m.ToMediaKeys().Select(x => (x, m)).ToArray()).ToDictionary(x => x.Item1, x => x.m);
					var meetingRoomMemberChanges = new List<(ATGuid, ATCMeetingDataChange)>();
					var meetingRoomMemberStorages = new List<ATCMeetingRoomMemberStorageDto>();

					// Only ScreenSharing and Audio reports are handled; other media types are
					// passed over.
					foreach (var state in memberStates)
					{
						// Screen senders
						if (state.Item1 == ATCMeetingMediaType.ScreenSharing)
						{
							if (memberKeys.TryGetValue(ATCMeetingServerExtensionMethods.GetMediaIdKey(state.Item1, state.Item2), out var member0))
							{
								var newMember0 = member0.Clone();

								// A change is recorded only if SetMediaState reports a difference
								// and Update accepts the clone.
								if (newMember0.SetMediaState(state.Item1, state.Item2, state.Item3) && member0.Update(newMember0, out var newMember, true, true))
								{
									meetingRoomMemberChanges.Add((member0.Id, ATCMeetingDataChange.MemberChanged));
									meetingRoomMemberStorages.Add(new ATCMeetingRoomMemberStorageDto(newMember.Id, Room.Id, ATCMeetingStorageDataOperation.Update) { RoomMember = newMember, Filter = ATCMeetingStorageDataFilter.RoomMember });
								}

								// Change presenter in room data
								if (member0.GetScreenSharingPresenter(state.Item2, state.Item3) is var presenter && presenter is not null)
								{
									// The presenter change is written to storage at once,
									// separately from the batched member writes below.
									var roomOld = Room.Clone();
									roomOld.ScreenSharingPresenter = presenter;

									if (Room.Update(roomOld, out var roomNew))
									{
										// A new RoomChanged object is assigned, so member changes
										// collected later are merged into this one.
										meetingChanges = ATCMeetingDataChangeDto.New.Single(Id).AddRoom(Room.Id, ATCMeetingDataChange.RoomChanged);
										await Server.Storage.WriteMeetingAsync(new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
										{
											Rooms = [new ATCMeetingRoomStorageDto(Room.Id, ATCMeetingStorageDataOperation.Update) { Room = roomNew, Filter = ATCMeetingStorageDataFilter.Room }],
											Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomId | ATCMeetingStorageDataFilter.RoomData,
										}, false).ConfigureAwait(false);
									}
								}
							}
						}

						// Audio senders
						else if (state.Item1 == ATCMeetingMediaType.Audio)
						{
							// Join a late-commer?
							if (state.Item4 == ATCMeetingMediaReason.MemberAdd &&
								state.Item5 is var newMemberInfo && newMemberInfo is not null &&
								!newMemberInfo.Value.Item1.IsEmptyGuid)
							{
								// The report is dropped when the id is already a member or the
								// display name is blank; it does not fall through to the update
								// branch.
								if (!RoomMembers.ContainsKey(state.Item5!.Value.Item1) && // not already in the member list
									!string.IsNullOrWhiteSpace(state.Item5.Value.Item2?.DisplayName))
								{
									// Add missing member
									var member0 = new ATCMeetingMemberDto()
									{
										Id = state.Item5.Value.Item1,
										DisplayName = state.Item5.Value.Item2.DisplayName,
										ContactInfo = state.Item5.Value.Item2,
										Role = ATCMeetingMemberRole.None,
										Origin = ATCMeetingMemberOrigin.System,
										MediaIdAudioVideo = (ATGuid)state.Item2,
									};
									// Item2 must hold an ATGuid for the cast above to succeed;
									// otherwise the outer catch logs the exception.
									member0.SetMediaState(state.Item1, state.Item2, state.Item3);
									// The options pass the new member's audio mute state and media
									// id along with the add.
									var options0 = ATCMeetingOptionsSrv.CreateKeyObject(nameof(member0.AudioMuteState), member0.AudioMuteState, ATCMeetingOptionType.Member, member0.Id).AddKeyObject(nameof(member0.MediaIdAudioVideo), member0.MediaIdAudioVideo, ATCMeetingOptionType.Unknown);
									// The added member is not put into meetingRoomMemberChanges or
									// meetingRoomMemberStorages.
									await AddMembersAsync(null, [member0], [Room.Id], null, options0.ToOptions(), null, ExecutionMode.NoQueueNoAccessCheck).ConfigureAwait(false);
								}
							}
							// Update a member
							else
							{
								// Audio reports with any other reason, or a MemberAdd with no
								// usable member info, update an existing member found by media
								// key.
								if (memberKeys.TryGetValue(ATCMeetingServerExtensionMethods.GetMediaIdKey(state.Item1, state.Item2), out var member0))
								{
									var newMember0 = member0.Clone();

									if (newMember0.SetMediaState(state.Item1, state.Item2, state.Item3) && member0.Update(newMember0, out var newMember, true, true))
									{
										meetingRoomMemberChanges.Add((member0.Id, ATCMeetingDataChange.MemberChanged));
										meetingRoomMemberStorages.Add(new ATCMeetingRoomMemberStorageDto(newMember.Id, Room.Id, ATCMeetingStorageDataOperation.Update) { RoomMember = newMember, Filter = ATCMeetingStorageDataFilter.RoomMember });
									}
								}
							}
						}
					}

					// Store
					if (meetingRoomMemberStorages.Any())
					{
						// All member updates from this call go to storage in one write.
						var meetingStorage = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Update)
						{
							RoomMembers = meetingRoomMemberStorages,
							Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomMemberId | ATCMeetingStorageDataFilter.RoomMemberData,
						};
						await Server.Storage.WriteMeetingAsync(meetingStorage, false).ConfigureAwait(false);
					}

					// Collect changes
					if (meetingRoomMemberChanges.Count > 0)
					{
						// With no earlier room change a new notice is created; otherwise the
						// member changes are merged into the existing one.
						if (meetingChanges == null)
							meetingChanges = ATCMeetingDataChangeDto.New.Single(Id).AddRoom(Room.Id, ATCMeetingDataChange.MembersSelected, meetingRoomMemberChanges);
						else
							meetingChanges.AddRoom(Room.Id, ATCMeetingDataChange.MembersSelected, meetingRoomMemberChanges, true);
					}
				}

				// Broadcast changes
				if (meetingChanges != null)
					Server.RaiseMeetingChanged(meetingChanges);
				}
				catch (Exception ex)
				{
					// Covers the whole task, including failures from storage writes and
					// AddMembersAsync.
					Log.ERROR(() => new { ex }, ATLogLevel.Error);
				}
			});
		}

	}
}

/*
 * Creates a new meeting on the server. The caller is checked first. Origin, access, media
 * availability, audio access, language and default settings are then filled in, and every
 * appointment is re-issued under a fresh id. The container and its members are written to storage
 * in one create operation. If storage reports the meeting or the organizer as failed, the call
 * returns a single Failed result. Otherwise each stored member is reported as Success or Failed, a
 * change is raised and the meeting is scheduled. Exceptions are logged and turned into a result
 * instead of propagating.
 */
#pragma warning disable CA1031 // do not catch general exception types
namespace CALBEREL.Atlas.ConferenceLib.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using CALBEREL.Atlas.ConferenceLib.Client;
    using CALBEREL.Atlas.ConferenceLib.Connection;
    using CALBEREL.Atlas.ConferenceLib.Server;
    using CALBEREL.Atlas.ConferenceLib.Services;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Security;

    public partial class ATCMeetingContainerImpl
    {
        public async Task<ATCMeetingDataResultDto> CreateMeetingAsync(
            ATCMeetingClientImpl client,
            ATCMeetingContainerDto container,
            ATCMeetingMemberDto organizer,
            IDictionary<ATGuid, ATCMeetingMemberDto> membersDictionary,
            ATGuid? calledFromMemberId,
            ATCMeetingOptionsDto[] options,
            Func<long> getChangeCounter)
        {
            try
            {
                ThrowValid(true, false);

                await ReadFromStorageAsync(true, ATCMeetingStorageDataFilter.Off, false, true).ConfigureAwait(false);

                // The resolved member id decides two things below: the member origin (null means
                // User, otherwise Organizer) and the user id passed to the settings template
                // lookup.
                calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);

                AccessCheck(client, calledFromMemberId, null, true, true, organizer);

                // The media found here drives both the audio setup and the media stored in the
                // default and merged settings.
                container.ValidateInitialMedia(out ATCMeetingMediaType? initialMeetingMedia, true);

                // Clients of this owner type always get origin User, overriding the incoming
                // value. Other clients must supply a known origin, or the check below throws.
                if (client.OwnerType == ATCMeetingClientImpl.ClientOwnerType.XPhoneUser)
                {
                    container.Origin = ATCMeetingOrigin.User;
                }

                if (container.Origin == null || container.Origin == ATCMeetingOrigin.Unknown)
                {
                    throw new ApplicationException("Failed to initialize Origin.");
                }

                container.Access = Server.Services.GetAccess(container.Id);
                if (container.Access == null)
                {
                    throw new ApplicationException("Failed to initialize Access.");
                }

                ValueTuple<TimeSpan, TimeSpan>? duration = Server.Services.GetMediaAvailability();
                if (duration == null)
                {
                    throw new ApplicationException("Failed to initialize media availability.");
                }

                // Audio access is set up only when the initial media includes Audio. Null media
                // compares unequal to true and skips the setup. A false result aborts creation.
                if (initialMeetingMedia?.HasFlag(ATCMeetingMediaType.Audio) == true && await InitAudioAccessAsync(container, (ATUri)organizer.UserId).ConfigureAwait(false) == false)
                {
                    throw new ApplicationException("Failed to initialize AudioAccess.");
                }

                int? meetingLanguage = Server.Services.GetMeetingLanguage(organizer.UserId, container.Settings?.Language?.LCID);
                if (meetingLanguage == null)
                {
                    throw new ApplicationException("Failed to initialize Language.");
                }

                ATUri calledFromUserId = null;
                // The user id stays null when no member id was resolved or when the id is not a
                // key of the dictionary.
                if (calledFromMemberId != null && membersDictionary.TryGetValue((ATGuid)calledFromMemberId, out var calledFromMember))
                {
                    calledFromUserId = calledFromMember.UserId;
                }

                // When the template service returns null, the unmoderated default template is
                // used. The default settings start with Empty as the second media value and an
                // empty id array.
                container.DefaultSettings = new ATCMeetingSettings(
                    await Server.MeetingSettingsTemplateService.GetDefaultSettingsTemplateAsync((ATCMeetingOrigin)container.Origin, calledFromUserId).ConfigureAwait(false) ?? ATCMeetingSettingsTemplate.DefaultUnmoderatedMeeting,
                    Id,
                    initialMeetingMedia,
                    ATCMeetingMediaType.Empty,
                    new CultureInfo((int)meetingLanguage),
                    Array.Empty<ATGuid>(),
                    duration.Value.Item1,
                    duration.Value.Item2);

                // Settings supplied by the caller keep their own values but take the validated
                // media and the resolved language, then are merged onto the defaults. Without
                // supplied settings, the defaults are used as they are.
                container.Settings = container.Settings == null
                    ? container.DefaultSettings
                    : container.Settings.Update(
                        initialMeetingMedia,
                        null,
                        new CultureInfo((int)meetingLanguage)).MergeTo(Id, container.DefaultSettings);

                if (container.Appointments != null)
                {
                    List<ATCMeetingAppointment> initializedAppointments = new List<ATCMeetingAppointment>();
                    foreach (var appointment in container.Appointments)
                    {
                        // Each incoming state must be reachable from Unknown, or the whole
                        // creation fails. Single appointments are forced to Activated whatever the
                        // checked state is. Any id the caller sent is replaced by a new one.
                        if (!ATCMeetingAppointmentState.Unknown.TryTransitionTo(appointment.State, out ATCMeetingAppointmentState initialState))
                        {
                            throw new InvalidOperationException($"Invalid appointment state: '{appointment.State}'. Expected Initial State to be Initialized, Activated or Cancelled");
                        }

                        ATGuid appointmentId = ATGuid.NewGuid();
                        var appointmentBuild = appointment
                            .AsFullUpdateRequest()
                            .SetId(appointmentId)
                            .SetSettings(appointment.MergeSettings(container, appointmentId))
                            .SetState(appointment.Type == ATCMeetingAppointmentType.Single ? ATCMeetingAppointmentState.Activated : initialState)
                            .Build()
                            .ToATCAppointment();

                        initializedAppointments.Add(appointmentBuild);
                    }

                    container.Appointments = new ATCMeetingAppointmentCollection(initializedAppointments);
                }

                container.ThrowValidDefaultSettings();
                container.ThrowValidSettings();

                // update container after all settings and properties are set
                Container.Update(container, out _);
                OptionsContainerCreate = options;

                ATCMeetingMemberOrigin origin = calledFromMemberId == null ? ATCMeetingMemberOrigin.User : ATCMeetingMemberOrigin.Organizer;
                var members = new List<ATCMeetingMemberStorageDto>();
                var memberList = new List<ValueTuple<ATCMeetingMemberDto, ATCMeetingDataResult>>();
                var userIdSet = new HashSet<ATUri>();
                var createMeetingError = new List<ATGuid>();

                // Deduplication is by user id, and the first member wins. For example, if two
                // members share the user id A, the second one's id goes into the error list and it
                // is never stored. Members with an empty or invalid user id skip the check.
                foreach (var member in membersDictionary.Values)
                {
                    if (ATUri.IsUriValidAndNotEmpty(member.UserId))
                    {
                        if (userIdSet.Contains(member.UserId))
                        {
                            Log.ERROR($"Duplicate member found. UserId: '{member?.UserId}'. Did not add member.");
                            createMeetingError.Add(member.Id);
                            continue;
                        }

                        userIdSet.Add(member.UserId);
                    }

                    // A member whose access cannot be created is recorded as an error and left out
                    // of the storage write.
                    member.Access = Server.Services.AddMemberAccess(Id);
                    if (member.Access.GetOptionalValueOrDefault() == null)
                    {
                        Log.ERROR($"Failed to generate member access for UserId '{member?.UserId}'. Did not add member.");
                        createMeetingError.Add(member.Id);
                        continue;
                    }

                    member.ValidateOrigin(origin, false);
                    member.ValidateCaps(true, false, Container.Settings);

                    members.Add(new ATCMeetingMemberStorageDto(member.Id, ATCMeetingStorageDataOperation.Create)
                    {
                        Member = member,
                        Filter = ATCMeetingStorageDataFilter.Member,
                    });
                }

                // The container and the accepted members go to storage in one create request. The
                // filter covers both the ids and the data of each.
                ATCMeetingStorageDto storageDto = new ATCMeetingStorageDto(Id, ATCMeetingStorageDataOperation.Create)
                {
                    Container = Container,
                    Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.ContainerData | ATCMeetingStorageDataFilter.MemberId | ATCMeetingStorageDataFilter.MemberData,
                    Members = members,
                };

                List<ATGuid> writeErrors = await Server.Storage.WriteMeetingAsync(storageDto, true).ConfigureAwait(false);

                // The ids that storage could not write join the ids rejected earlier. The checks
                // below look up the meeting, the organizer and the members in this list.
                createMeetingError.AddRange(writeErrors);

                // A failure of the meeting itself or of the organizer makes the whole call fail,
                // and no member results are returned.
                if (createMeetingError.Contains(Id) || createMeetingError.Contains(organizer.Id))
                {
                    return ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.Failed);
                }

                // Only members that reached storage are reported. Members rejected earlier as
                // duplicates or for lacking access do not appear in the result. Failed entries
                // carry just their id.
                foreach (var member in members)
                {
                    if (createMeetingError.Contains(member.Id))
                    {
                        memberList.Add((ATCMeetingMemberDto.FromId(member.Id), ATCMeetingDataResult.Failed));
                    }
                    else
                    {
                        AddOrUpdateMember(member);
                        memberList.Add((member.Member, ATCMeetingDataResult.Success));
                    }
                }

                // The meeting is marked not new only after a write in which neither the meeting
                // nor the organizer failed.
                IsNew = false;

                // The change marks all members as changed. The pending change is linked to the
                // first result item, which is the container's own entry.
                ATCMeetingDataChangeDto pendingChange = ATCMeetingDataChangeDto.New.Single(Id, ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberChanged);
                ATCMeetingDataResultDto createMeetingAsyncResult = ATCMeetingDataResultDto.New.Single(Container, ATCMeetingDataResult.Success, memberList);

                InitPendingChange(getChangeCounter, pendingChange, createMeetingAsyncResult.Items[0]);
                Server.RaiseMeetingChanged(pendingChange);

                // Queueing and the access check are skipped here, because the access check already
                // ran at the start of this call.
                await ScheduleContainerAsync(false, ATCMeetingContainerImpl.ExecutionMode.NoQueueNoAccessCheck, true).ConfigureAwait(false);

                return createMeetingAsyncResult;
            }
            catch (ATSecurityException ex)
            {
                // Security failures become an access-denied result for the meeting id. Any other
                // exception becomes a generic failed result.
                Log.ERROR(ex);
                return ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.AccessDeniedException(ex));
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                return ATCMeetingDataResultDto.New.Single(Id, ATCMeetingDataResult.FailedException(ex));
            }
        }
    }
}

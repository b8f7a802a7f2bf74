/*
 * Turns meeting data into conference-setup objects and turns client members into meeting add
 * requests. The list overload passes each meeting and appointment pair to ConvertToConference.
 * That method picks the settings, builds one setup object and converts the allowed members through
 * ConvertToConferenceMember. It keeps the result only when the self member is among them.
 * ToMeetingMemberRequestAsync works alone on a single member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ConferenceLib;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPMeetingExtensions
    {
        /// <summary>
        /// Self and members whose own URI is a valid XMPP or mailto URI are requested by that URI
        /// with a role. Any other member is first looked up for an XMPP URI and, if none is valid,
        /// added by contact info only. Throws on a null member.
        /// </summary>
        public static async Task<ATCMeetingMember.AddRequest> ToMeetingMemberRequestAsync(
            this XPCMember a_member, bool a_internalModerator = false)
        {
            if (a_member == null)
            {
                throw new ArgumentNullException(nameof(a_member));
            }

            if (!a_member.IsSelf &&
                !ATUri.IsUriValidAndNotEmpty(a_member.Uri, true, ATUri.UriKind.XMPP, ATUri.UriKind.Mailto))
            {
                // A resolved XMPP URI gives a request with a user id but no role set.
                var uri = await a_member.TryGetUriAsync(ATUri.UriKind.XMPP).ContinueWithThreadPool();
                if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.XMPP, true))
                {
                    return new ATCMeetingMember.AddRequest
                    {
                        UserId = uri,
                    };
                }

                // Fallback: only the description, converted to a string with the default
                // parameter, goes into the contact info; the other five values are null.
                return new ATCMeetingMember.AddRequest
                {
                    ContactInfo = new ATCMeetingMemberContactInfo(
                        (string)XPCMediaToStringConverter.Instance.Convert(a_member.Description,
                            XPCMediaToStringConverter.Parameter.Default),
                        null,
                        null,
                        null,
                        null,
                        null)
                };
            }
            

            // A null result, or a second item that is not true, leads to the External role below.
            var xpPhoneUserUri = ATUserCltServices.TryParseXPhoneUserConstXmpp(a_member.Uri);


            return new ATCMeetingMember.AddRequest
            {
                UserId = a_member.Uri,
                // The creator is the organizer, an internal moderator a moderator (its role carries
                // Internal's bit), a temporary XPhone user a plain internal member and anyone else
                // an external guest.
                Role = a_member.IsSelf ? ATCMeetingMemberRole.Organizer :
                    a_internalModerator ? ATCMeetingMemberRole.Moderator :
                    xpPhoneUserUri?.Item2 == true ? ATCMeetingMemberRole.Internal : ATCMeetingMemberRole.External,
            };
        }


        /// <summary>
        /// Returns null when the appointment is not part of the meeting, or when no converted
        /// member is the self member. Only conferences that include the self member come back.
        /// </summary>
        internal static ATTSetupConference ConvertToConference(ATCMeetingContainer a_meeting,
             ATCMeetingAppointment a_appointment)
        {
            if (a_meeting == null)
            {
                throw new ArgumentNullException(nameof(a_meeting));
            }

            if (a_appointment == null)
            {
                throw new ArgumentNullException(nameof(a_appointment));
            }

            if (!a_meeting.Appointments.Contains(a_appointment))
            {
                return null;
            }

            // The return value is ignored; room may be null here, and the code below treats a null
            // room as no room.
            a_meeting.TryGetRoom(a_appointment.Id, out var room);

            // Settings come from the most specific source that is set: the room, then the
            // appointment, then the meeting, then the meeting defaults. For example, an
            // appointment with no room but its own settings uses those settings.
            var settings = room?.Settings ?? a_appointment.Settings ?? a_meeting.Settings ?? a_meeting.DefaultSettings;

            ATTConferenceDialInData dialInData = null;
            // Dial-in data is built only for a non-empty array, and the same object is shared by
            // every converted member.
            if (a_meeting.AudioAccess?.DialInData?.Length > 0)
            {
                dialInData = new ATTConferenceDialInData(a_meeting.AudioAccess?.DialInData);
            }

            var attConference = new ATTSetupConference(ATTSetupConferenceSender.XPhoneClient, a_appointment.Id, room?.MediaIdAudioVideo)
            {
                ServerMsg = ATTSetupConferenceServerMsg.Setup
            };
            if (attConference.ServerMsg is ATTSetupConferenceServerMsg.Setup or ATTSetupConferenceServerMsg.Fault)
            {
                // An activated appointment has started its life (its media may start); it runs
                // while its media runs.
                attConference.Started = room != null || a_appointment.State == ATCMeetingAppointmentState.Activated;
                attConference.IsActive = a_appointment.State == ATCMeetingAppointmentState.Started;
                attConference.Culture = settings.Language;
                attConference.StartTime = a_appointment.StartTime;
                attConference.LastModifiedTime = DateTime.UtcNow;
                // An appointment without an end time gets DateTime.MinValue.
                attConference.ExpectedEndTime = a_appointment.EndTime ?? DateTime.MinValue;
                attConference.Subject = a_meeting.Subject;
                attConference.Password = a_meeting.Access?.CommonId;
                attConference.ModeratorPassword = a_meeting.Access?.ModeratorId;
                attConference.Sender = ATTSetupConferenceSender.XPhoneServer;
                attConference.SendMailFlags = ATTSetupConferenceSendMail.Neither;
                // Single appointments are flagged as initiated conferences and webinars as
                // webinars; any other type gets the Empty flag.
                attConference.Flags = a_appointment.Type == ATCMeetingAppointmentType.Single
                    ? ATTSetupConferenceFlags.ConfInitiated_1
                    :
                    a_appointment.Type == ATCMeetingAppointmentType.Webinar
                        ? ATTSetupConferenceFlags.Webinar_2
                        : ATTSetupConferenceFlags.Empty;
            }

            // With a non-empty override list, only organizers and the listed member ids are
            // converted. A null or empty list lets every member through.
            var overrideMembers = a_appointment.OverrideMembers;
            var selfMemberFound = false;
            foreach (var member in a_meeting.Members)
            {
                if (!member.Role.IsOrganizer() && overrideMembers is {Length: > 0} &&
                    !overrideMembers.Contains(member.MemberId))
                {
                    continue;
                }

                var attMember = ConvertToConferenceMember(member, a_appointment, dialInData);
                if (attMember == null)
                {
                    continue;
                }

                if (member.IsSelf)
                {
                    selfMemberFound = true;
                }

                attConference.Members.Add(attMember);
            }

            if (!selfMemberFound)
            {
                return null;
            }

            attConference.AddOrUpdateAppointment(a_appointment);
            return attConference;
        }

        #region Conversion Atlas to Telephiny

        /// <summary>
        /// Builds one setup member. The role picks the user type, and the contact info supplies the
        /// names, e-mail addresses, directory reference and call numbers. The meeting-wide dial-in
        /// data and the member's own PIN complete it. Throws on a null member or appointment.
        /// </summary>
        internal static ATTSetupConferenceMember ConvertToConferenceMember(ATCMeetingMember a_member,
            ATCMeetingAppointment a_appointment, ATTConferenceDialInData a_dialInData)
        {
            if (a_member == null)
            {
                throw new ArgumentNullException(nameof(a_member));
            }

            if (a_appointment == null)
            {
                throw new ArgumentNullException(nameof(a_appointment));
            }

            var attMember = new ATTSetupConferenceMember(a_member.MemberId);

            // Internal and External members both map to the plain XPhone user, so the two cannot
            // be told apart in the setup member.
            switch (a_member.Role)
            {
                case ATCMeetingMemberRole.Moderator:
                    attMember.User = ATTSetupConferenceUser.XPhoneModerator;
                    break;
                case ATCMeetingMemberRole.Internal:
                case ATCMeetingMemberRole.External:
                    attMember.User = ATTSetupConferenceUser.XPhone;
                    break;
                case ATCMeetingMemberRole.Admin:
                    attMember.User = ATTSetupConferenceUser.Secretary;
                    break;
                case ATCMeetingMemberRole.Organizer:
                    attMember.User = ATTSetupConferenceUser.XPhoneOwner;
                    break;
                // A member without a role yet keeps the default user.
                case ATCMeetingMemberRole.None:
                case ATCMeetingMemberRole.Invited:
                case ATCMeetingMemberRole.PreInvited:
                case ATCMeetingMemberRole.Requested:
                    break;
            }


            // Missing contact info is replaced by the Empty instance, so the fields below are read
            // from it.
            var memberInfo = a_member.ContactInfo ?? ATCMeetingMemberContactInfo.Empty;

            attMember.UserId = a_member.UserId;
            // Set only when the user id is a valid, non-empty XMPP URI; otherwise null.
            attMember.XpXmppAddress = ATUri.IsUriValidAndNotEmpty(a_member.UserId, ATUri.UriKind.XMPP, true)
                ? a_member.UserId.Value
                : null;
            attMember.SetEmailAddresses(memberInfo?.EMailAddresses);
            attMember.SendMailResult = ATTSetupConferenceSendMailResult.NothingToDo;
            attMember.DisplayName = memberInfo?.DisplayName;
            attMember.DnReference = memberInfo?.ContactDN?.Value;

            attMember.DialInData = a_dialInData;
            // Each telephone number is wrapped by ATTCallNumber.Construct; when there is no number
            // list, null is passed on.
            attMember.SetPossibleFromNumbers(memberInfo?.TelephoneNumbers?.Select(x => ATTCallNumber.Construct(x.Number)));

            // Null when the member has no access data.
            attMember.DialInId = a_member.Access?.MemberPin;

            return attMember;
        }
        
        /// <summary>
        /// Converts each pair and drops the pairs that yield null. A null sequence returns null. An
        /// exception during any conversion is logged, and the conferences built before it are
        /// returned, so the later pairs are not converted.
        /// </summary>
        public static List<ATTSetupConference> ConvertToConference(this IEnumerable<(ATCMeetingContainer, ATCMeetingAppointment)> a_meetings)
        {
            if (a_meetings == null)
            {
                return null;
            }

            var attConferences = new List<ATTSetupConference>();
            try
            {
                foreach (var item in a_meetings)
                {
                    var attConference = ConvertToConference(item.Item1, item.Item2);
                    if(attConference != null)
                    {
                        attConferences.Add(attConference);
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Meeting.ERROR(ex);
            }

            return attConferences;
        }

        #endregion
    }
}

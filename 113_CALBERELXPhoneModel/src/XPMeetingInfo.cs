/*
 * Builds one read-only snapshot of a meeting's details (id, PINs, dial-in numbers, web meeting
 * link, start and end times, moderator flag) from one of several sources: a live conference room,
 * a conference setup record, a journal entry, or a meeting room or container. Each static Create
 * overload fills a new instance through the private constructor and records its source in Origin.
 * The overloads with dial-in data reformat every number through the telephony component when it is
 * present, then call CreateDialInNumber to pick one number for the current UI language.
 * EvaluateWebMeetingUrl turns configuration switches and a meeting id into a link, and Equals
 * compares the resulting values field by field.
 */
using System;
using System.Linq;
using System.Text;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Resource;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// This class accumulates all meeting-related information provided by the ATT and ATC structures.
    /// </summary>
    public class XPMeetingInfo : IEquatable<XPMeetingInfo>
    {
        /// <summary>
        /// Records which Create overload built the instance; Equals compares it, so the same
        /// meeting built from different sources is not equal.
        /// </summary>
        internal enum DataOrigin
        {
            Room,
            Setup,
            Journal
        }

        internal DataOrigin Origin { get; private set; }
        /// <summary>
        /// Set by the room overload (and may be null there) and by the setup overload; the journal
        /// overload leaves it unset and the meeting container overload sets it to null.
        /// </summary>
        internal ATTSetupConference Setup { get; private set; }
        /// <summary>
        /// Taken from Setup via TryGetAppointment for room and setup sources, and passed in
        /// directly for the meeting container overload.
        /// </summary>
        public ATCMeetingAppointment Appointment { get; private set; }
        
        public ATGuid MeetingGuid { get; private set; }
        /// <summary>
        /// Depending on the source this holds the room's member PIN, the setup password or the
        /// access CommonId; the journal overload leaves it null.
        /// </summary>
        public string MeetingId { get; private set; }

        public string ModeratorPIN { get; private set; }
        public string MemberPIN { get; private set; }
        public string DialInId { get; private set; }

        /// <summary>
        /// Null until CreateDialInNumber runs, and an empty string when it ran but found no entry.
        /// </summary>
        public string DialInNumber { get; private set; }
        public ATTConferenceDialInData DialInNumbers { get; private set; }

        public bool IsModerator { get; private set; }
        public bool IsDialInEnabled { get; private set; }
        public bool IsWebMeetingEnabled { get; private set; }

        public string WebMeetingUrl { get; private set; }

        /// <summary>
        /// Nullable because the meeting container overload has no start time without an
        /// appointment.
        /// </summary>
        public DateTime? StartTime { get; private set; }
        public DateTime? EndTime { get; private set; }

        /// <summary>
        /// Private so that instances come only from the Create overloads, which keep the fields
        /// consistent with Origin.
        /// </summary>
        private XPMeetingInfo()
        { }

        public static XPMeetingInfo Create(XPhoneClient a_root, ATTConferenceRoom a_room, ATTSetupConference a_setup = null)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            if (a_room == null) throw new ArgumentNullException(nameof(a_room));

            var ret = new XPMeetingInfo();
            ret.MeetingId = a_room.MemberPin;
            ret.MeetingGuid = a_room.DBGuid;

            var cm = a_room.Self;
            ret.IsModerator = cm != null && cm.IsModerator;

            // Dial-in data, DialInId and the moderator PIN are filled only for idle or active
            // rooms; in any other state they stay null and IsDialInEnabled stays false.
            if (a_room.State == enumConferenceRoomStates.CFRS_IDLE ||
                a_room.State == enumConferenceRoomStates.CFRS_ACTIVE)
            {
                ret.IsDialInEnabled = true;

                if (ret.IsModerator)
                {
                    ret.ModeratorPIN = a_room.ModeratorPin;
                }

                if (cm != null)
                {
                    ret.DialInId = cm.DialInId;
                }

                var tel = a_root.GetComponent<XPComponentTelephony>();
                // Only addresses whose third item is true become entries; Item2 serves as the
                // language and as the key for the number lookup, and Item1 is used for both the
                // internal and the external number.
                ret.DialInNumbers = new ATTConferenceDialInData(
                    a_room.Addresses.Where(x => x.Item3).Select(x =>
                    {
                        var cn = a_room.GetAddressNumber(x.Item2);
                        return new ATTConferenceDialInDataEntry(
                            x.Item2, 
                            x.Item1,
                            x.Item1,
                            tel != null ? tel.FormatDisplayNumber(cn, XPCallNumberDisplayFormat.ContactCard) :
                                cn.DisplayNumber);
                    }));

                // Must run after DialInNumbers is assigned, because it reads that collection.
                ret.CreateDialInNumber();
            }

            ret.WebMeetingUrl = EvaluateWebMeetingUrl(a_root, a_room.MemberPin, a_room);
            ret.IsWebMeetingEnabled = !string.IsNullOrEmpty(ret.WebMeetingUrl);

            // The member PIN is exposed only when at least one way to join exists.
            if (ret.IsDialInEnabled || ret.IsWebMeetingEnabled)
            {
                ret.MemberPIN = a_room.MemberPin;
            }

            ret.StartTime = a_room.TimeStarted;

            // Setup times replace the room's only for a non-ad-hoc room whose setup has the same
            // guid and is active.
            if ((a_room.StateFlags & enumConferenceRoomStateFlags.CFRA_ADHOC) == 0 && a_setup != null &&
                a_setup.DBGuid == ret.MeetingGuid &&
                a_setup.IsActive)
            {
                // A recurring (non-momentary) setup always supplies the times; a momentary one
                // does so only if its start is within 15 minutes of the room's, e.g. room started
                // 10:07 and setup 10:00 gives 7 minutes, so the setup times are used.
                if (!a_setup.IsMomentary || Math.Abs((a_setup.StartTime - ret.StartTime.Value).TotalMinutes) <= 15.0)
                {
                    ret.StartTime = a_setup.StartTime;
                    ret.EndTime = a_setup.ExpectedEndTime;
                }
                else if (a_setup.JournalData != null)
                {
                    // Takes the last journal slot starting within 15 minutes of the room start; if
                    // none matches, LastOrDefault returns the default element, whose Key is
                    // default(DateTime), and the check below treats that as no match.
                    var data = a_setup.JournalData.LastOrDefault(e =>
                        Math.Abs((e.Key - ret.StartTime.Value).TotalMinutes) <= 15.0);
                    if (data.Key != default(DateTime))
                    {
                        ret.StartTime = data.Key;
                        ret.EndTime = data.Value;
                    }
                }
            }

            ret.Origin = DataOrigin.Room;
            ret.Setup = a_setup;
            ret.Appointment = ret.Setup.TryGetAppointment();

            return ret;
        }

        public static XPMeetingInfo Create(XPhoneClient a_root, ATTSetupConference a_setup)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            if (a_setup == null) throw new ArgumentNullException(nameof(a_setup));

            var ret = new XPMeetingInfo()
            { };

            // Finds the local user first by user guid, then by a case-insensitive match of the own
            // XMPP address.
            var self =
                a_setup.Members.FirstOrDefault(m => m.UserId == a_root.Main.SelfGuid) ??
                a_setup.Members.FirstOrDefault(m =>
                    string.Equals(a_root.Main.SelfXmpp.Value, m.XpXmppAddress, StringComparison.InvariantCultureIgnoreCase));

            var owner = a_setup.GetOwner();

            // Both the owner and a moderator count as moderator.
            ret.IsModerator = self != null && (self.User == ATTSetupConferenceUser.XPhoneModerator ||
                self.User == ATTSetupConferenceUser.XPhoneOwner);

            XPLog.Conversation.TRACE(() => $"Create from ATTSetupConference: flags={a_setup.Flags}, self={self}, owner={owner}, ret.IsModerator={ret.IsModerator}");

            // Skipped only when the setup is both momentary and deleted; a momentary setup that is
            // not deleted still gets DialInId and PINs but keeps IsDialInEnabled false.
            if (!a_setup.IsMomentary || !a_setup.IsDeleted)
            {
                ret.IsDialInEnabled = !a_setup.IsMomentary;

                if (ret.IsModerator)
                {
                    ret.ModeratorPIN = a_setup.ModeratorPassword;
                }

                ATTConferenceDialInData dialInData = null;

                // The user's own dial-in data is preferred; the owner's is the fallback when the
                // user is not a member.
                if (self != null)
                {
                    ret.DialInId = self.DialInId;
                    dialInData = self.DefaultDialInData;
                }
                else if (owner != null)
                {
                    dialInData = owner.DefaultDialInData;
                }

                if (dialInData != null)
                {
                    var tel = a_root.GetComponent<XPComponentTelephony>();
                    ret.DialInNumbers = new ATTConferenceDialInData(
                        dialInData.Entries.Select(x =>
                        {
                            // The number is parsed again from its pretty string so it can be
                            // formatted for display the same way as in the other overloads.
                            var cn = new ATTCallNumber(x.DialInNumberPretty);
                            return new ATTConferenceDialInDataEntry(
                                x.Language, x.DialInNumberInt, x.DialInNumberExt,
                                tel != null ? tel.FormatDisplayNumber(cn, XPCallNumberDisplayFormat.ContactCard) :
                                    cn.DisplayNumber);
                        }));

                    ret.CreateDialInNumber();
                }

                XPLog.Conversation.TRACE(() => $"Create from ATTSetupConference: dialInData={dialInData}, ret.DialInNumber={ret.DialInNumber}");
            }

            // A deleted setup gets no web link and no member PIN.
            if (!a_setup.IsDeleted)
            {
                ret.WebMeetingUrl = EvaluateWebMeetingUrl(a_root, a_setup.Password, null);
                ret.IsWebMeetingEnabled = !string.IsNullOrEmpty(ret.WebMeetingUrl);

                if (ret.IsDialInEnabled || ret.IsWebMeetingEnabled)
                {
                    ret.MemberPIN = a_setup.Password;
                }
            }

            // These are set whether or not the setup is deleted.
            ret.MeetingGuid = a_setup.DBGuid;
            ret.MeetingId = a_setup.Password;
            ret.StartTime = a_setup.StartTime;
            ret.EndTime = a_setup.ExpectedEndTime;

            ret.Origin = DataOrigin.Setup;
            ret.Setup = a_setup;
            ret.Appointment = ret.Setup.TryGetAppointment();

            XPLog.Conversation.TRACE(() => $"Create from ATTSetupConference: {ret}");

            return ret;
        }

        /// <summary>
        /// Returns null unless the journal entry has a conference guid and its communication type
        /// is a conference.
        /// </summary>
        public static XPMeetingInfo Create(XPhoneClient a_root, XPJournalEntry a_journalEntry)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            if (a_journalEntry == null) throw new ArgumentNullException(nameof(a_journalEntry));

            if (!a_journalEntry.BaseEntry.ConferenceDbGuid.HasValue)
            {
                return null;
            }

            if (a_journalEntry.BaseEntry.ComState.GetComType() != ATComType.Conference)
            {
                return null;
            }

            var ret = new XPMeetingInfo()
                {
                    MeetingGuid = new ATGuid(a_journalEntry.BaseEntry.ConferenceDbGuid.Value),
                    StartTime = a_journalEntry.BaseEntry.TimeStarted
                };

            // Duration wins over SecondsConnected; e.g. start 09:00, Duration 0 and
            // SecondsConnected 1800 gives an end of 09:30, and when both are zero EndTime stays
            // null.
            if (a_journalEntry.BaseEntry.Duration > 0)
            {
                ret.EndTime = a_journalEntry.BaseEntry.TimeStarted.AddSeconds(a_journalEntry.BaseEntry.Duration);
            }
            else if (a_journalEntry.BaseEntry.SecondsConnected > 0)
            {
                ret.EndTime = a_journalEntry.BaseEntry.TimeStarted.AddSeconds(a_journalEntry.BaseEntry.SecondsConnected);
            }

            // Journal-based info carries only guid, times and origin; PINs, dial-in and web fields
            // keep their defaults.
            ret.Origin = DataOrigin.Journal;

            return ret;
        }

        #region ATC
        public static XPMeetingInfo Create(XPhoneClient a_root, ATCMeetingRoom a_room)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            if (a_room == null) throw new ArgumentNullException(nameof(a_room));

            // Passes on the room's container, appointment and closed state.
            return Create(a_root, a_room.Container, a_room.Appointment, a_room.IsClosed);
        }

        public static XPMeetingInfo Create(XPhoneClient a_root, ATCMeetingContainer a_meeting, 
            ATCMeetingAppointment a_appointment = null, bool a_closed = false)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            if (a_meeting == null) throw new ArgumentNullException(nameof(a_meeting));

            var ret = new XPMeetingInfo();
            // When Access is null, MeetingId, both PINs and the web link id are null.
            ret.MeetingId = a_meeting.Access?.CommonId;
            ret.MeetingGuid = a_meeting.MeetingId;

            var cm = a_meeting.Self;
            // Role is tested as a bit flag, so a member with the Moderator bit among other roles
            // still counts as moderator.
            ret.IsModerator = cm != null && (cm.Role & ATCMeetingMemberRole.Moderator) != 0;

            // A closed meeting gets no dial-in data or moderator PIN.
            if (!a_closed)
            {
                ret.IsDialInEnabled = true;

                if (ret.IsModerator)
                {
                    ret.ModeratorPIN = a_meeting.Access?.ModeratorId;
                }

                if (cm != null)
                {
                    ret.DialInId = cm.Access?.MemberPin;
                }

                // Without AudioAccess, IsDialInEnabled is still true but DialInNumbers and
                // DialInNumber stay null.
                if (a_meeting.AudioAccess != null)
                {
                    var tel = a_root.GetComponent<XPComponentTelephony>();
                    ret.DialInNumbers = new ATTConferenceDialInData(
                        a_meeting.AudioAccess.DialInData.Select(x =>
                        {
                            var cn = new ATTCallNumber(x.DialInNumberPretty);
                            return new ATTConferenceDialInDataEntry(
                                x.Language, x.DialInNumberInt, x.DialInNumberExt,
                                tel != null ? tel.FormatDisplayNumber(cn, XPCallNumberDisplayFormat.ContactCard) :
                                    cn.DisplayNumber);
                        }));

                    ret.CreateDialInNumber();
                }
            }

            ret.WebMeetingUrl = EvaluateWebMeetingUrl(a_root, a_meeting.Access?.CommonId, null);
            ret.IsWebMeetingEnabled = !string.IsNullOrEmpty(ret.WebMeetingUrl);

            if (ret.IsDialInEnabled || ret.IsWebMeetingEnabled)
            {
                ret.MemberPIN = a_meeting.Access?.CommonId;
            }

            ret.StartTime = a_appointment?.StartTime;

            if (a_appointment != null && a_appointment.EndTime != null)
            {
                ret.EndTime = a_appointment.EndTime;
            }

            // Container-based info is also marked Room, so Origin alone does not separate it from
            // room-based info.
            ret.Origin = DataOrigin.Room;
            ret.Setup = null;
            ret.Appointment = a_appointment;

            return ret;
        }
        #endregion

        #region Private
        /// <summary>
        /// Picks the first entry whose two-letter language matches the current resource culture,
        /// otherwise the first entry; e.g. entries for German and English with an English UI pick
        /// the English number, and no entries at all give an empty string.
        /// </summary>
        private void CreateDialInNumber()
        {
            DialInNumber = string.Empty;

            if (DialInNumbers == null)
            {
                return;
            }

            var d = DialInNumbers.Entries.FirstOrDefault(e =>
                e.Language.TwoLetterISOLanguageName.Equals(ATResourceServices.CurrentResourceCultureInfo.TwoLetterISOLanguageName)) ??
                DialInNumbers.Entries.FirstOrDefault();

            DialInNumber = d?.DialInNumberPretty ?? string.Empty;
        }

        /// <summary>
        /// Returns null unless the room check passes, the configuration component exists, server
        /// and collaboration template both enable web meetings, the workplace has the Chat feature,
        /// and both the meeting id and the server URL are non-empty.
        /// </summary>
        private static string EvaluateWebMeetingUrl(XPhoneClient a_root, string a_meetingId, ATTConferenceRoom a_room)
        {
            if (a_room.IsConferenceCTI())
            {
                return null;
            }

            var cfg = a_root.GetComponent<XPComponentConfiguration>();

            if (cfg == null)
            {
                return null;
            }

            var cs = cfg.CommonServer;
            var tplt = cfg.CollaborationTemplate;
            var wp = cfg.Workplace;

            if (cs != null && cs.EnableWebMeeting &&
                tplt.EnableWebMeeting &&
                wp.HasFeature(ATFeature.Chat) &&
                !string.IsNullOrEmpty(a_meetingId) &&
                !string.IsNullOrEmpty(cs.UrlWebMeeting))
            {
                var s = cs.UrlWebMeeting;
                // The trailing slash makes the relative part append to the base path; without it,
                // relative resolution would replace the last path segment of the base.
                if (!s.EndsWith("/"))
                {
                    s += "/";
                }
                // If the combined URI cannot be formed, the method falls through and returns null.
                if (Uri.TryCreate(new Uri(s), "meeting/" + a_meetingId, out var u))
                {
                    return u.ToString();
                }
            }

            return null;
        }
        #endregion

        #region IEquatable
        /// <summary>
        /// MeetingGuid, DialInNumber and Setup are not compared; DialInNumbers and Appointment are
        /// compared through their own Equals.
        /// </summary>
        public bool Equals(XPMeetingInfo a_other)
        {
            if (a_other == null)
            {
                return false;
            }

            if (a_other == this)
            {
                return true;
            }

            return Origin == a_other.Origin &&
                IsModerator == a_other.IsModerator &&
                IsDialInEnabled == a_other.IsDialInEnabled &&
                IsWebMeetingEnabled == a_other.IsWebMeetingEnabled &&
                Equals(MeetingId, a_other.MeetingId) &&
                Equals(ModeratorPIN, a_other.ModeratorPIN) &&
                Equals(MemberPIN, a_other.MemberPIN) &&
                Equals(DialInId, a_other.DialInId) &&
                Equals(WebMeetingUrl, a_other.WebMeetingUrl) &&
                StartTime == a_other.StartTime &&
                EndTime == a_other.EndTime &&
                Equals(DialInNumbers, a_other.DialInNumbers) &&
                ATCMeetingAppointment.Equals(Appointment, a_other.Appointment);
        }
        #endregion

        /// <summary>
        /// Shows id, guid, the moderator, dial-in and web meeting flags labelled M, X and W, and
        /// the origin; PINs and URLs are not included.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("XPMeetingInfo({0},{1},{2},{3})",
                MeetingId, MeetingGuid,
                ATCSServices.TraceFlags(
                    new Tuple<char, bool>('M', IsModerator),
                    new Tuple<char, bool>('X', IsDialInEnabled),
                    new Tuple<char, bool>('W', IsWebMeetingEnabled)),
                Origin);

            return sb.ToString();
        }
    }
}

/*
 * Creates a conference on the server and passes a meeting request with an HTML invitation body to
 * the Office 365 calendar sync through the messenger. CreateXphoneMeetingAsync first asks over a
 * callback message whether the sync process runs. It then builds a setup conference with the
 * current user as owner, starting on the full hour three hours ahead, and stores it through the
 * conference contract. The returned conference picks the web or audio body via
 * IsWebMeetingEnabled, and both body builders list the dial-in numbers of its first member. The
 * web variant also links a URL that GetWebMeetingUrl builds from the server's base URL and the
 * conference password.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class Office365MeetingHelper
    {
        /// <summary>
        /// Shared client log, written only when the meeting creation fails.
        /// </summary>
        private static readonly IATLog s_log = ATLogFactory.GetOrCreateClientLog(@"XPhoneClient");

        /// <summary>
        /// Only the case where the sync is not running ends with a notification. Being offline, a
        /// null contract or a null result ends silently. Exceptions from any step, the body
        /// builders included, are logged and their message is shown as a notification.
        /// </summary>
        public static async Task CreateXphoneMeetingAsync()
        {
            try
            {
                // 1. Abfrage ob der Office365 ClientSync läuft und ob er aktiviert ist.
                var isOffice365ClientCalendarSyncProcessRunning = false;
                // MvvmLight's Send calls recipients synchronously, so the callback has set the
                // flag before the check below. If no recipient answers, the flag stays false and
                // the method stops.
                Messenger.Default.Send(ViewControllerMessages.BoolCallbackMessage.IsOffice365ClientCalendarSyncProcessRunning(
                    a_bool => isOffice365ClientCalendarSyncProcessRunning = a_bool));

                if (!isOffice365ClientCalendarSyncProcessRunning)
                {
                    Messenger.Default.Send(Resource.Principal_Office365ClientCalendarSyncProcessNotStarted, MessengerToken.NotificationMessage);
                    return;
                }

                // Startzeit festlegen => auf das Stunden genau
                var dtStartDate = DateTime.Now.AddHours(3);
                // Drops minutes and seconds. For example, 10:47 plus three hours is 13:47, which
                // is formatted as the date plus "13:00:00" and parsed back as 13:00. Formatting
                // and parsing both use the current culture. If parsing fails, timeAvailable stays
                // DateTime.MinValue.
                DateTime.TryParse($"{dtStartDate.Date.ToShortDateString()} {dtStartDate.Hour}:00:00", out var timeAvailable);

                // 2. XPhone Conferenz anlegen
                var ucUri = new ATUri(MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername);

                // 2.1 Create conferenz member
                var member = new ATTSetupConferenceMember(null, ucUri, ATTSetupConferenceUser.XPhoneOwner, null, null, null, null);

                // Add possible call numbers from home and mobile dependend from location and network line availabilty!
                // Important: this setting is only transfered to the XPhone PIMService Office365 ClientSync
                member.PossibleFromNumbers.Add(new ATTCallNumber(MasterViewModel.Instance.Configuration.MasterData.TelephoneNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(MasterViewModel.Instance.Configuration.MasterData.MobileTelephoneNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(MasterViewModel.Instance.Configuration.MasterData.HomeOfficeNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(MasterViewModel.Instance.Configuration.MasterData.HomePhoneNumber));

                // 2.2 Conference daten anlegen
                var conferenceData = new ATTSetupConference(null, null)
                {
                    Sender = ATTSetupConferenceSender.Other,
                    SendMailFlags = ATTSetupConferenceSendMail.Owner,
                    StartTime = timeAvailable,
                    ExpectedEndTime = timeAvailable.AddMinutes(30),
                    Culture = new CultureInfo(MasterViewModel.Instance.Configuration.MasterData.Language),
                    Subject = Resource.Office365Subject,
                    IsActive = true
                };

                // The owner is the only member added to the conference sent to the server.
                conferenceData.Members.Add(member);

                // 3. Conference anlegen, hole ConferenzeDaten
                if (MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.ConnectionState == ATConnectionState.Connected)
                {
                    // Create can return null; in that case no conference is created and nothing is
                    // reported.
                    var conferenceContract = ATContractWrapper<IConferenceContract>.Create(MasterViewModel.Instance.ClientConnector.Unity);

                    if (conferenceContract != null)
                    {
                        var result = await conferenceContract.Interface.SetConferenceAsync(conferenceData).ContinueWithThreadPool(false);

                        // Only a conference returned by the server is passed on. A null result
                        // ends the method without a message.
                        if (result != null)
                        {
                            // 4. Übergabe an die ClientSync-Schnittstelle (im PIMService)
                            var o365Data = new Office365XPhoneMeetingData();
                            // The meeting data takes its times, culture and subject from the
                            // returned conference rather than the local setup, so values the
                            // server set carry over.
                            o365Data.ConferenceGuid = result.DBGuid;
                            o365Data.StartDateTime = result.StartTime;
                            o365Data.EndDateTime = result.ExpectedEndTime;
                            o365Data.Culture = result.Culture;
                            o365Data.Subject = result.Subject;
                            o365Data.OwnerGuid = MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.UserInfo.Guid;
                            o365Data.InviterEmail = MasterViewModel.Instance.Configuration.MasterData.Email;
                            // The inviter name is first and last name joined by a single space; an
                            // empty last name leaves a trailing space.
                            o365Data.InviterName = MasterViewModel.Instance.Configuration.MasterData.FirstName + " " + MasterViewModel.Instance.Configuration.MasterData.LastName;

                            // The conference password serves as the PIN in the web meeting URL, so
                            // web mode also needs a non-empty password.
                            if (IsWebMeetingEnabled(result.Password))
                            {
                                o365Data.Body = SetBodyForWebMeeting(result); // HTML Body
                            }
                            else
                            {
                                o365Data.Body = SetBodyForAudioMeeting(result); // HTML Body
                            }

                            // This is sent only after the body is built. An exception while
                            // building the body leaves the conference created on the server, but
                            // no meeting request is sent to the sync.
                            Messenger.Default.Send(ViewControllerMessage.CreateOffice365Meeting(o365Data));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                s_log.ERROR(e);

                Messenger.Default.Send(e.Message, MessengerToken.NotificationMessage);
            }
        }

        /// <summary>
        /// Create Body for WebMeeting
        /// </summary>
        /// <param name="a_conferenceData"></param>
        /// <returns></returns>
        private static string SetBodyForWebMeeting(ATTSetupConference a_conferenceData)
        {
            // Guard checks; the caller catches these exceptions and shows their message.
            if (a_conferenceData is null)
            {
                throw new Exception("Conference Data is null");
            }

            if (a_conferenceData.Members is null || !a_conferenceData.Members.Any())
            {
                throw new Exception("No Conference Members available");
            }

            // Not null here, because this builder runs only when IsWebMeetingEnabled found a URL
            // for the same password.
            string webMeetingUrl = GetWebMeetingUrl(a_conferenceData.Password);
            var webMeetingUrlMarkup = "<a href=\"" + webMeetingUrl + "\">" + webMeetingUrl + "</a>";

            // The first member is treated as host, and its alternative dial-in data wins over the
            // regular one. If both are null, reading Entries below throws and the caller reports
            // the error.
            var hostMember = a_conferenceData.Members[0];

            var dialIn = hostMember.AlternativeDialInData ?? hostMember.DialInData;

            var body = new StringBuilder();
            body.AppendLine("<hr/><br>");
            // The resource's format placeholder receives ActivationDeltaPre; step 4 and phone step
            // 3 use the same value.
            body.AppendFormat(Resource.Office365BodyWebInvitation, a_conferenceData.ActivationDeltaPre);
            body.AppendFormat("<br>");
            body.AppendLine("<h3><u>" + Resource.Office365BodyWebParticipationBrowser + "</u></h3>");
            body.Append("&nbsp;&nbsp;&nbsp;&nbsp;1. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationBrowserStep1, webMeetingUrlMarkup);
            body.Append("<br>&nbsp;&nbsp;&nbsp;&nbsp;2. " + Resource.Office365BodyWebParticipationBrowserStep2 ?? "");
            body.Append("<br>&nbsp;&nbsp;&nbsp;&nbsp;3. " + Resource.Office365BodyWebParticipationBrowserStep3 ?? "");
            body.Append("<br>&nbsp;&nbsp;&nbsp;&nbsp;4. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationBrowserStep4, a_conferenceData.ActivationDeltaPre);
            body.Append("<br><br><br>");

            // Telefonische Teilnahme
            body.AppendLine("<h3><u><b>" + Resource.Office365BodyWebParticipationPhone + "</b></u></h3>");
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneDesc);
            body.Append("<br><br>");
            body.Append("&nbsp;&nbsp;&nbsp;&nbsp;1. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep1);
            body.Append("<ul>");
            foreach (var entry in dialIn.Entries)
            {
                var language = string.Empty;
                // Maps the entry's language code to a display name. Only "de", "fr" and "it" are
                // recognised; any other code, unknown ones included, is labelled English.
                switch (entry.GetLanguageAsString())
                {
                    case "de":
                        language = Resource.ConfigurationGeneral_LanguageGerman;
                        break;
                    case "fr":
                        language = Resource.ConfigurationGeneral_LanguageFrench;
                        break;
                    case "it":
                        language = Resource.ConfigurationGeneral_LanguageItalian;
                        break;
                    default:
                        language = Resource.ConfigurationGeneral_LanguageEnglish;
                        break;
                }

                body.Append("<li>");
                // The tel link uses DialInNumberExt, while the visible text shows
                // DialInNumberPretty.
                body.Append(language + ": " + "<a href=\"tel:" + entry.DialInNumberExt + "\">" + entry.DialInNumberPretty + "</a>");
                body.Append("</li>");
            }

            body.Append("</ul>");
            body.Append("&nbsp;&nbsp;&nbsp;&nbsp;2. ");
            // Fills the conference password into the step text as the PIN to enter by phone.
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep2, a_conferenceData.Password);
            body.Append("<br>&nbsp;&nbsp;&nbsp;&nbsp;3. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep3, a_conferenceData.ActivationDeltaPre);

            body.AppendLine("<br><br><hr/></body></html>");

            return body.ToString();
        }

        /// <summary>
        /// Create Body for AudioMeeting
        /// </summary>
        /// <param name="a_conferenceData"></param>
        /// <returns></returns>
        private static string SetBodyForAudioMeeting(ATTSetupConference a_conferenceData)
        {
            if (a_conferenceData is null)
            {
                throw new Exception("Conference Data is null");
            }

            if (a_conferenceData.Members is null || !a_conferenceData.Members.Any())
            {
                throw new Exception("No Conference Members available");
            }

            // Same host and dial-in choice as in the web body, with the same null behaviour.
            var hostMember = a_conferenceData.Members[0];

            var dialIn = hostMember.AlternativeDialInData ?? hostMember.DialInData;

            var body = new StringBuilder();
            body.AppendLine("<hr/><br>");
            // Apart from this phone-only introduction, the rest matches the telephone part of the
            // web body.
            body.AppendFormat(Resource.Office365BodyPhoneInvitation, a_conferenceData.ActivationDeltaPre);
            body.Append("<br><br>");
            body.Append("&nbsp;&nbsp;&nbsp;&nbsp;1. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep1);
            body.Append("<ul>");
            // Each dial-in entry becomes one list item with a language label and a tel link,
            // mapped as in the web body.
            foreach (var entry in dialIn.Entries)
            {
                var language = string.Empty;
                switch (entry.GetLanguageAsString())
                {
                    case "de":
                        language = Resource.ConfigurationGeneral_LanguageGerman;
                        break;
                    case "fr":
                        language = Resource.ConfigurationGeneral_LanguageFrench;
                        break;
                    case "it":
                        language = Resource.ConfigurationGeneral_LanguageItalian;
                        break;
                    default:
                        language = Resource.ConfigurationGeneral_LanguageEnglish;
                        break;
                }

                body.Append("<li>");
                body.Append(language + ": " + "<a href=\"tel:" + entry.DialInNumberExt + "\">" + entry.DialInNumberPretty + "</a>");
                body.Append("</li>");
            }

            body.Append("</ul>");
            body.Append("&nbsp;&nbsp;&nbsp;&nbsp;2. ");
            // Step 2 carries the password and step 3 carries ActivationDeltaPre, as in the web
            // body.
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep2, a_conferenceData.Password);
            body.Append("<br>&nbsp;&nbsp;&nbsp;&nbsp;3. ");
            body.AppendFormat(Resource.Office365BodyWebParticipationPhoneStep3, a_conferenceData.ActivationDeltaPre);

            body.AppendLine("<br><br><hr/></body></html>");

            return body.ToString();
        }

        /// <summary>
        /// Is Web Meeting enabled
        /// </summary>
        /// <param name="a_pin"></param>
        /// <returns></returns>
        private static bool IsWebMeetingEnabled(string a_pin)
        {
            // The URL is built first, because web mode requires it to be non-empty.
            string url = GetWebMeetingUrl(a_pin);

            // All four must hold: web meetings enabled on the common server and in the
            // collaboration template, the WebMeetings license feature, and a URL. Otherwise the
            // audio body is used.
            return MasterViewModel.Instance.Configuration.CommonServer.EnableWebMeeting &&
               MasterViewModel.Instance.Configuration.CollaborationTemplate.EnableWebMeeting &&
               MasterViewModel.Instance.Configuration.Workplace.HasFeature(CALBEREL.Atlas.License.ATFeature.WebMeetings) &&
                  !string.IsNullOrEmpty(url);
        }

        /// <summary>
        /// Get Webmeeting Url
        /// </summary>
        /// <param name="a_pin"></param>
        /// <returns></returns>
        private static string GetWebMeetingUrl(string a_pin)
        {
            // The base URL comes from the common server configuration.
            string webMeetingUrl = MasterViewModel.Instance.Configuration.CommonServer.UrlWebMeeting;

            // Returns null when either the base URL or the PIN is empty, which turns web mode off.
            if (string.IsNullOrEmpty(webMeetingUrl) || string.IsNullOrEmpty(a_pin))
            {
                return null;
            }

            if (!webMeetingUrl.EndsWith("/"))
            {
                webMeetingUrl = webMeetingUrl + "/";
            }

            // root must be absolute path e.g. "http://...?param=value", if not Uri constructor throws an exception
            if (Uri.TryCreate(new Uri(webMeetingUrl), $"meeting/{a_pin}", out Uri url))
            {
                return url.ToString();
            }
            // Reached when combining the base and relative URI fails; the caller then treats web
            // meetings as unavailable.
            return null;
        }
    }
}

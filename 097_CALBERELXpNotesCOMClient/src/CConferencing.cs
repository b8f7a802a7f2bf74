/*
 * Creates and deletes conferences on a conference server for the current user and builds the
 * invitation text for them. A single instance, created on first use, wraps the server contract.
 * Init creates the connection and checks it before Create, Get, Update and Delete, which block on
 * the server's async calls and turn failures into localized exceptions. MergeMembersInConference
 * makes a conference's members match a set of invitee email addresses. GetBodyAndLocationText
 * fills an HTML template from the client's install folder or, if that fails, builds text and HTML
 * bodies from resource strings. Conferences to remove go into a locked queue and are deleted on a
 * background task, both when one is queued and whenever the contract reports a connection.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace CALBEREL.XpNotesCOMClient
{
    /// <summary>
    /// Holds the contract wrapper, the delete queue and the helpers that build bodies. The
    /// constructor is private, so callers reach this class through Instance.
    /// </summary>
    internal class CConferencing
    {
        /// <summary>
        /// Queue of conferences waiting for deletion, each stored as (conference guid, moderator
        /// guid). It is used only under m_muxToDelete. AddToDelete and RepeatToDelete skip a
        /// conference guid that is already queued, so each conference appears at most once.
        /// </summary>
        private readonly List<Tuple<ATGuid, ATGuid>> m_toDelete;

        //\r\n sonst wird ein Zeilenumbruch über 39 Zeichen weggelassen im Browser
        // ( zu viele Zeichen auf einer Zeile in HTML )
        private const string BodyDelimeter = ".........................................................................................................................................";
        /// <summary>
        /// The first argument goes into the tel: target and the second is the visible text. For
        /// example, arguments "123" and "1 23" give &lt;a href=tel:123&gt;1 23&lt;/a&gt;.
        /// </summary>
        private const string BodyHrefTel = "<a href=tel:{0}>{1}</a>"; // {0}=DialInNumberExt, {1}=DialInNumberPretty
        /// <summary>
        /// Callers pass the same URL twice, so the link text matches its target.
        /// </summary>
        private const string BodyHrefWebMeetingUrl = "<a href=\"{0}\">{1}</a>"; // {0}=WebMeetingUrl}, {1}=WebMeetingUrl}

        /// <summary>
        /// Created on first access to Instance and kept for the rest of the process.
        /// </summary>
        private static CConferencing m_instance = null;
        private static object m_muxInstance = 1;

        /// <summary>
        /// GetConnectClientFullPath reads the client install location under this path, first in the
        /// current user hive and then in the local machine hive.
        /// </summary>
        private const string RegistryBaseKey = @"Software\CALBEREL\XPhone50";

        /// <summary>
        /// Null until the first Init call creates it; every later call reuses the same wrapper.
        /// </summary>
        private ATContractWrapper<IConferenceContract> ConferenceContract { get; set; }

        public static CConferencing Instance
        {
            get
            {
                // The lock makes concurrent first callers share one instance instead of each
                // creating its own.
                lock (m_muxInstance)
                {
                    if (m_instance != null)
                        return m_instance;

                    m_instance = new CConferencing();
                    return m_instance;
                }
            }
        }

        /// <summary>
        /// Lock object for m_toDelete, shared by AddToDelete, RepeatToDelete and EnumAndDelete.
        /// </summary>
        private object m_muxToDelete = 1;

        /// <summary>
        /// Does not connect. The contract is created on first use by Init.
        /// </summary>
        private CConferencing()
        {
            ConferenceContract = null;
            m_toDelete = new List<Tuple<ATGuid, ATGuid>>();
        }

        /// <summary>
        /// Precondition for every server call in this class: creates the contract wrapper on first
        /// use and throws unless it is connected. Any failure, including a disconnected contract,
        /// is logged and replaced by an exception with the localized
        /// ResX.ConferenceServerNotConnected message.
        /// </summary>
        private void Init()
        {
            try
            {
                if (ConferenceContract == null)
                {
                    ConferenceContract = ATContractWrapper<IConferenceContract>.Create(CConfiguration.Instance.ClientConnector.Unity);
                    // The handler is attached inside the null check, so it is attached only once.
                    // Each later connection then runs one EnumAndDelete pass to empty the delete
                    // queue.
                    ConferenceContract.OnConnected += ConferenceContract_OnConnected;
                }
                
                if (!ConferenceContract.IsConnected)
                    throw new Exception("IConferenceContract is not connected.");
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot init IConferenceContract");
                throw new Exception(ResX.ConferenceServerNotConnected);
            }
        }

        /// <summary>
        /// Creates an inactive conference with an empty subject and the current user as its only
        /// member, then returns the server's stored copy, which carries the assigned DBGuid. Init
        /// is called before the try block, so its connection error reaches the caller unchanged
        /// instead of being wrapped again as a create failure.
        /// </summary>
        internal void Create(out ATTSetupConference a_result)
        {
            a_result = null;
            Init();
            try
            {
                Log.Cti.TRACE("Create ATTSetupConferenceMember for moderator {0}", CConfiguration.Instance.ClientConnector.UcUsername);

                ATUri userid = new ATUri(CConfiguration.Instance.ClientConnector.UcUsername);
                // The owner is the first member, so later code that reads Members[0] for dial-in
                // data gets the moderator's data.
                ATTSetupConferenceMember member = new ATTSetupConferenceMember(null, userid, ATTSetupConferenceUser.XPhoneOwner, null, null, null);
                // The owner's office, mobile, home office and home numbers are all offered as
                // numbers to call from.
                member.PossibleFromNumbers.Add(new ATTCallNumber(CConfiguration.Instance.UserSettings.MasterData.TelephoneNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(CConfiguration.Instance.UserSettings.MasterData.MobileTelephoneNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(CConfiguration.Instance.UserSettings.MasterData.HomeOfficeNumber));
                member.PossibleFromNumbers.Add(new ATTCallNumber(CConfiguration.Instance.UserSettings.MasterData.HomePhoneNumber));

                Log.Cti.TRACE("Create ATTSetupConference");
                ATTSetupConference conference = new ATTSetupConference(a_members: null);
                // The server is asked to send no mail; the invitation goes out through the email
                // client with a body from GetBodyAndLocationText.
                conference.SendMailFlags = ATTSetupConferenceSendMail.Neither;
                conference.Sender = ATTSetupConferenceSender.EmailClient;
                // The start is set to the current UTC time, so the placeholder end below is one
                // hour later in UTC.
                conference.StartTime = DateTime.UtcNow;
                conference.ExpectedEndTime = conference.StartTime + new TimeSpan(1, 0, 0); // overwritten in ~IEmail
                conference.Culture = CConfiguration.Instance.ClientConnector.ConnectionStateInfo.UserLanguage;
                conference.Subject = string.Empty;
                // The conference starts inactive with an empty subject. Update can later send the
                // completed object back through the same SetConferenceAsync call.
                conference.IsActive = false;
                conference.Members.Add(member);

                Log.Cti.TRACE("Calling SetConferenceAsync");
                // Blocks on the task. A server fault arrives as an AggregateException and is
                // handled by the catch below like any other error.
                a_result = ConferenceContract.Interface.SetConferenceAsync(conference).Result;
                // A null reply is turned into an exception so it takes the same logging and
                // localized-error path as a failed call.
                if (a_result == null) throw new NullReferenceException();
                Log.Cti.TRACE("Conference {0} created", a_result.DBGuid);
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot create conference");
                throw new Exception(ResX.CannotCreateConference);
            }
        }

        /// <summary>
        /// Fetches one conference by guid, blocking on the server call. A null or failed result
        /// becomes an exception with ResX.CannotGetConference. Init throws before the try block, so
        /// its message is not replaced.
        /// </summary>
        internal ATTSetupConference Get(ATGuid a_guid)
        {
            Init();
            try
            {
                Log.Cti.TRACE("Calling GetConferenceAsync({0})", a_guid);
                ATTSetupConference result = ConferenceContract.Interface.GetConferenceAsync(a_guid).Result;
                if (result == null)
                    throw new NullReferenceException();
                return result;
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot get conference");
                throw new Exception(ResX.CannotGetConference);
            }
        }

        /// <summary>
        /// Stores a changed conference through the same SetConferenceAsync call that Create uses.
        /// It returns the server's copy rather than the object passed in.
        /// </summary>
        internal ATTSetupConference Update(ATTSetupConference a_setupConference)
        {
            Init();
            try
            {
                Log.Cti.TRACE("Calling SetConferenceAsync({0})", a_setupConference.DBGuid);
                ATTSetupConference result = ConferenceContract.Interface.SetConferenceAsync(a_setupConference).Result;
                if (result == null) throw new NullReferenceException();
                Log.Cti.TRACE("Conference {0} updated", result.DBGuid);
                return result;
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot update conference");
                throw new Exception(ResX.CannotUpdateConference);
            }
        }

        /// <summary>
        /// Deletes synchronously and throws ResX.CannotDeleteConference on failure. Its only caller
        /// is EnumAndDelete, which catches that exception and queues the conference again.
        /// </summary>
        private void Delete(ATGuid a_guid)
        {
            Init();
            try
            {
                Log.Cti.TRACE("Calling DeleteConferenceAsync({0})", a_guid);
                // Wait blocks until the delete finishes, so a server failure is thrown here
                // instead of being left in an unobserved task.
                ConferenceContract.Interface.DeleteConferenceAsync(a_guid).Wait();
                Log.Cti.TRACE("Conference {0} deleted", a_guid);
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot delete conference");
                throw new Exception(ResX.CannotDeleteConference);
            }
        }

        /// <summary>
        /// Makes the non-owner members of a conference match a list of email addresses, changing
        /// a_conference.Members in place, and reports whether anything was changed. A member
        /// matches an address when its UserId or one of its EmailAddresses equals the mailto URI
        /// built from that address. Example: members Owner, A and B with addresses [A, C] end as
        /// Owner, the original A object with its role kept, and a new External member for C; B is
        /// removed. Any failure is logged and rethrown with ResX.CannotUpdateConference.
        /// </summary>
        internal bool MergeMembersInConference(ATTSetupConference a_conference, List<string> a_emailAddresses)
        {
            try
            {
                // The messages are passed as lambdas, so the member strings are built only when
                // the logger calls them.
                Log.Cti.TRACE(()=> "Conference members before merging:\n" + MembersToLogString(a_conference));
                Log.Cti.TRACE(()=> "Email addresses before merging:\n" + string.Join("; ", a_emailAddresses));

                List<ATUri> emailUriList = new List<ATUri>();
                foreach (string emailAddress in a_emailAddresses)
                {
                    // Each address is wrapped as a mailto URI so it compares with UserId and
                    // EmailAddresses values of the same kind.
                    emailUriList.Add(new ATUri(emailAddress, ATUri.UriKind.Mailto));
                }
                
                // check if algorithm is required
                if (!HasAnyMemberChanged(a_conference, emailUriList))
                    return false;

                // for find roles of members
                List<ATTSetupConferenceMember> originalMembers = a_conference.Members.ToList();

                // delete all without moderator
                a_conference.Members.RemoveAll(a_x => a_x.User != ATTSetupConferenceUser.XPhoneOwner);

                // add 
                foreach (ATUri emailUri in emailUriList)
                {
                    // The copy in originalMembers was taken before RemoveAll so that roles of
                    // removed members can be restored. This check also skips duplicates: a
                    // repeated address finds the member added for its first occurrence, and an
                    // address belonging to the kept owner is not added again.
                    if (!a_conference.Members.Any(a_member => a_member.UserId.Equals(emailUri) || (a_member.EmailAddresses != null && a_member.EmailAddresses.Contains(emailUri))))
                    {
                        // find role in orginal members
                        ATTSetupConferenceMember originalMember = originalMembers.Find(a_member => a_member.User != ATTSetupConferenceUser.XPhoneOwner &&
                            (a_member.UserId.Equals(emailUri) || (a_member.EmailAddresses != null && a_member.EmailAddresses.Contains(emailUri))));

                        // A matched original member is added back as the same object, keeping its
                        // role and other fields. After the owner, members follow the order of the
                        // address list.
                        if (originalMember != null)
                        {
                            // use role from original member
                            a_conference.Members.Add(originalMember);
                        }
                        else
                        {
                            // create member with role "included"
                            ATTSetupConferenceMember item = new ATTSetupConferenceMember(
                                a_userId: null,
                                a_user: ATTSetupConferenceUser.External);
                            // A new member has only the address as its display name and user id,
                            // with the External role and no email list set.
                            item.DisplayName = emailUri.Value;
                            item.UserId = emailUri;
                            a_conference.Members.Add(item);
                        }
                    }
                }

                Log.Cti.TRACE(()=> "Conference members after merging:\n" + MembersToLogString(a_conference));
                return true;
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "MergeMembersInConference");
                throw new Exception(ResX.CannotUpdateConference);
            }
        }


        /// <summary>
        /// Decides whether MergeMembersInConference has to rebuild the list by checking both
        /// directions: every address must match some member, and every non-owner member must match
        /// some address. The owner is exempt from the second check, so an owner missing from the
        /// addresses is not a change. On any exception it returns true, so the merge runs rather
        /// than being skipped.
        /// </summary>
        private bool HasAnyMemberChanged(ATTSetupConference a_conference, List<ATUri> a_emailUriList)
        {
            try
            {
                // foreach email address from calendar event -> need member?
                foreach (ATUri emailUri in a_emailUriList)
                {
                    if (!a_conference.Members.Any(a_member => a_member.UserId.Equals(emailUri) || (a_member.EmailAddresses != null && a_member.EmailAddresses.Contains(emailUri))))
                    {
                        Log.Cti.TRACE(() => $"Email address not found in members -> merge members with emails\n" +
                            $"Email address: {emailUri}");
                        return true;
                    }
                }

                // foreach conference member -> has email address?
                foreach (ATTSetupConferenceMember member in a_conference.Members)
                {
                    if (member.User != ATTSetupConferenceUser.XPhoneOwner &&
                        !a_emailUriList.Any(a_emailUri => (member.UserId.Equals(a_emailUri) || (member.EmailAddresses != null && member.EmailAddresses.Contains(a_emailUri)))))
                    {
                        Log.Cti.TRACE(() => $"Member not found in emails -> merge members with emails\nMember: {MemberToLogString(member)} ");
                        return true;
                    }
                }

                Log.Cti.TRACE(()=> "Members not changed-> do not merge");
                return false;
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "HasAnyMemberChanged");
                return true;
            }
        }

        /// <summary>
        /// Builds one line per member for trace output. If an exception occurs partway, the lines
        /// built so far are kept and its message is appended instead of being thrown, so a logging
        /// problem does not reach the caller.
        /// </summary>
        internal static string MembersToLogString(ATTSetupConference a_conference)
        {
            string members = string.Empty;
            try
            {
                if (a_conference.Members == null || a_conference.Members.Count == 0)
                    return "<no members>";

                foreach (ATTSetupConferenceMember member in a_conference.Members)
                    members += MemberToLogString(member) + "\n";
            }
            catch (Exception ex)
            {
                members += "\nException: " + ex.Message;
            }
            return members;
        }

        /// <summary>
        /// Formats one member's user id, role, messaging address and email addresses on a single
        /// line. If reading any of them fails, the exception message is returned instead.
        /// </summary>
        internal static string MemberToLogString(ATTSetupConferenceMember a_member)
        {
            try
            {
                string emails;
                if (a_member.EmailAddresses == null || a_member.EmailAddresses.Count == 0)
                    emails = "<no emails>";
                else
                    emails = string.Join("; ", a_member.EmailAddresses);

                return $"{a_member.UserId} Role:{a_member.User} XmppAddress:'{a_member.XpXmppAddress}' Emails:'{emails}'";
            }
            catch (Exception ex)
            {
                return "Exception: " + ex.Message;
            }
        }


        /// <summary>
        /// Finds the connect client executable path: first a per-user last-instance value, then the
        /// machine-wide install path, and otherwise a default under the 32-bit Program Files
        /// folder. A missing key makes OpenSubKey return null, so GetValue then throws; the catch
        /// turns that into the default path, and a key holding only empty values ends the same way.
        /// </summary>
        private string GetConnectClientFullPath()
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(RegistryBaseKey + @"\Instance");
                string fullPath = (string)key.GetValue("LastInstancePath", string.Empty);
                // Returning here leaves key open; the finally block closes it.
                if (!string.IsNullOrEmpty(fullPath))
                    return fullPath;

                // The user key is closed before the variable is reused for the machine key,
                // because finally can only close the key the variable last held.
                key.Close();
                key = null;

                key = Registry.LocalMachine.OpenSubKey(RegistryBaseKey);

                fullPath = (string)key.GetValue("InstallPath", string.Empty);
                if (!string.IsNullOrEmpty(fullPath))
                    return fullPath;

                throw new Exception("Path not found in windows registry!");
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Warning(Log.Cti, ex, "Cannot get connect client path");
                // Any failure leads to this default path and is logged only as a warning.
                string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "CALBEREL", "XPhone Connect Client", "CALBEREL.XPhone.Commander.exe");
                return defaultPath;
            }
            finally
            {
                // cleanup
                if (key != null)
                    key.Close();
            }
        }

        /// <summary>
        /// returns filename for html template with dial-in placeholders e.g DialIn_en = <a href=tel:0800-000000>0800-000000</a>
        /// if not exist XphoneNotesMeetingTemplate_en.html -> returns template in ConnectClientProgramfolder\MailTemplates\System\XphoneNotesMeetingTemplate_en.html
        /// </summary>
        /// <param name="a_language"></param>
        /// <param name="a_bWebMeetingAllowed"></param>
        /// <returns></returns>
        private string GetMeetingHtmlTemplateFileName(string a_language, bool a_bWebMeetingAllowed)
        {
            // When a web meeting URL exists, "Web" is inserted before the underscore; for example,
            // language "de" with a URL gives a name ending in Web_de.html, and without a URL one
            // ending in _de.html.
            string fileName = $"XphoneNotesMeetingTemplate{(a_bWebMeetingAllowed ? "Web" : "")}_{a_language}.html"; // e.g. XphoneNotesMeetingTemplate_en.html

            // GetDirectoryName strips the executable name, so templates are looked up in the
            // client's folder.
            string connectClientPath = Path.GetDirectoryName(GetConnectClientFullPath());
            string fullfilename = Path.Combine(connectClientPath, "MailTemplates", fileName);
            // A template in MailTemplates takes precedence over the one in MailTemplates\System.
            // The System path is returned even if that file is missing as well; the caller checks
            // whether it exists.
            if (!File.Exists(fullfilename))
                fullfilename = Path.Combine(connectClientPath, "MailTemplates", "System", fileName);

            return fullfilename;
        }


        /// <summary>
        /// Replaces every occurrence of DialIn_&lt;lang&gt;, such as DialIn_de, with a tel: link
        /// for the entry whose language name in lower case equals a_lang. With no data, no matching
        /// entry or an empty extended number, the token becomes a single space, so the raw token
        /// never remains in the mail. Returns at once when the token is absent.
        /// </summary>
        private void ReplaceHtmlTemplateVariableDialIn(ATTConferenceDialInData a_dialInData, ref string a_bodyHtml, string a_lang)
        {
            string variable = string.Format("DialIn_{0}", a_lang);
            if (a_bodyHtml.IndexOf(variable) == -1)
                return;

            ATTConferenceDialInDataEntry dialInEntry = null;
            string dialInString = " ";

            if (a_dialInData != null && a_dialInData.Entries != null)
                dialInEntry = a_dialInData.Entries.FirstOrDefault(a_s => a_s.Language.Name.ToLower().Equals(a_lang));

            if (dialInEntry != null && !string.IsNullOrEmpty(dialInEntry.DialInNumberExt))
                dialInString = string.Format(BodyHrefTel, dialInEntry.DialInNumberExt, dialInEntry.DialInNumberPretty);

            a_bodyHtml = a_bodyHtml.Replace(variable, dialInString);
        }

        /// <summary>
        /// Replaces DialIn_all with one bulleted, localized line per dial-in entry in de, en, fr or
        /// it; entries in other languages are skipped. With no entries it becomes a single space.
        /// Each language's resource text is a format string whose {0} receives the tel: link.
        /// </summary>
        private void ReplaceHtmlTemplateVariableDialInAll(ATTConferenceDialInData a_dialInData, ref string a_bodyHtml)
        {
            string variable = "DialIn_all";
            if (a_bodyHtml.IndexOf(variable) == -1)
                return;

            StringBuilder sb = new StringBuilder();
            if (a_dialInData != null && a_dialInData.Entries != null && a_dialInData.Entries.Count > 0)
            {
                foreach (ATTConferenceDialInDataEntry entry in a_dialInData.Entries)
                {
                    switch (entry.GetLanguageAsString())
                    {
                        case "de":
                            sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&#8226;&nbsp;"); // 1x Tabulator + Punkt
                            sb.AppendFormat(ResX.BodyNumberGerman, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty)); // BodyNumberGerman - z.B. Einwählen (auf Deutsch und auch in i-Netz) über <a href=tel:0800ddd>0800-ddd</a>
                            sb.Append("<br>");
                            break;
                        case "en":
                            sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&#8226;&nbsp;"); // 1x Tabulator + Punkt
                            sb.AppendFormat(ResX.BodyNumberEnglish, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty)); // BodyNumberEnglish - e.g. in i-Network to allow to dial into the conference from all around the world under <a href=tel:0800eee>0800-eee</a>
                            sb.Append("<br>");
                            break;
                        case "fr":
                            sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&#8226;&nbsp;"); // 1x Tabulator + Punkt
                            sb.AppendFormat(ResX.BodyNumberFrench, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty)); // BodyNumberFrench - e.g. within the i-Nétzwork to permit participation to persons worldwide: <a href=tel:0800fff>0800-fff</a>
                            sb.Append("<br>");
                            break;
                        case "it":
                            sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&#8226;&nbsp;"); // 1x Tabulator + Punkt
                            sb.AppendFormat(ResX.BodyNumberItalian, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty)); // BodyNumberItalian - per i-Natz per consententre di accedere attraverso la rete internazionale <a href=tel:0800hhh>0800-hhh</a>
                            sb.Append("<br>");
                            break;
                    }
                }
            }
            else
            {
                sb.Append(" ");
            }
            a_bodyHtml = a_bodyHtml.Replace(variable, sb.ToString());
        }

        /// <summary>
        /// Fills the template tokens with ordinal, case-sensitive Replace calls. Each token is
        /// replaced wherever it appears, including in visible text, so template wording must not
        /// contain a token name by accident.
        /// </summary>
        private void ReplaceAllHtmlTemplateVariables(ATTSetupConference a_conference, ref string a_bodyHtml, bool a_bWebMeetingAllowed, string a_urlWebMeeting)
        {
            // e.g. <td>MeetingID</td><td>24681</td></tr> -> <td>MeetingID << a_conference.Password >></td><td><< a_conference.Password >></td></tr>
            a_bodyHtml = a_bodyHtml.Replace("MeetingID", a_conference.Password);

            // e.g. "Nach Start der Konferenz XX Minuten warten bevor eine XPhone-Schaltkonferenz gestartet wird" -> ActivationDeltaPre -> aendert sich
            a_bodyHtml = a_bodyHtml.Replace("ActivationDeltaPre", a_conference.ActivationDeltaPre.ToString());

            // Without a URL the token is still removed and replaced by a space.
            if (!string.IsNullOrWhiteSpace(a_urlWebMeeting))
                a_bodyHtml = a_bodyHtml.Replace("WebMeetingUrl", string.Format(BodyHrefWebMeetingUrl, a_urlWebMeeting, a_urlWebMeeting));
            else
                a_bodyHtml = a_bodyHtml.Replace("WebMeetingUrl", " ");

            ATTConferenceDialInData dialInData = null; // DialIn-Data des Moderators auswerten
            // Members[0] is taken as the moderator: Create adds the owner first and the merge
            // keeps it in place. The alternative dial-in data is used in preference to the regular
            // data when it is set.
            if (a_conference.Members != null && a_conference.Members.Count > 0)
                dialInData = a_conference.Members[0].AlternativeDialInData ?? a_conference.Members[0].DialInData; // DialIn_de, DialIn_en, DialIn_fr, DialIn_it, DialIn_all

            // The four language tokens are replaced before DialIn_all. Each call returns early
            // when its token is absent, so a template may use any subset.
            ReplaceHtmlTemplateVariableDialIn(dialInData, ref a_bodyHtml, "de");
            ReplaceHtmlTemplateVariableDialIn(dialInData, ref a_bodyHtml, "en");
            ReplaceHtmlTemplateVariableDialIn(dialInData, ref a_bodyHtml, "fr");
            ReplaceHtmlTemplateVariableDialIn(dialInData, ref a_bodyHtml, "it");
            ReplaceHtmlTemplateVariableDialInAll(dialInData, ref a_bodyHtml);
        }

        /// <summary>
        /// Reads the content of a Location meta tag written exactly as meta name="Location"
        /// content="...". Example: &lt;meta name="Location" content="Room 4"&gt; gives Room 4, the
        /// text from just after the opening quote up to the next quote. A missing tag, a missing
        /// closing quote or any exception gives an empty string.
        /// </summary>
        private string GetLocationFromHtml(string a_bodyHtml)
        {
            try
            {
                string begin = "meta name=\"Location\" content=\"";
                int locStart = a_bodyHtml.IndexOf(begin);
                if (locStart < 0)
                    return string.Empty;

                int locEnd = a_bodyHtml.IndexOf("\"", locStart + begin.Length);
                if (locEnd < 0)
                    return string.Empty;

                return a_bodyHtml.Substring(locStart + begin.Length, locEnd - (locStart + begin.Length));
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot parse location");
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds the invitation body and location for a conference in the requested language. It
        /// prefers an HTML template from the client folder. If the template is missing or anything
        /// fails, it calls GetBodyAndLocationText_Fallback, which builds the body from resource
        /// strings. On the template path the plain body is the same HTML text. ResX.Culture is
        /// switched while building and restored in finally, before the fallback, which switches it
        /// again by itself.
        /// </summary>
        internal void GetBodyAndLocationText(ATTSetupConference a_conference, string a_lang, string a_fontName, out string a_body, out string a_bodyHtml, out string a_location)
        {
            // save language
            CultureInfo currentCulture = ResX.Culture;

            // try to load html template
            string location = string.Empty;
            string bodyHtml = string.Empty;
            bool bFallback = false; // exception or file do not exist 
            try
            {
                // A null conference reaches the fallback through the catch; the fallback fails the
                // same check and returns empty bodies and location.
                if (a_conference == null)
                    throw new ArgumentNullException(nameof(a_conference));

                // language from parameter
                ResX.Culture = string.IsNullOrEmpty(a_lang) ? CConfiguration.Instance.ClientConnector.ConnectionStateInfo.UserLanguage : CultureInfo.CreateSpecificCulture(a_lang);

                // An empty a_lang uses the connected user's language. The default location is read
                // after the culture switch so it comes in the target language; a Location meta tag
                // in the template can replace it.
                location = ResX.ConferenceLocationWebMeeting;

                // Allowed WebMeeting?
                string urlWebMeeting = GetWebMeetingUrl(a_conference);
                // The web meeting URL decides both the template variant and whether the
                // WebMeetingUrl token becomes a link.
                bool bWebMeetingAllowed = !string.IsNullOrEmpty(urlWebMeeting);

                // The template is chosen by the two-letter name of the switched culture, so a_lang
                // "de-CH" looks for a _de template.
                string templateFileName = GetMeetingHtmlTemplateFileName(ResX.Culture.TwoLetterISOLanguageName, bWebMeetingAllowed);
                if (File.Exists(templateFileName))
                {
                    // html template exist

                    Log.Cti.TRACE("Language='{0}', UrlWebMeeting='{1}', NotesMeetingTemplate='{2}'", ResX.Culture.TwoLetterISOLanguageName, urlWebMeeting, templateFileName);

                    bodyHtml = File.ReadAllText(templateFileName);

                    ReplaceAllHtmlTemplateVariables(a_conference, ref bodyHtml, bWebMeetingAllowed, urlWebMeeting);

                    // extract location from meta tag
                    string locationFromHtml = GetLocationFromHtml(bodyHtml);
                    // A template without a Location meta tag keeps the resource location.
                    if (!string.IsNullOrEmpty(locationFromHtml))
                    {
                        location = locationFromHtml;
                        Log.Cti.TRACE("Found location '{0}' in html template", locationFromHtml);
                    }
                }
                else
                {
                    // failed -> fallback
                    Log.Cti.WARNING("Language='{0}', UrlWebMeeting='{1}', NotesMeetingTemplate='{2}' does not exist, try fallback", ResX.Culture.TwoLetterISOLanguageName, urlWebMeeting, templateFileName);
                    bFallback = true;
                }
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Cannot build body, try fallback");
                bFallback = true;
            }
            finally
            {
                // restore language
                ResX.Culture = currentCulture;
            }

            // old code because problems with file do not exist
            if (bFallback == true)
            {
                // Runs after the culture has been restored. The fallback sets the culture again
                // from a_lang and assigns all three outputs.
                GetBodyAndLocationText_Fallback(a_conference, a_lang, a_fontName, out a_body, out a_bodyHtml, out a_location);
                return;
            }

            // success
            a_location = location;
            a_bodyHtml = bodyHtml;
            // The HTML string also serves as the plain body on the template path.
            a_body = bodyHtml;
        }

        private string GetWebMeetingUrl(ATTSetupConference a_conference)
        {
            string urlWebMeeting = CConfiguration.Instance.UserSettings.CommonServer.UrlWebMeeting;
            if (string.IsNullOrEmpty(urlWebMeeting))
                return null;

            if (!urlWebMeeting.EndsWith("/"))
                urlWebMeeting += "/";

            // e.g. http://webmeetingserver/meeting/1234
            Uri uri;
            if (Uri.TryCreate(new Uri(urlWebMeeting), $"meeting/{a_conference.Password}", out uri) == true)
                return uri.ToString();

            return null;
        }

        /// <summary>
        /// Builds the body without a template by appending a plain-text and an HTML version side by
        /// side from localized resources, framed by delimiter lines. Web meeting parts are added
        /// only when a URL exists. Dial-in lines come only from Members[0].DialInData, without the
        /// alternative data the template path prefers. On an exception both builders keep what was
        /// appended so far, so partial or empty bodies are returned instead of an error.
        /// </summary>
        private void GetBodyAndLocationText_Fallback(ATTSetupConference a_conference, string a_lang, string a_fontName, out string a_body, out string a_bodyHtml, out string a_location)
        {
            // save language
            CultureInfo currentCulture = ResX.Culture;

            StringBuilder sbText = new StringBuilder();
            StringBuilder sbHtml = new StringBuilder();
            string location = string.Empty;
            try {
                if (a_conference == null)
                {
                    throw new ArgumentNullException(nameof(a_conference));
                }

                // language from parameter
                ResX.Culture = string.IsNullOrEmpty(a_lang) ? CConfiguration.Instance.ClientConnector.ConnectionStateInfo.UserLanguage : CultureInfo.CreateSpecificCulture(a_lang);

                string urlWebMeeting = GetWebMeetingUrl(a_conference);
                bool bWebMeetingAllowed = !string.IsNullOrEmpty(urlWebMeeting);

                // e.g. language='de', urlWebMeeting='http://webmeeting.example/meeting/57325'
                Log.Cti.TRACE("Fallback: Language='{0}', UrlWebMeeting='{1}'", ResX.Culture.TwoLetterISOLanguageName, urlWebMeeting);

                location = ResX.ConferenceLocationWebMeeting;

                // <<start with mail text plain version
                sbText.AppendLine(BodyDelimeter);
                sbText.Append(Environment.NewLine);
                // Every line break that the text version gets from Environment.NewLine becomes a
                // <br /> tag in the HTML version.
                sbHtml.AppendLine(BodyDelimeter);
                sbHtml.AppendLine("<br />");

                //
                // [Keine Information] <br />
                //
                sbText.Append(ResX.BodyInvitationWebMeeting);
                sbText.Append(Environment.NewLine);
                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine(ResX.BodyInvitationWebMeeting);
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("<br />");

                //
                // Teilnahme mit WebMeeting/IWeb: <br />
                //
                sbText.Append(ResX.BodyTeilnahmeAlsGast);
                sbText.Append(Environment.NewLine);
                sbText.Append(Environment.NewLine);
                sbHtml.Append("<b> "+ ResX.BodyTeilnahmeAlsGast + "</b>");
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("<br />");

                //
                // Alle diejenigen, die ein spezielles WebMeeting/IWeb Programm nutzen, entnehmen die Zugangsdaten per Link (URL) und geben zudem die User-ID (Sprechtstellen-Nr) des Gastes ein.
                //
                if (bWebMeetingAllowed) {
                    sbText.Append(ResX.BodyTeilnahmeAlsGastMitWebMeetingDesc);
                    sbHtml.AppendLine(ResX.BodyTeilnahmeAlsGastMitWebMeetingDesc);
                } else {
                    sbText.Append(ResX.BodyTeilnahmeAlsGastDesc);
                    sbHtml.AppendLine(ResX.BodyTeilnahmeAlsGastDesc);
                }
                sbText.Append(Environment.NewLine);
                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("<br />");

                //
                // über folgende Links:<br />
                // http://webmeeting.example/meeting/57325<br />
                //
                if (bWebMeetingAllowed) {
                    // The resource text takes the link as {0}: the raw URL in the text version and
                    // an anchor in the HTML version.
                    sbText.AppendFormat(ResX.BodyTeilnahmeAlsGastMitWebMeetingLinkDesc, urlWebMeeting);
                    sbText.Append(Environment.NewLine);
                    sbText.Append(Environment.NewLine);
                    sbHtml.AppendFormat(ResX.BodyTeilnahmeAlsGastMitWebMeetingLinkDesc, string.Format(BodyHrefWebMeetingUrl, urlWebMeeting, urlWebMeeting));
                    sbHtml.AppendLine("<br />");
                    sbHtml.AppendLine("<br />");
                }

                //
                // Zugangsdaten:<br />
                //
                sbText.Append(ResX.BodyTeilnahmeAlsGastZugangsdatenDesc);
                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine(ResX.BodyTeilnahmeAlsGastZugangsdatenDesc);
                sbHtml.AppendLine("<br />");

                //
                // Einwählen (auf Deutsch ...) 112<br />
                //
                if (a_conference.Members.Count > 0)
                {
                    ATTConferenceDialInData dialInData = a_conference.Members[0].DialInData; // Daten fuer Moderator
                    if (dialInData != null && dialInData.Entries != null)
                    {
                        // With a single entry, its number is shown with the generic BodyNumber
                        // text whatever its language. With several entries, each de, en, fr or it
                        // entry gets its language-specific text and all others are skipped.
                        if (dialInData.Entries.Count == 1) // nur eine Sprache -> diese policy ist if UC-Server V8 (de)
                        {
                            ATTConferenceDialInDataEntry entry = dialInData.Entries[0];
                            sbText.AppendFormat(ResX.BodyNumber, entry.DialInNumberPretty);
                            sbText.Append(Environment.NewLine);
                            // DialInNumberExt = 0800ddd
                            sbHtml.AppendFormat(ResX.BodyNumber, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty));
                            sbHtml.Append("<br />");
                        }
                        else
                        {
                            foreach (ATTConferenceDialInDataEntry entry in dialInData.Entries)
                            {
                                switch (entry.GetLanguageAsString()) // beim Testserver try to not parsen
                                {
                                    case "de":
                                        sbText.AppendFormat(ResX.BodyNumberGerman, entry.DialInNumberPretty); // z.B. Einwählen (auf Deutsch und auch in i-Netz) über 0800-ddd
                                        sbText.Append(Environment.NewLine);
                                        // DialInNumberExt = 0800ddd
                                        sbHtml.AppendFormat(ResX.BodyNumberGerman, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty));
                                        sbHtml.Append("<br />");
                                        break;
                                    case "en":
                                        sbText.AppendFormat(ResX.BodyNumberEnglish, entry.DialInNumberPretty); // z.B. in i-Network to allow to dial into the conference from all around the world under 0800-eee
                                        sbText.Append(Environment.NewLine);
                                        // DialInNumberExt = 0800ddd
                                        sbHtml.AppendFormat(ResX.BodyNumberEnglish, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty));
                                        sbHtml.Append("<br />");
                                        break;
                                    case "fr":
                                        sbText.AppendFormat(ResX.BodyNumberFrench, entry.DialInNumberPretty); // z.B. within the i-Nétzwork to permit participation to persons worldwide: 0800-fff
                                        sbText.Append(Environment.NewLine);
                                        // DialInNumberExt = 0800ddd
                                        sbHtml.AppendFormat(ResX.BodyNumberFrench, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty));
                                        sbHtml.Append("<br />");
                                        break;
                                    case "it":
                                        sbText.AppendFormat(ResX.BodyNumberItalian, entry.DialInNumberPretty); // z.B. per i-Natz per consententre di accedere attraverso la rete internazionale 0800-hhh
                                        sbText.Append(Environment.NewLine);
                                        // DialInNumberExt = 0800ddd
                                        sbHtml.AppendFormat(ResX.BodyNumberItalian, string.Format(BodyHrefTel, entry.DialInNumberExt, entry.DialInNumberPretty));
                                        sbHtml.Append("<br />");
                                        break;
                                }
                            }
                        }
                    }
                }

                //
                // <br />
                // Die Meeting-ID benötigen Sie in jedem Fall: ...
                //
                sbText.Append(Environment.NewLine);
                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("<br />");

                //
                // Meeting-ID: 12345
                //
                sbText.AppendFormat(ResX.MeetingId, a_conference.Password);
                sbText.Append(Environment.NewLine);
                // The conference password is shown as the meeting ID in both versions, as it is
                // for the MeetingID token on the template path.
                sbHtml.AppendFormat(ResX.MeetingId, a_conference.Password);
                sbHtml.AppendLine("<br />");

                //
                // Teilnehmer-ID: (* die Sprechstellennummer einsetzen)
                //
                if (bWebMeetingAllowed) {
                    // The participant ID hint belongs to web meeting access only, so it is left
                    // out when there is no URL.
                    sbText.Append(ResX.TeilnehmerId);
                    sbText.Append(Environment.NewLine);
                    sbHtml.AppendLine(ResX.TeilnehmerId);
                    sbHtml.AppendLine("<br />");
                }

                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine("<br />");

                //
                // Teilnahme direkt über Ihren XPhone Client
                //
                sbText.Append("<b> " + ResX.BodyTeilnahmeAlsXPhoneUser + "</b>");
                sbText.Append(Environment.NewLine);
                sbText.Append(Environment.NewLine);
                sbHtml.Append("<b> " + ResX.BodyTeilnahmeAlsXPhoneUser + "</b>");
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("<br />");

                //
                // Nach der Beendigung ihrer Schaltkonferenz aktiviert das Telefon in XX min den Startbutton für den ...
                //
                sbText.AppendFormat(ResX.BodyTeilnahmeAlsXPhoneUserDesc, a_conference.ActivationDeltaPre.ToString()); // Minuten
                // Both versions put ActivationDeltaPre into the minutes of the resource text, as
                // the ActivationDeltaPre token does in templates.
                sbHtml.AppendFormat(ResX.BodyTeilnahmeAlsXPhoneUserDesc, a_conference.ActivationDeltaPre.ToString()); // Minuten
                sbText.Append(Environment.NewLine);
                sbText.Append(BodyDelimeter);
                sbText.Append(Environment.NewLine);
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine(BodyDelimeter);
                sbHtml.AppendLine("<br />");
                sbHtml.AppendLine("</p>");
                sbHtml.AppendLine("</body>");
                sbHtml.AppendLine("</html>");
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Error(Log.Cti, ex, "Fallback: Cannot build body");
            }
            finally
            {
                // restore language
                ResX.Culture = currentCulture;
            }

            // The outputs are assigned after finally, so they are set even when building failed
            // partway.
            a_location = location;
            a_body = sbText.ToString();
            a_bodyHtml = sbHtml.ToString();
        }

        /// <summary>
        /// Queues a conference for deletion and starts a background deletion pass. A conference
        /// guid that is already queued is not added again, and the first moderator guid stored for
        /// it is kept. If Init throws because the server is not connected, a warning is logged and
        /// the entry stays queued; ConferenceContract_OnConnected removes it once a connection is
        /// made.
        /// </summary>
        internal void AddToDelete(ATGuid a_guidConference, ATGuid a_guidModerator)
        {
            try
            {
                bool doDelete = false;
                lock (m_muxToDelete)
                {
                    if (m_toDelete.FirstOrDefault(x => x.Item1 == a_guidConference) == null)
                    {
                        m_toDelete.Add(new Tuple<ATGuid, ATGuid>(a_guidConference, a_guidModerator));
                    }
                    doDelete = m_toDelete.Any();
                }

                if (doDelete)
                {
                    Init();
                    // The pass runs on a thread-pool task, so the caller does not wait for server
                    // calls. Concurrent passes each take their own snapshot of the queue, so no
                    // entry is handled twice.
                    Task.Run(() => EnumAndDelete());
                }
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Warning(Log.Cti, ex, "Cannot AddToDelete conference " + a_guidConference);
            }
        }

        /// <summary>
        /// Queues a conference again after a failed delete without starting a new pass. It is
        /// retried by the next AddToDelete call or connection event.
        /// </summary>
        private void RepeatToDelete(ATGuid a_guidConference, ATGuid a_guidModerator)
        {
            try
            {
                lock (m_muxToDelete)
                {
                    if (m_toDelete.FirstOrDefault(x => x.Item1 == a_guidConference) == null)
                    {
                        m_toDelete.Add(new Tuple<ATGuid, ATGuid>(a_guidConference, a_guidModerator));
                    }
                }
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Warning(Log.Cti, ex, "Cannot RepeatToDelete conference " + a_guidConference);
            }
        }

        /// <summary>
        /// Empties the delete queue: the entries are copied and cleared under the lock, then
        /// deleted outside it so new entries can be queued in the meantime. Only conferences whose
        /// moderator guid equals the connected user's guid are deleted; the others are dropped from
        /// the queue with a trace. A failed delete is queued again. After the loop a calendar sync
        /// is started, even if nothing was deleted.
        /// </summary>
        private void EnumAndDelete()
        {
            try
            {
                // ConferenceContract is already set here, because both callers run after Init has
                // created it. An empty own guid ends the pass before the queue is touched, so the
                // entries stay for a later pass.
                ATGuid guidOwn = ConferenceContract.UserInfo.Guid;
                if (guidOwn.IsEmptyGuid)
                    throw new Exception("Empty own guid!");

                List<Tuple<ATGuid, ATGuid>> del = new List<Tuple<ATGuid, ATGuid>>();
                lock (m_muxToDelete)
                {
                    del.AddRange(m_toDelete);
                    m_toDelete.Clear();
                }

                Log.Cti.TRACE("Try to delete {0} conferences from conference server", del.Count);

                foreach (Tuple<ATGuid, ATGuid> t in del)
                {
                    ATGuid guidConference = t.Item1;
                    ATGuid guidModerator = t.Item2;

                    // Only the user's own conferences are deleted. Others are not queued again, so
                    // they are dropped for good.
                    if (guidModerator != guidOwn)
                    {
                        Log.Cti.TRACE("Moderator {0} of the conference {1} is not the server user {2} -> Conference removed from delete-list", guidModerator, guidConference, guidOwn);
                    }
                    else
                    {
                        try
                        {
                            Delete(guidConference);
                        }
                        catch
                        {
                            // Delete's exception is caught here, so one failure does not stop the
                            // remaining deletions in this pass.
                            Log.Cti.INFO("Add conference {0} / {1} back to delete-list", guidConference, guidModerator);
                            RepeatToDelete(guidConference, guidModerator);
                        }
                    }
                }

                // The sync is started once per pass, after all deletions have been tried.
                CCalendarSync.Instance.Start("Conference deleted.");
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Warning(Log.Cti, ex, "EnumAndDelete");
            }
        }

        /// <summary>
        /// Runs each time the contract raises OnConnected and starts a deletion pass, so
        /// conferences queued while the server was unreachable are removed.
        /// </summary>
        private void ConferenceContract_OnConnected(object sender, ATEventArg<bool> e)
        {
            try
            {
                Log.Cti.TRACE("Connected with conference server");
                _ = Task.Run(()=>EnumAndDelete());
            }
            catch (Exception ex)
            {
                CNotesCOMClient.LogException_Warning(Log.Cti, ex, "ConferenceContract_OnConnected");
            }
        }
    }
}

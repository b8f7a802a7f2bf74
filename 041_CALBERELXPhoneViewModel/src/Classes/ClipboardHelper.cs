/*
 * Builds plain-text summaries of a conference from an XPConversation's meeting info and places
 * them on the clipboard. The public method picks a sequence of private Append helpers by a type
 * string. Each helper writes one section into a shared StringBuilder. In text format a section
 * adds a blank line first only when the builder already holds text. In HTML format AppendHeader
 * opens a table, the middle helpers add rows to it, and AppendFooter closes it, so those calls
 * must run in that order on one builder.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Stateless: every member is static and works only on the conversation and the StringBuilder
    /// passed in.
    /// </summary>
    public class ClipboardHelper
    {
        /// <summary>
        /// Every path uses TextDataFormat.Text, so the HTML branches below are not reached from
        /// here. A type string that matches no case leaves the clipboard unchanged.
        /// </summary>
        public static void CopyConferenceInformationToClipboard(XPConversation a_conversation, string a_type)
        {
            switch (a_type)
            {
                // Sections come out as header, dial-in numbers, PIN, dial-in ID and footer. The
                // footer adds nothing in text format.
                case "Member":
                    var sbm = new StringBuilder();
                    AppendHeader(a_conversation, sbm, TextDataFormat.Text);
                    AppendDialInNumbers(a_conversation, sbm, TextDataFormat.Text);
                    AppendMemberPIN(a_conversation, sbm, TextDataFormat.Text);
                    AppendDialInId(a_conversation, sbm, TextDataFormat.Text);
                    AppendFooter(a_conversation, sbm, TextDataFormat.Text);
                    Clipboard.SetText(sbm.ToString());
                    break;
                // Unlike "Member", this adds the web meeting URL and leaves out the dial-in ID.
                case "Members":
                    var sbms = new StringBuilder();
                    AppendHeader(a_conversation, sbms, TextDataFormat.Text);
                    AppendWebMeetingUrl(a_conversation, sbms, TextDataFormat.Text);
                    AppendDialInNumbers(a_conversation, sbms, TextDataFormat.Text);
                    AppendMemberPIN(a_conversation, sbms, TextDataFormat.Text);
                    AppendFooter(a_conversation, sbms, TextDataFormat.Text);
                    Clipboard.SetText(sbms.ToString());
                    break;
                // Writes the same helper sequence, in the same order, as "Member".
                case "Moderator":
                    var sbmo = new StringBuilder();
                    AppendHeader(a_conversation, sbmo, TextDataFormat.Text);
                    AppendDialInNumbers(a_conversation, sbmo, TextDataFormat.Text);
                    AppendMemberPIN(a_conversation, sbmo, TextDataFormat.Text);
                    AppendDialInId(a_conversation, sbmo, TextDataFormat.Text);
                    AppendFooter(a_conversation, sbmo, TextDataFormat.Text);
                    Clipboard.SetText(sbmo.ToString());
                    break;
                // The single-value cases copy the raw MeetingInfo property with no heading or
                // formatting.
                case "DialInId":
                    Clipboard.SetText(a_conversation.MeetingInfo.DialInId);
                    break;
                case "DialInNumber":
                    Clipboard.SetText(a_conversation.MeetingInfo.DialInNumber);
                    break;
                case "MemberPIN":
                    Clipboard.SetText(a_conversation.MeetingInfo.MemberPIN);
                    break;
                case "WebMeetingUrl":
                    Clipboard.SetText(a_conversation.MeetingInfo.WebMeetingUrl);
                    break;
            }
        }

        /// <summary>
        /// Writes the conference title and then subject, date and moderator lines, skipping any
        /// that are blank. Nothing at all is written when all three values are empty.
        /// </summary>
        private static void AppendHeader(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            // The converter is called directly rather than through a binding, with start time, end
            // time and the root's local time zone as its three values, and the result is cast to
            // string.
            var time = (string)new JournalMeetingTimeStringConverter().Convert(new object[]
            {
                a_conversation.MeetingInfo.StartTime,
                a_conversation.MeetingInfo.EndTime,
                a_conversation.Manager.Root.LocalTimeZone
            }, null, null, null);

            var subject = a_conversation.Subject;
            // The moderator is the display name of the first member flagged as meeting creator, or
            // null when no member has that flag.
            var moderator = a_conversation.Members.Where(a_m => a_m.Flags.IsMeetingCreator()).Select(a_m => a_m.Contact.DisplayName).FirstOrDefault();

            // This test uses IsNullOrEmpty, while the lines below use IsNullOrWhiteSpace. A
            // subject of only spaces therefore writes the title but no subject line.
            if (!string.IsNullOrEmpty(time) || !string.IsNullOrEmpty(moderator) || !string.IsNullOrEmpty(subject))
            {
                switch (a_format)
                {
                    case TextDataFormat.Text:
                        {
                            a_sb.AppendLine(Resource.Principal_ConversationConference);
                            a_sb.AppendLine();
                            if (!string.IsNullOrWhiteSpace(subject))
                            {
                                a_sb.AppendFormat("{0}: {1}", Resource.Principal_ConversationConferenceSubject, subject);
                                a_sb.AppendLine();
                            }

                            if (!string.IsNullOrWhiteSpace(time))
                            {
                                a_sb.AppendFormat("{0}: {1}", Resource.Principal_ConversationConferenceDate,time);
                                a_sb.AppendLine();
                            }

                            if (!string.IsNullOrWhiteSpace(moderator))
                            {
                                a_sb.AppendFormat("{0}: {1}", Resource.Principal_ConversationModerator, moderator);
                                a_sb.AppendLine();
                            }
                        }
                        break;
                    // The HTML version uses <br /> instead of line breaks and bolds the title.
                    case TextDataFormat.Html:
                        {
                            a_sb.AppendFormat("<span style=\"font-weight: bold;\">{0}</span><br /><br />", Resource.Principal_ConversationConference);
                            if (!string.IsNullOrWhiteSpace(subject))
                            {
                                a_sb.AppendFormat("{0}: {1}<br />", Resource.Principal_ConversationConferenceSubject, subject);
                            }

                            if (!string.IsNullOrWhiteSpace(time))
                            {
                                a_sb.AppendFormat("{0}: {1}<br />", Resource.Principal_ConversationConferenceDate, time);
                            }

                            if (!string.IsNullOrWhiteSpace(moderator))
                            {
                                a_sb.AppendFormat("{0}: {1}<br />", Resource.Principal_ConversationModerator, moderator);
                            }

                            // Opens the table that later sections fill with <tr> rows.
                            // AppendFooter closes it under the same dial-in or web-meeting
                            // condition.
                            if (a_conversation.MeetingInfo.IsDialInEnabled || a_conversation.MeetingInfo.IsWebMeetingEnabled)
                            {
                                a_sb.Append("<br /><table style=\"border: 0; border-collapse: collapse; white-space: nowrap;\">");
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes nothing unless dial-in is enabled. In text format the ID is indented four spaces
        /// under its heading.
        /// </summary>
        private static void AppendDialInId(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            if (a_conversation.MeetingInfo.IsDialInEnabled)
            {
                switch (a_format)
                {
                    case TextDataFormat.Text:
                        {
                            // Adds a blank line only when earlier sections exist, so text output
                            // never starts with an empty line from this section.
                            if (a_sb.Length > 0)
                            {
                                a_sb.AppendLine();
                            }
                            a_sb.AppendLine(Resource.Principal_ConversationConferenceDialInId);

                            a_sb.AppendFormat("    {0}", a_conversation.MeetingInfo.DialInId);
                            a_sb.AppendLine();
                        }
                        break;
                    case TextDataFormat.Html:
                        {
                            a_sb.AppendFormat("<tr><td>{0}</td>", Resource.Principal_ConversationConferenceDialInId);
                            a_sb.AppendFormat("<td>&nbsp;{0}</td></tr>", a_conversation.MeetingInfo.DialInId);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Lists every dial-in number once dial-in is enabled. Only the first row carries the
        /// section heading. An empty Entries collection writes nothing, not even the heading.
        /// </summary>
        private static void AppendDialInNumbers(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            if (a_conversation.MeetingInfo.IsDialInEnabled)
            {
                var i = 0;
                // Entries are sorted by language display name, so the copied list is alphabetical
                // by language and not in stored order.
                foreach (var entry in a_conversation.MeetingInfo.DialInNumbers.Entries.OrderBy(a_e => a_e.Language.DisplayName))
                {
                    switch (a_format)
                    {
                        case TextDataFormat.Text:
                            {
                                // The post-increment makes only the first entry take the heading
                                // branch. In text format that branch always writes a blank line
                                // first, even into an empty builder.
                                if (i++ == 0)
                                {
                                    a_sb.AppendLine();
                                    a_sb.AppendLine(Resource.Principal_ConversationConferenceDialInNumber);
                                }
                                // A blank language name drops the parentheses, so no empty "()" is
                                // written. The HTML branch below has no such check.
                                if (string.IsNullOrWhiteSpace(entry.Language.DisplayName))
                                {
                                    a_sb.AppendFormat("    {0}", entry.DialInNumberPretty);
                                }
                                else
                                {
                                    a_sb.AppendFormat("    {0} ({1})", entry.DialInNumberPretty, entry.Language.DisplayName);
                                }
                                a_sb.AppendLine();
                            }
                            break;
                        case TextDataFormat.Html:
                            {
                                a_sb.Append("<tr>");
                                if (i++ == 0)
                                {
                                    a_sb.AppendFormat("<td>{0}</td>", Resource.Principal_ConversationConferenceDialInNumber);
                                }
                                else
                                {
                                    a_sb.Append("<td>&nbsp;</td>");
                                }
                                // UrlEncode turns spaces into "+" and a literal "+" into "%2B".
                                // The leading "+" is split off to keep it literal, and the space
                                // pluses are then changed to %20. For example "+49 89 123" becomes
                                // "+" + "49+89+123" and then "+49%2089%20123".
                                string url = entry.DialInNumberPretty.StartsWith("+") ? "+" + HttpUtility.UrlEncode(entry.DialInNumberPretty.Substring(1)).Replace("+", "%20") : HttpUtility.UrlEncode(entry.DialInNumberPretty).Replace("+", "%20");
                                a_sb.AppendFormat("<td>&nbsp;<a href=\"tel:{0}\">{1} ({2})</a></td>", url, entry.DialInNumberPretty, entry.Language.DisplayName);
                                a_sb.Append("</tr>");
                            }
                            break;
                    }
                }
            }
        }

        private static void AppendMemberPIN(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            if (a_conversation.MeetingInfo.IsDialInEnabled)
            {
                var memberPIN = a_conversation.MeetingInfo.MemberPIN;
                // A missing or whitespace-only PIN falls back to the meeting ID, so the PIN
                // section always shows a value.
                if (string.IsNullOrWhiteSpace(memberPIN))
                {
                    memberPIN = a_conversation.MeetingInfo.MeetingId;
                }
                switch (a_format)
                {
                    case TextDataFormat.Text:
                        {
                            if (a_sb.Length > 0)
                            {
                                a_sb.AppendLine();
                            }
                            a_sb.AppendLine(Resource.Principal_ConversationConferencePin);
                            a_sb.AppendFormat("    {0}", memberPIN);
                            a_sb.AppendLine();
                        }
                        break;
                    case TextDataFormat.Html:
                        {
                            a_sb.AppendFormat("<tr><td>{0}</td>", Resource.Principal_ConversationConferencePin);
                            a_sb.AppendFormat("<td>&nbsp;{0}</td></tr>", memberPIN);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Written only when web meeting is enabled. The URL is inserted without any encoding.
        /// </summary>
        private static void AppendWebMeetingUrl(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            if (a_conversation.MeetingInfo.IsWebMeetingEnabled)
            {
                switch (a_format)
                {
                    case TextDataFormat.Text:
                        {
                            if (a_sb.Length > 0)
                            {
                                a_sb.AppendLine();
                            }
                            a_sb.AppendLine(Resource.Principal_ConversationConferenceWebMeetingUrl);
                            a_sb.AppendFormat("    {0}", a_conversation.MeetingInfo.WebMeetingUrl);
                            a_sb.AppendLine();
                        }
                        break;
                    case TextDataFormat.Html:
                        {
                            a_sb.AppendFormat("<tr><td>{0}</td>", Resource.Principal_ConversationConferenceWebMeetingUrl);
                            // The same URL fills both the href and the visible link text.
                            a_sb.AppendFormat("<td>&nbsp;<a href=\"{0}\">{0}</a></td></tr>", a_conversation.MeetingInfo.WebMeetingUrl);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only HTML needs closing. In text format this writes nothing.
        /// </summary>
        private static void AppendFooter(XPConversation a_conversation, StringBuilder a_sb, TextDataFormat a_format)
        {
            switch (a_format)
            {
                case TextDataFormat.Html:
                    {
                        if (a_conversation.MeetingInfo.IsDialInEnabled || a_conversation.MeetingInfo.IsWebMeetingEnabled)
                        {
                            a_sb.Append("</table>");
                        }
                    }
                    break;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Converters;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using HarmonyLib;
using Resource = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// Installs Harmony postfixes on ToString() of list item types. Each postfix returns readable
    /// text only when the call comes from UI Automation, so code that uses ToString() for anything
    /// else still gets the original value.
    /// </summary>
    internal class ScreenReaderSupport
    {
        #region Public constructors

        public ScreenReaderSupport(IATLog logger = null)
        {
            Log = logger.Verify();
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Returns false instead of throwing if patching fails. The client then runs unpatched, and
        /// screen readers hear the default ToString() text.
        /// </summary>
        public bool Init()
        {
            try
            {
                Log.INFO(() => "Patching ScreenReader...");
                // Turns off Harmony's own debug logging and sends FileLog output to a null writer,
                // so patching writes no Harmony log file.
                Harmony.DEBUG = false;
                FileLog.LogWriter = StreamWriter.Null;

                var harmony = new Harmony("ScreenReader.patch");
                // PatchAll finds every nested class marked with [HarmonyPatch] in this assembly. A
                // new item type needs only another attributed class, with no registration here.
                harmony.PatchAll();
                Log.INFO(() => "Patching ScreenReader finished");
                return true;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                return false;
            }
        }

        /// <summary>
        /// The screen reader always queries the strings of controls through the UI thread dispatcher; this is used to determine whether ToString() has been called by the screen reader.
        /// </summary>
        public static bool IsCalledFromScreenReader()
        {
            // Screen readers read list item text through the UI thread, so a call from any other
            // thread is treated as an ordinary ToString() and keeps the default text.
            if (Dispatcher.CurrentDispatcher.Thread != Thread.CurrentThread)
            {
                return false;
            }

            // Any failure while inspecting the stack counts as "not the screen reader", so the
            // control keeps its original text.
            try
            {
                // Building the stack trace is costly, so it only happens on the UI thread. Passing
                // false skips file and line lookup, which is not needed to match type names.
                var frames = new StackTrace(false).GetFrames();
                // This walks the whole stack, not only the direct caller, because the automation
                // layer reaches ToString() through WPF peers and bindings. Any frame from a
                // System.Windows.Automation* or UIAutomation* type counts.
                foreach (var frame in frames)
                {
                    // GetMethod() can return null, and DeclaringType is null for global methods;
                    // such frames are skipped.
                    var declaringType = frame.GetMethod()?.DeclaringType;
                    if (declaringType == null)
                        continue;

                    var x = declaringType.FullName;
                    if (x.StartsWith("System.Windows.Automation") || x.StartsWith("UIAutomation"))
                        return true;
                }
            }
            catch (Exception)
            {
                //Ignore
            }

            return false;
        }
        #endregion

        #region Internal Fields

        internal readonly IATLog Log;

        #endregion

        [HarmonyPatch(typeof(XPCommand), methodName: "ToString")]
        public class XPCommand_Patch
        {
            /// <summary>
            /// Harmony replaces the original return value with whatever a postfix returns. Every
            /// branch must therefore hand back a string, and paths that should not change anything
            /// return result unchanged.
            /// </summary>
            static string Postfix(string result, XPCommand __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var text = __instance.CommandText?.ToString();
                    var tooltip = __instance.ToolTipText?.ToString();

                    // The tooltip is added only when it differs from the command text, so the same
                    // words are not read twice. Text "Call" with tooltip "Call contact" gives
                    // "Call. Call contact.", while the tooltip "Call" gives just "Call".
                    if (!string.IsNullOrEmpty(tooltip) && tooltip != text)
                    {
                        return text + ". " + tooltip + ".";
                    }
                    else
                    {
                        return text;
                    }
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPMeetingEntry), methodName: "ToString")]
        public class XPMeetingEntry_Patch
        {
            static string Postfix(string result, XPMeetingEntry __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    // Subject, end and organizer come from the meeting's conference setup.
                    var subject = __instance.SetupConference?.Subject;
                    var startTime = __instance.StartTime;
                    var endTime = __instance.SetupConference?.ExpectedEndTime;
                    TimeZoneInfo timeZone = null;
                    var organizer = __instance.SetupConference?.GetOwner()?.DisplayName;

                    var converter = new JournalMeetingTimeStringConverter();
                    // The converter expects start, end and time zone in exactly this order in the
                    // values array. StartTime is already the model's local time, so no time zone is passed.
                    var timeString = converter.Convert(new object[] { startTime, endTime, timeZone }, null, null, null);

                    return subject + "  " + timeString + "  " + Resource.ScreenReader_Organizer + " " + organizer;
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPMeetingGroup), methodName: "ToString")]
        public class XPMeetingGroup_Patch
        {
            static string Postfix(string result, XPMeetingGroup __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    // A missing group name becomes an empty string, so the screen reader hears
                    // nothing rather than the type name from the default ToString().
                    return __instance.Name?.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPReminderEntry), methodName: "ToString")]
        public class XPReminderEntry_Patch
        {
            static string Postfix(string result, XPReminderEntry __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var subject = __instance.Subject?.ToString();
                    var dueDate = "";
                    // ToLocalTime() treats a DateTime of Unspecified kind as UTC, and one already
                    // of Local kind stays unchanged. The spoken time is therefore local only if
                    // the stored value is UTC or Local.
                    if (__instance.DueDate.HasValue) { dueDate = __instance.DueDate.Value.ToLocalTime().ToString(); }
                    var contact = __instance.Contact?.DisplayName?.ToString();

                    var sb = new StringBuilder();
                    sb.Append(subject);
                    // Parts are left out when empty, so a reminder with no due date or contact is
                    // read as its subject alone.
                    if (!string.IsNullOrEmpty(dueDate)) { sb.Append("DueDate: " + dueDate); }
                    if (!string.IsNullOrEmpty(contact)) { sb.Append("Contact: " + contact); }
                    return sb.ToString();
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPReminderGroup), methodName: "ToString")]
        public class XPReminderGroup_Patch
        {
            static string Postfix(string result, XPReminderGroup __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    return __instance.Name?.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPAppointmentEntry), methodName: "ToString")]
        public class XPAppointmentEntry_Patch
        {
            static string Postfix(string result, XPAppointmentEntry __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var subject = __instance.Subject?.ToString();
                    var startTime = "";
                    // Start and end are read independently, so an appointment with only one of the
                    // two times still gets that time spoken.
                    if (__instance.StartTime.HasValue) { startTime = __instance.StartTime.Value.ToLocalTime().ToString(); }
                    var endTime = "";
                    if (__instance.EndTime.HasValue) { endTime = __instance.EndTime.Value.ToLocalTime().ToString(); }
                    var organizer = __instance.Organizer?.ToString();

                    var sb = new StringBuilder();
                    sb.Append(subject ?? "");
                    if (!string.IsNullOrEmpty(startTime)) { sb.Append("Start: " + startTime); }
                    if (!string.IsNullOrEmpty(endTime)) { sb.Append("End: " + endTime); }
                    if (!string.IsNullOrEmpty(organizer)) { sb.Append(Resource.ScreenReader_Organizer + " " + organizer); }
                    return sb.ToString();
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPAppointmentGroup), methodName: "ToString")]
        public class XPAppointmentGroup_Patch
        {
            static string Postfix(string result, XPAppointmentGroup __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    return __instance.Name?.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPJournalEntry), methodName: "ToString")]
        public class XPJournalEntry_Patch
        {
            /// <summary>
            /// Only calls, voice mail/fax/SMS entries and chats get new text. Any other com type, or an entry
            /// without BaseEntry (state null), falls through to the original result.
            /// </summary>
            static string Postfix(string result, XPJournalEntry __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var state = __instance.BaseEntry?.ComState;
                    var partner1 = __instance.PartnerDisplayNameFirst?.ToString();
                    var partner2 = __instance.PartnerDisplayNameSecond?.ToString();
                    _ = __instance.CallDescription?.ToString();
                    var timeAndDuration = __instance.TimeAndDurationDisplayString?.ToString();
                    _ = __instance.TimeStartedDisplayStringSecond?.ToString();
                    var state2 = __instance.AdditionalCallStateDescription?.ToString();
                    var message = __instance.BaseEntry?.Message?.ToString();

                    // GetComType() groups the detailed ComState into a coarse kind. The Mail
                    // branch then checks the detailed state again to choose its wording.
                    switch (state?.GetComType())
                    {
                        case ATComType.Phone:
                        case ATComType.Conference:
                            {
                                return partner1 + " " + partner2 + " " + timeAndDuration + " ";
                            }
                        case ATComType.VoiceMail:
                        case ATComType.Fax:
                        case ATComType.Sms:
                            {
                                // Voice mail, fax and SMS entries read the additional state description in place of
                                // the second partner name.
                                return partner1 + " " + state2 + " " + timeAndDuration + " ";
                            }
                        case ATComType.Chat:
                            {
                                // For chats, the group chat states get the group chat label, and
                                // every other chat state gets the plain chat label. Both forms end
                                // with the last message text, which is empty when BaseEntry has no
                                // Message.
                                if (state == ATComStateEnum.InChat_Group || state == ATComStateEnum.OutChat_Group)
                                {
                                    return Resource.ScreenReader_GroupChat + ": " + partner1 + " " + timeAndDuration + " " + Resource.ScreenReader_LastChatMessage + ": " + message;
                                }
                                else
                                {
                                    return Resource.ScreenReader_Chat + ": " + partner1 + " " + timeAndDuration + " " + Resource.ScreenReader_LastChatMessage + ": " + message;
                                }
                            }
                    }
                }

                return result;
            }
        }

        [HarmonyPatch(typeof(XPJournalEntryLoadMoreEntries), methodName: "ToString")]
        public class XPJournalEntryLoadMoreEntries_Patch
        {
            static string Postfix(string result, XPJournalEntryLoadMoreEntries __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    // The item is announced by its command text alone.
                    var loadMoreEntriesText = __instance.CommandText?.ToString();

                    return loadMoreEntriesText;
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPTeamItem), methodName: "ToString")]
        public class XPTeamItem_Patch
        {
            static string Postfix(string result, XPTeamItem __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    var name = __instance.Contact?.DisplayName?.ToString();
                    var dep = __instance.Contact?.BaseContact?.Department?.Value?.ToString();
                    var presence = __instance.Contact?.PresenceStatus?.Name?.ToString();
                    var info = __instance.Contact?.TeamInfo?.ShortInfoText?.ToString();

                    sb.Append(name);
                    // The department is read only when it is non-empty.
                    if (!string.IsNullOrEmpty(dep)) { sb.Append(dep ?? ""); }
                    if (!string.IsNullOrEmpty(presence)) { sb.Append(Resource.ScreenReader_PresenceStatus + " " + presence); }
                    // The presence info is skipped when it equals the presence name, so a status
                    // such as "Away" is not announced twice.
                    if (!string.IsNullOrEmpty(info) && !info.Equals(presence)) { sb.Append(Resource.ScreenReader_PresenceInfo + " " + info); }
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(CLSGroup), methodName: "ToString")]
        public class CLSGroup_Patch
        {
            static string Postfix(string result, CLSGroup __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    return __instance.Name?.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPContact), methodName: "ToString")]
        public class XPContact_Patch
        {
            static string Postfix(string result, XPContact __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    var name = __instance.DisplayName?.ToString();
                    var dep = __instance.BaseContact?.Department?.Value?.ToString();
                    var presence = __instance.PresenceStatus?.Name?.ToString();
                    var info = __instance.TeamInfo?.ShortInfoText?.ToString();

                    sb.Append(name);
                    if (!string.IsNullOrEmpty(dep)) { sb.Append(dep ?? ""); }
                    if (!string.IsNullOrEmpty(presence)) { sb.Append(Resource.ScreenReader_PresenceStatus + " " + presence); }
                    if (!string.IsNullOrEmpty(info) && !info.Equals(presence)) { sb.Append(Resource.ScreenReader_PresenceInfo + " " + info); }
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(XPCallNumber), methodName: "ToString")]
        public class XPCallNumber_Patch
        {
            static string Postfix(string result, XPCallNumber __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    var desc = __instance.Description?.ToString();
                    var displayNumber = __instance.DisplayNumber?.ToString();
                    // Description and number are always joined with ", ". With no description the
                    // text starts with ", ", for example ", 1234".
                    sb.Append(desc + ", " + displayNumber);
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(ATCallCenterCall), methodName: "ToString")]
        public class ATCallCenterCall_Patch
        {
            static string Postfix(string result, ATCallCenterCall __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    var name = __instance.Name?.ToString();
                    var number = __instance.Number?.ToString();
                    // The waiting time is worked out anew on every query, so repeated reads by the
                    // screen reader report a growing wait.
                    var now = DateTime.Now;
                    var time = __instance.JoinedTime.ToLocalTime();
                    // JoinedTime is converted to local time before it is subtracted from
                    // DateTime.Now, so both sides use the same clock. For a caller who joined 2
                    // min 5 s ago, the span gives Minutes 2 and Seconds 5.
                    var timeSpan = (now - time);

                    // A call counts as named only when Name is non-empty; a null or empty name
                    // uses the wording with the number.
                    if (string.IsNullOrEmpty(name))
                    {
                        // Minutes and Seconds are the components of the span, each from 0 to 59,
                        // not totals. The number goes in place of the caller name when no name is
                        // known.
                        sb.Append(string.Format("{0} {1}, {2} {3} {4} {5} {6}", Resource.ScreenReader_CallCenterCallerWithNumber, number, Resource.ScreenReader_CallCenterCallerWaitingSince, timeSpan.Minutes, Resource.ScreenReader_MccKpiTileLongestWaitingCallMinutes, timeSpan.Seconds, Resource.ScreenReader_MccKpiTileLongestWaitingCallSeconds));
                    }
                    else
                    {
                        sb.Append(string.Format("{0} {1}, {2} {3} {4} {5} {6}", Resource.ScreenReader_CallCenterCallerWithName, name, Resource.ScreenReader_CallCenterCallerWaitingSince, timeSpan.Minutes, Resource.ScreenReader_MccKpiTileLongestWaitingCallMinutes, timeSpan.Seconds, Resource.ScreenReader_MccKpiTileLongestWaitingCallSeconds));
                    }
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(ATCallCenterAgent), methodName: "ToString")]
        public class ATCallCenterAgent_Patch
        {
            static string Postfix(string result, ATCallCenterAgent __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    // Contact() is called again for each field. Only the result of Contact()'s
                    // inner Contact is null-checked here, and DisplayName is dereferenced without
                    // '?.'.
                    var name = __instance.Contact().Contact?.DisplayName.ToString();
                    var dep = __instance.Contact().Contact?.BaseContact?.Department?.Value?.ToString();
                    var presence = __instance.Contact().Contact?.PresenceStatus?.Name?.ToString();
                    var info = __instance.Contact().Contact?.TeamInfo?.ShortInfoText?.ToString();

                    sb.Append(name);
                    if (!string.IsNullOrEmpty(dep)) { sb.Append(dep ?? ""); }
                    if (!string.IsNullOrEmpty(presence)) { sb.Append(Resource.ScreenReader_PresenceStatus + " " + presence); }
                    if (!string.IsNullOrEmpty(info) && !info.Equals(presence)) { sb.Append(Resource.ScreenReader_PresenceInfo + " " + info); }
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(ATCallCenterUser), methodName: "ToString")]
        public class ATCallCenterUser_Patch
        {
            static string Postfix(string result, ATCallCenterUser __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var sb = new StringBuilder();
                    // Same field order as the agent and contact patches: name, department,
                    // presence status, then presence info when it differs from the status.
                    var name = __instance.Contact().Contact?.DisplayName.ToString();
                    var dep = __instance.Contact().Contact?.BaseContact?.Department?.Value?.ToString();
                    var presence = __instance.Contact().Contact?.PresenceStatus?.Name?.ToString();
                    var info = __instance.Contact().Contact?.TeamInfo?.ShortInfoText?.ToString();

                    sb.Append(name);
                    if (!string.IsNullOrEmpty(dep)) { sb.Append(dep ?? ""); }
                    if (!string.IsNullOrEmpty(presence)) { sb.Append(Resource.ScreenReader_PresenceStatus + " " + presence); }
                    if (!string.IsNullOrEmpty(info) && !info.Equals(presence)) { sb.Append(Resource.ScreenReader_PresenceInfo + " " + info); }
                    return sb.ToString() ?? "";
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(ConsolidatedDevice), methodName: "ToString")]
        public class ConsolidatedDevice_Patch
        {
            static string Postfix(string result, ConsolidatedDevice __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    var telephony = __instance.TelephonyDevice?.DisplayName?.ToString();
                    var audio = __instance.AudioDevice?.DisplayName?.ToString();

                    var sb = new StringBuilder();
                    // A device with no telephony part starts straight with the audio label. The
                    // audio label is always added, even when no audio device name is set.
                    sb.Append(telephony ?? "");
                    sb.Append("AudioDevice: " + audio);
                    return sb.ToString();
                }
                else
                {
                    return result;
                }
            }
        }

        [HarmonyPatch(typeof(AUPAppointmentPattern), methodName: "ToString")]
        public class AUPAppointmentPattern_Patch
        {
            static string Postfix(string result, AUPAppointmentPattern __instance) //If you want to change the result, return a new value. Otherwise no need to return anything
            {
                if (IsCalledFromScreenReader())
                {
                    // The pattern is announced by its Name only. A null name is returned as is.
                    return __instance.Name?.ToString();
                }
                else
                {
                    return result;
                }
            }
        }
    }
}

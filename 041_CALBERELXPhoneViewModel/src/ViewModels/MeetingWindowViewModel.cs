/*
 * Builds the address of a web meeting page for one meeting window, and opens a meeting's groupware
 * appointment. One Initialize overload targets an existing meeting by id and subject; the other
 * targets a new ad hoc meeting for a set of contacts. Each overload sets its own inputs first and
 * then MeetingUri, because the query string embeds MeetingId and ContextId. The address comes from
 * configuration and stays null unless web meetings are fully enabled. Meeting lookups search the
 * journal's meeting entries by conference guid, then open the appointment in Outlook through
 * late-bound COM or in Notes through a Notes link.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using CALBEREL.XPhone.Controls;
using CALBEREL.Atlas;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Common;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public class MeetingWindowViewModel: ViewModel
    {
        private string m_subject;
        private Uri m_meetingUri;
        private ConsolidatedDevice m_selectedConsolidatedDevice;

        public string MeetingId { get; set; }

        public IEnumerable<XPContact> Contacts { get; private set; }

        public string Subject
        {
            get => m_subject;
            set
            {
                if (m_subject == value)
                    return;
                m_subject = value;
                RaisePropertyChanged(() => Subject);
            }
        }

        public Uri MeetingUri
        {
            get => m_meetingUri;
            private set
            {
                if(m_meetingUri == value)
                    return;
                m_meetingUri = value;
                RaisePropertyChanged(() => MeetingUri);
            }
        }

        public ConsolidatedDevice SelectedConsolidatedDevice
        {
            get => m_selectedConsolidatedDevice;
            set
            {
                if(m_selectedConsolidatedDevice == value)
                    return;
                m_selectedConsolidatedDevice = value;
                RaisePropertyChanged(() => SelectedConsolidatedDevice);
            }
        }

        /// <summary>
        /// Created once per instance, so every address built by this view model carries the same
        /// cid value.
        /// </summary>
        public Guid ContextId { get; } = Guid.NewGuid();

        public void Initialize(string a_meetingId, string a_subject)
        {
            MeetingId = a_meetingId;
            Subject = a_subject;
            MeetingUri = GetWebMeetingUri();
            GetSelectedConsolidatedDevice();
        }
        
        public void Initialize(IEnumerable<XPContact> a_contacts)
        {
            Contacts = a_contacts;
            MeetingUri = GetCreateWebMeetingUri();
            GetSelectedConsolidatedDevice();
        }

        /// <summary>
        /// Returns the name of the entry's OriginItemSource value, or null when no journal entry's
        /// conference guid matches.
        /// </summary>
        public string GetMeetingSource(string a_meetingGuid)
        {
            var meeting = FindMeetingFromGuid(ATGuid.Parse(a_meetingGuid));
            return meeting?.Item2?.OriginItemSource.ToString();
        }

        public void OpenGroupwareMeetingItem(string a_meetingGuid)
        {
            ATGuid meetingGuid = default;
            try
            {
                // An unparsable guid is logged and ignored instead of throwing, unlike
                // GetMeetingSource.
                if (!ATGuid.TryParse(a_meetingGuid, ref meetingGuid))
                {
                    MasterViewModel.Instance.Logger.ERROR("Invalid meeting guid");
                    return;
                }

                var meeting = FindMeetingFromGuid(meetingGuid);

                if (meeting == null)
                    return;

                var entryId = meeting.Item2.OriginItemId;
                var source = meeting.Item2.OriginItemSource;

                // Without an origin item id there is nothing for Outlook or Notes to look up.
                if (string.IsNullOrEmpty(entryId))
                    return;

                if (source == XPAppointmentType.Outlook)
                {
                    ShowOutlookAppointmentItem(entryId);
                }

                if (source == XPAppointmentType.Notes)
                {
                    ShowNotesAppointmentItem(entryId);
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// The selected device is read right after Send returns, so only a callback run during Send
        /// takes effect; otherwise the current selection is kept.
        /// </summary>
        private void GetSelectedConsolidatedDevice()
        {
            ConsolidatedDevice selectedDevice = null;

            Messenger.Default.Send(SelectedConsolidatedDeviceCallbackMessage.GetSelectedDevice(a_selectedDevice =>
            {
                selectedDevice = (ConsolidatedDevice) a_selectedDevice;
            }));

            if (selectedDevice != null)
                SelectedConsolidatedDevice = selectedDevice;
        }

        /// <summary>
        /// The null-conditionals skip entries without an entry or a setup conference. The result is
        /// null when the journal component is absent or nothing matches.
        /// </summary>
        private Tuple<XPMeetingGroup, XPMeetingEntry> FindMeetingFromGuid(ATGuid a_meetingGuid)
        {
            var xpComponentJournal = MasterViewModel.Instance.Model.GetComponent<XPComponentJournal>();

            if (xpComponentJournal == null)
                return null;

            return new ATReadOnlyObservableCollectionVM<Tuple<XPMeetingGroup, XPMeetingEntry>>(xpComponentJournal.MeetingEntries, SynchronizationContext.Current)
                .FirstOrDefault(a_x => a_x.Item2?.SetupConference?.DBGuid == a_meetingGuid);
        }

        private void ShowOutlookAppointmentItem(string a_entryId)
        {
            try
            {
                // Everything from the first '@' on is dropped, e.g. "ABC123@host" becomes
                // "ABC123".
                var id = a_entryId;
                if (id.Contains('@'))
                    id = id.Substring(0, id.IndexOf('@'));

                object outlookApplication = null;
                // No registered Outlook ProgID yields a null type, and the method returns without
                // showing anything.
                var outlookType = Type.GetTypeFromProgID("Outlook.Application");
                if (outlookType != null)
                {
                    outlookApplication = Activator.CreateInstance(outlookType);
                }

                if (outlookApplication == null)
                    return;

                // Late binding calls GetNamespace("MAPI"), then GetItemFromID(id), then Display();
                // a failure in any step lands in the catch below.
                var ns = outlookApplication.GetType().InvokeMember("GetNamespace", BindingFlags.InvokeMethod, null, outlookApplication, new object[] {"MAPI"});
                var appointmentItem = ns.GetType().InvokeMember("GetItemFromID", BindingFlags.InvokeMethod, null, ns, new object[] {id});
                appointmentItem.GetType().InvokeMember("Display", BindingFlags.InvokeMethod, null, appointmentItem, new object[] { });
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.ERROR(e);
            }
        }

        private void ShowNotesAppointmentItem(string a_entryId)
        {
            var id = a_entryId;
            if (id.Contains('@'))
                id = id.Substring(0, id.IndexOf('@'));

            // The process name is compared case-insensitively through ToLower. If no nlnotes
            // process is found, the item is not opened.
            var notesIsRunning = Process.GetProcesses().Any(a_process => a_process.ProcessName.ToLower().Equals("nlnotes") || a_process.ProcessName.ToLower().Equals("nlnotes.exe"));
            XPLog.Journal.TRACE("Open Meeting in Notes, started={0}", notesIsRunning);

            if (!notesIsRunning)
                return;

            // The stripped id is placed in the Notes document path, and ?OpenDocument asks Notes
            // to open it.
            var link = "Notes:///0000000000000E00/0/" + id + "?OpenDocument";

            XPLog.Journal.TRACE("Call {0}", link);
            NotesHelper.StartNotes(link);
        }

        private Uri GetWebMeetingUri()
        {
            var url = GetUrlFromConfig();
            if (string.IsNullOrEmpty(url))
                return null;

            var uri = AppendParameter(new Uri(url), "auth");
            uri = AppendParameter(uri, $"?t=Meeting&id={MeetingId}&cid={ContextId}");

            return uri;
        }

        private Uri GetCreateWebMeetingUri()
        {
            var url = GetUrlFromConfig();
            if (string.IsNullOrEmpty(url))
                return null;

            var temp = AppendParameter(new Uri(url), "auth");
            temp = AppendParameter(temp, $"?t=CreateAdHocMeeting&cid={ContextId}");

            return temp;
        }

        private Uri AppendParameter(Uri a_baseUri, string a_parameter)
        {
            // If resolution fails, TryCreate leaves result null and that null is returned.
            Uri.TryCreate(a_baseUri, a_parameter, out var result);
            return result;
        }

        private string GetUrlFromConfig()
        {
            var cmp = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();
            // Web meetings need the server switch, the WebMeetings feature, the template
            // switch and a non-empty URL; if any is missing, MeetingUri stays null.
            if (cmp?.CommonServer == null ||
                !cmp.CommonServer.EnableWebMeeting ||
                !cmp.Workplace.HasFeature(ATFeature.WebMeetings) ||
                !cmp.CollaborationTemplate.EnableWebMeeting ||
                string.IsNullOrEmpty(cmp.CommonServer.UrlWebMeeting))
                return null;

            var url = cmp.CommonServer.UrlWebMeeting;

            if (!url.EndsWith("/"))
                url += "/";

            return url;
        }
    }
}

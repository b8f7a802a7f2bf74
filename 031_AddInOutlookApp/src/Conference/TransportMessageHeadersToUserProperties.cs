using AddInOutlookApp.UM.MailItems;
using CALBEREL.Atlas;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Linq;

namespace AddInOutlookApp.Conference
{
    /// <summary>
    /// 1. In case an attendee has stored a meeting/appointment with conference in calendar, there are two events configured for this meeting/appointment:
    /// OlkMeetingInvite (user A)
    /// OlkMeetingUpdateAccepted (user B)
    /// Unluckily the update from B is processed before the Invite or before the Invite could create an conference instance within the meeting/appointment object (AppointmentItem).
    ///
    /// 2. Also synchronization of conference properties between different Windows Sessions (Meetings sends E-Mail Invites to his users own Email address on the same PC,
    /// but either the meetings is received by XPhone running on one windows session or another dependent on the outlook session that started xphone)
    ///
    /// Solution: Parse the TransportMessageHeaders and store them as UserProperties of the AppointmentItem and MeetingItem.
    /// These properties are then available anytime in the upcoming handlers of the OlkMeeting and OlkCalendar (from Invite/Update/Calendar Item) and are evaluated instead of AppointmentItem.GetConference().
    /// </summary>
    public class TransportMessageHeadersToUserProperties
    {
        public const string LogPrefix = "AddinOutlookApp.Conference.TransportMessageHeadersToUserProperties";
        #region -> Properties <-

        public event System.Action<string> OutLogError;
        public event System.Action<string> OutLogDebug;
        #endregion
        #region -> Public Methods <-

        public void TryTransportMessageHeadersToUserProperties(object a_item, bool a_addToCalendar)
        {
            try
            {
                // Items of any other type are ignored silently.
                var appointmentItem = a_item as AppointmentItem;
                var meetingItem = a_item as MeetingItem;

                if (appointmentItem != null)
                    TryTransportMessageHeadersToUserProperties(appointmentItem);
                else if (meetingItem != null)
                    TryTransportMessageHeadersToUserProperties(meetingItem, a_addToCalendar);
            }
            catch(Exception e)
            {
                OutLogError?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties {e}");
            }
        }
        #endregion
        #region -> Private Methods <-

        private void TryTransportMessageHeadersToUserProperties(MeetingItem a_olMeetingItem, bool a_addToCalendar)
        {
            AppointmentItem olAppointment = null;
            PropertyAccessor propertyAccessor = null;
            object transportMessageHeaders = null;
            AppointmentItem olAppointmentReceivedInvite = null;
            UserProperties olAppointmentUserProperties = null;
            UserProperties olMeetingItemUserProperties = null;

            try
            {
                // Passing false only looks up an existing calendar item; it must not create one
                // before the headers are known to carry conference data.
                olAppointment = a_olMeetingItem.GetAssociatedAppointment(false);

                // An item already marked as a conference is left untouched, so headers never
                // overwrite existing markers.
                if (ConferenceHelper.IsConference(olAppointment))
                    return;

                OutLogDebug?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties Add TransportMessageHeaders to Userproperties: Type= MeetingItem, EntryID= {a_olMeetingItem.EntryID}, Subject= {a_olMeetingItem.Subject}");

                // Check the TransportMessageHeaders of the MeetingItem (Is there any Conference Element in it)
                propertyAccessor = a_olMeetingItem.PropertyAccessor;
                // Property tag 0x007D001F is PR_TRANSPORT_MESSAGE_HEADERS as a Unicode string.
                transportMessageHeaders = propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001F");

                // null or empty or no conference properties present
                if (transportMessageHeaders == null || string.IsNullOrEmpty(transportMessageHeaders.ToString()))
                    return;

                // Parse the TransportMessageHeader values
                var parser = new ParseTransportMessageHeaders();
                // All header kinds defined in the enum are requested from the parser.
                var conferenceProperties = parser.In_Execute(transportMessageHeaders.ToString(), ((ParseTransportMessageHeaders.Headers[])Enum.GetValues(typeof(ParseTransportMessageHeaders.Headers))).ToList());

                // No Conference Element parsed from the transport message headers
                if (conferenceProperties.Count == 0)
                    return;

                // No conference value present
                if (string.IsNullOrEmpty(conferenceProperties.First().Value))
                    return;

                // Create an associated AppointmentItem for the meeting item again. Should return null because the above conference check should already set an Conference extended property on the item
                // (Can be null: http://msdn.microsoft.com/en-us/library/microsoft.office.interop.outlook._meetingitem.getassociatedappointment.aspx)
                olAppointmentReceivedInvite = a_olMeetingItem.GetAssociatedAppointment(a_addToCalendar);
                if (olAppointmentReceivedInvite == null)
                {
                    OutLogDebug?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties Add TransportMessageHeaders to Userproperties FAILED: Appointment not found in Calendar.");
                    return;
                }

                olAppointmentUserProperties = olAppointmentReceivedInvite.UserProperties;
                olMeetingItemUserProperties = a_olMeetingItem.UserProperties;

                foreach (var conferenceProperty in conferenceProperties)
                {
                    switch (conferenceProperty.Key)
                    {
                        case ParseTransportMessageHeaders.Headers.c4bconferenceguid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferenceguid", conferenceProperty.Value);
                            ConferenceHelper.AddUserProperty(olMeetingItemUserProperties, "x-c4bconferenceguid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bconferenceownerguid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferenceownerguid", conferenceProperty.Value);
                            ConferenceHelper.AddUserProperty(olMeetingItemUserProperties, "x-c4bconferenceownerguid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bconferencetextlanguage:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferencetextlanguage", conferenceProperty.Value);
                            ConferenceHelper.AddUserProperty(olMeetingItemUserProperties, "x-c4bconferencetextlanguage", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4boriginalentryid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4boriginalentryid", conferenceProperty.Value);
                            ConferenceHelper.AddUserProperty(olMeetingItemUserProperties, "x-c4boriginalentryid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bisconference:
                            // Values other than true or false are skipped so Convert.ToBoolean
                            // cannot throw and abort the copy of the remaining headers.
                            if (string.Equals(conferenceProperty.Value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(conferenceProperty.Value, "false", StringComparison.OrdinalIgnoreCase))
                            {
                                ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bisconference", Convert.ToBoolean(conferenceProperty.Value));
                                ConferenceHelper.AddUserProperty(olMeetingItemUserProperties, "x-c4bisconference", Convert.ToBoolean(conferenceProperty.Value));
                            }
                            break;
                    }
                }

                // The meeting item is saved before the appointment; both saves happen only after
                // every property was added.
                a_olMeetingItem.Save();
                olAppointmentReceivedInvite.Save();
            }
            catch (Exception e)
            {
                OutLogError?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties {e}");
                // Once properties were being written, both items are closed with discard so
                // partly written properties are not kept.
                if (olAppointmentUserProperties != null)
                {
                    a_olMeetingItem.Close(OlInspectorClose.olDiscard);
                    olAppointmentReceivedInvite.Close(OlInspectorClose.olDiscard);
                }
            }
            finally
            {
                // Every COM object taken in this method is released here, whether it returned
                // early, failed or completed.
                ATMarshalHelper.ReleaseComObjectSafe(olMeetingItemUserProperties, olAppointmentUserProperties, olAppointmentReceivedInvite, transportMessageHeaders, propertyAccessor, olAppointment);
            }

            return;
        }

        private void TryTransportMessageHeadersToUserProperties(AppointmentItem a_olAppointment)
        {
            PropertyAccessor propertyAccessor = null;
            object transportMessageHeaders = null;
            UserProperties olAppointmentUserProperties = null;

            try
            {
                // Same guard as for meeting items: existing conference markers are never
                // overwritten from headers.
                if (ConferenceHelper.IsConference(a_olAppointment))
                    return;

                OutLogDebug?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties Adding TransportMessageHeaders to Userproperties: Type= AppointmentItem, EntryID= {a_olAppointment.EntryID}, Subject= {a_olAppointment.Subject}");

                // Check the TransportMessageHeaders of the AppointmentItem (Is there any Conference Element in it)
                propertyAccessor = a_olAppointment.PropertyAccessor;
                transportMessageHeaders = propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001F");

                // null or empty or no conference properties present
                if (transportMessageHeaders == null || string.IsNullOrEmpty(transportMessageHeaders.ToString()))
                    return;

                // Parse the TransportMessageHeader values
                var parser = new ParseTransportMessageHeaders();
                var conferenceProperties = parser.In_Execute(transportMessageHeaders.ToString(), ((ParseTransportMessageHeaders.Headers[])Enum.GetValues(typeof(ParseTransportMessageHeaders.Headers))).ToList());

                // No Conference Element parsed from the transport message headers
                if (conferenceProperties.Count == 0)
                    return;

                // No conference value present
                if (string.IsNullOrEmpty(conferenceProperties.First().Value))
                    return;

                olAppointmentUserProperties = a_olAppointment.UserProperties;

                foreach (var conferenceProperty in conferenceProperties)
                {
                    switch (conferenceProperty.Key)
                    {
                        case ParseTransportMessageHeaders.Headers.c4bconferenceguid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferenceguid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bconferenceownerguid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferenceownerguid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bconferencetextlanguage:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bconferencetextlanguage", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4boriginalentryid:
                            ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4boriginalentryid", conferenceProperty.Value);
                            break;
                        case ParseTransportMessageHeaders.Headers.c4bisconference:
                            if (string.Equals(conferenceProperty.Value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(conferenceProperty.Value, "false", StringComparison.OrdinalIgnoreCase))
                                ConferenceHelper.AddUserProperty(olAppointmentUserProperties, "x-c4bisconference", Convert.ToBoolean(conferenceProperty.Value));
                            break;
                    }
                }

                a_olAppointment.Save();
            }
            catch (Exception e)
            {
                OutLogError?.Invoke($"{LogPrefix}.TryTransportMessageHeadersToUserProperties {e}");
                // Discards partial changes once properties were being written; the appointment
                // itself is the caller's and is not released here.
                if (olAppointmentUserProperties != null)
                    a_olAppointment.Close(OlInspectorClose.olDiscard);
            }
            finally
            {
                // The appointment passed in is not released; only objects obtained inside this
                // method are.
                ATMarshalHelper.ReleaseComObjectSafe(olAppointmentUserProperties, transportMessageHeaders, propertyAccessor);
            }
        }
        #endregion
    }
}

using System;
using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.DataTemplates.DataTemplateSelectors
{
    /// <summary>
    /// Selects current displayed entry in ContactCardAppointments.xaml
    /// </summary>
    public sealed class CtrlAppointmentsDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// DataTemplate for Reminders in CollectionView (default group)
        /// </summary>
        public DataTemplate ReminderEntryDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for empty Reminders in CollectionView (Header)
        /// (default if reminder list is empty)
        /// </summary>
        public DataTemplate EmptyReminderEntryDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for Appointments in CollectionView (group two)
        /// </summary>
        public DataTemplate AppointmentEntryDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for empty Appointments in CollectionView (Header)
        /// </summary>
        public DataTemplate EmptyAppointmentEntryDataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// DataTemplate for Meetings in CollectionView (group three)
        /// </summary>
        public DataTemplate MeetingEntryDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// DataTemplate for empty Meetings in CollectionView (Header)
        /// </summary>
        public DataTemplate EmptyMeetingEntryDataTemplate
        {
            get;
            set;
        }


        /// <summary>
        /// finds the right DataTemplate for current displayed entry in ContactCardAppointments.xaml
        /// </summary>
        /// <param name="a_item">the current entry</param>
        /// <param name="a_container">the current owning dependency object</param>
        /// <returns>the selected DataTemplate</returns>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            //for appointment
            Tuple<XPAppointmentGroup, XPAppointmentEntry> appointmentEntry = a_item as Tuple<XPAppointmentGroup, XPAppointmentEntry>;
            // Each group/entry tuple type is tried in turn. A tuple with both parts null falls
            // through and, in the end, yields null.
            if (appointmentEntry != null)
            {
                //if one of both are non-null, go to normal entry
                if (appointmentEntry.Item1 != null || appointmentEntry.Item2 != null)
                {
                    // A group without an entry marks an empty appointment list, which shows the
                    // empty header template.
                    if (appointmentEntry.Item2 == null)
                        return EmptyAppointmentEntryDataTemplate;

                    return AppointmentEntryDataTemplate;
                }
            }

            //for reminder
            Tuple<XPReminderGroup, XPReminderEntry> reminderEntry = a_item as Tuple<XPReminderGroup, XPReminderEntry>;
            // Reminders follow the same rule: a group with a null entry shows the empty template.
            if (reminderEntry != null)
            {
                //if one of both are non-null, go to normal entry
                if (reminderEntry.Item1 != null || reminderEntry.Item2 != null)
                {
                    if (reminderEntry.Item2 == null)
                        return EmptyReminderEntryDataTemplate;

                    return ReminderEntryDataTemplate;
                }
            }

            //for meeting
            Tuple<XPMeetingGroup, XPMeetingEntry> meetingEntry = a_item as Tuple<XPMeetingGroup, XPMeetingEntry>;
            if (meetingEntry != null)
            {
                //if one of both are non-null, go to normal entry
                if (meetingEntry.Item1 != null || meetingEntry.Item2 != null)
                {
                    if (meetingEntry.Item2 == null)
                        return EmptyMeetingEntryDataTemplate;

                    return MeetingEntryDataTemplate;
                }
            }

            // Returned for unknown items and for tuples whose group and entry are both null.
            return null;
        }
    }
}

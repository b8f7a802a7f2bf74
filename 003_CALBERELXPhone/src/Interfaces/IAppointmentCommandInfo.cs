/*
 * Supplies commands for meetings, past meetings, reminders and appointments, each as a pair of a
 * menu command and a default command. Two lookups take an XPAppointmentEntry and return a Tuple of
 * a group and an entry.
 */
using System;
using System.Windows.Input;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface IAppointmentCommandInfo
{
    ICommand GetShowMeetingMenuCommand();
    ICommand GetMeetingDefaultCommand();
    ICommand GetShowPastMeetingMenuCommand();
    ICommand GetPastMeetingDefaultCommand();
    ICommand GetShowReminderMenuCommand();
    ICommand GetReminderDefaultCommand();
    ICommand GetAppointmentMenuCommand();
    ICommand GetAppointmentDefaultCommand();
    Tuple<XPMeetingGroup, XPMeetingEntry> FindMeetingEntryFromAppointment(XPAppointmentEntry a_appointmentEntry);
    Tuple<XPReminderGroup, XPReminderEntry> FindReminderEntryFromAppointment(XPAppointmentEntry a_appointmentEntry);
}

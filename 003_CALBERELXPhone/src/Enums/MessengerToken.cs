/*
 * Named tokens such as Chat, Configuration, ApplicationExit and DashboardCallStateChanged. Members
 * take implicit values 0 through 33 in declaration order, so Chat is 0 and MinimizeTabs is 33, and
 * adding a member in the middle shifts the number of every member after it.
 */
namespace CALBEREL.XPhone.Enums;

public enum MessengerToken
{
    Chat,
    Conversation,
    UserPresence,
    ContactFinder,
    ContactFinderMultiSearch,
    ContactFinderDisposer,
    Configuration,
    ErrorMessage,
    NotificationMessage,
    ApplicationExit,
    Dashboard,
    ResetSearchFilter,
    SoftphoneConfig,
    Device,
    SoftphoneTestCall,
    PauseHIDPhone,
    BusylightTestPlay,
    DeviceLoaded,
    DashboardLoggingChanged,
    TaskBarBadgeCounter,
    OpenPresenceStatusDropDown,
    CreateReminderDialog,
    DashboardCallStateChanged,
    ActiveDeviceChanged,
    ShowError,
    ShowBusyLight,
    ClientIsTerminating,
    CommandLineSearchRequest,
    AppointmentChanged,
    RemovePhoneCallEvent,
    ResetAppModeToActive,
    ViewModule,
    DashboardEnqueueDequeue,
    MinimizeTabs
}

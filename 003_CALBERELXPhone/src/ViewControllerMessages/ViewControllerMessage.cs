/*
 * Describes a message between views and controllers as a state value plus at most one payload. All
 * constructors are protected, so callers get instances through the static factory methods. Each
 * factory fixes one ViewControllerMessageState and, if it takes an argument, stores that argument
 * in the matching property. Payload properties a factory does not set keep their defaults: null
 * for Owner and the two Office 365 data properties, 0 for HelpTopicID. A receiver reads State
 * first and then only the property that goes with it.
 */
using System.Windows;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages {

  /// <summary>
  /// Not sealed, so derived types can reuse the protected constructors and the protected payload
  /// setters.
  /// </summary>
  public class ViewControllerMessage {

    #region Properties

    #region State

    /// <summary>
    /// Set once by every constructor and read-only afterwards; it decides which payload property,
    /// if any, has meaning.
    /// </summary>
    public ViewControllerMessageState State { get; }

    #endregion

    #region Owner

    /// <summary>
    /// Filled only by ConversationPoppedOut; every other factory message leaves it null.
    /// </summary>
    public Window Owner { get; protected set; }

    #endregion

    #region Office365XPhoneMeetingData

    /// <summary>
    /// Set only through CreateOffice365Meeting; null on all other factory messages.
    /// </summary>
    public Office365XPhoneMeetingData Office365XPhoneMeetingData { get; protected set; }

    #endregion

    #region Office365CallNotificationData

    /// <summary>
    /// Set only through CreateOffice365CallNotification; null on all other factory messages.
    /// </summary>
    public Office365CallNotificationData Office365CallNotificationData { get; protected set; }

    #endregion

    #region HelpTopicID

    /// <summary>
    /// Set only through OpenHelp; every other factory message leaves it at 0.
    /// </summary>
    public int HelpTopicID { get; protected set; }

    #endregion

    #endregion

    /// <summary>
    /// Carries no payload; every parameterless factory uses this constructor.
    /// </summary>
    protected ViewControllerMessage(ViewControllerMessageState a_state) {
      State = a_state;
    }

    /// <summary>
    /// Each payload constructor sets State plus exactly one payload property, so a message never
    /// carries two payloads.
    /// </summary>
    protected ViewControllerMessage(ViewControllerMessageState a_state, Window a_owner) {
      State = a_state;
      Owner = a_owner;
    }

    protected ViewControllerMessage(ViewControllerMessageState a_state, Office365XPhoneMeetingData a_office365XPhoneMeetingData) {
      State = a_state;
      Office365XPhoneMeetingData = a_office365XPhoneMeetingData;
    }

    protected ViewControllerMessage(ViewControllerMessageState a_state, Office365CallNotificationData a_office365CallNotificationData) {
      State = a_state;
      Office365CallNotificationData = a_office365CallNotificationData;
    }

    protected ViewControllerMessage(ViewControllerMessageState a_state, int a_helpTopicID) {
      State = a_state;
      HelpTopicID = a_helpTopicID;
    }

    /// <summary>
    /// The parameterless factories differ only in the state they pass, and each call returns a new
    /// instance.
    /// </summary>
    public static ViewControllerMessage TeamPanelDisableAppBarModeForScreenSharing() {
      return new ViewControllerMessage(ViewControllerMessageState.TeamPanelDisableAppBarModeForScreenSharing);
    }

    public static ViewControllerMessage UpdateIsSpeechConversationActive() {
      return new ViewControllerMessage(ViewControllerMessageState.UpdateIsSpeechConversationActive);
    }

    public static ViewControllerMessage TeamPanelEnableAppBarMode() {
      return new ViewControllerMessage(ViewControllerMessageState.TeamPanelEnableAppBarMode);
    }

    /// <summary>
    /// The owner window is stored without a null check, so a null argument yields a message whose
    /// Owner is null.
    /// </summary>
    public static ViewControllerMessage ConversationPoppedOut(Window a_owner) {
      return new ViewControllerMessage(ViewControllerMessageState.ConversationPoppedOut, a_owner);
    }

    public static ViewControllerMessage ConversationPoppedIn() {
      return new ViewControllerMessage(ViewControllerMessageState.ConversationPoppedIn);
    }

    public static ViewControllerMessage ClientHidden() {
      return new ViewControllerMessage(ViewControllerMessageState.ClientHidden);
    }

    public static ViewControllerMessage HideMainWindow() {
      return new ViewControllerMessage(ViewControllerMessageState.HideMainWindow);
    }

    public static ViewControllerMessage TeamDeskAvailableNotAvailable() {
      return new ViewControllerMessage(ViewControllerMessageState.TeamDeskAvailableNotAvailable);
    }

    public static ViewControllerMessage TeamDeskWrapUp() {
      return new ViewControllerMessage(ViewControllerMessageState.TeamDeskWrapUp);
    }

    /// <summary>
    /// Example: OpenHelp(42) yields State OpenHelp and HelpTopicID 42, with Owner and both data
    /// properties null.
    /// </summary>
    public static ViewControllerMessage OpenHelp(int a_helpTopicID) {
      return new ViewControllerMessage(ViewControllerMessageState.OpenHelp, a_helpTopicID);
    }

    public static ViewControllerMessage StartO365ClientCalendarSync() {
      return new ViewControllerMessage(ViewControllerMessageState.StartO365ClientCalendarSync);
    }

    public static ViewControllerMessage StopO365ClientCalendarSync() {
      return new ViewControllerMessage(ViewControllerMessageState.StopO365ClientCalendarSync);
    }

    public static ViewControllerMessage O365ClientCalendarSyncCompleted() {
      return new ViewControllerMessage(ViewControllerMessageState.O365ClientCalendarSyncCompleted);
    }

    public static ViewControllerMessage RestartOffice365Sync() {
      return new ViewControllerMessage(ViewControllerMessageState.RestartOffice365Sync);
    }

    public static ViewControllerMessage Office365SyncCategories() {
      return new ViewControllerMessage(ViewControllerMessageState.Office365SyncCategories);
    }

    public static ViewControllerMessage PrepareOffice365Meeting() {
      return new ViewControllerMessage(ViewControllerMessageState.PrepareOffice365Meeting);
    }

    public static ViewControllerMessage CreateOffice365MeetingWindow() {
      return new ViewControllerMessage(ViewControllerMessageState.CreateOffice365MeetingWindow);
    }

    /// <summary>
    /// The meeting data is stored without a null check; a null argument gives a
    /// CreateOffice365Meeting message with no data.
    /// </summary>
    public static ViewControllerMessage CreateOffice365Meeting(Office365XPhoneMeetingData a_meetingData) {
      return new ViewControllerMessage(ViewControllerMessageState.CreateOffice365Meeting, a_meetingData);
    }

    /// <summary>
    /// As with meeting data, a null notification argument is stored as is and surfaces as a null
    /// Office365CallNotificationData.
    /// </summary>
    public static ViewControllerMessage CreateOffice365CallNotification(Office365CallNotificationData a_callNotificationData) {
      return new ViewControllerMessage(ViewControllerMessageState.CreateOffice365CallNotification, a_callNotificationData);
    }
  }

}

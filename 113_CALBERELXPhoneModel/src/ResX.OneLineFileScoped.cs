/*
 * Gives named, static access to localized text in the "XPhoneModel" resource set through a partial
 * class. Most entries come in pairs. One member asks ATResourceServices for the text at the moment
 * it is read, and a matching "Obj" member builds a new ATResourceString from the same set name and
 * key. Entries that take a placeholder value are methods with one object parameter, which is
 * passed on to ATResourceServices.Format or to the ATResourceString constructor. No member keeps a
 * field or cache, so every read calls into ATResourceServices again or allocates a new object.
 */
namespace CALBEREL.XPhone.Model;

using CALBEREL.Atlas.Resource;

internal sealed partial class ResX
{
	/// <summary>
	/// This key has only the object form in this list. The getter hands the set name and key to the
	/// ATResourceString constructor and makes no text lookup itself, so callers get a new
	/// ATResourceString on every read rather than a string.
	/// </summary>
	public static ATResourceString Ids_ReminderDelayBy30MinutesObj { get { return new ATResourceString("XPhoneModel", "ids_ReminderDelayBy30Minutes"); } }

	/// <summary>
	/// String form: each read calls ATResourceServices.GetString with the set "XPhoneModel" and the
	/// key literal. The result is returned directly and stored nowhere in this class, so repeated
	/// reads repeat the call.
	/// </summary>
	public static string Ids_Duration { get { return ATResourceServices.GetString("XPhoneModel", "ids_Duration"); } }
	/// <summary>
	/// The object form must use exactly the same set name and key literal as its string twin on the
	/// line above. When a key is renamed, both members of the pair have to change together or the
	/// two will resolve different entries.
	/// </summary>
	public static ATResourceString Ids_DurationObj { get { return new ATResourceString("XPhoneModel", "ids_Duration"); } }

	/// <summary>
	/// The property name is never used in the lookup; only the quoted literal is. Here the property
	/// starts with "Ids_" while the key starts with lowercase "ids_", so the two spellings need not
	/// match.
	/// </summary>
	public static string Ids_FederationContactRequests_NoEntries { get { return ATResourceServices.GetString("XPhoneModel", "ids_FederationContactRequests_NoEntries"); } }
	public static ATResourceString Ids_FederationContactRequests_NoEntriesObj { get { return new ATResourceString("XPhoneModel", "ids_FederationContactRequests_NoEntries"); } }

	/// <summary>
	/// This key begins with uppercase "Ids_", unlike the "ids_" keys above it. Both spellings occur
	/// throughout the class, so a new entry should copy its key exactly as spelled in the resource
	/// entry rather than deriving it from the property name.
	/// </summary>
	public static string Ids_TeamList_ViewLastNameLongFirstNameShort { get { return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewLastNameLongFirstNameShort"); } }
	public static ATResourceString Ids_TeamList_ViewLastNameLongFirstNameShortObj { get { return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewLastNameLongFirstNameShort"); } }

	public static string Ids_Relationship_CoworkerCmdText { get { return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_CoworkerCmdText"); } }
	public static ATResourceString Ids_Relationship_CoworkerCmdTextObj { get { return new ATResourceString("XPhoneModel", "Ids_Relationship_CoworkerCmdText"); } }

	/// <summary>
	/// The key suffix "SenderId" is kept verbatim in both members. Any typo in the literal fails
	/// only at lookup time, not at compile time, because the key is a plain string.
	/// </summary>
	public static string Ids_Journal_SenderId { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_SenderId"); } }
	public static ATResourceString Ids_Journal_SenderIdObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_SenderId"); } }

	/// <summary>
	/// The property segment "Cmd" maps to a lowercase "cmd" in the key ("ids_cmd_..."). Property
	/// casing is therefore no guide to key casing, and the two must be edited independently.
	/// </summary>
	public static string Ids_Cmd_ConversationMemberSetRoleModerator { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMemberSetRoleModerator"); } }
	public static ATResourceString Ids_Cmd_ConversationMemberSetRoleModeratorObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMemberSetRoleModerator"); } }

	/// <summary>
	/// This entry sits next to the "ViewLastNameLongFirstNameShort" entry and differs only in its
	/// final word. Both literal keys must stay distinct, or the two properties would return the
	/// same text.
	/// </summary>
	public static string Ids_TeamList_ViewLastNameLongFirstNameLong { get { return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewLastNameLongFirstNameLong"); } }
	public static ATResourceString Ids_TeamList_ViewLastNameLongFirstNameLongObj { get { return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewLastNameLongFirstNameLong"); } }

	/// <summary>
	/// Error-text entries like this one are ordinary string properties. Using one inside an
	/// exception message performs the resource lookup at the moment the message expression is
	/// evaluated.
	/// </summary>
	public static string Ids_Ex_DeviceAuthenticationTimeout { get { return ATResourceServices.GetString("XPhoneModel", "ids_ex_DeviceAuthenticationTimeout"); } }
	public static ATResourceString Ids_Ex_DeviceAuthenticationTimeoutObj { get { return new ATResourceString("XPhoneModel", "ids_ex_DeviceAuthenticationTimeout"); } }

	/// <summary>
	/// Formatted entry, so it is a method rather than a property. Calling
	/// Ids_ContactTeamInfo_NextAppointment(x) runs ATResourceServices.Format("XPhoneModel",
	/// "Ids_ContactTeamInfo_NextAppointment", x). Because arg0 is typed object, any value is
	/// accepted and a value type is boxed; turning it into text is left to Format.
	/// </summary>
	public static string Ids_ContactTeamInfo_NextAppointment(object arg0) { return ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_NextAppointment", arg0); }
	/// <summary>
	/// The object form of a formatted entry passes the same set, key and the argument given at this
	/// call to the ATResourceString constructor. Two calls with different arguments therefore yield
	/// two separate objects built from different values.
	/// </summary>
	public static ATResourceString Ids_ContactTeamInfo_NextAppointmentObj(object arg0) { return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_NextAppointment", arg0); }

	public static string Ids_Journal_SetToRead { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_SetToRead"); } }
	public static ATResourceString Ids_Journal_SetToReadObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_SetToRead"); } }

	/// <summary>
	/// Reminder keys here use the lowercase "ids_" prefix. Compare the reminder entry further down
	/// whose key keeps "Ids_", where the casing differs within the same group.
	/// </summary>
	public static string Ids_Reminder_CloseWindowTooltipText { get { return ATResourceServices.GetString("XPhoneModel", "ids_Reminder_CloseWindowTooltipText"); } }
	public static ATResourceString Ids_Reminder_CloseWindowTooltipTextObj { get { return new ATResourceString("XPhoneModel", "ids_Reminder_CloseWindowTooltipText"); } }

	public static string Ids_Journal_CallNotification { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_CallNotification"); } }
	public static ATResourceString Ids_Journal_CallNotificationObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_CallNotification"); } }

	public static string Ids_Contact_Country { get { return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Country"); } }
	public static ATResourceString Ids_Contact_CountryObj { get { return new ATResourceString("XPhoneModel", "ids_Contact_Country"); } }

	/// <summary>
	/// Formatted entry taking one argument. For example, passing the int 3 boxes it to object
	/// before it reaches Format together with the key "ids_ContactList_Toast_NewGroups".
	/// </summary>
	public static string Ids_ContactList_Toast_NewGroups(object arg0) { return ATResourceServices.Format("XPhoneModel", "ids_ContactList_Toast_NewGroups", arg0); }
	public static ATResourceString Ids_ContactList_Toast_NewGroupsObj(object arg0) { return new ATResourceString("XPhoneModel", "ids_ContactList_Toast_NewGroups", arg0); }

	public static string Ids_ContactTeamInfo_ACD_WorkingAfterCall { get { return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_ACD_WorkingAfterCall"); } }
	public static ATResourceString Ids_ContactTeamInfo_ACD_WorkingAfterCallObj { get { return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ACD_WorkingAfterCall"); } }

	/// <summary>
	/// Formatted entry with key "Ids_Relationship_DefaultActive". The string method resolves and
	/// formats on each call, while the Obj method below only constructs an ATResourceString from
	/// the key and argument.
	/// </summary>
	public static string Ids_Relationship_DefaultActive(object arg0) { return ATResourceServices.Format("XPhoneModel", "Ids_Relationship_DefaultActive", arg0); }
	public static ATResourceString Ids_Relationship_DefaultActiveObj(object arg0) { return new ATResourceString("XPhoneModel", "Ids_Relationship_DefaultActive", arg0); }

	public static string Ids_Cmd_ChatConnectTT { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatConnectTT"); } }
	public static ATResourceString Ids_Cmd_ChatConnectTTObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ChatConnectTT"); } }

	/// <summary>
	/// The two connection-state entries ("OfflineAutoReconnect" here and "OfflineMode" further
	/// down) are separate keys with independent lookups. Changing one literal does not affect the
	/// other.
	/// </summary>
	public static string Ids_ConnectionState_OfflineAutoReconnect { get { return ATResourceServices.GetString("XPhoneModel", "ids_ConnectionState_OfflineAutoReconnect"); } }
	public static ATResourceString Ids_ConnectionState_OfflineAutoReconnectObj { get { return new ATResourceString("XPhoneModel", "ids_ConnectionState_OfflineAutoReconnect"); } }

	public static string Ids_Dial_NoNumbers { get { return ATResourceServices.GetString("XPhoneModel", "ids_Dial_NoNumbers"); } }
	public static ATResourceString Ids_Dial_NoNumbersObj { get { return new ATResourceString("XPhoneModel", "ids_Dial_NoNumbers"); } }

	public static string Ids_Journal_Subject { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_Subject"); } }
	public static ATResourceString Ids_Journal_SubjectObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_Subject"); } }

	/// <summary>
	/// TeamList keys in this class mostly keep the uppercase "Ids_" prefix, but not all of them.
	/// The tooltip entries use lowercase "ids_", so casing must be checked per key.
	/// </summary>
	public static string Ids_TeamList_SortHeader { get { return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_SortHeader"); } }
	public static ATResourceString Ids_TeamList_SortHeaderObj { get { return new ATResourceString("XPhoneModel", "Ids_TeamList_SortHeader"); } }

	public static string Ids_ConnectionState_OfflineMode { get { return ATResourceServices.GetString("XPhoneModel", "ids_ConnectionState_OfflineMode"); } }
	public static ATResourceString Ids_ConnectionState_OfflineModeObj { get { return new ATResourceString("XPhoneModel", "ids_ConnectionState_OfflineMode"); } }

	public static string Ids_Cmd_ConversationMeetingSelfRemove { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMeetingSelfRemove"); } }
	public static ATResourceString Ids_Cmd_ConversationMeetingSelfRemoveObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMeetingSelfRemove"); } }

	public static string Ids_TeamList_ViewDisplayName { get { return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewDisplayName"); } }
	public static ATResourceString Ids_TeamList_ViewDisplayNameObj { get { return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewDisplayName"); } }

	/// <summary>
	/// This key uses the "ids_ex_" prefix shared by the other error entries, such as the device
	/// authentication timeout above. The property segment "Ex" is capitalised differently from the
	/// key.
	/// </summary>
	public static string Ids_Ex_UnknownError { get { return ATResourceServices.GetString("XPhoneModel", "ids_ex_UnknownError"); } }
	public static ATResourceString Ids_Ex_UnknownErrorObj { get { return new ATResourceString("XPhoneModel", "ids_ex_UnknownError"); } }

	public static string Ids_Cmd_ChatClose { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatClose"); } }
	public static ATResourceString Ids_Cmd_ChatCloseObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ChatClose"); } }

	public static string Ids_Journal_Conference { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_Conference"); } }
	public static ATResourceString Ids_Journal_ConferenceObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_Conference"); } }

	/// <summary>
	/// The key "ids_JournalCallFollowUp_Outgoing" has no underscore between "Journal" and
	/// "CallFollowUp", unlike most journal keys. The literal is used as written, so it must not be
	/// adjusted to the common pattern.
	/// </summary>
	public static string Ids_JournalCallFollowUp_Outgoing { get { return ATResourceServices.GetString("XPhoneModel", "ids_JournalCallFollowUp_Outgoing"); } }
	public static ATResourceString Ids_JournalCallFollowUp_OutgoingObj { get { return new ATResourceString("XPhoneModel", "ids_JournalCallFollowUp_Outgoing"); } }

	public static string Ids_Journal_Resolution { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_Resolution"); } }
	public static ATResourceString Ids_Journal_ResolutionObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_Resolution"); } }

	public static string Ids_Relationship_ObservedUserCmdText { get { return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_ObservedUserCmdText"); } }
	public static ATResourceString Ids_Relationship_ObservedUserCmdTextObj { get { return new ATResourceString("XPhoneModel", "Ids_Relationship_ObservedUserCmdText"); } }

	/// <summary>
	/// This reminder key starts with uppercase "Ids_", while the neighbouring reminder keys
	/// ("ids_Reminder_CloseWindowTooltipText", "ids_Reminder_AddTooltipText") use lowercase. The
	/// spelling is kept exactly because it is the only link to the resource entry.
	/// </summary>
	public static string Ids_Reminder_OutlookError { get { return ATResourceServices.GetString("XPhoneModel", "Ids_Reminder_OutlookError"); } }
	public static ATResourceString Ids_Reminder_OutlookErrorObj { get { return new ATResourceString("XPhoneModel", "Ids_Reminder_OutlookError"); } }

	/// <summary>
	/// Formatted TeamList entry whose key uses lowercase "ids_", unlike the view and sort keys of
	/// the same group. Calling it with a value v runs Format("XPhoneModel",
	/// "ids_TeamList_RegisterToolTip", v).
	/// </summary>
	public static string Ids_TeamList_RegisterToolTip(object arg0) { return ATResourceServices.Format("XPhoneModel", "ids_TeamList_RegisterToolTip", arg0); }
	public static ATResourceString Ids_TeamList_RegisterToolTipObj(object arg0) { return new ATResourceString("XPhoneModel", "ids_TeamList_RegisterToolTip", arg0); }

	public static string Ids_Journal_UsedDevice { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_UsedDevice"); } }
	public static ATResourceString Ids_Journal_UsedDeviceObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_UsedDevice"); } }

	public static string Ids_ContactList_GroupAddNewContactTooltipText { get { return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_GroupAddNewContactTooltipText"); } }
	public static ATResourceString Ids_ContactList_GroupAddNewContactTooltipTextObj { get { return new ATResourceString("XPhoneModel", "Ids_ContactList_GroupAddNewContactTooltipText"); } }

	public static string Ids_Cmd_ChatAcceptTT { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatAcceptTT"); } }
	public static ATResourceString Ids_Cmd_ChatAcceptTTObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ChatAcceptTT"); } }

	public static string Ids_Cmd_ConversationAddContactTT { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationAddContactTT"); } }
	public static ATResourceString Ids_Cmd_ConversationAddContactTTObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ConversationAddContactTT"); } }

	public static string Ids_Cmd_ConversationFromContactTT { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationFromContactTT"); } }
	public static ATResourceString Ids_Cmd_ConversationFromContactTTObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ConversationFromContactTT"); } }

	public static string Ids_NoUserContactSelected { get { return ATResourceServices.GetString("XPhoneModel", "ids_NoUserContactSelected"); } }
	public static ATResourceString Ids_NoUserContactSelectedObj { get { return new ATResourceString("XPhoneModel", "ids_NoUserContactSelected"); } }

	public static string Ids_Relationship_NoneTooltipText { get { return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_NoneTooltipText"); } }
	public static ATResourceString Ids_Relationship_NoneTooltipTextObj { get { return new ATResourceString("XPhoneModel", "Ids_Relationship_NoneTooltipText"); } }

	public static string Ids_Journal_VoiceMailDescr { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_VoiceMailDescr"); } }
	public static ATResourceString Ids_Journal_VoiceMailDescrObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_VoiceMailDescr"); } }

	/// <summary>
	/// Another TeamList tooltip key with lowercase "ids_", matching the register tooltip above
	/// rather than the uppercase view keys.
	/// </summary>
	public static string Ids_TeamList_HangUpToolTip { get { return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_HangUpToolTip"); } }
	public static ATResourceString Ids_TeamList_HangUpToolTipObj { get { return new ATResourceString("XPhoneModel", "ids_TeamList_HangUpToolTip"); } }

	public static string Ids_Reminder_AddTooltipText { get { return ATResourceServices.GetString("XPhoneModel", "ids_Reminder_AddTooltipText"); } }
	public static ATResourceString Ids_Reminder_AddTooltipTextObj { get { return new ATResourceString("XPhoneModel", "ids_Reminder_AddTooltipText"); } }

	public static string Ids_ForwardingConfiguration_ExternalCalls { get { return ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_ExternalCalls"); } }
	public static ATResourceString Ids_ForwardingConfiguration_ExternalCallsObj { get { return new ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_ExternalCalls"); } }

	public static string Ids_ConfigurationPresence_TeamDeskLogOff { get { return ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskLogOff"); } }
	public static ATResourceString Ids_ConfigurationPresence_TeamDeskLogOffObj { get { return new ATResourceString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskLogOff"); } }

	public static string Ids_JournalFilter_Outgoing { get { return ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Outgoing"); } }
	public static ATResourceString Ids_JournalFilter_OutgoingObj { get { return new ATResourceString("XPhoneModel", "ids_JournalFilter_Outgoing"); } }

	public static string Ids_JournalFilter_Error { get { return ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Error"); } }
	public static ATResourceString Ids_JournalFilter_ErrorObj { get { return new ATResourceString("XPhoneModel", "ids_JournalFilter_Error"); } }

	/// <summary>
	/// Formatted entry whose key lacks the underscore after "Journal"
	/// ("Ids_JournalAdditionalMembers"). The single argument is forwarded unchanged to Format, or
	/// to the constructor in the Obj form.
	/// </summary>
	public static string Ids_JournalAdditionalMembers(object arg0) { return ATResourceServices.Format("XPhoneModel", "Ids_JournalAdditionalMembers", arg0); }
	public static ATResourceString Ids_JournalAdditionalMembersObj(object arg0) { return new ATResourceString("XPhoneModel", "Ids_JournalAdditionalMembers", arg0); }

	public static string Ids_Journal_NumberOfPages { get { return ATResourceServices.GetString("XPhoneModel", "ids_Journal_NumberOfPages"); } }
	public static ATResourceString Ids_Journal_NumberOfPagesObj { get { return new ATResourceString("XPhoneModel", "ids_Journal_NumberOfPages"); } }

	public static string Ids_TeamList_ContactInfoTextCompany { get { return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ContactInfoTextCompany"); } }
	public static ATResourceString Ids_TeamList_ContactInfoTextCompanyObj { get { return new ATResourceString("XPhoneModel", "Ids_TeamList_ContactInfoTextCompany"); } }

	/// <summary>
	/// Unlike the other command entries, this key keeps an uppercase "Ids_Cmd_" prefix. Each
	/// literal must be copied as is when adding or moving entries.
	/// </summary>
	public static string Ids_Cmd_DropDownConversationMember { get { return ATResourceServices.GetString("XPhoneModel", "Ids_Cmd_DropDownConversationMember"); } }
	public static ATResourceString Ids_Cmd_DropDownConversationMemberObj { get { return new ATResourceString("XPhoneModel", "Ids_Cmd_DropDownConversationMember"); } }

	public static string Ids_Cmd_ConversationMeetingNewTT { get { return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMeetingNewTT"); } }
	public static ATResourceString Ids_Cmd_ConversationMeetingNewTTObj { get { return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMeetingNewTT"); } }

	/// <summary>
	/// A long key like this one has no compile-time check against the resource set. A mismatch only
	/// shows when the property is read and ATResourceServices.GetString is called.
	/// </summary>
	public static string Ids_JournalFilter_CallCenterMissedWithoutCallback { get { return ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_CallCenterMissedWithoutCallback"); } }
	public static ATResourceString Ids_JournalFilter_CallCenterMissedWithoutCallbackObj { get { return new ATResourceString("XPhoneModel", "ids_JournalFilter_CallCenterMissedWithoutCallback"); } }

	/// <summary>
	/// The property capitalises "TeamInfo" while the key starts with lowercase "ids_teamInfo". As
	/// everywhere in this class, only the quoted key is used for the lookup.
	/// </summary>
	public static string Ids_TeamInfoScreenSharingPresenter { get { return ATResourceServices.GetString("XPhoneModel", "ids_teamInfoScreenSharingPresenter"); } }
	public static ATResourceString Ids_TeamInfoScreenSharingPresenterObj { get { return new ATResourceString("XPhoneModel", "ids_teamInfoScreenSharingPresenter"); } }

	public static string Ids_TeamInfoScreenSharingViewer { get { return ATResourceServices.GetString("XPhoneModel", "ids_teamInfoScreenSharingViewer"); } }
	/// <summary>
	/// The last object-form entry follows the same rule as the others: each read builds a new
	/// ATResourceString from "XPhoneModel" and the key, and keeps nothing for later reads.
	/// </summary>
	public static ATResourceString Ids_TeamInfoScreenSharingViewerObj { get { return new ATResourceString("XPhoneModel", "ids_teamInfoScreenSharingViewer"); } }
}

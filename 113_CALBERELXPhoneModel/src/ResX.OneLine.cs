/*
 * Exposes localized text for the XPhoneModel resource set as static members, one resource key per
 * entry. Most entries come as a pair. The string member asks ATResourceServices for the text at
 * once, through GetString, or through Format for entries that take arg0. The Obj member instead
 * returns a new ATResourceString built from the same set name and key, plus the argument array
 * where there is one. No member stores anything or depends on another, so members can be read in
 * any order and from any caller inside the assembly.
 */
namespace CALBEREL.XPhone.Model
{
    internal sealed partial class ResX
    {
        /// <summary>
        /// Each read of this getter runs a fresh GetString call with the set name XPhoneModel and
        /// the key ids_JournalOnePage; nothing is kept between reads. Code that needs the same text
        /// many times in a loop can read it once into a local.
        /// </summary>
        public static string Ids_JournalOnePage { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalOnePage"); } }
        /// <summary>
        /// Returns a newly constructed ATResourceString on every access, so two reads never yield
        /// the same reference. Compare the objects by their content, if ATResourceString supports
        /// that, never with reference equality. The set name and key must stay identical to the
        /// string getter above, or the two forms will point at different entries.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalOnePageObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalOnePage"); } }
        public static string Ids_Journal_ContinueChatTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_ContinueChatTT"); } }
        /// <summary>
        /// Built from the same literal key as the string getter on the previous line. An edit to
        /// one of the pair's keys has to be repeated in the other.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_ContinueChatTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_ContinueChatTT"); } }
        public static string Ids_MediaStatus_DesktopSharing_InactiveCtrlLevel { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_DesktopSharing_InactiveCtrlLevel"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_DesktopSharing_InactiveCtrlLevelObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_DesktopSharing_InactiveCtrlLevel"); } }
        /// <summary>
        /// Unlike most keys above, this literal starts with uppercase Ids_, matching the property
        /// name exactly. Keep each literal exactly as written when editing. Nothing in this class
        /// normalizes the case of keys, so changing the case changes the key that is handed to
        /// GetString.
        /// </summary>
        public static string Ids_Relationship_DefaultNotActive { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_DefaultNotActive"); } }
        /// <summary>
        /// Uses the uppercase Ids_ key of its string partner. For example, if the key were lowered
        /// to ids_Relationship_DefaultNotActive here only, the Obj form and the string form would
        /// carry different keys.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_DefaultNotActiveObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_DefaultNotActive"); } }
        /// <summary>
        /// A plain, parameterless lookup. Whatever placeholders the stored text might contain are
        /// not filled here, because GetString receives no arguments.
        /// </summary>
        public static string Ids_Journal_DeleteEntryMultiselectCmdText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_DeleteEntryMultiselectCmdText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_DeleteEntryMultiselectCmdTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_DeleteEntryMultiselectCmdText"); } }
        public static string Ids_Journal_JournalMeetingGroupPast { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_JournalMeetingGroupPast"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_JournalMeetingGroupPastObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_JournalMeetingGroupPast"); } }
        /// <summary>
        /// A method rather than a property because it needs an argument. arg0 is wrapped into a new
        /// one-element object array and handed to Format with the set name and key. For example, a
        /// call with 42 passes new object[] { 42 }. A call with null still passes an array of
        /// length 1 whose single element is null, not a null array.
        /// </summary>
        public static string Ids_TeamList_SortByCallnumber(object arg0) { return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_TeamList_SortByCallnumber", new object[] { arg0}); }
        /// <summary>
        /// Builds the argument array at call time, exactly as the string method on the previous
        /// line does, and hands it to the ATResourceString constructor. A fresh array and a fresh
        /// object are created on every call.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_SortByCallnumberObj(object arg0) { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_SortByCallnumber", new object[] { arg0}); }
        public static string Ids_Relationship_AssistantCmdDescription { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_AssistantCmdDescription"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_AssistantCmdDescriptionObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_AssistantCmdDescription"); } }
        public static string Ids_Relationship_CoworkerTooltipText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_CoworkerTooltipText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_CoworkerTooltipTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_CoworkerTooltipText"); } }
        public static string Ids_TeamList_ContactOption_OneLine { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactOption_OneLine"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_ContactOption_OneLineObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_ContactOption_OneLine"); } }
        /// <summary>
        /// A parameterless lookup from the Contact group, using the lowercase ids_Contact_ prefix
        /// in its key.
        /// </summary>
        public static string Ids_Contact_ExternalContactType { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_ExternalContactType"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_ExternalContactTypeObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_ExternalContactType"); } }
        public static string Ids_Journal_DeleteEntry { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_DeleteEntry"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_DeleteEntryObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_DeleteEntry"); } }
        public static string Ids_Relationship_Default { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_Default"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_DefaultObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_Default"); } }
        /// <summary>
        /// Returns text for the key ids_CallHistory_Pickup each time it is read. This getter shares
        /// nothing with the neighboring Journal or Reminder members.
        /// </summary>
        public static string Ids_CallHistory_Pickup { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CallHistory_Pickup"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CallHistory_PickupObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CallHistory_Pickup"); } }
        public static string Ids_ContactList_RemoveFromGroupTooltipText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_RemoveFromGroupTooltipText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_RemoveFromGroupTooltipTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_RemoveFromGroupTooltipText"); } }
        public static string Ids_Contact_Salutation { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_Salutation"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_SalutationObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_Salutation"); } }
        /// <summary>
        /// The key ids_Today is looked up as a fixed string. No date value is supplied to the
        /// lookup, so any date in the displayed text has to be added by the caller.
        /// </summary>
        public static string Ids_Today { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Today"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TodayObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Today"); } }
        public static string Ids_Journal_SetToUnreadTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_SetToUnreadTT"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_SetToUnreadTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_SetToUnreadTT"); } }
        public static string Ids_Number_Fax { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Number_Fax"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Number_FaxObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Number_Fax"); } }
        /// <summary>
        /// The key here starts with uppercase Ids_ even though the member belongs to the
        /// ContactList group, whose other keys in this class use lowercase ids_. The literal is
        /// what counts for the lookup.
        /// </summary>
        public static string Ids_ContactList_RelationshipDiagnosticTooltipText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipDiagnosticTooltipText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_RelationshipDiagnosticTooltipTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDiagnosticTooltipText"); } }
        public static string Ids_MediaStatus_Speech_Active { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Speech_Active"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Speech_ActiveObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Speech_Active"); } }
        /// <summary>
        /// A simple lookup from the ConfigurationPresence group. It takes no arguments, so the
        /// returned text is the stored string itself.
        /// </summary>
        public static string Ids_ConfigurationPresence_ACDLogOn { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_ACDLogOn"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ConfigurationPresence_ACDLogOnObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ConfigurationPresence_ACDLogOn"); } }
        /// <summary>
        /// Note that the key literal is ids_ctiLineAuthenticationDetails, with cti in lowercase,
        /// while the property spells it Cti. If arg0 holds an object[] value, it is not spread into
        /// separate arguments: the new array becomes { thatArray }, a single element, so Format
        /// sees only one argument.
        /// </summary>
        public static string Ids_CtiLineAuthenticationDetails(object arg0) { return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_ctiLineAuthenticationDetails", new object[] { arg0}); }
        /// <summary>
        /// Carries the same lowercase-cti key and the same one-element array shape as the Format
        /// call above. The two must change together when the key or the argument count changes.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CtiLineAuthenticationDetailsObj(object arg0) { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ctiLineAuthenticationDetails", new object[] { arg0}); }
        /// <summary>
        /// The property prefix Ids_Cmd_ maps to a key starting with ids_cmd_, all lowercase up to
        /// the command name. The same pattern holds for every Ids_Cmd_ member in this class.
        /// </summary>
        public static string Ids_Cmd_ConversationTerminate { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationTerminate"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationTerminateObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationTerminate"); } }
        public static string Ids_Journal_MissedCallDescr { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_MissedCallDescr"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_MissedCallDescrObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_MissedCallDescr"); } }
        public static string Ids_CannotDoAction { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CannotDoAction"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CannotDoActionObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CannotDoAction"); } }
        public static string Ids_ContactCard_CouldNotLoadContact { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactCard_CouldNotLoadContact"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactCard_CouldNotLoadContactObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactCard_CouldNotLoadContact"); } }
        /// <summary>
        /// For example, Ids_JournalDuration_Min(5) calls Format with the key
        /// ids_JournalDuration_Min and new object[] { 5 }. Placing that value into the text is the
        /// job of Format, not of this method.
        /// </summary>
        public static string Ids_JournalDuration_Min(object arg0) { return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_JournalDuration_Min", new object[] { arg0}); }
        /// <summary>
        /// Keeps the duration argument inside the ATResourceString instead of producing a string
        /// now. Callers that need the final text at once should use the string method above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalDuration_MinObj(object arg0) { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalDuration_Min", new object[] { arg0}); }
        public static string Ids_Relationship_UnknownPersonTooltipText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_UnknownPersonTooltipText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_UnknownPersonTooltipTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_UnknownPersonTooltipText"); } }
        public static string Ids_Journal_OutgoingMissedCall { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OutgoingMissedCall"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OutgoingMissedCallObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OutgoingMissedCall"); } }
        /// <summary>
        /// A parameterless Meeting lookup. Its key literal matches the property name apart from the
        /// leading lowercase i.
        /// </summary>
        public static string Ids_Meeting_ModeratorRoleForExternalNotPossible { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Meeting_ModeratorRoleForExternalNotPossible"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Meeting_ModeratorRoleForExternalNotPossibleObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Meeting_ModeratorRoleForExternalNotPossible"); } }
        public static string Ids_Cmd_SetupConferenceTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_SetupConferenceTT"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_SetupConferenceTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_SetupConferenceTT"); } }
        public static string Ids_ReminderSetDone { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderSetDone"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderSetDoneObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderSetDone"); } }
        public static string Ids_ContactList_RemoveFromGroupCmdText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_RemoveFromGroupCmdText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_RemoveFromGroupCmdTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_RemoveFromGroupCmdText"); } }
        public static string Ids_CannotSaveAnnouncement { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CannotSaveAnnouncement"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CannotSaveAnnouncementObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CannotSaveAnnouncement"); } }
        /// <summary>
        /// Note that this Relationship key starts with lowercase ids_, unlike the uppercase
        /// Ids_Relationship_ keys around it. Do not align it with its neighbors, because that would
        /// change the key passed to GetString.
        /// </summary>
        public static string Ids_Relationship_ChangingRelationshipNotAllowed { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Relationship_ChangingRelationshipNotAllowed"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_ChangingRelationshipNotAllowedObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Relationship_ChangingRelationshipNotAllowed"); } }
        /// <summary>
        /// This one goes back to the uppercase Ids_Relationship_ key form. The literal again
        /// matches the property name exactly.
        /// </summary>
        public static string Ids_Relationship_DefaultNoActiveVIP { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_DefaultNoActiveVIP"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_DefaultNoActiveVIPObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_DefaultNoActiveVIP"); } }
        public static string Ids_Journal_SendedFaxDescr { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_SendedFaxDescr"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_SendedFaxDescrObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_SendedFaxDescr"); } }
        /// <summary>
        /// Wraps the single arg0 in an array for Format under the key
        /// ids_ContactList_Toast_OneNewGroup. The related GroupsRemoved entry further down takes no
        /// argument, so only this form can carry a value into its text.
        /// </summary>
        public static string Ids_ContactList_Toast_OneNewGroup(object arg0) { return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_ContactList_Toast_OneNewGroup", new object[] { arg0}); }
        /// <summary>
        /// Holds the same one-element argument array as its string partner. Each call creates both
        /// a new array and a new ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_Toast_OneNewGroupObj(object arg0) { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_Toast_OneNewGroup", new object[] { arg0}); }
        public static string Ids_Journal_ReceivedFaxDescr { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_ReceivedFaxDescr"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_ReceivedFaxDescrObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_ReceivedFaxDescr"); } }
        public static string Ids_Journal_SendedFaxErrorDescr { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_SendedFaxErrorDescr"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_SendedFaxErrorDescrObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_SendedFaxErrorDescr"); } }
        public static string Ids_ContactList_GroupMoveTooltipText { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupMoveTooltipText"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupMoveTooltipTextObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupMoveTooltipText"); } }
        /// <summary>
        /// The 15 exists only in the key and property name. No number is passed to GetString, so
        /// showing a different delay needs a different key, not a different argument.
        /// </summary>
        public static string Ids_ReminderDelayBy15Minutes { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderDelayBy15Minutes"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderDelayBy15MinutesObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderDelayBy15Minutes"); } }
        public static string Ids_JournalFilter_CallCenter { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_CallCenter"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_CallCenterObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_CallCenter"); } }
        /// <summary>
        /// Takes no argument, unlike the OneNewGroup method above, so the text comes back exactly
        /// as stored for ids_ContactList_Toast_GroupsRemoved.
        /// </summary>
        public static string Ids_ContactList_Toast_GroupsRemoved { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_Toast_GroupsRemoved"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_Toast_GroupsRemovedObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_Toast_GroupsRemoved"); } }
        /// <summary>
        /// The property prefix Ids_Ex_ corresponds to the lowercase key prefix ids_ex_. For
        /// example, this getter looks up ids_ex_DeviceOffline.
        /// </summary>
        public static string Ids_Ex_DeviceOffline { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ex_DeviceOffline"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Ex_DeviceOfflineObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ex_DeviceOffline"); } }
        /// <summary>
        /// The trailing 1 is part of the key ids_Conversation_ConferenceActive1 and is not an
        /// argument. No value is passed to the lookup.
        /// </summary>
        public static string Ids_Conversation_ConferenceActive1 { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conversation_ConferenceActive1"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_ConferenceActive1Obj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_ConferenceActive1"); } }
        public static string Ids_Cmd_TeamCallPickupTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_TeamCallPickupTT"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_TeamCallPickupTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_TeamCallPickupTT"); } }
        public static string Ids_Cmd_ConversationMemberRemoveTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMemberRemoveTT"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationMemberRemoveTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationMemberRemoveTT"); } }
        public static string Ids_Number_Additional { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Number_Additional"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Number_AdditionalObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Number_Additional"); } }
        /// <summary>
        /// Another ids_cmd_ key. The property is read-only and computes its text on each access,
        /// like every parameterless member here.
        /// </summary>
        public static string Ids_Cmd_DropSignallingPrepareChatTT { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropSignallingPrepareChatTT"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_DropSignallingPrepareChatTTObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_DropSignallingPrepareChatTT"); } }
        public static string Ids_Reminder_ReminderGroupDone { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Reminder_ReminderGroupDone"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Reminder_ReminderGroupDoneObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Reminder_ReminderGroupDone"); } }
        public static string Ids_Cmd_DropDownDial { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropDownDial"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_DropDownDialObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_DropDownDial"); } }
        public static string Ids_Contact_MailAdditional { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_MailAdditional"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_MailAdditionalObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_MailAdditional"); } }
        public static string Ids_Journal_NoMessageForVoiceMail { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_NoMessageForVoiceMail"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_NoMessageForVoiceMailObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_NoMessageForVoiceMail"); } }
        /// <summary>
        /// Uses the ids_ex_ key prefix, like Ids_Ex_DeviceOffline above. The value is returned as
        /// text rather than thrown, so turning it into an exception is left to the caller.
        /// </summary>
        public static string Ids_Ex_DisableHotlineConsultation { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ex_DisableHotlineConsultation"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Ex_DisableHotlineConsultationObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ex_DisableHotlineConsultation"); } }
        /// <summary>
        /// Looks up a fixed string with no item count passed in. The text therefore cannot state
        /// how many contacts were involved unless it is formatted elsewhere.
        /// </summary>
        public static string Ids_CannotRemoveContactFromGroupMultiselect { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CannotRemoveContactFromGroupMultiselect"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CannotRemoveContactFromGroupMultiselectObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CannotRemoveContactFromGroupMultiselect"); } }
        public static string Ids_Cmd_SetupConference { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_SetupConference"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_SetupConferenceObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_SetupConference"); } }
        public static string Ids_ReminderCloseWindow { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderCloseWindow"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderCloseWindowObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderCloseWindow"); } }
        public static string Ids_Screensharing_Referent { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Screensharing_Referent"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Screensharing_ReferentObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Screensharing_Referent"); } }
        /// <summary>
        /// The key Ids_Relationship_MoreInformations is passed exactly as written, spelling
        /// included. Correcting the spelling here alone would point the lookup at a different key.
        /// </summary>
        public static string Ids_Relationship_MoreInformations { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_MoreInformations"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_MoreInformationsObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_MoreInformations"); } }
        public static string Ids_Journal_NoEntries { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_NoEntries"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_NoEntriesObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_NoEntries"); } }
        public static string Ids_Contact_SipAddress { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_SipAddress"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_SipAddressObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_SipAddress"); } }
        public static string Ids_Contact_Fax { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_Fax"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_FaxObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_Fax"); } }
        /// <summary>
        /// A fixed lookup under the key ids_JournalFilter_SMS. It takes no arguments.
        /// </summary>
        public static string Ids_JournalFilter_SMS { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_SMS"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_SMSObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_SMS"); } }
        public static string Ids_Relationship_CoworkerCmdDescription { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_CoworkerCmdDescription"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_CoworkerCmdDescriptionObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_CoworkerCmdDescription"); } }
        public static string Ids_ReminderSave { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderSave"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderSaveObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderSave"); } }
        /// <summary>
        /// Read on each access like the other getters, so a caller polling it repeatedly triggers
        /// one GetString call per read.
        /// </summary>
        public static string Ids_MediaStatus_Chat_Composing { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Chat_Composing"); } }
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Chat_ComposingObj { get { return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Chat_Composing"); } }
        /// <summary>
        /// Same shape as the 15-minute entry above: the 30 lives only in the key
        /// ids_ReminderDelayBy30Minutes, and the getter passes no number to GetString.
        /// </summary>
        public static string Ids_ReminderDelayBy30Minutes { get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderDelayBy30Minutes"); } }
    }
}

namespace CALBEREL.XPhone.Model {
    internal sealed partial class ResX {
        public static string Ids_ForwardingConfiguration_CtiCallsForPhoneNumber {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_CtiCallsForPhoneNumber");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_CtiCallsForPhoneNumberObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_CtiCallsForPhoneNumber");
            }
        }
        
        public static string Ids_JournalFilter_All {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_All");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_AllObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_All");
            }
        }
        
        public static string Ids_Journal_CallStatePickupFrom {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_CallStatePickupFrom");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_CallStatePickupFromObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_CallStatePickupFrom");
            }
        }
        
        public static string Ids_ContactList_MoveToGroupDropDownCmdText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_MoveToGroupDropDownCmdText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_MoveToGroupDropDownCmdTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_MoveToGroupDropDownCmdText");
            }
        }
        
        public static string Ids_Cmd_ChatMemberRemoveTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatMemberRemoveTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatMemberRemoveTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatMemberRemoveTT");
            }
        }
        
        public static string Ids_ReminderOpen {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderOpen");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderOpenObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderOpen");
            }
        }
        
        public static string Ids_ContactList_TeamCentralGrouo {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_TeamCentralGrouo");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_TeamCentralGrouoObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_TeamCentralGrouo");
            }
        }
        
        public static string Ids_Number_Office {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Number_Office");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Number_OfficeObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Number_Office");
            }
        }
        
        public static string Ids_Relationship_AssistantPlusCmdText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_AssistantPlusCmdText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_AssistantPlusCmdTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_AssistantPlusCmdText");
            }
        }
        
        public static string Ids_Self {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_self");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_SelfObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_self");
            }
        }
        
        public static string Ids_ContactList_TeamNewContact {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_TeamNewContact");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_TeamNewContactObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_TeamNewContact");
            }
        }
        
        public static string Ids_Cmd_DropSignallingPrepareChatMessage {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropSignallingPrepareChatMessage");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_DropSignallingPrepareChatMessageObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_DropSignallingPrepareChatMessage");
            }
        }
        
        public static string Ids_JournalFilter_Conference {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Conference");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_ConferenceObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_Conference");
            }
        }
        
        public static string Ids_Journal_OpenOriginalOffice365Appointment {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenOriginalOffice365Appointment");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OpenOriginalOffice365AppointmentObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OpenOriginalOffice365Appointment");
            }
        }
        
        public static string Ids_MediaStatus_Video_Inactive {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Video_Inactive");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Video_InactiveObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Video_Inactive");
            }
        }
        
        public static string Ids_ForwardingConfiguration_DoNotChange {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_DoNotChange");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_DoNotChangeObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_DoNotChange");
            }
        }
        
        public static string Ids_ContactList_GroupAddNewContactTooltipText2 {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_GroupAddNewContactTooltipText2");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupAddNewContactTooltipText2Obj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactList_GroupAddNewContactTooltipText2");
            }
        }
        
        public static string Ids_CannotRenameWellKnownGroup(object arg0) {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "Ids_CannotRenameWellKnownGroup", new object[] {
                        arg0});
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_CannotRenameWellKnownGroupObj(object arg0) {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_CannotRenameWellKnownGroup", new object[] {
                        arg0});
        }
        
        public static string Ids_ContactTeamInfo_Busy {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_Busy");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactTeamInfo_BusyObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_Busy");
            }
        }
        
        public static string Ids_Journal_CallStateFrom {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_CallStateFrom");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_CallStateFromObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_CallStateFrom");
            }
        }
        
        public static string Ids_Contact_FaxAdditional {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_FaxAdditional");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_FaxAdditionalObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_FaxAdditional");
            }
        }
        
        public static string Ids_JournalFilter_Voicemail {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Voicemail");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_VoicemailObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_Voicemail");
            }
        }
        
        public static string Ids_Journal_LoadMoreEntries {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_LoadMoreEntries");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_LoadMoreEntriesObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_LoadMoreEntries");
            }
        }
        
        public static string Ids_Ex_NoServerConnection {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ex_NoServerConnection");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Ex_NoServerConnectionObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ex_NoServerConnection");
            }
        }
        
        public static string Ids_FContactRequests_Delete {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_FContactRequests_Delete");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_FContactRequests_DeleteObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_FContactRequests_Delete");
            }
        }
        
        public static string Ids_Contact_PostalCode {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_PostalCode");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_PostalCodeObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_PostalCode");
            }
        }
        
        public static string Ids_ConfigurationPresence_TeamDeskLogOn {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskLogOn");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ConfigurationPresence_TeamDeskLogOnObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskLogOn");
            }
        }
        
        public static string Ids_ConfigurationPresence_ACDLogOff {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_ACDLogOff");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ConfigurationPresence_ACDLogOffObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ConfigurationPresence_ACDLogOff");
            }
        }
        
        public static string Ids_JournalFilter_Incoming {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Incoming");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_IncomingObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_Incoming");
            }
        }
        
        public static string Ids_ReminderSetNotDone {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderSetNotDone");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderSetNotDoneObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderSetNotDone");
            }
        }
        
        public static string Ids_ContactTeamInfo_FollowMeActive {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_FollowMeActive");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactTeamInfo_FollowMeActiveObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_FollowMeActive");
            }
        }
        
        public static string Ids_ContactTeamInfo_CallPartnerInfo_Ringing(object arg0) {
            return global::CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_CallPartnerInfo_Ringing", new object[] {
                        arg0});
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactTeamInfo_CallPartnerInfo_RingingObj(object arg0) {
            return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_CallPartnerInfo_Ringing", new object[] {
                        arg0});
        }
        
        public static string Ids_ForwardingConfiguration_InternalCalls {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_InternalCalls");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_InternalCallsObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_InternalCalls");
            }
        }
        
        public static string Ids_Cmd_DropDownDialTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropDownDialTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_DropDownDialTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_DropDownDialTT");
            }
        }
        
        public static string Ids_Cmd_ConversationChatSelfRemoveTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationChatSelfRemoveTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationChatSelfRemoveTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationChatSelfRemoveTT");
            }
        }
        
        public static string Ids_ContactList_AddToGroupDropDownCmdText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_AddToGroupDropDownCmdText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_AddToGroupDropDownCmdTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_AddToGroupDropDownCmdText");
            }
        }
        
        public static string Ids_Contact_IMAddress {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_IMAddress");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_IMAddressObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_IMAddress");
            }
        }
        
        public static string Ids_Relationship_UnknownPersonCmdDescription {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_UnknownPersonCmdDescription");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_UnknownPersonCmdDescriptionObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_UnknownPersonCmdDescription");
            }
        }
        
        public static string Ids_Journal_ParticipantsNewGroupChatTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_ParticipantsNewGroupChatTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_ParticipantsNewGroupChatTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_ParticipantsNewGroupChatTT");
            }
        }
        
        public static string Ids_ContactList_GroupRenameTooltipText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupRenameTooltipText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupRenameTooltipTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupRenameTooltipText");
            }
        }
        
        public static string Ids_ContactList_GroupManagementTooltipText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupManagementTooltipText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupManagementTooltipTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupManagementTooltipText");
            }
        }
        
        public static string Ids_MediaStatus_Speech_Inactive {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Speech_Inactive");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Speech_InactiveObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Speech_Inactive");
            }
        }
        
        public static string Ids_Cmd_CantChatOpenWithBlockedPersonTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Cmd_CantChatOpenWithBlockedPersonTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_CantChatOpenWithBlockedPersonTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Cmd_CantChatOpenWithBlockedPersonTT");
            }
        }
        
        public static string Ids_TeamList_RegisterAll {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_RegisterAll");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_RegisterAllObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_RegisterAll");
            }
        }
        
        public static string Ids_Contact_Street {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_Street");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_StreetObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_Street");
            }
        }
        
        public static string Ids_Cmd_SetupMeeting {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_SetupMeeting");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_SetupMeetingObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_SetupMeeting");
            }
        }
        
        public static string Ids_Cmd_SetupMeetingTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_SetupMeetingTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_SetupMeetingTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_SetupMeetingTT");
            }
        }
        
        public static string Ids_Cmd_ChatConnect {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatConnect");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatConnectObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatConnect");
            }
        }
        
        public static string Ids_Cmd_ConversationFromContact {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationFromContact");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationFromContactObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationFromContact");
            }
        }
        
        public static string Ids_None {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_None");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_NoneObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_None");
            }
        }
        
        public static string Ids_ContactEditor_RequiredFields {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactEditor_RequiredFields");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactEditor_RequiredFieldsObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactEditor_RequiredFields");
            }
        }
        
        public static string Ids_Relationship_WrongServerVersionCmdText {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Relationship_WrongServerVersionCmdText");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_WrongServerVersionCmdTextObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Relationship_WrongServerVersionCmdText");
            }
        }
        
        public static string Ids_ContactList_InfoWhenAvailableRemove {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_InfoWhenAvailableRemove");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_InfoWhenAvailableRemoveObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_InfoWhenAvailableRemove");
            }
        }
        
        public static string Ids_Journal_OpenOriginalOutlookMeeting {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenOriginalOutlookMeeting");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OpenOriginalOutlookMeetingObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OpenOriginalOutlookMeeting");
            }
        }
        
        public static string Ids_ContactEditor_EmptyContact {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactEditor_EmptyContact");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactEditor_EmptyContactObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactEditor_EmptyContact");
            }
        }
        
        public static string Ids_Cmd_RedirectSearch {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_RedirectSearch");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_RedirectSearchObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_RedirectSearch");
            }
        }
        
        public static string Ids_ContactEditor_AnyInvalidData {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactEditor_AnyInvalidData");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_ContactEditor_AnyInvalidDataObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactEditor_AnyInvalidData");
            }
        }
        
        public static string Ids_TeamList_SortByNameToolTip {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_SortByNameToolTip");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_SortByNameToolTipObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_SortByNameToolTip");
            }
        }
        
        public static string Ids_Cmd_ChatAccept {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatAccept");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatAcceptObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatAccept");
            }
        }
        
        public static string Ids_Relationship_ExternalPersonCmdDescription {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_ExternalPersonCmdDescription");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_ExternalPersonCmdDescriptionObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_ExternalPersonCmdDescription");
            }
        }
        
        public static string Ids_Cmd_ChatStartTooltip {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Cmd_ChatStartTooltip");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatStartTooltipObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Cmd_ChatStartTooltip");
            }
        }
        
        public static string Ids_Number_HomeOffice {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Number_HomeOffice");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Number_HomeOfficeObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Number_HomeOffice");
            }
        }
        
        public static string Ids_Conversation_ChatNew {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conversation_ChatNew");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_ChatNewObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_ChatNew");
            }
        }
        
        public static string Ids_Cmd_ConversationNewTT {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationNewTT");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationNewTTObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationNewTT");
            }
        }
        
        public static string Ids_TeamList_HangUp {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_HangUp");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_HangUpObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_HangUp");
            }
        }
        
        public static string Ids_CannotRenameGroupToWellKnown {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_CannotRenameGroupToWellKnown");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_CannotRenameGroupToWellKnownObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_CannotRenameGroupToWellKnown");
            }
        }
        
        public static string Ids_FaxResolution_0 {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_FaxResolution_0");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_FaxResolution_0Obj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_FaxResolution_0");
            }
        }
        
        public static string Ids_CannotGetAnnouncements {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CannotGetAnnouncements");
            }
        }
        
        public static global::CALBEREL.Atlas.Resource.ATResourceString Ids_CannotGetAnnouncementsObj {
            get {
                return new global::CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CannotGetAnnouncements");
            }
        }
        
        public static string Ids_Contact_DisplayName {
            get {
                return global::CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_DisplayName");
            }
        }
    }
}

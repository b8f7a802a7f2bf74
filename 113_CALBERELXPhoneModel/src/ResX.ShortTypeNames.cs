/*
 * Exposes the text resources of the "XPhoneModel" set as static members of the partial ResX class,
 * each passing a fixed key literal to the ATResource library. Members come in pairs: a string
 * member that calls ATResourceServices.GetString, or ATResourceServices.Format when it takes an
 * argument, and an Obj member that returns a newly constructed ATResourceString for the same set
 * name and key. Nothing is cached and no state is shared, so each get or call repeats the lookup
 * or the allocation, and no call order is needed. The key literal, not the member name, decides
 * what is looked up, and its casing often differs from the name.
 */
using CALBEREL.Atlas.Resource;
namespace CALBEREL.XPhone.Model {
    
    
    internal sealed partial class ResX {
        
        /// <summary>
        /// Each get constructs a new ATResourceString, so two reads give two separate instances.
        /// Its key "ids_Group_Favorites" is a different entry from "ids_GroupName_Favourites" used
        /// by Ids_GroupName_Favourites further down, despite the similar meaning of the names.
        /// </summary>
        public static ATResourceString Ids_Group_FavoritesObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Group_Favorites");
            }
        }
        
        /// <summary>
        /// GetString runs on every get, with no field holding the result, so a caller that needs
        /// the text many times in a loop pays for the lookup each time. The key spells "cmd" in
        /// lower case while the member name uses Cmd.
        /// </summary>
        public static string Ids_Cmd_ConferenceDialInTT {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ConferenceDialInTT");
            }
        }
        
        /// <summary>
        /// Uses the same key literal as Ids_Cmd_ConferenceDialInTT above; if one of the two
        /// literals is edited, the other has to be edited too, or the string form and the object
        /// form will point at different entries.
        /// </summary>
        public static ATResourceString Ids_Cmd_ConferenceDialInTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConferenceDialInTT");
            }
        }
        
        /// <summary>
        /// Member name and key differ only in the first letter: the key starts with lower-case
        /// "ids_". Renaming the property leaves the key, and so the looked-up entry, unchanged.
        /// </summary>
        public static string Ids_ConnectionState_Online {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ConnectionState_Online");
            }
        }
        
        /// <summary>
        /// Returns an ATResourceString rather than a string, for callers that take that type; the
        /// set name and key passed are identical to those of Ids_ConnectionState_Online.
        /// </summary>
        public static ATResourceString Ids_ConnectionState_OnlineObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ConnectionState_Online");
            }
        }
        
        /// <summary>
        /// The key here keeps the member's spelling apart from the lower-case "ids_" prefix.
        /// </summary>
        public static string Ids_TeamList_ContactInfoTextDepartment {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_TeamList_ContactInfoTextDepartment");
            }
        }
        
        /// <summary>
        /// Object form of the department entry, built afresh on each get from the set name and key.
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactInfoTextDepartmentObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactInfoTextDepartment");
            }
        }
        
        /// <summary>
        /// Takes a single argument of any type and hands it to ATResourceServices.Format together
        /// with the key, unchanged; this wrapper does no null check or conversion, so a null arg0
        /// is whatever Format makes of it. Being a method, it cannot be bound like the
        /// parameterless properties.
        /// </summary>
        public static string Ids_Conversation_Conference(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_Conversation_Conference", arg0);
        }
        
        /// <summary>
        /// Uses the three-argument ATResourceString constructor, passing arg0 after the set name
        /// and key, whereas the parameterless Obj members use the two-argument form.
        /// </summary>
        public static ATResourceString Ids_Conversation_ConferenceObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_Conversation_Conference", arg0);
        }
        
        /// <summary>
        /// Unlike most keys above, this one keeps the capital "Ids_" prefix, so here the key
        /// literal matches the member name exactly, letter for letter.
        /// </summary>
        public static string Ids_ContactTeamInfo_ACD_Ready {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_ContactTeamInfo_ACD_Ready");
            }
        }
        
        /// <summary>
        /// Same capitalised key literal as Ids_ContactTeamInfo_ACD_Ready; the two must stay
        /// identical.
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_ACD_ReadyObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ACD_Ready");
            }
        }
        
        /// <summary>
        /// The key uses the lower-case "ids_" prefix; a lookup with the capitalised member name as
        /// key would be a different string.
        /// </summary>
        public static string Ids_CallHistory_Transfer {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_CallHistory_Transfer");
            }
        }
        
        /// <summary>
        /// New ATResourceString on each get for the call-history transfer key.
        /// </summary>
        public static ATResourceString Ids_CallHistory_TransferObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CallHistory_Transfer");
            }
        }
        
        /// <summary>
        /// Key keeps the capital "Ids_" prefix and the full member spelling.
        /// </summary>
        public static string Ids_ContactList_RelationshipSetDefaultTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_ContactList_RelationshipSetDefaultTooltipText");
            }
        }
        
        /// <summary>
        /// Object form paired with Ids_ContactList_RelationshipSetDefaultTooltipText; both pass the
        /// same capitalised key.
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipSetDefaultTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultTooltipText");
            }
        }
        
        /// <summary>
        /// Key begins with lower-case "ids_"; otherwise it matches the member name.
        /// </summary>
        public static string Ids_Journal_ParticipantsNewGroupChat {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Journal_ParticipantsNewGroupChat");
            }
        }
        
        public static ATResourceString Ids_Journal_ParticipantsNewGroupChatObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_ParticipantsNewGroupChat");
            }
        }
        
        /// <summary>
        /// Key "ids_TeamList_ContactOption_TwoLines_ToolTip" differs from the member name only in
        /// its first letter.
        /// </summary>
        public static string Ids_TeamList_ContactOption_TwoLines_ToolTip {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_TeamList_ContactOption_TwoLines_ToolTip");
            }
        }
        
        public static ATResourceString Ids_TeamList_ContactOption_TwoLines_ToolTipObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactOption_TwoLines_ToolTip");
            }
        }
        
        /// <summary>
        /// The key lowers both the prefix and "cmd", as in the other "ids_cmd_" entries in this
        /// class.
        /// </summary>
        public static string Ids_Cmd_RedirectNumber {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_RedirectNumber");
            }
        }
        
        /// <summary>
        /// Object form of the redirect-number entry, with the same "ids_cmd_" key.
        /// </summary>
        public static ATResourceString Ids_Cmd_RedirectNumberObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_RedirectNumber");
            }
        }
        
        /// <summary>
        /// Uses the spelling "Favourites" in both name and key, and reads a different entry from
        /// the "ids_Group_Favorites" key behind Ids_Group_FavoritesObj.
        /// </summary>
        public static string Ids_GroupName_Favourites {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_GroupName_Favourites");
            }
        }
        
        public static ATResourceString Ids_GroupName_FavouritesObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_GroupName_Favourites");
            }
        }
        
        /// <summary>
        /// Capitalised "Ids_" key; note that the relationship entries in this class mostly use this
        /// prefix, unlike the journal and command entries.
        /// </summary>
        public static string Ids_Relationship_NoneCmdDescription {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_NoneCmdDescription");
            }
        }
        
        /// <summary>
        /// Each get allocates a new ATResourceString with the capitalised relationship key.
        /// </summary>
        public static ATResourceString Ids_Relationship_NoneCmdDescriptionObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_NoneCmdDescription");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key for the active-chat text.
        /// </summary>
        public static string Ids_Conversation_ChatActive {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Conversation_ChatActive");
            }
        }
        
        public static ATResourceString Ids_Conversation_ChatActiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Conversation_ChatActive");
            }
        }
        
        /// <summary>
        /// Key literal matches the member name exactly, including the capital "Ids_".
        /// </summary>
        public static string Ids_TeamList_ViewFirstNameLongLastNameLong {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_TeamList_ViewFirstNameLongLastNameLong");
            }
        }
        
        public static ATResourceString Ids_TeamList_ViewFirstNameLongLastNameLongObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewFirstNameLongLastNameLong");
            }
        }
        
        /// <summary>
        /// Formats the "ids_cmd_AnswerWithLocalSoftphoneTT" entry with one argument; this key is
        /// separate from "ids_cmd_AnswerWithLocalSoftphone" used by
        /// Ids_Cmd_AnswerWithLocalSoftphone, so the two are not interchangeable.
        /// </summary>
        public static string Ids_Cmd_AnswerWithLocalSoftphoneTT(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_cmd_AnswerWithLocalSoftphoneTT", arg0);
        }
        
        /// <summary>
        /// Passes arg0 into the ATResourceString constructor with the TT key, mirroring the string
        /// method above.
        /// </summary>
        public static ATResourceString Ids_Cmd_AnswerWithLocalSoftphoneTTObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_cmd_AnswerWithLocalSoftphoneTT", arg0);
        }
        
        /// <summary>
        /// Plain lookup with no argument; the key uses the lower-case "ids_" prefix.
        /// </summary>
        public static string Ids_Number_AnyDevice {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Number_AnyDevice");
            }
        }
        
        public static ATResourceString Ids_Number_AnyDeviceObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Number_AnyDevice");
            }
        }
        
        /// <summary>
        /// Key "ids_MediaStatus_DesktopSharing_Inactive" is one of several media-status entries,
        /// each resolved independently by its own key.
        /// </summary>
        public static string Ids_MediaStatus_DesktopSharing_Inactive {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_MediaStatus_DesktopSharing_Inactive");
            }
        }
        
        public static ATResourceString Ids_MediaStatus_DesktopSharing_InactiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_DesktopSharing_Inactive");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; member name otherwise copied exactly.
        /// </summary>
        public static string Ids_ForwardingConfiguration_FollowMeOff {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ForwardingConfiguration_FollowMeOff");
            }
        }
        
        public static ATResourceString Ids_ForwardingConfiguration_FollowMeOffObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_FollowMeOff");
            }
        }
        
        /// <summary>
        /// Differs from Ids_Cmd_ConferenceDialInTT only by the missing "TT" suffix, and looks up
        /// its own separate key "ids_cmd_ConferenceDialIn".
        /// </summary>
        public static string Ids_Cmd_ConferenceDialIn {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ConferenceDialIn");
            }
        }
        
        public static ATResourceString Ids_Cmd_ConferenceDialInObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConferenceDialIn");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key for the partner-call reason.
        /// </summary>
        public static string Ids_CallReason_PartnerCalls {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_CallReason_PartnerCalls");
            }
        }
        
        public static ATResourceString Ids_CallReason_PartnerCallsObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CallReason_PartnerCalls");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; each get calls GetString again.
        /// </summary>
        public static string Ids_Contact_Website {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Contact_Website");
            }
        }
        
        public static ATResourceString Ids_Contact_WebsiteObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_Website");
            }
        }
        
        /// <summary>
        /// One-argument Format wrapper around "ids_cmd_DialTT"; arg0 is forwarded without change.
        /// </summary>
        public static string Ids_Cmd_DialTT(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_cmd_DialTT", arg0);
        }
        
        /// <summary>
        /// Builds the object form with the same key and argument as Ids_Cmd_DialTT.
        /// </summary>
        public static ATResourceString Ids_Cmd_DialTTObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_cmd_DialTT", arg0);
        }
        
        /// <summary>
        /// Lower-case "ids_" key; no argument is passed, so it goes through GetString rather than
        /// Format.
        /// </summary>
        public static string Ids_CannotPlayName {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_CannotPlayName");
            }
        }
        
        public static ATResourceString Ids_CannotPlayNameObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CannotPlayName");
            }
        }
        
        /// <summary>
        /// Key "ids_Journal_SetToReadTT" differs from the member name only in its first letter.
        /// </summary>
        public static string Ids_Journal_SetToReadTT {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Journal_SetToReadTT");
            }
        }
        
        public static ATResourceString Ids_Journal_SetToReadTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_SetToReadTT");
            }
        }
        
        /// <summary>
        /// Uses the "ids_cmd_" key form, with both the prefix and "cmd" in lower case.
        /// </summary>
        public static string Ids_Cmd_ChatTerminate {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ChatTerminate");
            }
        }
        
        public static ATResourceString Ids_Cmd_ChatTerminateObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ChatTerminate");
            }
        }
        
        /// <summary>
        /// Argument-taking variant without the TT suffix; its key
        /// "ids_cmd_AnswerWithLocalSoftphone" is looked up through Format with arg0.
        /// </summary>
        public static string Ids_Cmd_AnswerWithLocalSoftphone(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_cmd_AnswerWithLocalSoftphone", arg0);
        }
        
        /// <summary>
        /// Three-argument constructor call, passing arg0 next to the non-TT key.
        /// </summary>
        public static ATResourceString Ids_Cmd_AnswerWithLocalSoftphoneObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_cmd_AnswerWithLocalSoftphone", arg0);
        }
        
        /// <summary>
        /// Lower-case "ids_" key; a property, since the entry takes no argument.
        /// </summary>
        public static string Ids_ReminderDelayUntilAvailable {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ReminderDelayUntilAvailable");
            }
        }
        
        public static ATResourceString Ids_ReminderDelayUntilAvailableObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ReminderDelayUntilAvailable");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; a different entry from "ids_Journal_CallStateForwardTo", which
        /// Ids_Journal_CallStateForwardTo reads further down.
        /// </summary>
        public static string Ids_CallHistory_Forward {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_CallHistory_Forward");
            }
        }
        
        public static ATResourceString Ids_CallHistory_ForwardObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CallHistory_Forward");
            }
        }
        
        /// <summary>
        /// Key literal keeps the member's spelling apart from the lower-case prefix.
        /// </summary>
        public static string Ids_ContactList_GroupRenameCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ContactList_GroupRenameCmdText");
            }
        }
        
        public static ATResourceString Ids_ContactList_GroupRenameCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactList_GroupRenameCmdText");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key for the hotline number label.
        /// </summary>
        public static string Ids_Number_Hotline {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Number_Hotline");
            }
        }
        
        public static ATResourceString Ids_Number_HotlineObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Number_Hotline");
            }
        }
        
        /// <summary>
        /// Capitalised "Ids_" key, matching the member name exactly.
        /// </summary>
        public static string Ids_Relationship_NoneCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_NoneCmdText");
            }
        }
        
        public static ATResourceString Ids_Relationship_NoneCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_NoneCmdText");
            }
        }
        
        /// <summary>
        /// Capitalised "Ids_" key; the member name and key are identical in full.
        /// </summary>
        public static string Ids_ContactList_RelationshipDropDownMultiselectTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_ContactList_RelationshipDropDownMultiselectTooltipText");
            }
        }
        
        public static ATResourceString Ids_ContactList_RelationshipDropDownMultiselectTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDropDownMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Capitalised key for the no-self relationship entry.
        /// </summary>
        public static string Ids_Relationship_NoSelfCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_NoSelfCmdText");
            }
        }
        
        public static ATResourceString Ids_Relationship_NoSelfCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_NoSelfCmdText");
            }
        }
        
        /// <summary>
        /// Capitalised key, like the other team-list view entries.
        /// </summary>
        public static string Ids_TeamList_ViewFirstName {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_TeamList_ViewFirstName");
            }
        }
        
        public static ATResourceString Ids_TeamList_ViewFirstNameObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewFirstName");
            }
        }
        
        /// <summary>
        /// Key ends in "_Inactive" and is a separate entry from the "_Active" key used by
        /// Ids_MediaStatus_Chat_Active below.
        /// </summary>
        public static string Ids_MediaStatus_Chat_Inactive {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_MediaStatus_Chat_Inactive");
            }
        }
        
        public static ATResourceString Ids_MediaStatus_Chat_InactiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Chat_Inactive");
            }
        }
        
        /// <summary>
        /// Reads "ids_MediaStatus_Chat_Active"; swapping it with the inactive key would swap the
        /// two texts at every call site.
        /// </summary>
        public static string Ids_MediaStatus_Chat_Active {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_MediaStatus_Chat_Active");
            }
        }
        
        public static ATResourceString Ids_MediaStatus_Chat_ActiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Chat_Active");
            }
        }
        
        /// <summary>
        /// Formats a capitalised "Ids_" key with one argument; of the one-argument wrappers in this
        /// class, it is the only one whose key keeps the capital prefix.
        /// </summary>
        public static string Ids_ContactTeamInfo_ForwardAllCalls(object arg0) {
            return ATResourceServices.Format("XPhoneModel","Ids_ContactTeamInfo_ForwardAllCalls", arg0);
        }
        
        public static ATResourceString Ids_ContactTeamInfo_ForwardAllCallsObj(object arg0) {
            return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ForwardAllCalls", arg0);
        }
        
        /// <summary>
        /// Formats "ids_JournalDuration_Sec" with arg0; the wrapper does not inspect or convert the
        /// value before passing it on.
        /// </summary>
        public static string Ids_JournalDuration_Sec(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_JournalDuration_Sec", arg0);
        }
        
        /// <summary>
        /// Object form for the seconds entry, constructed with the key and arg0.
        /// </summary>
        public static ATResourceString Ids_JournalDuration_SecObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_JournalDuration_Sec", arg0);
        }
        
        /// <summary>
        /// Lower-case "ids_" key; no caching, so the lookup runs on each get.
        /// </summary>
        public static string Ids_Reminder_ReminderGroupOpen {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Reminder_ReminderGroupOpen");
            }
        }
        
        public static ATResourceString Ids_Reminder_ReminderGroupOpenObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Reminder_ReminderGroupOpen");
            }
        }
        
        /// <summary>
        /// Uses an "ids_cmd_" key with both parts in lower case.
        /// </summary>
        public static string Ids_Cmd_ConversationMemberRemove {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ConversationMemberRemove");
            }
        }
        
        public static ATResourceString Ids_Cmd_ConversationMemberRemoveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMemberRemove");
            }
        }
        
        /// <summary>
        /// The key is "ids_ctiLineAuthentication", with "cti" in lower case, while the member name
        /// capitalises "Cti".
        /// </summary>
        public static string Ids_CtiLineAuthentication {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ctiLineAuthentication");
            }
        }
        
        /// <summary>
        /// Same lower-case "cti" key as Ids_CtiLineAuthentication.
        /// </summary>
        public static ATResourceString Ids_CtiLineAuthenticationObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ctiLineAuthentication");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_cmd_" key for adding a contact to a conversation.
        /// </summary>
        public static string Ids_Cmd_ConversationAddContact {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ConversationAddContact");
            }
        }
        
        public static ATResourceString Ids_Cmd_ConversationAddContactObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationAddContact");
            }
        }
        
        /// <summary>
        /// "ids_cmd_" key with the "TT" suffix kept.
        /// </summary>
        public static string Ids_Cmd_ChatOpenTT {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ChatOpenTT");
            }
        }
        
        public static ATResourceString Ids_Cmd_ChatOpenTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ChatOpenTT");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_cmd_" key; each get calls GetString anew.
        /// </summary>
        public static string Ids_Cmd_RedirectAnyDevice {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_RedirectAnyDevice");
            }
        }
        
        public static ATResourceString Ids_Cmd_RedirectAnyDeviceObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_RedirectAnyDevice");
            }
        }
        
        /// <summary>
        /// Key "ids_cmd_ConversationMemberSetRoleModeratorTT" lowers both the prefix and "cmd".
        /// </summary>
        public static string Ids_Cmd_ConversationMemberSetRoleModeratorTT {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_ConversationMemberSetRoleModeratorTT");
            }
        }
        
        public static ATResourceString Ids_Cmd_ConversationMemberSetRoleModeratorTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMemberSetRoleModeratorTT");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key, no argument.
        /// </summary>
        public static string Ids_CannotQueryAnnouncement {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_CannotQueryAnnouncement");
            }
        }
        
        public static ATResourceString Ids_CannotQueryAnnouncementObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CannotQueryAnnouncement");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key for the voice-mail number label.
        /// </summary>
        public static string Ids_Number_VoiceMail {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Number_VoiceMail");
            }
        }
        
        public static ATResourceString Ids_Number_VoiceMailObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Number_VoiceMail");
            }
        }
        
        /// <summary>
        /// Key ends in "_Disabled" and is separate from "ids_MediaStatus_Video_Active" used by
        /// Ids_MediaStatus_Video_Active.
        /// </summary>
        public static string Ids_MediaStatus_Video_Disabled {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_MediaStatus_Video_Disabled");
            }
        }
        
        public static ATResourceString Ids_MediaStatus_Video_DisabledObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Video_Disabled");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; plain GetString call.
        /// </summary>
        public static string Ids_ReminderDelete {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ReminderDelete");
            }
        }
        
        public static ATResourceString Ids_ReminderDeleteObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ReminderDelete");
            }
        }
        
        /// <summary>
        /// Capitalised "Ids_" key, identical to the member name.
        /// </summary>
        public static string Ids_CannotAddContact {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_CannotAddContact");
            }
        }
        
        public static ATResourceString Ids_CannotAddContactObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_CannotAddContact");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; otherwise copies the member name.
        /// </summary>
        public static string Ids_Reminder_SaveTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Reminder_SaveTooltipText");
            }
        }
        
        public static ATResourceString Ids_Reminder_SaveTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Reminder_SaveTooltipText");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; distinct from the formatted "ids_JournalCallFollowUp_OutgoingBy"
        /// entry, which needs an argument.
        /// </summary>
        public static string Ids_JournalCallFollowUp_Incoming {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_JournalCallFollowUp_Incoming");
            }
        }
        
        public static ATResourceString Ids_JournalCallFollowUp_IncomingObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_JournalCallFollowUp_Incoming");
            }
        }
        
        /// <summary>
        /// Capitalised relationship key, matching the member name.
        /// </summary>
        public static string Ids_Relationship_UnknownPersonCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_UnknownPersonCmdText");
            }
        }
        
        public static ATResourceString Ids_Relationship_UnknownPersonCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_UnknownPersonCmdText");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; a property because no argument is passed.
        /// </summary>
        public static string Ids_Journal_MoreEntriesAreLoading {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Journal_MoreEntriesAreLoading");
            }
        }
        
        public static ATResourceString Ids_Journal_MoreEntriesAreLoadingObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_MoreEntriesAreLoading");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; separate from "ids_CallHistory_Forward".
        /// </summary>
        public static string Ids_Journal_CallStateForwardTo {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Journal_CallStateForwardTo");
            }
        }
        
        public static ATResourceString Ids_Journal_CallStateForwardToObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_CallStateForwardTo");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_cmd_" key.
        /// </summary>
        public static string Ids_Cmd_LoadRecentMessagesDisabled {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_cmd_LoadRecentMessagesDisabled");
            }
        }
        
        public static ATResourceString Ids_Cmd_LoadRecentMessagesDisabledObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_LoadRecentMessagesDisabled");
            }
        }
        
        /// <summary>
        /// Capitalised "Ids_" key, identical to the member name.
        /// </summary>
        public static string Ids_Relationship_BlockedPersonCmdDescription {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_BlockedPersonCmdDescription");
            }
        }
        
        public static ATResourceString Ids_Relationship_BlockedPersonCmdDescriptionObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_BlockedPersonCmdDescription");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key for the missed call-center filter.
        /// </summary>
        public static string Ids_JournalFilter_CallCenterMissed {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_JournalFilter_CallCenterMissed");
            }
        }
        
        public static ATResourceString Ids_JournalFilter_CallCenterMissedObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_JournalFilter_CallCenterMissed");
            }
        }
        
        /// <summary>
        /// Reads the "_Active" video key; the disabled state has its own key above.
        /// </summary>
        public static string Ids_MediaStatus_Video_Active {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_MediaStatus_Video_Active");
            }
        }
        
        public static ATResourceString Ids_MediaStatus_Video_ActiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Video_Active");
            }
        }
        
        /// <summary>
        /// Capitalised relationship key.
        /// </summary>
        public static string Ids_Relationship_NoUserCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Relationship_NoUserCmdText");
            }
        }
        
        public static ATResourceString Ids_Relationship_NoUserCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_NoUserCmdText");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; plain lookup.
        /// </summary>
        public static string Ids_PersonalAnnouncement {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_PersonalAnnouncement");
            }
        }
        
        public static ATResourceString Ids_PersonalAnnouncementObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_PersonalAnnouncement");
            }
        }
        
        /// <summary>
        /// Formats "ids_JournalCallFollowUp_OutgoingBy" with one argument, unlike the argument-free
        /// incoming entry that uses GetString.
        /// </summary>
        public static string Ids_JournalCallFollowUp_OutgoingBy(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_JournalCallFollowUp_OutgoingBy", arg0);
        }
        
        public static ATResourceString Ids_JournalCallFollowUp_OutgoingByObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_JournalCallFollowUp_OutgoingBy", arg0);
        }
        
        /// <summary>
        /// One-argument Format call on a lower-case "ids_" key.
        /// </summary>
        public static string Ids_JournalVoiceMailNoMessageButConnected(object arg0) {
            return ATResourceServices.Format("XPhoneModel","ids_JournalVoiceMailNoMessageButConnected", arg0);
        }
        
        /// <summary>
        /// Passes the same key and arg0 to the ATResourceString constructor.
        /// </summary>
        public static ATResourceString Ids_JournalVoiceMailNoMessageButConnectedObj(object arg0) {
            return new ATResourceString("XPhoneModel", "ids_JournalVoiceMailNoMessageButConnected", arg0);
        }
        
        /// <summary>
        /// Capitalised "Ids_" key, as in Ids_CannotAddContact.
        /// </summary>
        public static string Ids_CannotRemoveContactFromGroup {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_CannotRemoveContactFromGroup");
            }
        }
        
        public static ATResourceString Ids_CannotRemoveContactFromGroupObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_CannotRemoveContactFromGroup");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key.
        /// </summary>
        public static string Ids_ContactList_MoreDropDownTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_ContactList_MoreDropDownTooltipText");
            }
        }
        
        public static ATResourceString Ids_ContactList_MoreDropDownTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactList_MoreDropDownTooltipText");
            }
        }
        
        /// <summary>
        /// The key keeps both the capital "Ids_" and "Cmd", unlike the "ids_cmd_" keys of the other
        /// command entries, so the two spellings cannot be unified without changing which entry is
        /// read.
        /// </summary>
        public static string Ids_Cmd_DropDownConversationMediaControlTT {
            get {
                return ATResourceServices.GetString("XPhoneModel","Ids_Cmd_DropDownConversationMediaControlTT");
            }
        }
        
        public static ATResourceString Ids_Cmd_DropDownConversationMediaControlTTObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Cmd_DropDownConversationMediaControlTT");
            }
        }
        
        /// <summary>
        /// Lower-case "ids_" key; closes the class, whose other members are declared in other parts
        /// of the partial ResX.
        /// </summary>
        public static string Ids_Journal_ContinueConference {
            get {
                return ATResourceServices.GetString("XPhoneModel","ids_Journal_ContinueConference");
            }
        }
        
        public static ATResourceString Ids_Journal_ContinueConferenceObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_ContinueConference");
            }
        }
    }
}

/*
 * Gives callers named access to text entries of the XPhoneModel resource module, with each member
 * tied to one fixed key literal. Entries come in pairs: a string member that asks
 * ATResourceServices for the text, and an Obj member that returns an ATResourceString built from
 * the same module name and key. Members that take arg0 put it in a one-element object array, which
 * goes to Format for the string form and to the ATResourceString constructor for the Obj form. The
 * class keeps no state, so members can be used in any order.
 */
namespace CALBEREL.XPhone.Model {
    using Atlas.Resource;
    
    internal sealed partial class ResX {
        
        /// <summary>
        /// The getter calls GetString on every read, so reading this property twice means two calls
        /// into ATResourceServices; a caller that needs the text repeatedly can keep the returned
        /// string.
        /// </summary>
        public static string Ids_Cmd_TeamCallPickupFailed {
            get {
                // The key reads ids_cmd_ while the property reads Ids_Cmd_; only the literal
                // decides the lookup, so renaming the property changes nothing, and the literal
                // must stay identical to the one in the Obj twin below.
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_TeamCallPickupFailed");
            }
        }
        
        /// <summary>
        /// Each read runs new, so two reads of this property return two distinct ATResourceString
        /// instances and a reference comparison between them is false.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_TeamCallPickupFailedObj {
            get {
                // Only the module name and key go into the constructor; this getter makes no call
                // to ATResourceServices itself.
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_TeamCallPickupFailed");
            }
        }
        
        /// <summary>
        /// Its Obj twin passes the same key, ids_ContactList_GroupRemoveCmdText; editing the key in
        /// one member without the other would make the two forms look up different entries.
        /// </summary>
        public static string Ids_ContactList_GroupRemoveCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupRemoveCmdText");
            }
        }
        
        /// <summary>
        /// A caller that wants one shared instance has to keep the result itself, because this
        /// getter builds a new object each time it is read.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupRemoveCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupRemoveCmdText");
            }
        }
        
        /// <summary>
        /// Property name and key match apart from Ids versus ids; with no argument to insert,
        /// GetString is used rather than Format.
        /// </summary>
        public static string Ids_FederationContactRequests_NoMoreEntriesOnServer {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_FederationContactRequests_NoMoreEntriesOnServer");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FederationContactRequests_NoMoreEntriesOnServerObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_FederationContactRequests_NoMoreEntriesOnServer");
            }
        }
        
        /// <summary>
        /// Another key that lowers both the prefix and cmd, unlike Ids_Cmd_ChatStart further down,
        /// whose key keeps the capitals, so the casing of a key cannot be inferred from the
        /// property name.
        /// </summary>
        public static string Ids_Cmd_ConversationMeetingNew {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMeetingNew");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationMeetingNewObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationMeetingNew");
            }
        }
        
        /// <summary>
        /// The module name XPhoneModel appears as a separate literal in every member, with no
        /// shared constant, so moving entries to another module means editing each literal.
        /// </summary>
        public static string Ids_Conference_IsActive {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conference_IsActive");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conference_IsActiveObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conference_IsActive");
            }
        }
        
        /// <summary>
        /// The key starts ids_wellKnown with a lower-case w while the property reads WellKnown;
        /// Ids_WellKnownContactConference follows the same spelling.
        /// </summary>
        public static string Ids_WellKnownContactVoicemail {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_wellKnownContactVoicemail");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WellKnownContactVoicemailObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_wellKnownContactVoicemail");
            }
        }
        
        public static string Ids_Journal_FaxSending {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_FaxSending");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_FaxSendingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_FaxSending");
            }
        }
        
        public static string Ids_Journal_OpenOriginalNotesMeeting {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenOriginalNotesMeeting");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OpenOriginalNotesMeetingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OpenOriginalNotesMeeting");
            }
        }
        
        /// <summary>
        /// Here the key starts with capital Ids_ and matches the property name exactly, so the
        /// prefix case differs from key to key; copy each key as it stands instead of normalizing
        /// it.
        /// </summary>
        public static string Ids_Relationship_ObserverCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_ObserverCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_ObserverCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_ObserverCmdText");
            }
        }
        
        /// <summary>
        /// A method rather than a property because the text takes one value: arg0 becomes the only
        /// element of a new object array that Format receives with the module and key. A null arg0
        /// still gives a non-null array of length one whose element is null.
        /// </summary>
        public static string Ids_JournalCallFollowUp_IncomingBy(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_JournalCallFollowUp_IncomingBy", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// The array is built per call; a value-type argument is boxed into it as a copy, while a
        /// reference-type argument is stored as the same reference, so later changes to that object
        /// are visible through the array.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalCallFollowUp_IncomingByObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalCallFollowUp_IncomingBy", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// This key starts with capital Ids_, matching the property, while the ContactList group
        /// command keys nearby start with lower-case ids_.
        /// </summary>
        public static string Ids_ContactList_RelationshipDropDownMultiselectCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipDropDownMultiselectCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_RelationshipDropDownMultiselectCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDropDownMultiselectCmdText");
            }
        }
        
        /// <summary>
        /// The getter only forwards to GetString and returns the result, so reading it has no side
        /// effect inside this class.
        /// </summary>
        public static string Ids_ConfigurationPresence_ACDDoNotChange {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_ACDDoNotChange");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ConfigurationPresence_ACDDoNotChangeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ConfigurationPresence_ACDDoNotChange");
            }
        }
        
        /// <summary>
        /// No null check or fallback is applied, so whatever GetString returns for
        /// ids_MediaStatus_Chat_Disabled reaches the caller unchanged.
        /// </summary>
        public static string Ids_MediaStatus_Chat_Disabled {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Chat_Disabled");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Chat_DisabledObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Chat_Disabled");
            }
        }
        
        /// <summary>
        /// The string a caller keeps is the one returned by that read; reading the property again
        /// performs a new lookup.
        /// </summary>
        public static string Ids_Tomorrow {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Tomorrow");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TomorrowObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Tomorrow");
            }
        }
        
        /// <summary>
        /// Reading this property amounts to GetString("XPhoneModel",
        /// "ids_ContactFinder_NoCallableNumbers"), and the result goes straight back to the caller.
        /// </summary>
        public static string Ids_ContactFinder_NoCallableNumbers {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactFinder_NoCallableNumbers");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactFinder_NoCallableNumbersObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactFinder_NoCallableNumbers");
            }
        }
        
        /// <summary>
        /// No argument is taken, and GetString receives only the module and key, so no duration
        /// value is passed through this member.
        /// </summary>
        public static string Ids_Journal_SendDuration {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_SendDuration");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_SendDurationObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_SendDuration");
            }
        }
        
        /// <summary>
        /// The key uses ids_ex_ in lower case where the property has Ids_Ex_; the literal, not the
        /// member name, is what reaches GetString.
        /// </summary>
        public static string Ids_Ex_Telephone {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ex_Telephone");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Ex_TelephoneObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ex_Telephone");
            }
        }
        
        public static string Ids_Journal_Message {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_Message");
            }
        }
        
        /// <summary>
        /// Builds a new ATResourceString per read from the same two literals as Ids_Journal_Message
        /// above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_MessageObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_Message");
            }
        }
        
        /// <summary>
        /// This and Ids_Cmd_LoadRecentMessagesDisabledTT are separate keys, so the text for one can
        /// change without touching the other.
        /// </summary>
        public static string Ids_Cmd_LoadRecentMessagesTT {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_LoadRecentMessagesTT");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_LoadRecentMessagesTTObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_LoadRecentMessagesTT");
            }
        }
        
        /// <summary>
        /// Its key shares the lower-case wellKnown spelling used by Ids_WellKnownContactVoicemail.
        /// </summary>
        public static string Ids_WellKnownContactConference {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_wellKnownContactConference");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_WellKnownContactConferenceObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_wellKnownContactConference");
            }
        }
        
        /// <summary>
        /// Capital Ids_ key, the same casing as the other ContactTeamInfo entry,
        /// Ids_ContactTeamInfo_ForwardExternalCalls.
        /// </summary>
        public static string Ids_ContactTeamInfo_Ringing {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_Ringing");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactTeamInfo_RingingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_Ringing");
            }
        }
        
        /// <summary>
        /// Plain lookup of ids_ContactList_Toast_Title; the getter adds nothing to the returned
        /// text.
        /// </summary>
        public static string Ids_ContactList_Toast_Title {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_Toast_Title");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_Toast_TitleObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_Toast_Title");
            }
        }
        
        public static string Ids_TeamList_MyHotlines {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_MyHotlines");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_MyHotlinesObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_MyHotlines");
            }
        }
        
        /// <summary>
        /// One of three Conversation meeting entries, with MeetingScheduled and MeetingClosed; each
        /// is looked up by its own key, so their texts are independent.
        /// </summary>
        public static string Ids_Conversation_MeetingActive {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conversation_MeetingActive");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_MeetingActiveObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_MeetingActive");
            }
        }
        
        /// <summary>
        /// Every member is static, so this is read as ResX.Ids_NumberDescriptionFollowMe without
        /// creating a ResX, and the internal modifier limits access to the same assembly.
        /// </summary>
        public static string Ids_NumberDescriptionFollowMe {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_NumberDescriptionFollowMe");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_NumberDescriptionFollowMeObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_NumberDescriptionFollowMe");
            }
        }
        
        /// <summary>
        /// Contact field labels such as this one, Ids_Contact_Company and Ids_Contact_FirstName
        /// each map to one key; adding a field means adding a string member and an Obj member with
        /// the same literal.
        /// </summary>
        public static string Ids_Contact_Sms {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_Sms");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_SmsObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_Sms");
            }
        }
        
        public static string Ids_Contact_Company {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_Company");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_CompanyObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_Company");
            }
        }
        
        /// <summary>
        /// Belongs with GroupRemoveCmdText and GroupManagementCmdText, all with lower-case ids_
        /// keys, a casing any further group command key would need to match to stay consistent.
        /// </summary>
        public static string Ids_ContactList_GroupMoveCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupMoveCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupMoveCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupMoveCmdText");
            }
        }
        
        /// <summary>
        /// One of two JournalFilter keys in this class, with Ids_JournalFilter_Missed at the end;
        /// each is a separate lookup.
        /// </summary>
        public static string Ids_JournalFilter_Chat {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Chat");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_ChatObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_Chat");
            }
        }
        
        /// <summary>
        /// There is no underscore between Reminder and OpenReminder in either the name or the key,
        /// unlike Ids_Reminder_AddCmdText, so reminder keys are not built from one common pattern.
        /// </summary>
        public static string Ids_ReminderOpenReminder {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ReminderOpenReminder");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ReminderOpenReminderObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ReminderOpenReminder");
            }
        }
        
        /// <summary>
        /// The trailing _1 is part of the key and is passed as written; this class gives it no
        /// other meaning.
        /// </summary>
        public static string Ids_FaxResolution_1 {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_FaxResolution_1");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FaxResolution_1Obj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_FaxResolution_1");
            }
        }
        
        public static string Ids_Conversation_MeetingScheduled {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conversation_MeetingScheduled");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_MeetingScheduledObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_MeetingScheduled");
            }
        }
        
        /// <summary>
        /// Capital Ids_ key with no section segment, like Ids_CannotMoveContact, whereas
        /// Ids_CannotSetMailboxPassword uses a lower-case key.
        /// </summary>
        public static string Ids_OfficeNumberNotAvailable {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_OfficeNumberNotAvailable");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_OfficeNumberNotAvailableObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_OfficeNumberNotAvailable");
            }
        }
        
        /// <summary>
        /// ids_cmd_ key with a TT suffix, as in Ids_Cmd_ChatCloseTT; the suffix is part of a
        /// distinct key in each case.
        /// </summary>
        public static string Ids_Cmd_ChatTerminateTT {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatTerminateTT");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatTerminateTTObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatTerminateTT");
            }
        }
        
        /// <summary>
        /// The key is the lower-case ids_cmd_ChatOpen, whereas Ids_Cmd_ChatStart keeps Ids_Cmd_ in
        /// its key, so two related chat commands differ in key casing.
        /// </summary>
        public static string Ids_Cmd_ChatOpen {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatOpen");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatOpenObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatOpen");
            }
        }
        
        /// <summary>
        /// For example, Ids_Conversation_ConferenceActiveN(3) boxes 3 into object[] { 3 } and calls
        /// Format("XPhoneModel", "ids_Conversation_ConferenceActiveN", that array); Format and the
        /// stored entry decide where 3 ends up in the text.
        /// </summary>
        public static string Ids_Conversation_ConferenceActiveN(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_Conversation_ConferenceActiveN", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Builds the same one-element array as the string method, then constructs the
        /// ATResourceString from module, key and array; no formatting takes place in this method.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_ConferenceActiveNObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_ConferenceActiveN", new object[] {
                        arg0});
        }
        
        public static string Ids_TeamList_ContactOption_TwoLines {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactOption_TwoLines");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_ContactOption_TwoLinesObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_ContactOption_TwoLines");
            }
        }
        
        /// <summary>
        /// Long key passed unchanged; it keeps the lower-case ids_ prefix even though the other
        /// Relationship command keys start with Ids_.
        /// </summary>
        public static string Ids_Relationship_InfoWhenAvailableCanNotBlock {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Relationship_InfoWhenAvailableCanNotBlock");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_InfoWhenAvailableCanNotBlockObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Relationship_InfoWhenAvailableCanNotBlock");
            }
        }
        
        /// <summary>
        /// The getter is a single return with no try or catch, so any exception thrown by GetString
        /// goes straight to the caller.
        /// </summary>
        public static string Ids_Journal_NoCallerID {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_NoCallerID");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_NoCallerIDObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_NoCallerID");
            }
        }
        
        /// <summary>
        /// Tooltip text looked up without arguments, unlike Ids_TeamList_SortByCallnumberToolTip,
        /// which takes arg0 and goes through Format.
        /// </summary>
        public static string Ids_TeamList_RegisterAllToolTip {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_TeamList_RegisterAllToolTip");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_RegisterAllToolTipObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_RegisterAllToolTip");
            }
        }
        
        /// <summary>
        /// Takes one value and uses a capital Ids_ key; arg0 is the sole element of the array
        /// handed to Format.
        /// </summary>
        public static string Ids_Relationship_DefaultActiveOne(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "Ids_Relationship_DefaultActiveOne", new object[] {
                        arg0});
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_DefaultActiveOneObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_DefaultActiveOne", new object[] {
                        arg0});
        }
        
        public static string Ids_ContactList_GroupManagementCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupManagementCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_GroupManagementCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_GroupManagementCmdText");
            }
        }
        
        /// <summary>
        /// Key ids_Reminder_AddCmdText; no argument is involved, so GetString alone supplies the
        /// result.
        /// </summary>
        public static string Ids_Reminder_AddCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Reminder_AddCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Reminder_AddCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Reminder_AddCmdText");
            }
        }
        
        /// <summary>
        /// Besides Ids_Relationship_DefaultActiveOne, this is the other argument-taking entry whose
        /// key starts with capital Ids_; an int or other value-type arg0 is boxed into the array.
        /// </summary>
        public static string Ids_ContactTeamInfo_ForwardExternalCalls(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_ForwardExternalCalls", new object[] {
                        arg0});
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactTeamInfo_ForwardExternalCallsObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ForwardExternalCalls", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Lower-case ids_cmd_ key; with no placeholder value to pass, GetString is used rather
        /// than Format.
        /// </summary>
        public static string Ids_Cmd_ConversationChatSelfRemove {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationChatSelfRemove");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ConversationChatSelfRemoveObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ConversationChatSelfRemove");
            }
        }
        
        /// <summary>
        /// OpenPastMeeting, OpenScheduledMeeting and OpenOriginalNotesMeeting are three separate
        /// Journal keys, so changing one leaves the other two untouched.
        /// </summary>
        public static string Ids_Journal_OpenPastMeeting {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenPastMeeting");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OpenPastMeetingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OpenPastMeeting");
            }
        }
        
        /// <summary>
        /// Paired with Ids_Cmd_LoadRecentMessagesTT; keeping the keys distinct is what lets the two
        /// tooltips differ.
        /// </summary>
        public static string Ids_Cmd_LoadRecentMessagesDisabledTT {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_LoadRecentMessagesDisabledTT");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_LoadRecentMessagesDisabledTTObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_LoadRecentMessagesDisabledTT");
            }
        }
        
        public static string Ids_Contact_FirstName {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Contact_FirstName");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Contact_FirstNameObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Contact_FirstName");
            }
        }
        
        /// <summary>
        /// Capital Ids_ key matching the property name exactly.
        /// </summary>
        public static string Ids_CannotMoveContact {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_CannotMoveContact");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CannotMoveContactObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_CannotMoveContact");
            }
        }
        
        public static string Ids_Journal_ContinueChat {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_ContinueChat");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_ContinueChatObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_ContinueChat");
            }
        }
        
        public static string Ids_Journal_OpenScheduledMeeting {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenScheduledMeeting");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_OpenScheduledMeetingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_OpenScheduledMeeting");
            }
        }
        
        /// <summary>
        /// One of four ForwardingConfiguration entries, with ForwardingOff, DoNotDisturb and
        /// CallsForPhoneNumber, all using lower-case ids_ keys and each looked up on its own.
        /// </summary>
        public static string Ids_ForwardingConfiguration_AllCalls {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_AllCalls");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_AllCallsObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_AllCalls");
            }
        }
        
        /// <summary>
        /// Here the key keeps Ids_Cmd_ exactly as in the property, unlike the ids_cmd_ keys
        /// elsewhere; lower-casing it to match them would change which entry is requested.
        /// </summary>
        public static string Ids_Cmd_ChatStart {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Cmd_ChatStart");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatStartObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Cmd_ChatStart");
            }
        }
        
        /// <summary>
        /// Key ids_FContactRequests_LoadMoreEntries is a different literal from
        /// ids_FederationContactRequests_NoMoreEntriesOnServer; the two keys do not share a prefix.
        /// </summary>
        public static string Ids_FContactRequests_LoadMoreEntries {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_FContactRequests_LoadMoreEntries");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_FContactRequests_LoadMoreEntriesObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_FContactRequests_LoadMoreEntries");
            }
        }
        
        public static string Ids_ContactList_MoreDropDownCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ContactList_MoreDropDownCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_MoreDropDownCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ContactList_MoreDropDownCmdText");
            }
        }
        
        /// <summary>
        /// A media status key separate from ids_MediaStatus_Chat_Disabled; each status text is
        /// fetched on its own.
        /// </summary>
        public static string Ids_MediaStatus_Speech_Speaking {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Speech_Speaking");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_MediaStatus_Speech_SpeakingObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_MediaStatus_Speech_Speaking");
            }
        }
        
        public static string Ids_Conversation_MeetingClosed {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Conversation_MeetingClosed");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Conversation_MeetingClosedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Conversation_MeetingClosed");
            }
        }
        
        /// <summary>
        /// The longest key in the class, with capital Ids_; the compiler does not check key
        /// strings, so a typo in this literal would only appear when the lookup runs.
        /// </summary>
        public static string Ids_ContactList_RelationshipSetDefaultMultiselectTooltipText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultMultiselectTooltipText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ContactList_RelationshipSetDefaultMultiselectTooltipTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Relationship command keys such as this one and Ids_Relationship_TeamMemberCmdText use
        /// capital Ids_, as does Ids_Relationship_ObserverCmdText.
        /// </summary>
        public static string Ids_Relationship_AssistantCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_AssistantCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_AssistantCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_AssistantCmdText");
            }
        }
        
        public static string Ids_Journal_JournalMeetingGroupActive {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_Journal_JournalMeetingGroupActive");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Journal_JournalMeetingGroupActiveObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_Journal_JournalMeetingGroupActive");
            }
        }
        
        public static string Ids_Relationship_TeamMemberCmdText {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_TeamMemberCmdText");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Relationship_TeamMemberCmdTextObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "Ids_Relationship_TeamMemberCmdText");
            }
        }
        
        /// <summary>
        /// Unlike Ids_ForwardingConfiguration_CallsForPhoneNumber, this entry takes no value and is
        /// a plain GetString lookup.
        /// </summary>
        public static string Ids_ForwardingConfiguration_ForwardingOff {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_ForwardingOff");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_ForwardingOffObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_ForwardingOff");
            }
        }
        
        public static string Ids_ForwardingConfiguration_DoNotDisturb {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_DoNotDisturb");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_DoNotDisturbObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_DoNotDisturb");
            }
        }
        
        /// <summary>
        /// Takes arg0 with a lower-case ids_ key; passing 5, for example, stores a boxed 5 as
        /// element 0 of the array Format receives.
        /// </summary>
        public static string Ids_TeamList_SortByCallnumberToolTip(object arg0) {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("XPhoneModel", "ids_TeamList_SortByCallnumberToolTip", new object[] {
                        arg0});
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_TeamList_SortByCallnumberToolTipObj(object arg0) {
            return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_TeamList_SortByCallnumberToolTip", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// TT-suffixed ids_cmd_ key, like Ids_Cmd_ChatTerminateTT, and fetched the same way through
        /// GetString.
        /// </summary>
        public static string Ids_Cmd_ChatCloseTT {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatCloseTT");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Cmd_ChatCloseTTObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_cmd_ChatCloseTT");
            }
        }
        
        public static string Ids_CannotSetMailboxPassword {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_CannotSetMailboxPassword");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_CannotSetMailboxPasswordObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_CannotSetMailboxPassword");
            }
        }
        
        /// <summary>
        /// No phone number parameter exists here; the text comes from GetString with only the
        /// module and key.
        /// </summary>
        public static string Ids_ForwardingConfiguration_CallsForPhoneNumber {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_CallsForPhoneNumber");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_ForwardingConfiguration_CallsForPhoneNumberObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_CallsForPhoneNumber");
            }
        }
        
        /// <summary>
        /// Last pair of the class; new entries follow the same shape, a string property or method
        /// calling ATResourceServices plus an Obj twin constructing ATResourceString, both with
        /// identical module and key literals.
        /// </summary>
        public static string Ids_JournalFilter_Missed {
            get {
                return CALBEREL.Atlas.Resource.ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Missed");
            }
        }
        
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_JournalFilter_MissedObj {
            get {
                return new CALBEREL.Atlas.Resource.ATResourceString("XPhoneModel", "ids_JournalFilter_Missed");
            }
        }
    }
}

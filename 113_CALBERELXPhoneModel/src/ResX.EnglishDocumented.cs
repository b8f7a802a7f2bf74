namespace CALBEREL.XPhone.Model
{
    using System;
    using CALBEREL.Atlas.Resource;
    
    
    /// <summary>
    /// Generated resource class for 'XPhoneModel'
    /// </summary>
    internal sealed partial class ResX
    {
        /// <summary>
        /// Resource: Ids_ContactTeamInfo_RingingInternal
        /// Language: en
        /// Value   : Internal call
        /// </summary>
        public static string Ids_ContactTeamInfo_RingingInternal
        {
            get
            {
                // The lookup happens on every read and nothing is cached here, so two reads may
                // return different texts if the active language changes in between. Keep the key
                // in sync with the matching Obj property below.
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_RingingInternal");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactTeamInfo_RingingInternal
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_RingingInternalObj
        {
            get
            {
                // Each read creates a new instance. Callers that compare these objects or use them
                // as dictionary keys get a fresh object every time.
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_RingingInternal");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Contact_Remark
        /// Language: en
        /// Value   : Remark
        /// </summary>
        public static string Ids_Contact_Remark
        {
            get
            {
                // The key starts with a lowercase "ids_" while the property name starts with
                // "Ids_". Many keys in this class follow that pattern and others keep the capital,
                // so each key string must be copied exactly as it stands when members are added or
                // renamed. Renaming the property never changes which resource is read.
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Remark");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Contact_Remark
        /// </summary>
        public static ATResourceString Ids_Contact_RemarkObj
        {
            get
            {
                // This uses the same lowercase key as the string getter above. The two keys must
                // stay identical, or the plain and the object version of one text will resolve to
                // different entries.
                return new ATResourceString("XPhoneModel", "ids_Contact_Remark");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_SearchAgain
        /// Language: en
        /// Value   : Search again
        /// </summary>
        public static string Ids_Journal_SearchAgain
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_SearchAgain");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_SearchAgain
        /// </summary>
        public static ATResourceString Ids_Journal_SearchAgainObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_SearchAgain");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_DropDownConversationMediaControl
        /// Language: en
        /// Value   : Media Control
        /// </summary>
        public static string Ids_Cmd_DropDownConversationMediaControl
        {
            get
            {
                // Unlike most command entries, this key keeps the capital "Ids_Cmd_" prefix. It
                // must stay as written.
                return ATResourceServices.GetString("XPhoneModel", "Ids_Cmd_DropDownConversationMediaControl");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_DropDownConversationMediaControl
        /// </summary>
        public static ATResourceString Ids_Cmd_DropDownConversationMediaControlObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_Cmd_DropDownConversationMediaControl");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Conference_Moderator
        /// Language: en
        /// Value   : Moderator {0}
        /// </summary>
        public static string Ids_Conference_Moderator(object arg0)
        {
            // The single argument fills {0} in "Moderator {0}". Passing 5 gives "Moderator 5" in
            // English. The text is resolved and formatted at the moment of the call.
            return ATResourceServices.Format("XPhoneModel", "ids_Conference_Moderator", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Object version of resource Ids_Conference_Moderator
        /// Arguments of the original resource:
        /// </summary>
        public static ATResourceString Ids_Conference_ModeratorObj(object arg0)
        {
            // The argument is stored with the key and applied when the text is produced. This lets
            // the moderator text follow a later language change, which the string overload above
            // cannot do.
            return new ATResourceString("XPhoneModel", "ids_Conference_Moderator", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Resource: Ids_MediaStatus_Speech_Muted
        /// Language: en
        /// Value   : Microphone locked
        /// </summary>
        public static string Ids_MediaStatus_Speech_Muted
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Speech_Muted");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_MediaStatus_Speech_Muted
        /// </summary>
        public static ATResourceString Ids_MediaStatus_Speech_MutedObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Speech_Muted");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ViewLastNameShortFirstNameLong
        /// Language: en
        /// Value   : Surname, First name
        /// </summary>
        public static string Ids_TeamList_ViewLastNameShortFirstNameLong
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewLastNameShortFirstNameLong");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ViewLastNameShortFirstNameLong
        /// </summary>
        public static ATResourceString Ids_TeamList_ViewLastNameShortFirstNameLongObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewLastNameShortFirstNameLong");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactTeamInfo_ACD_NotReady
        /// Language: en
        /// Value   : ACD not ready
        /// </summary>
        public static string Ids_ContactTeamInfo_ACD_NotReady
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_ACD_NotReady");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactTeamInfo_ACD_NotReady
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_ACD_NotReadyObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ACD_NotReady");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Relationship_ExternalPersonTooltipText
        /// Language: en
        /// Value   : External contact
        /// </summary>
        public static string Ids_Relationship_ExternalPersonTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_ExternalPersonTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Relationship_ExternalPersonTooltipText
        /// </summary>
        public static ATResourceString Ids_Relationship_ExternalPersonTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_ExternalPersonTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ViewFirstNameLongLastNameShort
        /// Language: en
        /// Value   : First name Surname
        /// </summary>
        public static string Ids_TeamList_ViewFirstNameLongLastNameShort
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewFirstNameLongLastNameShort");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ViewFirstNameLongLastNameShort
        /// </summary>
        public static ATResourceString Ids_TeamList_ViewFirstNameLongLastNameShortObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewFirstNameLongLastNameShort");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_SetToUnread
        /// Language: en
        /// Value   : Set to unread
        /// </summary>
        public static string Ids_Journal_SetToUnread
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_SetToUnread");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_SetToUnread
        /// </summary>
        public static ATResourceString Ids_Journal_SetToUnreadObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_SetToUnread");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_ChatMemberRemove
        /// Language: en
        /// Value   : Remove
        /// </summary>
        public static string Ids_Cmd_ChatMemberRemove
        {
            get
            {
                // The key uses the lowercase "ids_cmd_" form, while the property uses "Ids_Cmd_".
                // Other command entries in this class keep "Ids_Cmd_" in the key, so the prefix
                // cannot be inferred from the property name.
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ChatMemberRemove");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_ChatMemberRemove
        /// </summary>
        public static ATResourceString Ids_Cmd_ChatMemberRemoveObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_cmd_ChatMemberRemove");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_ChatRunningOnOtherClient
        /// Language: en
        /// Value   : This conversation is already opened here!
        /// </summary>
        public static string Ids_Journal_ChatRunningOnOtherClient
        {
            get
            {
                // The key text mentions another client, but the English value says the chat is
                // already open here. The displayed meaning comes from the resource value, not from
                // the key.
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_ChatRunningOnOtherClient");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_ChatRunningOnOtherClient
        /// </summary>
        public static ATResourceString Ids_Journal_ChatRunningOnOtherClientObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_ChatRunningOnOtherClient");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_DropSignallingPrepareChat
        /// Language: en
        /// Value   : Chat
        /// </summary>
        public static string Ids_Cmd_DropSignallingPrepareChat
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropSignallingPrepareChat");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_DropSignallingPrepareChat
        /// </summary>
        public static ATResourceString Ids_Cmd_DropSignallingPrepareChatObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_cmd_DropSignallingPrepareChat");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ViewLastName
        /// Language: en
        /// Value   : Surname
        /// </summary>
        public static string Ids_TeamList_ViewLastName
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewLastName");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ViewLastName
        /// </summary>
        public static ATResourceString Ids_TeamList_ViewLastNameObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewLastName");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Dial
        /// Language: en
        /// Value   : Dial
        /// </summary>
        public static string Ids_Dial
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Dial");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Dial
        /// </summary>
        public static ATResourceString Ids_DialObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Dial");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Contact_Address
        /// Language: en
        /// Value   : Address
        /// </summary>
        public static string Ids_Contact_Address
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Address");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Contact_Address
        /// </summary>
        public static ATResourceString Ids_Contact_AddressObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Contact_Address");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ConfigurationPresence_TeamDeskDoNotChange
        /// Language: en
        /// Value   : Do not change
        /// </summary>
        public static string Ids_ConfigurationPresence_TeamDeskDoNotChange
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskDoNotChange");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ConfigurationPresence_TeamDeskDoNotChange
        /// </summary>
        public static ATResourceString Ids_ConfigurationPresence_TeamDeskDoNotChangeObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ConfigurationPresence_TeamDeskDoNotChange");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Relationship_TeamMemberTooltipText
        /// Language: en
        /// Value   : Colleague
        /// </summary>
        public static string Ids_Relationship_TeamMemberTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_TeamMemberTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Relationship_TeamMemberTooltipText
        /// </summary>
        public static ATResourceString Ids_Relationship_TeamMemberTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_TeamMemberTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_AddToGroupDropDownMultiselectTooltipText
        /// Language: en
        /// Value   : Assign contacts to group
        /// </summary>
        public static string Ids_ContactList_AddToGroupDropDownMultiselectTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_AddToGroupDropDownMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_AddToGroupDropDownMultiselectTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_AddToGroupDropDownMultiselectTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_AddToGroupDropDownMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_FContactRequests_MoreEntriesAreLoading
        /// Language: en
        /// Value   : loading...
        /// </summary>
        public static string Ids_FContactRequests_MoreEntriesAreLoading
        {
            get
            {
                // The English value starts with a lowercase letter and ends in an ellipsis. It is
                // meant to be appended to or placed beside other content rather than used as a
                // sentence.
                return ATResourceServices.GetString("XPhoneModel", "ids_FContactRequests_MoreEntriesAreLoading");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_FContactRequests_MoreEntriesAreLoading
        /// </summary>
        public static ATResourceString Ids_FContactRequests_MoreEntriesAreLoadingObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_FContactRequests_MoreEntriesAreLoading");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ContactInfoTextCity
        /// Language: en
        /// Value   : Location
        /// </summary>
        public static string Ids_TeamList_ContactInfoTextCity
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactInfoTextCity");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ContactInfoTextCity
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactInfoTextCityObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactInfoTextCity");
            }
        }
        
        /// <summary>
        /// Resource: Ids_JournalPages
        /// Language: en
        /// Value   : Page {0} of {1}
        /// </summary>
        public static string Ids_JournalPages
        {
            get
            {
                // The English value "Page {0} of {1}" holds two placeholders, but this getter
                // calls GetString with no arguments. Callers therefore receive the pattern itself
                // and must fill in the current page and the page count. Printing the result
                // directly shows the raw braces.
                return ATResourceServices.GetString("XPhoneModel", "ids_JournalPages");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_JournalPages
        /// </summary>
        public static ATResourceString Ids_JournalPagesObj
        {
            get
            {
                // This object carries no format arguments, so the placeholders in "Page {0} of
                // {1}" stay unfilled unless the consumer supplies values when the text is
                // produced.
                return new ATResourceString("XPhoneModel", "ids_JournalPages");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ReminderDone
        /// Language: en
        /// Value   : Complete
        /// </summary>
        public static string Ids_ReminderDone
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_ReminderDone");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ReminderDone
        /// </summary>
        public static ATResourceString Ids_ReminderDoneObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ReminderDone");
            }
        }
        
        /// <summary>
        /// Resource: Ids_MissingSearchString
        /// Language: en
        /// Value   : Please enter a search keyword first!
        /// </summary>
        public static string Ids_MissingSearchString
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_MissingSearchString");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_MissingSearchString
        /// </summary>
        public static ATResourceString Ids_MissingSearchStringObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_MissingSearchString");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_GroupRemoveTooltipText
        /// Language: en
        /// Value   : Remove contact from group;&lt;br/&gt;The contact will not be deleted.
        /// </summary>
        public static string Ids_ContactList_GroupRemoveTooltipText
        {
            get
            {
                // The English value includes an encoded line-break tag after the semicolon. The
                // text is intended for tooltip controls that interpret that markup.
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_GroupRemoveTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_GroupRemoveTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_GroupRemoveTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ContactList_GroupRemoveTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ContactGroupAdd
        /// Language: en
        /// Value   : Create group
        /// </summary>
        public static string Ids_TeamList_ContactGroupAdd
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactGroupAdd");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ContactGroupAdd
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactGroupAddObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactGroupAdd");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Screensharing_Presentation
        /// Language: en
        /// Value   : Presentation in progress
        /// </summary>
        public static string Ids_Screensharing_Presentation
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Screensharing_Presentation");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Screensharing_Presentation
        /// </summary>
        public static ATResourceString Ids_Screensharing_PresentationObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Screensharing_Presentation");
            }
        }
        
        /// <summary>
        /// Resource: Ids_JournalContactWithoutName
        /// Language: en
        /// Value   : (without name)
        /// </summary>
        public static string Ids_JournalContactWithoutName
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_JournalContactWithoutName");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_JournalContactWithoutName
        /// </summary>
        public static ATResourceString Ids_JournalContactWithoutNameObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_JournalContactWithoutName");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_AddToGroupDropDownTooltipText
        /// Language: en
        /// Value   : Add contact to the selected group.
        /// </summary>
        public static string Ids_ContactList_AddToGroupDropDownTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_AddToGroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_AddToGroupDropDownTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_AddToGroupDropDownTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ContactList_AddToGroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Number_Mobile
        /// Language: en
        /// Value   : Mobile
        /// </summary>
        public static string Ids_Number_Mobile
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Number_Mobile");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Number_Mobile
        /// </summary>
        public static ATResourceString Ids_Number_MobileObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Number_Mobile");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_RelationshipSetDefaultCmdText
        /// Language: en
        /// Value   : Default
        /// </summary>
        public static string Ids_ContactList_RelationshipSetDefaultCmdText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultCmdText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_RelationshipSetDefaultCmdText
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipSetDefaultCmdTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultCmdText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_NoMoreEntriesOnServer
        /// Language: en
        /// Value   : All entries loaded from server
        /// </summary>
        public static string Ids_Journal_NoMoreEntriesOnServer
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Journal_NoMoreEntriesOnServer");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_NoMoreEntriesOnServer
        /// </summary>
        public static ATResourceString Ids_Journal_NoMoreEntriesOnServerObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_Journal_NoMoreEntriesOnServer");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_RelationshipSetDefaultCmdDescription
        /// Language: en
        /// Value   : [Contact's default state];&lt;br/&gt; Your presence state will be taken from this contact's presence state.
        /// </summary>
        public static string Ids_ContactList_RelationshipSetDefaultCmdDescription
        {
            get
            {
                // The value includes an encoded line-break tag after the bracketed part.
                // Displaying it in a control without markup support shows the tag as literal text.
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultCmdDescription");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_RelationshipSetDefaultCmdDescription
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipSetDefaultCmdDescriptionObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipSetDefaultCmdDescription");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Number_Private
        /// Language: en
        /// Value   : Home
        /// </summary>
        public static string Ids_Number_Private
        {
            get
            {
                // The key and property say "Private", but the English label is "Home". Translators
                // and callers should go by the value.
                return ATResourceServices.GetString("XPhoneModel", "ids_Number_Private");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Number_Private
        /// </summary>
        public static ATResourceString Ids_Number_PrivateObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Number_Private");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_CallNotificationDuration
        /// Language: en
        /// Value   : Duration: {0}
        /// </summary>
        public static string Ids_Journal_CallNotificationDuration
        {
            get
            {
                // The English value "Duration: {0}" still contains its placeholder when returned
                // through this getter. The caller must insert the duration, for example a text
                // built with Ids_JournalDuration_MinSec.
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_CallNotificationDuration");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_CallNotificationDuration
        /// </summary>
        public static ATResourceString Ids_Journal_CallNotificationDurationObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_CallNotificationDuration");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Presence_CustomDuration
        /// Language: en
        /// Value   : Expires after {0} minutes
        /// </summary>
        public static string Ids_Presence_CustomDuration
        {
            get
            {
                // The English value "Expires after {0} minutes" is returned unformatted, and the
                // caller supplies the minute count. A count of 1 would read "Expires after 1
                // minutes", because the single resource has no separate singular form.
                return ATResourceServices.GetString("XPhoneModel", "ids_Presence_CustomDuration");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Presence_CustomDuration
        /// </summary>
        public static ATResourceString Ids_Presence_CustomDurationObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Presence_CustomDuration");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_RelationshipDiagnosticCmdText
        /// Language: en
        /// Value   : Diagnostic Request
        /// </summary>
        public static string Ids_ContactList_RelationshipDiagnosticCmdText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipDiagnosticCmdText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_RelationshipDiagnosticCmdText
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipDiagnosticCmdTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDiagnosticCmdText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Contact_Name
        /// Language: en
        /// Value   : Name
        /// </summary>
        public static string Ids_Contact_Name
        {
            get
            {
                // The English value "Name" is also used by Ids_TeamList_SortByName and
                // Ids_Conference_Name, but the keys are separate. Each can be translated
                // differently, so one must not be substituted for another.
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Name");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Contact_Name
        /// </summary>
        public static ATResourceString Ids_Contact_NameObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Contact_Name");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactTeamInfo_DoNotDisturb
        /// Language: en
        /// Value   : Do not disturb
        /// </summary>
        public static string Ids_ContactTeamInfo_DoNotDisturb
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_DoNotDisturb");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactTeamInfo_DoNotDisturb
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_DoNotDisturbObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_DoNotDisturb");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ContactInfoTextPosition
        /// Language: en
        /// Value   : Team and Role
        /// </summary>
        public static string Ids_TeamList_ContactInfoTextPosition
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactInfoTextPosition");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ContactInfoTextPosition
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactInfoTextPositionObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactInfoTextPosition");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_TeamWriteProtect
        /// Language: en
        /// Value   : Contact is placed in global directory; Information and status are updated from there; Editing is not possible
        /// </summary>
        public static string Ids_ContactList_TeamWriteProtect
        {
            get
            {
                // The English value separates its three sentences with semicolons and has no
                // line-break tag. Any line layout is left to the displaying control.
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_TeamWriteProtect");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_TeamWriteProtect
        /// </summary>
        public static ATResourceString Ids_ContactList_TeamWriteProtectObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ContactList_TeamWriteProtect");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText
        /// Language: en
        /// Value   : Move contacts to another group and remove them from the current group.
        /// </summary>
        public static string Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_MoveToGroupDropDownMultiselectTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_MoveToGroupDropDownMultiselectTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Relationship_BlockedPersonTooltipText
        /// Language: en
        /// Value   : Blocked contact
        /// </summary>
        public static string Ids_Relationship_BlockedPersonTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_BlockedPersonTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Relationship_BlockedPersonTooltipText
        /// </summary>
        public static ATResourceString Ids_Relationship_BlockedPersonTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_BlockedPersonTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_FContactRequest_Delete
        /// Language: en
        /// Value   : Remove contact request
        /// </summary>
        public static string Ids_FContactRequest_Delete
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_FContactRequest_Delete");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_FContactRequest_Delete
        /// </summary>
        public static ATResourceString Ids_FContactRequest_DeleteObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_FContactRequest_Delete");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_DropDownCallControlTT
        /// Language: en
        /// Value   : Enables various conversation actions like: put on hold, transfer, conference
        /// </summary>
        public static string Ids_Cmd_DropDownCallControlTT
        {
            get
            {
                // The "TT" suffix in the key marks a tooltip text here. The key keeps the
                // lowercase "ids_cmd_" prefix.
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropDownCallControlTT");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_DropDownCallControlTT
        /// </summary>
        public static ATResourceString Ids_Cmd_DropDownCallControlTTObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_cmd_DropDownCallControlTT");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_RelationshipDropDownCmdText
        /// Language: en
        /// Value   : Presence state
        /// </summary>
        public static string Ids_ContactList_RelationshipDropDownCmdText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipDropDownCmdText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_RelationshipDropDownCmdText
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipDropDownCmdTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDropDownCmdText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactTeamInfo_ACD_Busy
        /// Language: en
        /// Value   : ACD mode
        /// </summary>
        public static string Ids_ContactTeamInfo_ACD_Busy
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_ACD_Busy");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactTeamInfo_ACD_Busy
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_ACD_BusyObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ACD_Busy");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ContactInfoTextDisplayNumber
        /// Language: en
        /// Value   : Alternate number from call list
        /// </summary>
        public static string Ids_TeamList_ContactInfoTextDisplayNumber
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactInfoTextDisplayNumber");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ContactInfoTextDisplayNumber
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactInfoTextDisplayNumberObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactInfoTextDisplayNumber");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ConnectionState_Reconnect
        /// Language: en
        /// Value   : Connection lost, establishing again
        /// </summary>
        public static string Ids_ConnectionState_Reconnect
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_ConnectionState_Reconnect");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ConnectionState_Reconnect
        /// </summary>
        public static ATResourceString Ids_ConnectionState_ReconnectObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ConnectionState_Reconnect");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_SortByName
        /// Language: en
        /// Value   : Name
        /// </summary>
        public static string Ids_TeamList_SortByName
        {
            get
            {
                // This is a sort label with its own key, even though its English text matches the
                // contact name label.
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_SortByName");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_SortByName
        /// </summary>
        public static ATResourceString Ids_TeamList_SortByNameObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_SortByName");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Conversation_ChatClosed
        /// Language: en
        /// Value   : The chat has been closed
        /// </summary>
        public static string Ids_Conversation_ChatClosed
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Conversation_ChatClosed");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Conversation_ChatClosed
        /// </summary>
        public static ATResourceString Ids_Conversation_ChatClosedObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Conversation_ChatClosed");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Unknown
        /// Language: en
        /// Value   : Unknown
        /// </summary>
        public static string Ids_Unknown
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Unknown");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Unknown
        /// </summary>
        public static ATResourceString Ids_UnknownObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Unknown");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Journal_GroupChat
        /// Language: en
        /// Value   : Group chat
        /// </summary>
        public static string Ids_Journal_GroupChat
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_GroupChat");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_GroupChat
        /// </summary>
        public static ATResourceString Ids_Journal_GroupChatObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_GroupChat");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ViewHeader
        /// Language: en
        /// Value   : Headline
        /// </summary>
        public static string Ids_TeamList_ViewHeader
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ViewHeader");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ViewHeader
        /// </summary>
        public static ATResourceString Ids_TeamList_ViewHeaderObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ViewHeader");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Contact_Department
        /// Language: en
        /// Value   : Department
        /// </summary>
        public static string Ids_Contact_Department
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Department");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Contact_Department
        /// </summary>
        public static ATResourceString Ids_Contact_DepartmentObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Contact_Department");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Relationship_DefaultActiveVIP
        /// Language: en
        /// Value   : {0};&lt;br/&gt;Calls from this contact signal in priority
        /// </summary>
        public static string Ids_Relationship_DefaultActiveVIP(object arg0)
        {
            // The argument fills {0} in front of the fixed sentence. The English value contains an
            // encoded line-break tag after the semicolon, so the result is meant for a control
            // that renders such markup, and plain text views would show the tag literally.
            return ATResourceServices.Format("XPhoneModel", "Ids_Relationship_DefaultActiveVIP", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Object version of resource Ids_Relationship_DefaultActiveVIP
        /// Arguments of the original resource:
        /// {0} = RELATIONSHIP_VIP
        /// </summary>
        public static ATResourceString Ids_Relationship_DefaultActiveVIPObj(object arg0)
        {
            // The argument is captured now and the text is resolved later. A language switch
            // changes the surrounding sentence but not the argument value itself.
            return new ATResourceString("XPhoneModel", "Ids_Relationship_DefaultActiveVIP", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Resource: Ids_Journal_ContinueGroupChatTT
        /// Language: en
        /// Value   : Accept the chat again to include all its participants.
        /// </summary>
        public static string Ids_Journal_ContinueGroupChatTT
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_ContinueGroupChatTT");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Journal_ContinueGroupChatTT
        /// </summary>
        public static ATResourceString Ids_Journal_ContinueGroupChatTTObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Journal_ContinueGroupChatTT");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Conference_Name
        /// Language: en
        /// Value   : Name
        /// </summary>
        public static string Ids_Conference_Name
        {
            get
            {
                // This is a conference column label. It is independent of the contact and sort
                // labels that share the English text "Name".
                return ATResourceServices.GetString("XPhoneModel", "ids_Conference_Name");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Conference_Name
        /// </summary>
        public static ATResourceString Ids_Conference_NameObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Conference_Name");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ConnectionState_Offline
        /// Language: en
        /// Value   : Connection lost, working offline
        /// </summary>
        public static string Ids_ConnectionState_Offline
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_ConnectionState_Offline");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ConnectionState_Offline
        /// </summary>
        public static ATResourceString Ids_ConnectionState_OfflineObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_ConnectionState_Offline");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Conference_Media
        /// Language: en
        /// Value   : Media
        /// </summary>
        public static string Ids_Conference_Media
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_Conference_Media");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Conference_Media
        /// </summary>
        public static ATResourceString Ids_Conference_MediaObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_Conference_Media");
            }
        }
        
        /// <summary>
        /// Resource: Ids_ContactList_GroupDropDownTooltipText
        /// Language: en
        /// Value   : Organize contacts by group.
        /// </summary>
        public static string Ids_ContactList_GroupDropDownTooltipText
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_GroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactList_GroupDropDownTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_GroupDropDownTooltipTextObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_GroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_ConversationTerminateTT
        /// Language: en
        /// Value   : Terminate this connection.
        /// </summary>
        public static string Ids_Cmd_ConversationTerminateTT
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationTerminateTT");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_ConversationTerminateTT
        /// </summary>
        public static ATResourceString Ids_Cmd_ConversationTerminateTTObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationTerminateTT");
            }
        }
        
        /// <summary>
        /// Resource: Ids_TeamList_ContactOption_OneLine_ToolTip
        /// Language: en
        /// Value   : Show 1 line per entry
        /// </summary>
        public static string Ids_TeamList_ContactOption_OneLine_ToolTip
        {
            get
            {
                // The English value states a count of 1 line per entry inside the text. A
                // different count needs a separate resource, because there is no argument to fill.
                return ATResourceServices.GetString("XPhoneModel", "ids_TeamList_ContactOption_OneLine_ToolTip");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_TeamList_ContactOption_OneLine_ToolTip
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactOption_OneLine_ToolTipObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_TeamList_ContactOption_OneLine_ToolTip");
            }
        }
        
        /// <summary>
        /// Resource: Ids_Cmd_TeamCallPickup
        /// Language: en
        /// Value   : Group Call Pickup
        /// </summary>
        public static string Ids_Cmd_TeamCallPickup
        {
            get
            {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_TeamCallPickup");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_Cmd_TeamCallPickup
        /// </summary>
        public static ATResourceString Ids_Cmd_TeamCallPickupObj
        {
            get
            {
                return new ATResourceString("XPhoneModel", "ids_cmd_TeamCallPickup");
            }
        }
        
        /// <summary>
        /// Resource: Ids_JournalDuration_MinSec
        /// Language: en
        /// Custom  : TimeFormatOptions.MinSec
        /// Value   : {0}:{1}
        /// </summary>
        public static string Ids_JournalDuration_MinSec(object arg0, object arg1)
        {
            // Arguments go into the array in placeholder order, so arg0 fills {0} and arg1 fills
            // {1}. With the English value "{0}:{1}", passing 3 and 7 gives "3:7". Passing 3 and
            // "07" gives "3:07", so any zero padding of the seconds must come from the caller or
            // from a format in a translated value. Swapping the two arguments swaps minutes and
            // seconds without any error.
            return ATResourceServices.Format("XPhoneModel", "ids_JournalDuration_MinSec", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Object version of resource Ids_JournalDuration_MinSec
        /// Arguments of the original resource:
        /// {0} = Minutes
        /// {1} = Seconds
        /// </summary>
        public static ATResourceString Ids_JournalDuration_MinSecObj(object arg0, object arg1)
        {
            // The minutes and seconds are captured in the array when the object is built. Later
            // changes to the caller's variables do not alter this instance, unless the argument is
            // a mutable object that is read again when the text is produced.
            return new ATResourceString("XPhoneModel", "ids_JournalDuration_MinSec", new object[] {
                        arg0,
                        arg1});
        }
        
        /// <summary>
        /// Resource: Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo
        /// Language: en
        /// Other   : originalText
        /// Value   : Call from {0}
        /// </summary>
        public static string Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo(object arg0)
        {
            // The argument fills {0} in "Call from {0}". Passing "Anna" gives "Call from Anna". A
            // null argument leaves the text after "from" to whatever the shared format service
            // produces for null.
            return ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Object version of resource Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo
        /// Arguments of the original resource:
        /// {0} = CONTACT_INFO
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_CallPartnerInfo_SpeakToObj(object arg0)
        {
            // The argument is captured with the key, and formatting is deferred to whenever this
            // object is turned into text.
            return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_CallPartnerInfo_SpeakTo", new object[] {
                        arg0});
        }
        
        /// <summary>
        /// Resource: Ids_AllDay
        /// Language: en
        /// Value   : All day
        /// </summary>
        public static string Ids_AllDay
        {
            get
            {
                // All members use the same resource set name. Moving a text to another set
                // requires changing both this getter and its Obj counterpart.
                return ATResourceServices.GetString("XPhoneModel", "ids_AllDay");
            }
        }
        
        /// <summary>
        /// Object version of resource Ids_AllDay
        /// </summary>
        public static ATResourceString Ids_AllDayObj
        {
            get
            {
                // Like every Obj member, this builds a new object on each read. Holding on to the
                // instance is the way to keep one reference.
                return new ATResourceString("XPhoneModel", "ids_AllDay");
            }
        }
    }
}

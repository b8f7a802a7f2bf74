namespace CALBEREL.XPhone.Model {
    using CALBEREL.Atlas.Resource;
    
    
    internal sealed partial class ResX {
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt: Display Name&quot; ist.
        ///   Ähnlich wie Ids_Contact_DisplayName
        /// </summary>
        public static ATResourceString Ids_Contact_DisplayNameObj {
            get {
                // The key is passed exactly as written, and its "ids_" prefix differs in case from
                // the property name. Keep the key string unchanged when renaming the property,
                // because the resource lookup goes by the key, not by the member name.
                return new ATResourceString("XPhoneModel", "ids_Contact_DisplayName");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Blockiert&quot; ist.
        /// </summary>
        public static string Ids_Relationship_BlockedPersonCmdText {
            get {
                // This key keeps the capitalised "Ids_" prefix while most neighbours use "ids_".
                // Copy the spelling from the resource entry, not from nearby members.
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_BlockedPersonCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Blockiert&quot; ist.
        ///   Ähnlich wie Ids_Relationship_BlockedPersonCmdText
        /// </summary>
        public static ATResourceString Ids_Relationship_BlockedPersonCmdTextObj {
            get {
                // Each read of an Obj property builds a new ATResourceString from module name and
                // key. Callers that keep the object hold the key rather than the text, so the text
                // can be resolved again later.
                return new ATResourceString("XPhoneModel", "Ids_Relationship_BlockedPersonCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;[Gruppenunterhaltung kein Thema]&quot; ist.
        /// </summary>
        public static string Ids_Journal_GroupChatNoTopic {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_GroupChatNoTopic");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;[Gruppenunterhaltung kein Thema]&quot; ist.
        ///   Ähnlich wie Ids_Journal_GroupChatNoTopic
        /// </summary>
        public static ATResourceString Ids_Journal_GroupChatNoTopicObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_GroupChatNoTopic");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Beende Trunk-Durchreichung&quot; ist.
        /// </summary>
        public static string Ids_Cmd_DropSignallingAssistedTT {
            get {
                // The tooltip key carries a "TT" suffix and is separate from
                // ids_cmd_DropSignallingAssisted, so tooltip and command text are localised
                // independently.
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropSignallingAssistedTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Beende Trunk-Durchreichung&quot; ist.
        ///   Ähnlich wie Ids_Cmd_DropSignallingAssistedTT
        /// </summary>
        public static ATResourceString Ids_Cmd_DropSignallingAssistedTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_DropSignallingAssistedTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Bearbeitet&quot; ist.
        /// </summary>
        public static string Ids_FContactRequestsGroup_Processed {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_FContactRequestsGroup_Processed");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Bearbeitet&quot; ist.
        ///   Ähnlich wie Ids_FContactRequestsGroup_Processed
        /// </summary>
        public static ATResourceString Ids_FContactRequestsGroup_ProcessedObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_FContactRequestsGroup_Processed");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Bildschirmfreigabe: Aktiv&quot; ist.
        /// </summary>
        public static string Ids_MediaStatus_DesktopSharing_Active {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_DesktopSharing_Active");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Bildschirmfreigabe: Aktiv&quot; ist.
        ///   Ähnlich wie Ids_MediaStatus_DesktopSharing_Active
        /// </summary>
        public static ATResourceString Ids_MediaStatus_DesktopSharing_ActiveObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_DesktopSharing_Active");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Beenden Trunk-Durchreichung&quot; ist.
        /// </summary>
        public static string Ids_Cmd_DropSignallingAssisted {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_DropSignallingAssisted");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Beenden Trunk-Durchreichung&quot; ist.
        ///   Ähnlich wie Ids_Cmd_DropSignallingAssisted
        /// </summary>
        public static ATResourceString Ids_Cmd_DropSignallingAssistedObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_DropSignallingAssisted");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Konferenzende&quot; ist.
        /// </summary>
        public static string Ids_Cmd_MeetingTerminateTT {
            get {
                // This tooltip text differs from the command text of ids_cmd_MeetingTerminate,
                // which is why each has its own key.
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_MeetingTerminateTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Konferenzende&quot; ist.
        ///   Ähnlich wie Ids_Cmd_MeetingTerminateTT
        /// </summary>
        public static ATResourceString Ids_Cmd_MeetingTerminateTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_MeetingTerminateTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Auf dieser Maschine wurde kein E-Mail-Client als Standard definiert&quot; ist.
        /// </summary>
        public static string Ids_Journal_NoDefaultMailclient {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Journal_NoDefaultMailclient");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Auf dieser Maschine wurde kein E-Mail-Client als Standard definiert&quot; ist.
        ///   Ähnlich wie Ids_Journal_NoDefaultMailclient
        /// </summary>
        public static ATResourceString Ids_Journal_NoDefaultMailclientObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Journal_NoDefaultMailclient");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Das Dropdown-Menü bietet Kommunikationsmöglichkeiten.&quot; ist.
        /// </summary>
        public static string Ids_ContactList_RelationshipDropDownTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RelationshipDropDownTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Das Dropdown-Menü bietet Kommunikationsmöglichkeiten.&quot; ist.
        ///   Ähnlich wie Ids_ContactList_RelationshipDropDownTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_RelationshipDropDownTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RelationshipDropDownTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Diesen Teilnehmer wegen Arbeit mit zugeordnetem Manager blockieren.&quot; ist.
        /// </summary>
        public static string Ids_Relationship_AssistantTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_AssistantTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Diesen Teilnehmer wegen Arbeit mit zugeordnetem Manager blockieren.&quot; ist.
        ///   Ähnlich wie Ids_Relationship_AssistantTooltipText
        /// </summary>
        public static ATResourceString Ids_Relationship_AssistantTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_AssistantTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Geburtstag&quot; ist.
        /// </summary>
        public static string Ids_Contact_DateOfBirth {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_DateOfBirth");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Geburtstag&quot; ist.
        ///   Ähnlich wie Ids_Contact_DateOfBirth
        /// </summary>
        public static ATResourceString Ids_Contact_DateOfBirthObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_DateOfBirth");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Die Gruppe {0} kann nicht gelöscht werden, da diese nicht durch den Benutzer entfernt werden kann.&quot; ist.
        /// </summary>
        public static string Ids_CannotRemoveWellKnownGroup(object arg0) {
            // Format fills placeholder {0} with arg0, here the group name. For arg0 = "Team", the
            // German text reads "Die Gruppe Team kann nicht gelöscht werden, ...".
            return ATResourceServices.Format("XPhoneModel", "Ids_CannotRemoveWellKnownGroup", arg0);
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Die Gruppe {0} kann nicht gelöscht werden, da diese nicht durch den Benutzer entfernt werden kann.&quot; ist.
        ///   Ähnlich wie Ids_CannotRemoveWellKnownGroup
        /// </summary>
        public static ATResourceString Ids_CannotRemoveWellKnownGroupObj(object arg0) {
            // The argument is handed to the resource object together with the key, so every later
            // resolution inserts the same arg0 into {0}.
            return new ATResourceString("XPhoneModel", "Ids_CannotRemoveWellKnownGroup", arg0);
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Zur aktiven Konferenz umschalten&quot; ist.
        /// </summary>
        public static string Ids_Journal_OpenActiveMeeting {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_OpenActiveMeeting");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Zur aktiven Konferenz umschalten&quot; ist.
        ///   Ähnlich wie Ids_Journal_OpenActiveMeeting
        /// </summary>
        public static ATResourceString Ids_Journal_OpenActiveMeetingObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_OpenActiveMeeting");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;DP ersetzen durch Gerät...&quot; ist.
        /// </summary>
        public static string Ids_Cmd_RedirectAnyDeviceTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_RedirectAnyDeviceTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;DP ersetzen durch Gerät...&quot; ist.
        ///   Ähnlich wie Ids_Cmd_RedirectAnyDeviceTT
        /// </summary>
        public static ATResourceString Ids_Cmd_RedirectAnyDeviceTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_RedirectAnyDeviceTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Gestern&quot; ist.
        /// </summary>
        public static string Ids_Yesterday {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Yesterday");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Gestern&quot; ist.
        ///   Ähnlich wie Ids_Yesterday
        /// </summary>
        public static ATResourceString Ids_YesterdayObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Yesterday");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;E-Mail&quot; ist.
        /// </summary>
        public static string Ids_Contact_Mail {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Mail");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;E-Mail&quot; ist.
        ///   Ähnlich wie Ids_Contact_Mail
        /// </summary>
        public static ATResourceString Ids_Contact_MailObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_Mail");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Bildschirmfreigabe: Deaktiviert&quot; ist.
        /// </summary>
        public static string Ids_MediaStatus_DesktopSharing_Disabled {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_DesktopSharing_Disabled");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Bildschirmfreigabe: Deaktiviert&quot; ist.
        ///   Ähnlich wie Ids_MediaStatus_DesktopSharing_Disabled
        /// </summary>
        public static ATResourceString Ids_MediaStatus_DesktopSharing_DisabledObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_DesktopSharing_Disabled");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Follow Me (Kommend / Gehend)&quot; ist.
        /// </summary>
        public static string Ids_ForwardingConfiguration_FollowMeOn {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ForwardingConfiguration_FollowMeOn");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Follow Me (Kommend / Gehend)&quot; ist.
        ///   Ähnlich wie Ids_ForwardingConfiguration_FollowMeOn
        /// </summary>
        public static ATResourceString Ids_ForwardingConfiguration_FollowMeOnObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ForwardingConfiguration_FollowMeOn");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;neues Gespräch ...&quot; ist.
        /// </summary>
        public static string Ids_Cmd_ConversationNew {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationNew");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;neues Gespräch ...&quot; ist.
        ///   Ähnlich wie Ids_Cmd_ConversationNew
        /// </summary>
        public static ATResourceString Ids_Cmd_ConversationNewObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationNew");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Zielt auf den Teilnehmer, mit dem ein Gespräch gestartet werden soll&quot; ist.
        /// </summary>
        public static string Ids_Cmd_DropDownConversationMemberTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Cmd_DropDownConversationMemberTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Zielt auf den Teilnehmer, mit dem ein Gespräch gestartet werden soll&quot; ist.
        ///   Ähnlich wie Ids_Cmd_DropDownConversationMemberTT
        /// </summary>
        public static ATResourceString Ids_Cmd_DropDownConversationMemberTTObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Cmd_DropDownConversationMemberTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;letzte Nachrichten laden ...&quot; ist.
        /// </summary>
        public static string Ids_Cmd_LoadRecentMessages {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_LoadRecentMessages");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;letzte Nachrichten laden ...&quot; ist.
        ///   Ähnlich wie Ids_Cmd_LoadRecentMessages
        /// </summary>
        public static ATResourceString Ids_Cmd_LoadRecentMessagesObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_LoadRecentMessages");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Ganztagstermin&quot; ist.
        /// </summary>
        public static string Ids_AllDayEvent {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_AllDayEvent");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Ganztagstermin&quot; ist.
        ///   Ähnlich wie Ids_AllDayEvent
        /// </summary>
        public static ATResourceString Ids_AllDayEventObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_AllDayEvent");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Es stehen keine Faxnummern zur Verfügung.&quot; ist.
        /// </summary>
        public static string Ids_ContactFinder_NoFaxNumbers {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactFinder_NoFaxNumbers");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Es stehen keine Faxnummern zur Verfügung.&quot; ist.
        ///   Ähnlich wie Ids_ContactFinder_NoFaxNumbers
        /// </summary>
        public static ATResourceString Ids_ContactFinder_NoFaxNumbersObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactFinder_NoFaxNumbers");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt(e) aus Gruppe  entfernen&quot; ist.
        /// </summary>
        public static string Ids_ContactList_RemoveFromGroupMultiselectTooltipText {
            get {
                // The current text contains two spaces between "Gruppe" and "entfernen". It is
                // returned as stored.
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_RemoveFromGroupMultiselectTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt(e) aus Gruppe  entfernen&quot; ist.
        ///   Ähnlich wie Ids_ContactList_RemoveFromGroupMultiselectTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_RemoveFromGroupMultiselectTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_RemoveFromGroupMultiselectTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Journaleintrag löschen&quot; ist.
        /// </summary>
        public static string Ids_Journal_DeleteEntryTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_DeleteEntryTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Journaleintrag löschen&quot; ist.
        ///   Ähnlich wie Ids_Journal_DeleteEntryTT
        /// </summary>
        public static ATResourceString Ids_Journal_DeleteEntryTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_DeleteEntryTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kommando ausführen&quot; ist.
        /// </summary>
        public static string Ids_Agent_DropDownCommand {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Agent_DropDownCommand");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kommando ausführen&quot; ist.
        ///   Ähnlich wie Ids_Agent_DropDownCommand
        /// </summary>
        public static ATResourceString Ids_Agent_DropDownCommandObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Agent_DropDownCommand");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Sms an {0} wurde gesendet.\nText: {1}&quot; ist.
        /// </summary>
        public static string Ids_Journal_SendedSmsDescr {
            get {
                // GetString returns the raw template with {0} (recipient) and {1} (message text)
                // still in place. The caller must format both, or the braces appear in the journal
                // entry.
                return ATResourceServices.GetString("XPhoneModel", "Ids_Journal_SendedSmsDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Sms an {0} wurde gesendet.\nText: {1}&quot; ist.
        ///   Ähnlich wie Ids_Journal_SendedSmsDescr
        /// </summary>
        public static ATResourceString Ids_Journal_SendedSmsDescrObj {
            get {
                // The object carries no arguments, so resolving it also yields the template with
                // {0} and {1} unfilled.
                return new ATResourceString("XPhoneModel", "Ids_Journal_SendedSmsDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;E-Mail (Privat)&quot; ist.
        /// </summary>
        public static string Ids_Contact_MailPrivate {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_MailPrivate");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;E-Mail (Privat)&quot; ist.
        ///   Ähnlich wie Ids_Contact_MailPrivate
        /// </summary>
        public static ATResourceString Ids_Contact_MailPrivateObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_MailPrivate");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Sprache (OCS): Audio deaktiviert&quot; ist.
        /// </summary>
        public static string Ids_MediaStatus_Speech_Disabled {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_MediaStatus_Speech_Disabled");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Sprache (OCS): Audio deaktiviert&quot; ist.
        ///   Ähnlich wie Ids_MediaStatus_Speech_Disabled
        /// </summary>
        public static ATResourceString Ids_MediaStatus_Speech_DisabledObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_MediaStatus_Speech_Disabled");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Keine Teilnehmer.&quot; ist.
        /// </summary>
        public static string Ids_Conversation_ConferenceEmpty {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Conversation_ConferenceEmpty");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Keine Teilnehmer.&quot; ist.
        ///   Ähnlich wie Ids_Conversation_ConferenceEmpty
        /// </summary>
        public static ATResourceString Ids_Conversation_ConferenceEmptyObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Conversation_ConferenceEmpty");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt: Standort&quot; ist.
        /// </summary>
        public static string Ids_Contact_Location {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Location");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt: Standort&quot; ist.
        ///   Ähnlich wie Ids_Contact_Location
        /// </summary>
        public static ATResourceString Ids_Contact_LocationObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_Location");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Gruppenunterhaltung fortsetzen, gilt auch für Antworten, startet die Gruppenunterhaltung, falls diese nicht mehr aktiv ist&quot; ist.
        /// </summary>
        public static string Ids_Journal_ContinueGroupChat {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_ContinueGroupChat");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Gruppenunterhaltung fortsetzen, gilt auch für Antworten, startet die Gruppenunterhaltung, falls diese nicht mehr aktiv ist&quot; ist.
        ///   Ähnlich wie Ids_Journal_ContinueGroupChat
        /// </summary>
        public static ATResourceString Ids_Journal_ContinueGroupChatObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_ContinueGroupChat");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;[Kein Inhalt]&quot; ist.
        /// </summary>
        public static string Ids_ContactCard_VoiceMailNoContent {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactCard_VoiceMailNoContent");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;[Kein Inhalt]&quot; ist.
        ///   Ähnlich wie Ids_ContactCard_VoiceMailNoContent
        /// </summary>
        public static ATResourceString Ids_ContactCard_VoiceMailNoContentObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactCard_VoiceMailNoContent");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Erinnerung bei erreichbar&quot; ist.
        /// </summary>
        public static string Ids_ContactList_InfoWhenAvailable {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_InfoWhenAvailable");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Erinnerung bei erreichbar&quot; ist.
        ///   Ähnlich wie Ids_ContactList_InfoWhenAvailable
        /// </summary>
        public static ATResourceString Ids_ContactList_InfoWhenAvailableObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactList_InfoWhenAvailable");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Das Dropdown-Menü verschiebt den Eintrag in die unten ausgewählte Gruppe.&quot; ist.
        /// </summary>
        public static string Ids_ContactList_MoveToGroupDropDownTooltipText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_MoveToGroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Das Dropdown-Menü verschiebt den Eintrag in die unten ausgewählte Gruppe.&quot; ist.
        ///   Ähnlich wie Ids_ContactList_MoveToGroupDropDownTooltipText
        /// </summary>
        public static ATResourceString Ids_ContactList_MoveToGroupDropDownTooltipTextObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ContactList_MoveToGroupDropDownTooltipText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt: Bezeichnung&quot; ist.
        /// </summary>
        public static string Ids_Contact_Title {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Title");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt: Bezeichnung&quot; ist.
        ///   Ähnlich wie Ids_Contact_Title
        /// </summary>
        public static ATResourceString Ids_Contact_TitleObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_Title");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Keine Präsenzinformation&quot; ist.
        /// </summary>
        public static string Ids_Relationship_NoServerCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_NoServerCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Keine Präsenzinformation&quot; ist.
        ///   Ähnlich wie Ids_Relationship_NoServerCmdText
        /// </summary>
        public static ATResourceString Ids_Relationship_NoServerCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_NoServerCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Aktuell kann nicht abgespielt werden. Versuchen Sie es später noch einmal.&quot; ist.
        /// </summary>
        public static string Ids_CannotPlayAnnouncement {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_CannotPlayAnnouncement");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Aktuell kann nicht abgespielt werden. Versuchen Sie es später noch einmal.&quot; ist.
        ///   Ähnlich wie Ids_CannotPlayAnnouncement
        /// </summary>
        public static ATResourceString Ids_CannotPlayAnnouncementObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CannotPlayAnnouncement");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Eingehender Anruf von {0} (&quot;{1}&quot;) - {2}\nDurchreichung über (&quot;{3}&quot;) - {4}&quot; ist.
        /// </summary>
        public static string Ids_Journal_IncomingCallDescr {
            get {
                // This returns the unformatted template with five placeholders, {0} to {4}. A
                // caller formatting it must supply all five values, because fewer arguments make
                // string formatting throw. With the arguments "123", "Anna", "10:00", "Trunk" and
                // "10:01" it reads: Eingehender Anruf von 123 ("Anna") - 10:00, then on a new line
                // Durchreichung über ("Trunk") - 10:01.
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_IncomingCallDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Eingehender Anruf von {0} (&quot;{1}&quot;) - {2}\nDurchreichung über (&quot;{3}&quot;) - {4}&quot; ist.
        ///   Ähnlich wie Ids_Journal_IncomingCallDescr
        /// </summary>
        public static ATResourceString Ids_Journal_IncomingCallDescrObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_IncomingCallDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Ausgehender Anruf an {0} (&quot;{1}&quot;) - {2}\nDurchreichung über (&quot;{3}&quot;) - {4}&quot; ist.
        /// </summary>
        public static string Ids_Journal_OutgoingCallDescr {
            get {
                // This template has the same five-placeholder layout as the incoming-call text, so
                // the same argument order applies.
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_OutgoingCallDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Ausgehender Anruf an {0} (&quot;{1}&quot;) - {2}\nDurchreichung über (&quot;{3}&quot;) - {4}&quot; ist.
        ///   Ähnlich wie Ids_Journal_OutgoingCallDescr
        /// </summary>
        public static ATResourceString Ids_Journal_OutgoingCallDescrObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_OutgoingCallDescr");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Teammitglied&quot; ist.
        /// </summary>
        public static string Ids_Relationship_TeamMemberCmdDescription {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_TeamMemberCmdDescription");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Teammitglied&quot; ist.
        ///   Ähnlich wie Ids_Relationship_TeamMemberCmdDescription
        /// </summary>
        public static ATResourceString Ids_Relationship_TeamMemberCmdDescriptionObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_TeamMemberCmdDescription");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Geleitete interne Anrufe an {0}&quot; ist.
        /// </summary>
        public static string Ids_ContactTeamInfo_ForwardInternalCalls(object arg0) {
            // Format inserts arg0 into {0}, the forwarding target. For arg0 = "200" the text reads
            // "Geleitete interne Anrufe an 200".
            return ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_ForwardInternalCalls", arg0);
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Geleitete interne Anrufe an {0}&quot; ist.
        ///   Ähnlich wie Ids_ContactTeamInfo_ForwardInternalCalls
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_ForwardInternalCallsObj(object arg0) {
            // The target is stored with the key and applied to {0} on each resolution.
            return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_ForwardInternalCalls", arg0);
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Externe Person&quot; ist.
        /// </summary>
        public static string Ids_Relationship_ExternalPersonCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_Relationship_ExternalPersonCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Externe Person&quot; ist.
        ///   Ähnlich wie Ids_Relationship_ExternalPersonCmdText
        /// </summary>
        public static ATResourceString Ids_Relationship_ExternalPersonCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_Relationship_ExternalPersonCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Konferenz fortsetzen&quot; ist.
        /// </summary>
        public static string Ids_Journal_ContinueConferenceTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_ContinueConferenceTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Konferenz fortsetzen&quot; ist.
        ///   Ähnlich wie Ids_Journal_ContinueConferenceTT
        /// </summary>
        public static ATResourceString Ids_Journal_ContinueConferenceTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_ContinueConferenceTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Die PIN ist ungültig!&quot; ist.
        /// </summary>
        public static string Ids_CannotSetVoicemailPin {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_CannotSetVoicemailPin");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Die PIN ist ungültig!&quot; ist.
        ///   Ähnlich wie Ids_CannotSetVoicemailPin
        /// </summary>
        public static ATResourceString Ids_CannotSetVoicemailPinObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CannotSetVoicemailPin");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Die Aktion kann nicht ausgeführt werden, da sie noch nicht abgeschlossen ist.&quot; ist.
        /// </summary>
        public static string Ids_ActionRunning {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ActionRunning");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Die Aktion kann nicht ausgeführt werden, da sie noch nicht abgeschlossen ist.&quot; ist.
        ///   Ähnlich wie Ids_ActionRunning
        /// </summary>
        public static ATResourceString Ids_ActionRunningObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ActionRunning");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kein Telefongerät konfiguriert. Es wird kein Anruf durchgeführt.&quot; ist.
        /// </summary>
        public static string Ids_Dial_NoDevice {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Dial_NoDevice");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kein Telefongerät konfiguriert. Es wird kein Anruf durchgeführt.&quot; ist.
        ///   Ähnlich wie Ids_Dial_NoDevice
        /// </summary>
        public static ATResourceString Ids_Dial_NoDeviceObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Dial_NoDevice");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Erinnerung bis morgen&quot; ist.
        /// </summary>
        public static string Ids_ReminderDelayTillTomorrow {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ReminderDelayTillTomorrow");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Erinnerung bis morgen&quot; ist.
        ///   Ähnlich wie Ids_ReminderDelayTillTomorrow
        /// </summary>
        public static ATResourceString Ids_ReminderDelayTillTomorrowObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ReminderDelayTillTomorrow");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Andere Kontakte&quot; ist.
        /// </summary>
        public static string Ids_Group_OtherContacts {
            get {
                // The text matches ids_GroupName_Default. Both keys must be edited if the two
                // labels are to stay identical.
                return ATResourceServices.GetString("XPhoneModel", "ids_Group_OtherContacts");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Andere Kontakte&quot; ist.
        ///   Ähnlich wie Ids_Group_OtherContacts
        /// </summary>
        public static ATResourceString Ids_Group_OtherContactsObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Group_OtherContacts");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Ungelesen&quot; ist.
        /// </summary>
        public static string Ids_JournalFilter_Unread {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_JournalFilter_Unread");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Ungelesen&quot; ist.
        ///   Ähnlich wie Ids_JournalFilter_Unread
        /// </summary>
        public static ATResourceString Ids_JournalFilter_UnreadObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_JournalFilter_Unread");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Journaleintrag löschen&quot; ist.
        /// </summary>
        public static string Ids_Journal_DeleteEntryMultiselectTT {
            get {
                // The current text is the same as ids_Journal_DeleteEntryTT, but it is a separate
                // key. The multiselect tooltip can therefore be translated differently without
                // touching the single-entry one.
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_DeleteEntryMultiselectTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Journaleintrag löschen&quot; ist.
        ///   Ähnlich wie Ids_Journal_DeleteEntryMultiselectTT
        /// </summary>
        public static ATResourceString Ids_Journal_DeleteEntryMultiselectTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_DeleteEntryMultiselectTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Unbearbeitet&quot; ist.
        /// </summary>
        public static string Ids_FContactRequestsGroup_UnProcessed {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_FContactRequestsGroup_UnProcessed");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Unbearbeitet&quot; ist.
        ///   Ähnlich wie Ids_FContactRequestsGroup_UnProcessed
        /// </summary>
        public static ATResourceString Ids_FContactRequestsGroup_UnProcessedObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_FContactRequestsGroup_UnProcessed");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt: Position&quot; ist.
        /// </summary>
        public static string Ids_Contact_Position {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_Position");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt: Position&quot; ist.
        ///   Ähnlich wie Ids_Contact_Position
        /// </summary>
        public static ATResourceString Ids_Contact_PositionObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_Position");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Konferenz beenden&quot; ist.
        /// </summary>
        public static string Ids_Cmd_MeetingTerminate {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_MeetingTerminate");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Konferenz beenden&quot; ist.
        ///   Ähnlich wie Ids_Cmd_MeetingTerminate
        /// </summary>
        public static ATResourceString Ids_Cmd_MeetingTerminateObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_MeetingTerminate");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt: XMPP-Adresse&quot; ist.
        /// </summary>
        public static string Ids_Contact_XmppAddress {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Contact_XmppAddress");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt: XMPP-Adresse&quot; ist.
        ///   Ähnlich wie Ids_Contact_XmppAddress
        /// </summary>
        public static ATResourceString Ids_Contact_XmppAddressObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Contact_XmppAddress");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Aktuell kann nicht aufgenommen werden. Versuchen Sie es später noch einmal.&quot; ist.
        /// </summary>
        public static string Ids_CannotRecord {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_CannotRecord");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Aktuell kann nicht aufgenommen werden. Versuchen Sie es später noch einmal.&quot; ist.
        ///   Ähnlich wie Ids_CannotRecord
        /// </summary>
        public static ATResourceString Ids_CannotRecordObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_CannotRecord");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Aus der aktuellen Konferenz ausscheiden&quot; ist.
        /// </summary>
        public static string Ids_Cmd_ConversationMeetingSelfRemoveTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_cmd_ConversationMeetingSelfRemoveTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Aus der aktuellen Konferenz ausscheiden&quot; ist.
        ///   Ähnlich wie Ids_Cmd_ConversationMeetingSelfRemoveTT
        /// </summary>
        public static ATResourceString Ids_Cmd_ConversationMeetingSelfRemoveTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_cmd_ConversationMeetingSelfRemoveTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Hotline-Anrufer haben Vorrang.&quot; ist.
        /// </summary>
        public static string Ids_ContactTeamInfo_BusyInternal {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactTeamInfo_BusyInternal");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Hotline-Anrufer haben Vorrang.&quot; ist.
        ///   Ähnlich wie Ids_ContactTeamInfo_BusyInternal
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_BusyInternalObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_BusyInternal");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Eine Konferenz ist aktiv.&quot; ist.
        /// </summary>
        public static string Ids_Conversation_ConferenceActive0 {
            get {
                // The trailing 0 is part of the key name and must be kept as it stands for the
                // lookup to match.
                return ATResourceServices.GetString("XPhoneModel", "ids_Conversation_ConferenceActive0");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Eine Konferenz ist aktiv.&quot; ist.
        ///   Ähnlich wie Ids_Conversation_ConferenceActive0
        /// </summary>
        public static ATResourceString Ids_Conversation_ConferenceActive0Obj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Conversation_ConferenceActive0");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;neue Konferenzunterhaltung starten ...&quot; ist.
        /// </summary>
        public static string Ids_Conversation_MeetingNew {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Conversation_MeetingNew");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;neue Konferenzunterhaltung starten ...&quot; ist.
        ///   Ähnlich wie Ids_Conversation_MeetingNew
        /// </summary>
        public static ATResourceString Ids_Conversation_MeetingNewObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Conversation_MeetingNew");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Neuen Kontakt hinzufügen ...&quot; ist.
        /// </summary>
        public static string Ids_ContactList_GroupAddNewContactCmdText {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_ContactList_GroupAddNewContactCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Neuen Kontakt hinzufügen ...&quot; ist.
        ///   Ähnlich wie Ids_ContactList_GroupAddNewContactCmdText
        /// </summary>
        public static ATResourceString Ids_ContactList_GroupAddNewContactCmdTextObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_ContactList_GroupAddNewContactCmdText");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Die Gruppe &quot;{0}&quot; wurde aus Ihren persönlichen Gruppen entfernt.&quot; ist.
        /// </summary>
        public static string Ids_ContactList_Toast_OneGroupRemoved {
            get {
                // The template contains {0}, but it is fetched with GetString rather than Format.
                // The group name must be inserted by the caller.
                return ATResourceServices.GetString("XPhoneModel", "ids_ContactList_Toast_OneGroupRemoved");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Die Gruppe &quot;{0}&quot; wurde aus Ihren persönlichen Gruppen entfernt.&quot; ist.
        ///   Ähnlich wie Ids_ContactList_Toast_OneGroupRemoved
        /// </summary>
        public static ATResourceString Ids_ContactList_Toast_OneGroupRemovedObj {
            get {
                // This object is created without an argument, so {0} stays unfilled when it is
                // resolved.
                return new ATResourceString("XPhoneModel", "ids_ContactList_Toast_OneGroupRemoved");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Kontakt-Information zur Position im Unternehmen anpassen&quot; ist.
        /// </summary>
        public static string Ids_TeamList_ContactOption_CustomizedPosition {
            get {
                return ATResourceServices.GetString("XPhoneModel", "Ids_TeamList_ContactOption_CustomizedPosition");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Kontakt-Information zur Position im Unternehmen anpassen&quot; ist.
        ///   Ähnlich wie Ids_TeamList_ContactOption_CustomizedPosition
        /// </summary>
        public static ATResourceString Ids_TeamList_ContactOption_CustomizedPositionObj {
            get {
                return new ATResourceString("XPhoneModel", "Ids_TeamList_ContactOption_CustomizedPosition");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Hier klicken, um Benachrichtigungen aufzulisten ...&quot; ist.
        /// </summary>
        public static string Ids_Journal_CallNotificationTT {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Journal_CallNotificationTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Hier klicken, um Benachrichtigungen aufzulisten ...&quot; ist.
        ///   Ähnlich wie Ids_Journal_CallNotificationTT
        /// </summary>
        public static ATResourceString Ids_Journal_CallNotificationTTObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_Journal_CallNotificationTT");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Follow Me aktiv nach {0}&quot; ist.
        /// </summary>
        public static string Ids_ContactTeamInfo_FollowMeActiveTo(object arg0) {
            // Format inserts arg0 into {0}, the Follow Me destination. For arg0 = "Mobil" the text
            // reads "Follow Me aktiv nach Mobil".
            return ATResourceServices.Format("XPhoneModel", "Ids_ContactTeamInfo_FollowMeActiveTo", arg0);
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Follow Me aktiv nach {0}&quot; ist.
        ///   Ähnlich wie Ids_ContactTeamInfo_FollowMeActiveTo
        /// </summary>
        public static ATResourceString Ids_ContactTeamInfo_FollowMeActiveToObj(object arg0) {
            // The destination argument travels with the resource object and fills {0} whenever the
            // object is resolved.
            return new ATResourceString("XPhoneModel", "Ids_ContactTeamInfo_FollowMeActiveTo", arg0);
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Erinnerung um 60 Minuten verschieben&quot; ist.
        /// </summary>
        public static string Ids_ReminderDelayBy60Minutes {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_ReminderDelayBy60Minutes");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Erinnerung um 60 Minuten verschieben&quot; ist.
        ///   Ähnlich wie Ids_ReminderDelayBy60Minutes
        /// </summary>
        public static ATResourceString Ids_ReminderDelayBy60MinutesObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_ReminderDelayBy60Minutes");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Andere Kontakte&quot; ist.
        /// </summary>
        public static string Ids_GroupName_Default {
            get {
                // This shares its current text with ids_Group_OtherContacts but is looked up under
                // its own key. Changing one resource entry does not change the other.
                return ATResourceServices.GetString("XPhoneModel", "ids_GroupName_Default");
            }
        }
        
        /// <summary>
        ///   Sucht eine ATResourceString, die type Ausgangssystem hat, deren aktueller Wert &quot;Andere Kontakte&quot; ist.
        ///   Ähnlich wie Ids_GroupName_Default
        /// </summary>
        public static ATResourceString Ids_GroupName_DefaultObj {
            get {
                return new ATResourceString("XPhoneModel", "ids_GroupName_Default");
            }
        }
        
        /// <summary>
        ///   Sucht eine Zeichenfolge, deren aktueller Wert &quot;Favoriten&quot; ist.
        /// </summary>
        public static string Ids_Group_Favorites {
            get {
                return ATResourceServices.GetString("XPhoneModel", "ids_Group_Favorites");
            }
        }
    }
}

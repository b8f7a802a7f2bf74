namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        public static string ConfigurationVoicemail_VoicemailNumbersForRemoteAccess {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConfigurationVoicemail_VoicemailNumbersForRemoteAccess", resourceCulture);
            }
        }
        
        public static string ConfigurationVoicemail_VoicemailPin {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConfigurationVoicemail_VoicemailPin", resourceCulture);
            }
        }
        
        public static string Contact_CreateContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_CreateContact", resourceCulture);
            }
        }
        
        public static string Contact_CreateContact_ToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_CreateContact_ToolTip", resourceCulture);
            }
        }
        
        public static string Contact_NotifyAgain {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_NotifyAgain", resourceCulture);
            }
        }
        
        public static string Contact_SendAsVcf {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_SendAsVcf", resourceCulture);
            }
        }
        
        public static string Contact_SendAsVcf_Tooltip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_SendAsVcf_Tooltip", resourceCulture);
            }
        }
        
        public static string Contact_StartNotes {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_StartNotes", resourceCulture);
            }
        }
        
        public static string Contact_StartOutlook {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Contact_StartOutlook", resourceCulture);
            }
        }
        
        public static string ContactCard_Contacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_Contacts", resourceCulture);
            }
        }
        
        public static string ContactCard_CopyTranscriptionToClipboardToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_CopyTranscriptionToClipboardToolTip", resourceCulture);
            }
        }
        
        public static string ContactCard_DataSource {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_DataSource", resourceCulture);
            }
        }
        
        public static string ContactCard_FoundManyContacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_FoundManyContacts", resourceCulture);
            }
        }
        
        public static string ContactCard_FoundNoAlternativeContacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_FoundNoAlternativeContacts", resourceCulture);
            }
        }
        
        public static string ContactCard_FoundNoContacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_FoundNoContacts", resourceCulture);
            }
        }
        
        public static string ContactCard_FoundOneContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_FoundOneContact", resourceCulture);
            }
        }
        
        public static string ContactCard_IsLoading {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_IsLoading", resourceCulture);
            }
        }
        
        public static string ContactCard_JournalCacheToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_JournalCacheToolTip", resourceCulture);
            }
        }
        
        public static string ContactCard_NoContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_NoContact", resourceCulture);
            }
        }
        
        public static string ContactCard_NoContactDataAvailable {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_NoContactDataAvailable", resourceCulture);
            }
        }
        
        public static string ContactCard_NoContactSelected {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_NoContactSelected", resourceCulture);
            }
        }
        
        public static string ContactCard_Open {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_Open", resourceCulture);
            }
        }
        
        public static string ContactCard_OpenOriginalContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_OpenOriginalContact", resourceCulture);
            }
        }
        
        public static string ContactCard_SearchContacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_SearchContacts", resourceCulture);
            }
        }
        
        public static string ContactCard_StartEditContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_StartEditContact", resourceCulture);
            }
        }
        
        public static string ContactCard_TabCallDetails {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabCallDetails", resourceCulture);
            }
        }
        
        public static string ContactCard_TabCallsDetails {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabCallsDetails", resourceCulture);
            }
        }
        
        public static string ContactCard_TabContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabContact", resourceCulture);
            }
        }
        
        public static string ContactCard_TabDashboard {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabDashboard", resourceCulture);
            }
        }
        
        public static string ContactCard_TabFaxDetails {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabFaxDetails", resourceCulture);
            }
        }
        
        public static string ContactCard_TabMessage {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabMessage", resourceCulture);
            }
        }
        
        public static string ContactCard_TabVoicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TabVoicemail", resourceCulture);
            }
        }
        
        public static string ContactCard_TranscribeVoicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TranscribeVoicemail", resourceCulture);
            }
        }
        
        public static string ContactCard_TranscriptionError_Prefix {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TranscriptionError_Prefix", resourceCulture);
            }
        }
        
        public static string ContactCard_TranscriptionSpeaker_Agent {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TranscriptionSpeaker_Agent", resourceCulture);
            }
        }
        
        public static string ContactCard_TranscriptionSpeaker_Caller {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_TranscriptionSpeaker_Caller", resourceCulture);
            }
        }
        
        public static string ContactCard_VoiceMailPlayer_IsLoading {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_VoiceMailPlayer_IsLoading", resourceCulture);
            }
        }
        
        public static string ContactCard_VoiceMailTranscription {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactCard_VoiceMailTranscription", resourceCulture);
            }
        }
        
        public static string ContactDetails_CopyToClipboard {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactDetails_CopyToClipboard", resourceCulture);
            }
        }
        
        public static string ContactDetails_CopyToClipboardToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactDetails_CopyToClipboardToolTip", resourceCulture);
            }
        }
        
        public static string ContactDetails_FieldName {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactDetails_FieldName", resourceCulture);
            }
        }
        
        public static string ContactDetails_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactDetails_Title", resourceCulture);
            }
        }
        
        public static string ContactDetails_Value {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactDetails_Value", resourceCulture);
            }
        }
        
        public static string ContactEditor_AllFiles {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_AllFiles", resourceCulture);
            }
        }
        
        public static string ContactEditor_ClearPicture {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_ClearPicture", resourceCulture);
            }
        }
        
        public static string ContactEditor_Groups {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_Groups", resourceCulture);
            }
        }
        
        public static string ContactEditor_Pictures {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_Pictures", resourceCulture);
            }
        }
        
        public static string ContactEditor_SearchBaseContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_SearchBaseContact", resourceCulture);
            }
        }
        
        public static string ContactEditor_SelectPicture {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactEditor_SelectPicture", resourceCulture);
            }
        }
        
        public static string ContactFinder_BtnCall {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactFinder_BtnCall", resourceCulture);
            }
        }
        
        public static string ContactFinder_BtnCancel {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactFinder_BtnCancel", resourceCulture);
            }
        }
        
        public static string ContactFinder_NoEmailAddress {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactFinder_NoEmailAddress", resourceCulture);
            }
        }
        
        public static string ContactInfoWhenAvailableActivated {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactInfoWhenAvailableActivated", resourceCulture);
            }
        }
        
        public static string ContactInfoWhenAvailableDeActivated {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactInfoWhenAvailableDeActivated", resourceCulture);
            }
        }
        
        public static string ContactList_NoVisibleGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactList_NoVisibleGroup", resourceCulture);
            }
        }
        
        public static string ContactPresenceDataSetter_Forwarding {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactPresenceDataSetter_Forwarding", resourceCulture);
            }
        }
        
        public static string ContactPresenceDataSetter_Presence {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactPresenceDataSetter_Presence", resourceCulture);
            }
        }
        
        public static string ContactPresenceDataSetter_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactPresenceDataSetter_Title", resourceCulture);
            }
        }
        
        public static string ContactPresenceDataSetter_Validity {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ContactPresenceDataSetter_Validity", resourceCulture);
            }
        }
        
        public static string Conversation_AddAttachmentTooltip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Conversation_AddAttachmentTooltip", resourceCulture);
            }
        }
        
        public static string Conversation_AddEmojiTooltip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Conversation_AddEmojiTooltip", resourceCulture);
            }
        }
        
        public static string Conversation_EmojiSearchPlaceholderText {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Conversation_EmojiSearchPlaceholderText", resourceCulture);
            }
        }
        
        public static string ConversationDisabledButtonActionNotPossible {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationDisabledButtonActionNotPossible", resourceCulture);
            }
        }
        
        public static string ConversationToaster_AdditionalChatMessage {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_AdditionalChatMessage", resourceCulture);
            }
        }
        
        public static string ConversationToaster_AdditionalChatMessages {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_AdditionalChatMessages", resourceCulture);
            }
        }
        
        public static string ConversationToaster_BtnRedirectCall {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_BtnRedirectCall", resourceCulture);
            }
        }
        
        public static string ConversationToaster_BtnRedirectCallToMobile {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_BtnRedirectCallToMobile", resourceCulture);
            }
        }
        
        public static string ConversationToaster_Caption {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_Caption", resourceCulture);
            }
        }
        
        public static string ConversationToaster_ChatCaption {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_ChatCaption", resourceCulture);
            }
        }
        
        public static string ConversationToaster_ChatDirectResponse {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_ChatDirectResponse", resourceCulture);
            }
        }
        
        public static string ConversationToaster_ConferenceRoomIsActive {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_ConferenceRoomIsActive", resourceCulture);
            }
        }
        
        public static string ConversationToaster_TypeRedirect {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_TypeRedirect", resourceCulture);
            }
        }
        
        public static string ConversationToaster_UnknownContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_UnknownContact", resourceCulture);
            }
        }
        
        public static string ConversationToaster_XPhoneConference {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ConversationToaster_XPhoneConference", resourceCulture);
            }
        }
        
        public static string CreateLabel_BtnCreate {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("CreateLabel_BtnCreate", resourceCulture);
            }
        }
        
        public static string CustomValidationPeriod_Explanation {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("CustomValidationPeriod_Explanation", resourceCulture);
            }
        }
        
        public static string CustomValidationPeriod_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("CustomValidationPeriod_Title", resourceCulture);
            }
        }
        
        public static string DataSource_Unknown {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DataSource_Unknown", resourceCulture);
            }
        }
        
        public static string DatevSubmitionSuccessfull {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DatevSubmitionSuccessfull", resourceCulture);
            }
        }
        
        public static string DeviceSelector_NoMic {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelector_NoMic", resourceCulture);
            }
        }
        
        public static string DeviceSelector_NoSpeaker {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelector_NoSpeaker", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_Device {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_Device", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_ParallelRingingActive {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_ParallelRingingActive", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_ParallelRingingInactive {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_ParallelRingingInactive", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_SoftphoneDevice {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_SoftphoneDevice", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_SoftphoneDeviceHidActive {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_SoftphoneDeviceHidActive", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_SoftphoneDeviceHidNotActive {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_SoftphoneDeviceHidNotActive", resourceCulture);
            }
        }
        
        public static string DeviceSelectorToolTip_SoftphoneDeviceParallelRinging {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DeviceSelectorToolTip_SoftphoneDeviceParallelRinging", resourceCulture);
            }
        }
        
        public static string DialPad_CloseToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DialPad_CloseToolTip", resourceCulture);
            }
        }
        
        public static string DialPad_PopOutDialPadToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("DialPad_PopOutDialPadToolTip", resourceCulture);
            }
        }
        
        public static string EditAdapterSelector_Note {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("EditAdapterSelector_Note", resourceCulture);
            }
        }
        
        public static string ErrorMessage_ContactAlreadyExists {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_ContactAlreadyExists", resourceCulture);
            }
        }
        
        public static string ErrorMessage_ContactNull {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_ContactNull", resourceCulture);
            }
        }
        
        public static string ErrorMessage_DisconnectedTelephonyClient {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_DisconnectedTelephonyClient", resourceCulture);
            }
        }
        
        public static string ErrorMessage_GeneralTelephonyConnectivityError {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_GeneralTelephonyConnectivityError", resourceCulture);
            }
        }
        
        public static string ErrorMessage_GroupAlreadyExists {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_GroupAlreadyExists", resourceCulture);
            }
        }
        
        public static string ErrorMessage_ImmutableObjectCannotBeModified {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_ImmutableObjectCannotBeModified", resourceCulture);
            }
        }
        
        public static string ErrorMessage_InvalidPatternName {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_InvalidPatternName", resourceCulture);
            }
        }
        
        public static string ErrorMessage_MissingSearchString {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_MissingSearchString", resourceCulture);
            }
        }
        
        public static string ErrorMessage_NoTelephonyLineAvailable {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_NoTelephonyLineAvailable", resourceCulture);
            }
        }
        
        public static string ErrorMessage_TelephonyIsOffline {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_TelephonyIsOffline", resourceCulture);
            }
        }
        
        public static string ErrorMessage_TelephonyOnlinePending {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_TelephonyOnlinePending", resourceCulture);
            }
        }
        
        public static string ErrorMessage_UnspecifiedTargetWindow {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_UnspecifiedTargetWindow", resourceCulture);
            }
        }
        
        public static string ErrorMessage_WrongPhoneNumberFormat {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ErrorMessage_WrongPhoneNumberFormat", resourceCulture);
            }
        }
        
        public static string FContactRequests_LoadMoreEntries {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FContactRequests_LoadMoreEntries", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_AddToGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_AddToGroup", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_AternativeContactTitle {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_AternativeContactTitle", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_Delete {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_Delete", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_DontAddToGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_DontAddToGroup", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_EditContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_EditContact", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_ExistsContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_ExistsContact", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_Header {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_Header", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_HeaderMoreInfo {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_HeaderMoreInfo", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_NoFederarionUserText {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_NoFederarionUserText", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_NoSharePresenceStatus {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_NoSharePresenceStatus", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_NoSharePresenceStatus_WorkPlace {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_NoSharePresenceStatus_WorkPlace", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_NoSharePresenceStatusDesc {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_NoSharePresenceStatusDesc", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_Open {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_Open", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_RelationshipDisabled {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_RelationshipDisabled", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_SharePresenceDesc_WorkPlace {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_SharePresenceDesc_WorkPlace", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_SharePresenceStatus {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_SharePresenceStatus", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_SharePresenceStatus_WorkPlace {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_SharePresenceStatus_WorkPlace", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_SharePresenceStatusDesc {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_SharePresenceStatusDesc", resourceCulture);
            }
        }
        
        public static string FederationContactRequest_UseAternativeContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequest_UseAternativeContact", resourceCulture);
            }
        }
        
        public static string FederationContactRequestDialog_Label_AddToGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequestDialog_Label_AddToGroup", resourceCulture);
            }
        }
        
        public static string FederationContactRequestDialog_Label_ChooseRelationship {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequestDialog_Label_ChooseRelationship", resourceCulture);
            }
        }
        
        public static string FederationContactRequestDialog_Settings_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequestDialog_Settings_Title", resourceCulture);
            }
        }
        
        public static string FederationContactRequests_Delete {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequests_Delete", resourceCulture);
            }
        }
        
        public static string FederationContactRequests_FurtherInformation {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequests_FurtherInformation", resourceCulture);
            }
        }
        
        public static string FederationContactRequests_MoreEntriesAreLoading {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequests_MoreEntriesAreLoading", resourceCulture);
            }
        }
        
        public static string FederationContactRequestsGroup_Processed {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequestsGroup_Processed", resourceCulture);
            }
        }
        
        public static string FederationContactRequestsGroup_UnProcessed {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("FederationContactRequestsGroup_UnProcessed", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_CallsForNumber {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_CallsForNumber", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_CurrentForwarding {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_CurrentForwarding", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_EnterNumber {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_EnterNumber", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_TargetHome {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_TargetHome", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_TargetHomeoffice {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_TargetHomeoffice", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_TargetMobile {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_TargetMobile", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_TargetVoicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_TargetVoicemail", resourceCulture);
            }
        }
        
        public static string ForwardingConfiguration_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingConfiguration_Title", resourceCulture);
            }
        }
        
        public static string ForwardingIconDeviceToolTip_FollowMeOff {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconDeviceToolTip_FollowMeOff", resourceCulture);
            }
        }
        
        public static string ForwardingIconDeviceToolTip_FollowMeOn {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconDeviceToolTip_FollowMeOn", resourceCulture);
            }
        }
        
        public static string ForwardingIconDeviceToolTip_ForwardingOff {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconDeviceToolTip_ForwardingOff", resourceCulture);
            }
        }
        
        public static string ForwardingIconDeviceToolTip_ForwardingOn {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconDeviceToolTip_ForwardingOn", resourceCulture);
            }
        }
        
        public static string ForwardingIconSelectorToolTip_FollowMeOff {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconSelectorToolTip_FollowMeOff", resourceCulture);
            }
        }
        
        public static string ForwardingIconSelectorToolTip_ForwardingDnd {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconSelectorToolTip_ForwardingDnd", resourceCulture);
            }
        }
        
        public static string ForwardingIconSelectorToolTip_ForwardingUnconditional {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconSelectorToolTip_ForwardingUnconditional", resourceCulture);
            }
        }
        
        public static string ForwardingIconSelectorToolTip_ForwardingUnconditionalExt {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconSelectorToolTip_ForwardingUnconditionalExt", resourceCulture);
            }
        }
        
        public static string ForwardingIconSelectorToolTip_ForwardingUnconditionalInt {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingIconSelectorToolTip_ForwardingUnconditionalInt", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_ActiveDevice {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_ActiveDevice", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_AllCallsTo {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_AllCallsTo", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_Callforwarding {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_Callforwarding", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_DoNotDisturb {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_DoNotDisturb", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_ExternalShort {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_ExternalShort", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_ExternalTo {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_ExternalTo", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_ExternalToVoicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_ExternalToVoicemail", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_ForwardingOff {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_ForwardingOff", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_InboundExternal {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_InboundExternal", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_InboundInternal {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_InboundInternal", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_InternalShort {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_InternalShort", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_InternalTo {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_InternalTo", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_InternalToVoicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_InternalToVoicemail", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_MenuCaption {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_MenuCaption", resourceCulture);
            }
        }
        
        public static string ForwardingSelector_Voicemail {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ForwardingSelector_Voicemail", resourceCulture);
            }
        }
        
        public static string General_BtnCancel {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnCancel", resourceCulture);
            }
        }
        
        public static string General_BtnComplete {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnComplete", resourceCulture);
            }
        }
        
        public static string General_BtnDelete {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnDelete", resourceCulture);
            }
        }
        
        public static string General_BtnFinish {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnFinish", resourceCulture);
            }
        }
        
        public static string General_BtnNext {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnNext", resourceCulture);
            }
        }
        
        public static string General_BtnOk {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnOk", resourceCulture);
            }
        }
        
        public static string General_BtnPrevious {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnPrevious", resourceCulture);
            }
        }
        
        public static string General_BtnSave {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnSave", resourceCulture);
            }
        }
        
        public static string General_BtnUnComplete {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("General_BtnUnComplete", resourceCulture);
            }
        }
        
        public static string GroupsManager_ColumnGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_ColumnGroup", resourceCulture);
            }
        }
        
        public static string GroupsManager_ColumnVisibilityToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_ColumnVisibilityToolTip", resourceCulture);
            }
        }
        
        public static string GroupsManager_ServerGroup {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_ServerGroup", resourceCulture);
            }
        }
        
        public static string GroupsManager_TitleContacts {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_TitleContacts", resourceCulture);
            }
        }
        
        public static string GroupsManager_TitleTeamPanel {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_TitleTeamPanel", resourceCulture);
            }
        }
        
        public static string GroupsManager_TxtInformation {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("GroupsManager_TxtInformation", resourceCulture);
            }
        }
        
        public static string ids_ContactList_TeamCentralGrouo {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ids_ContactList_TeamCentralGrouo", resourceCulture);
            }
        }
        
        public static string ids_ContactList_TeamNewContact {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ids_ContactList_TeamNewContact", resourceCulture);
            }
        }
        
        public static string ids_ContactList_TeamWriteProtect {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ids_ContactList_TeamWriteProtect", resourceCulture);
            }
        }
        
        public static string ImageViewerWindow_Title {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("ImageViewerWindow_Title", resourceCulture);
            }
        }
        
        public static string InfoWhenAvailableToaster_AvailableAgain {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("InfoWhenAvailableToaster_AvailableAgain", resourceCulture);
            }
        }
        
        public static string InfoWhenAvailableToaster_Time {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("InfoWhenAvailableToaster_Time", resourceCulture);
            }
        }
        
        public static string Journal_CopyCallNumber {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Journal_CopyCallNumber", resourceCulture);
            }
        }
        
        public static string Journal_CopyCallNumberToolTip {
            get {
                return global::CALBEREL.XPhone.Properties.Resource.ResourceManager.GetString("Journal_CopyCallNumberToolTip", resourceCulture);
            }
        }
    }
}

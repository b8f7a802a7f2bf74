namespace CALBEREL.XPhone.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ".ResX"-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder erstellen Sie Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALBEREL.XPhone.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AcdLogin_Agent {
            get {
                return ResourceManager.GetString("AcdLogin_Agent", resourceCulture);
            }
        }
        
        public static string AcdLogin_Cancel {
            get {
                return ResourceManager.GetString("AcdLogin_Cancel", resourceCulture);
            }
        }
        
        public static string AcdLogin_Description {
            get {
                return ResourceManager.GetString("AcdLogin_Description", resourceCulture);
            }
        }
        
        public static string AcdLogin_Ok {
            get {
                return ResourceManager.GetString("AcdLogin_Ok", resourceCulture);
            }
        }
        
        public static string AcdLogin_Title {
            get {
                return ResourceManager.GetString("AcdLogin_Title", resourceCulture);
            }
        }
        
        public static string AddContactToGroup_BtnNewContact {
            get {
                return ResourceManager.GetString("AddContactToGroup_BtnNewContact", resourceCulture);
            }
        }
        
        public static string AddContactToGroup_Title {
            get {
                return ResourceManager.GetString("AddContactToGroup_Title", resourceCulture);
            }
        }
        
        public static string AddContactToGroup_Title2 {
            get {
                return ResourceManager.GetString("AddContactToGroup_Title2", resourceCulture);
            }
        }
        
        public static string AddGroup_BtnAdd {
            get {
                return ResourceManager.GetString("AddGroup_BtnAdd", resourceCulture);
            }
        }
        
        public static string AddGroup_BtnCancel {
            get {
                return ResourceManager.GetString("AddGroup_BtnCancel", resourceCulture);
            }
        }
        
        public static string Application_Title {
            get {
                return ResourceManager.GetString("Application_Title", resourceCulture);
            }
        }
        
        public static string Appointments_Scheduled {
            get {
                return ResourceManager.GetString("Appointments_Scheduled", resourceCulture);
            }
        }
        
        public static string ChatMessage_Attachment {
            get {
                return ResourceManager.GetString("ChatMessage_Attachment", resourceCulture);
            }
        }
        
        public static string ChatMessage_AttachmentAudio {
            get {
                return ResourceManager.GetString("ChatMessage_AttachmentAudio", resourceCulture);
            }
        }
        
        public static string ChatMessage_AttachmentContact {
            get {
                return ResourceManager.GetString("ChatMessage_AttachmentContact", resourceCulture);
            }
        }
        
        public static string ChatMessage_AttachmentImage {
            get {
                return ResourceManager.GetString("ChatMessage_AttachmentImage", resourceCulture);
            }
        }
        
        public static string ChatMessage_AttachmentLocation {
            get {
                return ResourceManager.GetString("ChatMessage_AttachmentLocation", resourceCulture);
            }
        }
        
        public static string Configuration_CommonSettings {
            get {
                return ResourceManager.GetString("Configuration_CommonSettings", resourceCulture);
            }
        }
        
        public static string Configuration_NoServerConnection {
            get {
                return ResourceManager.GetString("Configuration_NoServerConnection", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicator {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicator", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorColor {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorColor", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorColorBlue {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorColorBlue", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorColorDarkBlue {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorColorDarkBlue", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorColorOrange {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorColorOrange", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorColorPink {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorColorPink", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_FocusIndicatorHelp {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_FocusIndicatorHelp", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_AutoFocusToast {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_AutoFocusToast", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_AutoFocusToastHint {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_AutoFocusToastHint", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyHeader {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName1 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName1", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName10 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName10", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName11 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName11", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName12 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName12", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName13 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName13", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName14 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName14", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName15 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName15", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName16 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName16", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName2 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName2", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName3 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName3", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName4 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName4", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName5 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName5", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName6 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName6", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName7 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName7", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName8 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName8", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyName9 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyName9", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue1 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue1", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue10 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue10", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue11 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue11", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue12 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue12", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue13 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue13", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue14 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue14", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue15 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue15", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue16 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue16", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue2 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue2", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue3 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue3", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue4 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue4", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue5 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue5", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue6 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue6", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue7 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue7", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue8 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue8", resourceCulture);
            }
        }
        
        public static string ConfigurationAccessibility_HotkeyValue9 {
            get {
                return ResourceManager.GetString("ConfigurationAccessibility_HotkeyValue9", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AdapterPropertiesHeader {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AdapterPropertiesHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AddNewAddressbookBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AddNewAddressbookBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AddressBookHigherPriority {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AddressBookHigherPriority", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AddressbookListDescripion1 {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AddressbookListDescripion1", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AddressbookListDescripion2 {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AddressbookListDescripion2", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_AdressbookNameAlreadyExists {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_AdressbookNameAlreadyExists", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_DeleteAddressbookBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_DeleteAddressbookBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_DeleteAddressbookQuestion {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_DeleteAddressbookQuestion", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_DeleteAddressbookQuestionCaption {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_DeleteAddressbookQuestionCaption", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_EditAddressbookBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_EditAddressbookBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_ErrorConfig {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_ErrorConfig", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_ErrorNoAddressbookName {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_ErrorNoAddressbookName", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_ErrorNoFolderSelected {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_ErrorNoFolderSelected", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_ErrorOutlookNotInstalled {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_ErrorOutlookNotInstalled", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_FolderAlreadyMapped {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_FolderAlreadyMapped", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsAddNewAddressbook {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsAddNewAddressbook", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsAktiviert {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsAktiviert", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsCustomAddressbookName {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsCustomAddressbookName", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsEditAddressbook {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsEditAddressbook", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallDaily {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallDaily", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallH1 {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallH1", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallH2 {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallH2", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallH4 {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallH4", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallManually {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallManually", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsIntervallWeekly {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsIntervallWeekly", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsLastUpdate {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsLastUpdate", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsLastUpdateFailed {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsLastUpdateFailed", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsSelectedFolder {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsSelectedFolder", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsStatusActive {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsStatusActive", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsStatusDeactivated {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsStatusDeactivated", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsStatusError {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsStatusError", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsStatusInitializing {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsStatusInitializing", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsUpdateInProgess {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsUpdateInProgess", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsUpdateIntervall {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsUpdateIntervall", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_GeneralSettingsUpdateNowBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_GeneralSettingsUpdateNowBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_Header {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_Header", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_LocalAdressbooks {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_LocalAdressbooks", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceBackBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceBackBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceCancelBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceCancelBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceContactFolderHint {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceContactFolderHint", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceContinueBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceContinueBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceFinishBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceFinishBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceHeaderSelectFolder {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceHeaderSelectFolder", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceHeaderSelectProfile {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceHeaderSelectProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceLoadingFoldersHint {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceLoadingFoldersHint", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceOkayBtn {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceOkayBtn", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaintenanceSelectedFolder {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaintenanceSelectedFolder", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaximumAddressbooksReached {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaximumAddressbooksReached", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_MaximumAddressbooksReachedCaption {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_MaximumAddressbooksReachedCaption", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_OutlookProfile {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_OutlookProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_SelectOutlookProfile {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_SelectOutlookProfile", resourceCulture);
            }
        }
        
        public static string ConfigurationAdressbooks_SharedContacts {
            get {
                return ResourceManager.GetString("ConfigurationAdressbooks_SharedContacts", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Advanced {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Advanced", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_AudioDeviceHeader {
            get {
                return ResourceManager.GetString("ConfigurationAudio_AudioDeviceHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_DefaultCommunicationDevice {
            get {
                return ResourceManager.GetString("ConfigurationAudio_DefaultCommunicationDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_DefaultDevice {
            get {
                return ResourceManager.GetString("ConfigurationAudio_DefaultDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_DeviceControl {
            get {
                return ResourceManager.GetString("ConfigurationAudio_DeviceControl", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_DeviceOff {
            get {
                return ResourceManager.GetString("ConfigurationAudio_DeviceOff", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_DeviceSelection {
            get {
                return ResourceManager.GetString("ConfigurationAudio_DeviceSelection", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableAudioDiagnosticRecording {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableAudioDiagnosticRecording", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableEchoCanceller {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableEchoCanceller", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableExtendedHeadsetIntegration {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableExtendedHeadsetIntegration", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableExtendedHeadsetIntegrationToolTip {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableExtendedHeadsetIntegrationToolTip", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableHIDPhone {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableHIDPhone", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_EnableOnHookSignal {
            get {
                return ResourceManager.GetString("ConfigurationAudio_EnableOnHookSignal", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_HeaderMaintenance {
            get {
                return ResourceManager.GetString("ConfigurationAudio_HeaderMaintenance", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Headset {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Headset", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_ManualConfig {
            get {
                return ResourceManager.GetString("ConfigurationAudio_ManualConfig", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_ManualConfigDeviceSelection {
            get {
                return ResourceManager.GetString("ConfigurationAudio_ManualConfigDeviceSelection", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Microphone {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Microphone", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Misc {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Misc", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_OtherDevice {
            get {
                return ResourceManager.GetString("ConfigurationAudio_OtherDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_PauseHIDPhone {
            get {
                return ResourceManager.GetString("ConfigurationAudio_PauseHIDPhone", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_PlayRingtone {
            get {
                return ResourceManager.GetString("ConfigurationAudio_PlayRingtone", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_PresistDeviceSelection {
            get {
                return ResourceManager.GetString("ConfigurationAudio_PresistDeviceSelection", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Ringtone {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Ringtone", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_SecondSignal {
            get {
                return ResourceManager.GetString("ConfigurationAudio_SecondSignal", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Signal {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Signal", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Speaker {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Speaker", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_StopTestVolume {
            get {
                return ResourceManager.GetString("ConfigurationAudio_StopTestVolume", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_Testcall {
            get {
                return ResourceManager.GetString("ConfigurationAudio_Testcall", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_TestcallDescription {
            get {
                return ResourceManager.GetString("ConfigurationAudio_TestcallDescription", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_TestcallDescriptionDisabled {
            get {
                return ResourceManager.GetString("ConfigurationAudio_TestcallDescriptionDisabled", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_TestcallDrop {
            get {
                return ResourceManager.GetString("ConfigurationAudio_TestcallDrop", resourceCulture);
            }
        }
        
        public static string ConfigurationAudio_TestVolume {
            get {
                return ResourceManager.GetString("ConfigurationAudio_TestVolume", resourceCulture);
            }
        }
        
        public static string ConfigurationBusylight_StopTestVolume {
            get {
                return ResourceManager.GetString("ConfigurationBusylight_StopTestVolume", resourceCulture);
            }
        }
        
        public static string ConfigurationBusylight_TestVolume {
            get {
                return ResourceManager.GetString("ConfigurationBusylight_TestVolume", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_ContinueWithoutSignon {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_ContinueWithoutSignon", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_Description {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_Description", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_FurtherInformation {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_FurtherInformation", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_Password {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_Password", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_ResetPassword {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_ResetPassword", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_Signon {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_Signon", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_SignonFailed {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_SignonFailed", resourceCulture);
            }
        }
        
        public static string ConfigurationCpbx_Signonname {
            get {
                return ResourceManager.GetString("ConfigurationCpbx_Signonname", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AnyDevice {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AnyDevice", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AnyDeviceExplanation {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AnyDeviceExplanation", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AnyDeviceOnlyExplanation {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AnyDeviceOnlyExplanation", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AnyDeviceOnlyHint {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AnyDeviceOnlyHint", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AnyDevicesHeader {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AnyDevicesHeader", resourceCulture);
            }
        }
        
        public static string ConfigurationDevices_AutoDeviceSelectionOffText {
            get {
                return ResourceManager.GetString("ConfigurationDevices_AutoDeviceSelectionOffText", resourceCulture);
            }
        }
    }
}

namespace CALBEREL.XPhone.Properties {
    using System;
    
    
    public partial class Resource {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es gibt keine Informationen im vCard, um eine lokale Datei zu erstellen. ähnelt.
        /// </summary>
        public static string ScreenReader_ProgramEndComboBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ProgramEndComboBoxHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Program End ähnelt.
        /// </summary>
        public static string ScreenReader_ProgramEndPresencePattern {
            get {
                return ResourceManager.GetString("ScreenReader_ProgramEndPresencePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hier können Sie ein Programm angeben, dass bei Eingang einer Nachricht gestartet werden soll. ähnelt.
        /// </summary>
        public static string ScreenReader_ProgramStartCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ProgramStartCheckBoxHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es gibt keine Informationen im vCard, um eine lokale Datei zu erstellen. ähnelt.
        /// </summary>
        public static string ScreenReader_ProgramStartComboBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ProgramStartComboBoxHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Program Start ähnelt.
        /// </summary>
        public static string ScreenReader_ProgramStartPresencePattern {
            get {
                return ResourceManager.GetString("ScreenReader_ProgramStartPresencePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die QR-Code Erstellung abgeschlossen ähnelt.
        /// </summary>
        public static string ScreenReader_QrCodeImage {
            get {
                return ResourceManager.GetString("ScreenReader_QrCodeImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wenn gesetzt, wird Ihre Anmeldung auf dieser Maschine gespeichert und auch nach einem Neustart von XPhone weiterhin gültig sein ähnelt.
        /// </summary>
        public static string ScreenReader_RememberO365LoginCheckBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_RememberO365LoginCheckBoxHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Action-Menü ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderActionsMenu {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderActionsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Menü mit Aktionen für ausgewählte Erinnerung ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderActionsMenuHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderActionsMenuHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schließen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderCloseButton {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderCloseButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsfenster schließen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderCloseButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderCloseButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontakt hinzufügen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogAddContactHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogAddContactHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dialog abbrechen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogCancelDialogHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogCancelDialogHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontakt entfernen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogClearContact {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogClearContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beschreibung löschen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogClearDescription {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogClearDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beschreibung löschen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogClearDescriptionHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogClearDescriptionHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreff löschen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogClearSubject {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogClearSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreff löschen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogClearSubjectHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogClearSubjectHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontaktfeld ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogContactFieldHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogContactFieldHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerung löschen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogDeleteReminderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogDeleteReminderHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beschreibungsfeld ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogDescriptionFieldHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogDescriptionFieldHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eine Fehlermeldung: ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogErrorMessage {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erledigt Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogMarkCompleteHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogMarkCompleteHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicht Erledigt Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogMarkNotCompleteHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogMarkNotCompleteHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Keine Erinnerung Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogNoReminderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogNoReminderHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benachrichtigung, wenn anwesend, Kontrollkästchen ändern. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogNotifyWhenPresentHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogNotifyWhenPresentHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontaktkarte öffnen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogOpenContactCard {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogOpenContactCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontaktkarte öffnen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogOpenContactCardHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogOpenContactCardHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsdatum ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogReminderDate {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogReminderDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsoptionen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogReminderOptions {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogReminderOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungszeit ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogReminderTime {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogReminderTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeitfeld ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogReminderTimeHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogReminderTimeHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontakt entfernen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogRemoveContactHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogRemoveContactHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreff und Erinnerungsdatum werden benötigt ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogRequiredField {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogRequiredField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerung speichern Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogSaveReminderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogSaveReminderHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Datum auswählen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogSelectDateHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogSelectDateHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontaktausgewahlt ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogSelectedContact {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogSelectedContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerung einstellen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogSetReminderHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogSetReminderHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreffsfeld ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDialogSubjectFieldHelp {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDialogSubjectFieldHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fälligkeitsdatum Tabellenzellenelement ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDueDate {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDueDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fälligkeitsdatum, bei Betätigung öffnen um Erinnerungsfenster zu ändern ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderDueDateHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderDueDateHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungssymbol ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderIcon {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsliste ähnelt.
        /// </summary>
        public static string ScreenReader_RemindersList {
            get {
                return ResourceManager.GetString("ScreenReader_RemindersList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsliste (keine Objektauswahl). ähnelt.
        /// </summary>
        public static string ScreenReader_RemindersListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_RemindersListHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsregisterkarte ausgewählt ähnelt.
        /// </summary>
        public static string ScreenReader_RemindersTabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_RemindersTabSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreffszellenelement ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderSubject {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Betreff, bei Betätigung öffnen um Erinnerungsfenster zu ändern ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderSubjectHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderSubjectHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerung ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderToastAnnouncement {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderToastAnnouncement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerung für ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderToastAnnouncementWithContact {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderToastAnnouncementWithContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erinnerungsbenachrichtigung schließen, Erinnerung durch stummschalten, wenn verlassen ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderToastHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderToastHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ToastNotification ähnelt.
        /// </summary>
        public static string ScreenReader_ReminderToastNotification {
            get {
                return ResourceManager.GetString("ScreenReader_ReminderToastNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fernzugriff ähnelt.
        /// </summary>
        public static string ScreenReader_RemoteAccessGroup {
            get {
                return ResourceManager.GetString("ScreenReader_RemoteAccessGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Namen übernehmen ähnelt.
        /// </summary>
        public static string ScreenReader_RenameButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_RenameButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Namensfeld (Steuerungsfeld mit dem Text im Namensetikett) ähnelt.
        /// </summary>
        public static string ScreenReader_RenameGroupNameHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_RenameGroupNameHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Name: ähnelt.
        /// </summary>
        public static string ScreenReader_RenameGroupNameLabel {
            get {
                return ResourceManager.GetString("ScreenReader_RenameGroupNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anforderungsregisterkarte ausgewählt ähnelt.
        /// </summary>
        public static string ScreenReader_RequestsTabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_RequestsTabSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vibrationsartnummer extern, drücken Sie Alt+Pfeil hoch oder Alt+Pfeil runter um Wert auszuwählen ähnelt.
        /// </summary>
        public static string ScreenReader_RingtoneExternalComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_RingtoneExternalComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vibrationsartnummer intern, drücken Sie Alt+Pfeil hoch oder Alt+Pfeil runter um Wert auszuwählen ähnelt.
        /// </summary>
        public static string ScreenReader_RingtoneInternalComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_RingtoneInternalComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nachricht, drücken Sie Alt+Pfeil hoch oder Alt+Pfeil runter um Wert auszuwählen ähnelt.
        /// </summary>
        public static string ScreenReader_RingtoneMessageComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_RingtoneMessageComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Listeneintrag (statischer Text) ähnelt.
        /// </summary>
        public static string ScreenReader_ScreenSelectionHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_ScreenSelectionHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die screenSelection (Liste) ähnelt.
        /// </summary>
        public static string ScreenReader_ScreenSelectionName {
            get {
                return ResourceManager.GetString("ScreenReader_ScreenSelectionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bearbeitungsfeld mit integrierter Dropdownliste ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld leeren (Schaltfläche) ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxClearButton {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxClearButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Text in Suchfeld löschen ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxClearButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxClearButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfelddropdownliste öffnen ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxDropdownButton {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxDropdownButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dropdownliste im Suchbereich enthält eine Liste der zugehörigen Inhalte ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxDropdownButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxDropdownButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dropdownliste geschlossen ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxDropdownClosed {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxDropdownClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dropdownliste geöffnet ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxDropdownOpened {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxDropdownOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld Textbereich ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxEditArea {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxEditArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld (Textbereich) ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxEditAreaHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxEditAreaHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld (Bearbeitungsfeld mit integrierter Dropdownliste) ähnelt.
        /// </summary>
        public static string ScreenReader_SearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SearchBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dropdown-Feld ähnelt.
        /// </summary>
        public static string ScreenReader_SecondRingtoneDeviceDropdown {
            get {
                return ResourceManager.GetString("ScreenReader_SecondRingtoneDeviceDropdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zweitklingelton Gerät einstellen ähnelt.
        /// </summary>
        public static string ScreenReader_SecondRingtoneDeviceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SecondRingtoneDeviceHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zweitklingelton Gerät ähnelt.
        /// </summary>
        public static string ScreenReader_SecondRingtoneDeviceSelection {
            get {
                return ResourceManager.GetString("ScreenReader_SecondRingtoneDeviceSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zweitklingeltonlautstärke, drücken Sie Pfeil nach oben und Pfeil nach unten zum Ändern von Wert ähnelt.
        /// </summary>
        public static string ScreenReader_SecondRingtoneVolumeSliderWithHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SecondRingtoneVolumeSliderWithHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Outlook-Profil auswählen ähnelt.
        /// </summary>
        public static string ScreenReader_SelectOutlookProfile {
            get {
                return ResourceManager.GetString("ScreenReader_SelectOutlookProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Outlook-Profil auswählen ähnelt.
        /// </summary>
        public static string ScreenReader_SelectOutlookProfileHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SelectOutlookProfileHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Profil auswählen ähnelt.
        /// </summary>
        public static string ScreenReader_SelectProfileSection {
            get {
                return ResourceManager.GetString("ScreenReader_SelectProfileSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Posteingang einstellen ähnelt.
        /// </summary>
        public static string ScreenReader_SetEmailInbox {
            get {
                return ResourceManager.GetString("ScreenReader_SetEmailInbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PIN einrichten ähnelt.
        /// </summary>
        public static string ScreenReader_SetPin {
            get {
                return ResourceManager.GetString("ScreenReader_SetPin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Signalgerät ähnelt.
        /// </summary>
        public static string ScreenReader_SignalDeviceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SignalDeviceHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Signallautstärke, drücken Sie Pfeil nach oben und Pfeil nach unten zum Ändern von Wert ähnelt.
        /// </summary>
        public static string ScreenReader_SignalVolumeSliderWithHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SignalVolumeSliderWithHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Passwortfeld ähnelt.
        /// </summary>
        public static string ScreenReader_SipPasswordBox {
            get {
                return ResourceManager.GetString("ScreenReader_SipPasswordBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Passwortfeld ähnelt.
        /// </summary>
        public static string ScreenReader_SipPasswordHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SipPasswordHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzername ähnelt.
        /// </summary>
        public static string ScreenReader_SipUsernameHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SipUsernameHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzername: ähnelt.
        /// </summary>
        public static string ScreenReader_SipUsernameTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_SipUsernameTextBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abbrechen Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_SkypeSyncCancelButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SkypeSyncCancelButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OKAY Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_SkypeSyncOkButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SkypeSyncOkButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Skype Synchronisierung Fenster ähnelt.
        /// </summary>
        public static string ScreenReader_SkypeSyncWindowHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SkypeSyncWindowHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS / FAX Info ähnelt.
        /// </summary>
        public static string ScreenReader_SmsBasicInfo {
            get {
                return ResourceManager.GetString("ScreenReader_SmsBasicInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS-Konfigurationssteuerung ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfigurationControl {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfigurationControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Steuerelement für SMS-Versand konfigurieren ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfigurationControlDescription {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfigurationControlDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS-Konfigurationssteuerung wird verwendet um SMS zwischen unterschiedlichen Professionen zu versenden. Die Rufnummer, welche als Versandnummer hinterlegt wird, muss dazu als gültige Rufnummer der zuvor genannten Professionen vorhanden sein. ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfigurationControlHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfigurationControlHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Liste ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfigurationScrollViewer {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfigurationScrollViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Voraussetzung für Sendebericht ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationFailureCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationFailureCheckBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sendebericht bei Misserfolg, stellt eine Checkbox dar in der Sie einstellen können, ob ein Sendebericht bei Misserfolg angefordert wird ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationFailureCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationFailureCheckBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenfeld nach Sendebericht ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationGroupBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationGroupBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es besteht die Möglichkeit, einen Sendebericht eines versandten SMS anzufordern. Hierfür können Sie angeben ob eine Rückbestätigung bei Erfolg und/oder Misserfolg erfolgen soll. ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationGroupBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationGroupBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Voraussetzung für Sendebericht ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationSuccessCheckBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationSuccessCheckBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sendebericht bei Erfolg, stellt eine Checkbox dar in der Sie einstellen können, ob ein Sendebericht bei Erfolg angefordert wird ähnelt.
        /// </summary>
        public static string ScreenReader_SmsConfirmationSuccessCheckBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsConfirmationSuccessCheckBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beschreibung ähnelt.
        /// </summary>
        public static string ScreenReader_SmsDescription {
            get {
                return ResourceManager.GetString("ScreenReader_SmsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dauer ähnelt.
        /// </summary>
        public static string ScreenReader_SmsDuration {
            get {
                return ResourceManager.GetString("ScreenReader_SmsDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS / FAX ähnelt.
        /// </summary>
        public static string ScreenReader_SmsMessage {
            get {
                return ResourceManager.GetString("ScreenReader_SmsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS / FAX Nachricht ähnelt.
        /// </summary>
        public static string ScreenReader_SmsMessageContent {
            get {
                return ResourceManager.GetString("ScreenReader_SmsMessageContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS / FAX schreiben ähnelt.
        /// </summary>
        public static string ScreenReader_SmsMessageLabel {
            get {
                return ResourceManager.GetString("ScreenReader_SmsMessageLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS Benachrichtigung ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotification {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Telefonnummer des Rückrufs ausgewählt ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationCallingNumberComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationCallingNumberComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aus diesem Combobox können Sie die von Ihnen eingestellten Konfigurationen auswählen und bearbeiten ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationCallingNumberComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationCallingNumberComboBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Telefonnummer des Rückrufs ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationCallingNumberTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationCallingNumberTextBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Diese Rufnummer wird angerufen, wenn die Benachrichtigung durch den Internetanruf erfolgt ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationCallingNumberTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationCallingNumberTextBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Label mit einer nützlichen Information, die Sie ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationExplanationLabel {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationExplanationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hier erhalten Sie eine kurze Erklärung des verwendeten Parameters ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNotificationExplanationLabelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNotificationExplanationLabelHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rufnummer ähnelt.
        /// </summary>
        public static string ScreenReader_SmsNumber {
            get {
                return ResourceManager.GetString("ScreenReader_SmsNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenfeld Erhalten ähnelt.
        /// </summary>
        public static string ScreenReader_SmsReceivingGroupBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsReceivingGroupBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Optionen, wie die empfangenen SMS Nachrichten weitergeleitet werden sollen ähnelt.
        /// </summary>
        public static string ScreenReader_SmsReceivingGroupBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsReceivingGroupBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Versandrufnummer ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderCallingNumberComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderCallingNumberComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aus diesem Combobox können Sie die eingestellten Rufnummern auswählen und bearbeiten. ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderCallingNumberComboBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderCallingNumberComboBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Versandrufnummer ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderCallingNumberTextBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderCallingNumberTextBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Von dieser Rufnummer existiert eine gültige Rufnummerntabelle im ISDN-Gateway, es handelt sich dabei um die automatisch geschriebene Tabellenadresse, unter der z.B. Outlook-Kontakte des Benutzers gespeichert wurden. ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderCallingNumberTextBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderCallingNumberTextBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Label mit einer nützlichen Information, die Sie ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderExplanationLabel {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderExplanationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hier erhalten Sie eine kurze Erklärung des verwendeten Parameters ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSenderExplanationLabelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSenderExplanationLabelHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenfeld Versenden ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSendingGroupBox {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSendingGroupBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hier ist angegeben von welcher Rufnummer die SMS / Faxe versandt werden und welche Nummer als Empfänger/Absender im Journal angezeigt wird. ähnelt.
        /// </summary>
        public static string ScreenReader_SmsSendingGroupBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SmsSendingGroupBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS Status ähnelt.
        /// </summary>
        public static string ScreenReader_SmsStateIcon {
            get {
                return ResourceManager.GetString("ScreenReader_SmsStateIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SMS / FAX Zeit ähnelt.
        /// </summary>
        public static string ScreenReader_SmsTime {
            get {
                return ResourceManager.GetString("ScreenReader_SmsTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Durch Betätigung öffnen Sie den Status Bedienfeld ähnelt.
        /// </summary>
        public static string ScreenReader_SoftphoneStatusHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SoftphoneStatusHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Softphone Status ähnelt.
        /// </summary>
        public static string ScreenReader_SoftphoneStatusName {
            get {
                return ResourceManager.GetString("ScreenReader_SoftphoneStatusName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        public static string ScreenReader_SoftphoneStatusPopupName {
            get {
                return ResourceManager.GetString("ScreenReader_SoftphoneStatusPopupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sprachausgabe Gerät ähnelt.
        /// </summary>
        public static string ScreenReader_SpeakerDeviceDropdown {
            get {
                return ResourceManager.GetString("ScreenReader_SpeakerDeviceDropdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sprachausgabe Gerät einstellen ähnelt.
        /// </summary>
        public static string ScreenReader_SpeakerDeviceHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SpeakerDeviceHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sprachausgabelautstärke, drücken Sie Pfeil nach oben und Pfeil nach unten zum Ändern von Wert ähnelt.
        /// </summary>
        public static string ScreenReader_SpeakerVolumeSliderWithHelp {
            get {
                return ResourceManager.GetString("ScreenReader_SpeakerVolumeSliderWithHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sprachverhalten des Kommunikationsassistenten ähnelt.
        /// </summary>
        public static string ScreenReader_SpeechConversationBehaviorComboBox {
            get {
                return ResourceManager.GetString("ScreenReader_SpeechConversationBehaviorComboBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Starten Schaltfläche drücken um einen Onlinemeetingraum zu starten. Aktuell ist kein Raum zu einem Teilnehmer dieser Besprechung gefunden worden. ähnelt.
        /// </summary>
        public static string ScreenReader_StartMeetingButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_StartMeetingButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Onlinetreffen starten ähnelt.
        /// </summary>
        public static string ScreenReader_StartMeetingButtonName {
            get {
                return ResourceManager.GetString("ScreenReader_StartMeetingButtonName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status: ähnelt.
        /// </summary>
        public static string ScreenReader_Status {
            get {
                return ResourceManager.GetString("ScreenReader_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radioschaltfläche: Alle Termine synchronisieren ähnelt.
        /// </summary>
        public static string ScreenReader_SyncAllAppointmentsRadioButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SyncAllAppointmentsRadioButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Jetzt Synchronisieren Schaltfläche. ähnelt.
        /// </summary>
        public static string ScreenReader_SyncButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SyncButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eingabefeld: Nur Termine der nächsten x Tage mit Rufnummern in Muster synchronisieren ähnelt.
        /// </summary>
        public static string ScreenReader_SyncDaysTextBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SyncDaysTextBoxHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radioschaltfläche: Nur Termine mit Rufnummern in Muster synchronisieren ähnelt.
        /// </summary>
        public static string ScreenReader_SyncWithPatternsRadioButtonHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_SyncWithPatternsRadioButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Registerkarte: Termine ähnelt.
        /// </summary>
        public static string ScreenReader_TabAppointments {
            get {
                return ResourceManager.GetString("ScreenReader_TabAppointments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Registerkarte: Kontakte ähnelt.
        /// </summary>
        public static string ScreenReader_TabContacts {
            get {
                return ResourceManager.GetString("ScreenReader_TabContacts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Journalregisterkarte ähnelt.
        /// </summary>
        public static string ScreenReader_TabJournal {
            get {
                return ResourceManager.GetString("ScreenReader_TabJournal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ausgewählt ähnelt.
        /// </summary>
        public static string ScreenReader_TabSelected {
            get {
                return ResourceManager.GetString("ScreenReader_TabSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Teamkontaktliste mit 10 Elementen ähnelt.
        /// </summary>
        public static string ScreenReader_TeamContactsList {
            get {
                return ResourceManager.GetString("ScreenReader_TeamContactsList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Teamkontaktliste von ähnelt.
        /// </summary>
        public static string ScreenReader_TeamContactsListFocused {
            get {
                return ResourceManager.GetString("ScreenReader_TeamContactsListFocused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Kontaktliste) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamContactsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamContactsListHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Textbereich beschreibbar ähnelt.
        /// </summary>
        public static string ScreenReader_TeamDeskStatusControl {
            get {
                return ResourceManager.GetString("ScreenReader_TeamDeskStatusControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenaktionsmenü ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupActionsMenu {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupActionsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Menü öffnen, um Aktionen für die derzeit ausgewählte Gruppe durchzuführen ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupActionsMenuHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupActionsMenuHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenaktionsmenü geöffnet ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupActionsMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupActionsMenuOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenliste mit 4 Elementen ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsList {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenliste von ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsListFocused {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsListFocused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Teamgruppenliste) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsListHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsListHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenmenüschaltfläche ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsMenuButton {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsMenuButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Menü öffnen, um Optionen für Gruppen zu sehen ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsMenuButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsMenuButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gruppenmenü geöffnet ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupsMenuOpened {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupsMenuOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Registerkarte für Gruppen mit direkt ansprechbaren Teammitgliedern ähnelt.
        /// </summary>
        public static string ScreenReader_TeamGroupTabHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamGroupTabHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Inhaltspanel mit weiteren Unterkategorien ähnelt.
        /// </summary>
        public static string ScreenReader_TeamPanelContent {
            get {
                return ResourceManager.GetString("ScreenReader_TeamPanelContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Inhaltsbereich mit dem Team und den Funktionen für Teamgruppen) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamPanelContentHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamPanelContentHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (textstatische Beschriftung) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamPanelLabelHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamPanelLabelHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Teamfenster ähnelt.
        /// </summary>
        public static string ScreenReader_TeamPanelWindow {
            get {
                return ResourceManager.GetString("ScreenReader_TeamPanelWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Applikationsfenster) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamPanelWindowHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamPanelWindowHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld für Teamkontakte ähnelt.
        /// </summary>
        public static string ScreenReader_TeamSearchBox {
            get {
                return ResourceManager.GetString("ScreenReader_TeamSearchBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchfeld für Teamkontakt im Textbereich von ähnelt.
        /// </summary>
        public static string ScreenReader_TeamSearchBoxFocused {
            get {
                return ResourceManager.GetString("ScreenReader_TeamSearchBoxFocused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Bearbeitungsfeld) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamSearchBoxHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamSearchBoxHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchumschalter filtert Teammitglieder und Teamgruppen, wird angezeigt ähnelt.
        /// </summary>
        public static string ScreenReader_TeamSearchToggleButton {
            get {
                return ResourceManager.GetString("ScreenReader_TeamSearchToggleButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Schaltfläche umschalten) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamSearchToggleButtonHelp {
            get {
                return ResourceManager.GetString("ScreenReader_TeamSearchToggleButtonHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MS Teams-Soft Clients sind nicht synchronisiert ähnelt.
        /// </summary>
        public static string ScreenReader_TeamsSyncDeactivatedHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_TeamsSyncDeactivatedHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Synchronisierungsmodus in Teams geändert. ähnelt.
        /// </summary>
        public static string ScreenReader_TeamsSyncModeChanged {
            get {
                return ResourceManager.GetString("ScreenReader_TeamsSyncModeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Gruppenfeld) ähnelt.
        /// </summary>
        public static string ScreenReader_TeamsSyncOptionsGroupBoxHelpText {
            get {
                return ResourceManager.GetString("ScreenReader_TeamsSyncOptionsGroupBoxHelpText", resourceCulture);
            }
        }
    }
}

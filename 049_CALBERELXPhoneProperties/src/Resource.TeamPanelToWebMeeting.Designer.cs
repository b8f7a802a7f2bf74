namespace CALBEREL.XPhone.Properties {
    public partial class Resource {
        
        public static string TeamPanelConfirmDisplayOptionChangeOnFreePositioningCaption {
            get {
                return ResourceManager.GetString("TeamPanelConfirmDisplayOptionChangeOnFreePositioningCaption", resourceCulture);
            }
        }
        
        public static string TeamPanelLabelAdded {
            get {
                return ResourceManager.GetString("TeamPanelLabelAdded", resourceCulture);
            }
        }
        
        public static string TeamPanelLabelRemoved {
            get {
                return ResourceManager.GetString("TeamPanelLabelRemoved", resourceCulture);
            }
        }
        
        public static string TeamPanelLabelRenamed {
            get {
                return ResourceManager.GetString("TeamPanelLabelRenamed", resourceCulture);
            }
        }
        
        public static string TeamPanelRemoveLabel {
            get {
                return ResourceManager.GetString("TeamPanelRemoveLabel", resourceCulture);
            }
        }
        
        public static string TeamPanelRenameLabel {
            get {
                return ResourceManager.GetString("TeamPanelRenameLabel", resourceCulture);
            }
        }
        
        public static string TeamStatusText_OnThePhoneWithDescription {
            get {
                return ResourceManager.GetString("TeamStatusText_OnThePhoneWithDescription", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_Copy {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_Copy", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_Cut {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_Cut", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_Delete {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_Delete", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_Paste {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_Paste", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_PasteExecute {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_PasteExecute", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_SelectAll {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_SelectAll", resourceCulture);
            }
        }
        
        public static string TextBoxContextMenu_Undo {
            get {
                return ResourceManager.GetString("TextBoxContextMenu_Undo", resourceCulture);
            }
        }
        
        public static string TrayIcon_DoubleClickToOpen {
            get {
                return ResourceManager.GetString("TrayIcon_DoubleClickToOpen", resourceCulture);
            }
        }
        
        public static string TrayIconTooltipNewJournalEntries {
            get {
                return ResourceManager.GetString("TrayIconTooltipNewJournalEntries", resourceCulture);
            }
        }
        
        public static string TrayIconTooltipNewJournalEntry {
            get {
                return ResourceManager.GetString("TrayIconTooltipNewJournalEntry", resourceCulture);
            }
        }
        
        public static string UCSingleSignOn_ConnectionSettings {
            get {
                return ResourceManager.GetString("UCSingleSignOn_ConnectionSettings", resourceCulture);
            }
        }
        
        public static string Um_Cancel {
            get {
                return ResourceManager.GetString("Um_Cancel", resourceCulture);
            }
        }
        
        public static string Um_CouldNotLoadFax {
            get {
                return ResourceManager.GetString("Um_CouldNotLoadFax", resourceCulture);
            }
        }
        
        public static string Um_DownloadedFaxIsEmpty {
            get {
                return ResourceManager.GetString("Um_DownloadedFaxIsEmpty", resourceCulture);
            }
        }
        
        public static string Um_FaxDialogNotFound {
            get {
                return ResourceManager.GetString("Um_FaxDialogNotFound", resourceCulture);
            }
        }
        
        public static string Um_FaxIsLoading {
            get {
                return ResourceManager.GetString("Um_FaxIsLoading", resourceCulture);
            }
        }
        
        public static string Um_FaxViewerNotFound {
            get {
                return ResourceManager.GetString("Um_FaxViewerNotFound", resourceCulture);
            }
        }
        
        public static string Um_ForwardFaxAmountOfPages {
            get {
                return ResourceManager.GetString("Um_ForwardFaxAmountOfPages", resourceCulture);
            }
        }
        
        public static string Um_ForwardFaxFaxNumber {
            get {
                return ResourceManager.GetString("Um_ForwardFaxFaxNumber", resourceCulture);
            }
        }
        
        public static string Um_ForwardFaxReceivedTime {
            get {
                return ResourceManager.GetString("Um_ForwardFaxReceivedTime", resourceCulture);
            }
        }
        
        public static string Um_ForwardFaxSenderId {
            get {
                return ResourceManager.GetString("Um_ForwardFaxSenderId", resourceCulture);
            }
        }
        
        public static string Um_ForwardFaxSubjectPrefix {
            get {
                return ResourceManager.GetString("Um_ForwardFaxSubjectPrefix", resourceCulture);
            }
        }
        
        public static string Um_NoFaxMessage {
            get {
                return ResourceManager.GetString("Um_NoFaxMessage", resourceCulture);
            }
        }
        
        public static string Um_OpenFax {
            get {
                return ResourceManager.GetString("Um_OpenFax", resourceCulture);
            }
        }
        
        public static string Um_OpenFax_ToolTip {
            get {
                return ResourceManager.GetString("Um_OpenFax_ToolTip", resourceCulture);
            }
        }
        
        public static string Um_OpenVoicemail {
            get {
                return ResourceManager.GetString("Um_OpenVoicemail", resourceCulture);
            }
        }
        
        public static string Um_OpenVoicemail_ToolTip {
            get {
                return ResourceManager.GetString("Um_OpenVoicemail_ToolTip", resourceCulture);
            }
        }
        
        public static string Um_SendFax {
            get {
                return ResourceManager.GetString("Um_SendFax", resourceCulture);
            }
        }
        
        public static string Um_SendFax_ToolTip {
            get {
                return ResourceManager.GetString("Um_SendFax_ToolTip", resourceCulture);
            }
        }
        
        public static string Um_SendFaxTo {
            get {
                return ResourceManager.GetString("Um_SendFaxTo", resourceCulture);
            }
        }
        
        public static string Um_SendSms_ToolTip {
            get {
                return ResourceManager.GetString("Um_SendSms_ToolTip", resourceCulture);
            }
        }
        
        public static string Um_SendSmsTo {
            get {
                return ResourceManager.GetString("Um_SendSmsTo", resourceCulture);
            }
        }
        
        public static string Um_SmsDialogNotFound {
            get {
                return ResourceManager.GetString("Um_SmsDialogNotFound", resourceCulture);
            }
        }
        
        public static string WebMeetingCopyUrl {
            get {
                return ResourceManager.GetString("WebMeetingCopyUrl", resourceCulture);
            }
        }
        
        public static string WebMeetingJoin {
            get {
                return ResourceManager.GetString("WebMeetingJoin", resourceCulture);
            }
        }
    }
}

// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served):
// the enumerations the callers use, with the members they name and the values of the Outlook type library.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        /// <summary>
        /// Outlook's enumeration names more folders than these, such as Junk E-mail; casting one of
        /// their numbers to this type gives an unnamed value and does not fail.
        /// </summary>
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9,
        olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16,
        olPublicFoldersAllPublicFolders = 18
    }

    public enum OlItemType
    {
        olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5,
        olPostItem = 6, olDistributionListItem = 7
    }

    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlMeetingRecipientType { olOrganizer = 0, olRequired = 1, olOptional = 2, olResource = 3 }

    /// <summary>
    /// Outlook also defines olMeetingReceivedAndCanceled as 7; that value has no name here, so a
    /// switch over these members falls to its default case for it.
    /// </summary>
    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }

    public enum OlResponseStatus
    {
        olResponseNone = 0, olResponseOrganized = 1, olResponseTentative = 2, olResponseAccepted = 3,
        olResponseDeclined = 4, olResponseNotResponded = 5
    }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3, olRecursYearly = 5,
        olRecursYearNth = 6
    }

    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptIsExceptionAppointment = 3 }

    public enum OlCategoryColor
    {
        olCategoryColorNone = -1, olCategoryColorRed = 1, olCategoryColorOrange = 2, olCategoryColorPeach = 3,
        olCategoryColorYellow = 4, olCategoryColorGreen = 5, olCategoryColorTeal = 6, olCategoryColorOlive = 7,
        olCategoryColorBlue = 8, olCategoryColorPurple = 9, olCategoryColorMaroon = 10, olCategoryColorSteel = 11,
        olCategoryColorDarkSteel = 12, olCategoryColorGray = 13, olCategoryColorDarkGray = 14, olCategoryColorBlack = 15,
        olCategoryColorDarkRed = 16, olCategoryColorDarkOrange = 17, olCategoryColorDarkPeach = 18,
        olCategoryColorDarkYellow = 19, olCategoryColorDarkGreen = 20, olCategoryColorDarkTeal = 21,
        olCategoryColorDarkOlive = 22, olCategoryColorDarkBlue = 23, olCategoryColorDarkPurple = 24,
        olCategoryColorDarkMaroon = 25
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olExchangeAgentAddressEntry = 3,
        olExchangeRemoteUserAddressEntry = 5, olOutlookContactAddressEntry = 10, olSmtpAddressEntry = 30
    }

    public enum OlAddressListType
    {
        olExchangeGlobalAddressList = 0, olExchangeContainer = 1, olOutlookAddressList = 2
    }

    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }

    public enum OlDisplayType { olUser = 0, olDistList = 1 }

    public enum OlFormRegistry { olDefaultRegistry = 0, olPersonalRegistry = 2, olFolderRegistry = 3, olOrganizationRegistry = 4 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public enum OlPane { olOutlookBar = 1, olFolderList = 2, olPreview = 3, olNavigationPane = 4 }

    public enum OlRecipientSelectors { olShowNone = 0, olShowTo = 1, olShowToCc = 2, olShowToCcBcc = 3 }

    public enum OlTableContents { olUserItems = 0, olHiddenItems = 1 }

    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6 }

    public enum OlViewType { olTableView = 0, olCardView = 1, olCalendarView = 2, olIconView = 3 }

    public enum OlActionCopyLike { olReply = 0, olReplyAll = 1, olForward = 2, olReplyFolder = 3, olRespond = 4 }
}

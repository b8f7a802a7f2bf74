// Stand-in for Redemption (RDO over the MAPI profile; a COM library no registry serves): its enumerations with the
// library's values and type ids (one copy for both bitness builds).
#if REDEMPTION64
namespace Redemption64CALBEREL
#else
namespace RedemptionCALBEREL
#endif
{
  
  
  /// <summary>
  /// These values are passed through COM as numbers, so each member must keep its number.
  /// Declaration order does not matter, but renumbering a member changes which comparison a
  /// restriction performs.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("a6474d44-b18c-4a43-9a40-81c9be0eb8c6")]
  
  public enum PropsRelop {
    
    RELOP_GE = 3,

    RELOP_GT = 2,

    RELOP_LE = 1,

    RELOP_LT = 0,

    RELOP_NE = 5,

    RELOP_RE = 6,

    RELOP_EQ = 4,

    RELOP_MEMBER_OF_DL = 100,
  }
  
  /// <summary>
  /// The numbers are not in declaration order. A restriction's kind is read by value, so the
  /// numbers must stay as they are.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("d73d6e97-1ba2-41a7-9476-879f7db808c0")]
  
  public enum RestrictionKind {
    
    RES_AND = 0,
    
    RES_BITMASK = 6,
    
    RES_COMPAREPROPS = 5,
    
    RES_CONTENT = 3,
    
    RES_EXIST = 8,
    
    RES_NOT = 2,
    
    RES_OR = 1,
    
    RES_PROPERTY = 4,
    
    RES_SIZE = 7,
    
    RES_SUBRESTRICTION = 9,
    
    RES_COMMENT = 10,
    
    RES_COUNT = 11,
  }
  
  /// <summary>
  /// Member values match the library, or converted statuses would be wrong.
  /// </summary>
  
  public enum rdoBusyStatus {
    olFree = 0,
    olTentative = 1,
    olBusy = 2,
    olOutOfOffice = 3,
    olWorkingElsewhere = 4,
  }
  
  /// <summary>
  /// The numbers have gaps (13, 17 to 19), so do not assume every value in the range is defined.
  /// </summary>
  
  public enum rdoCalendarType {
    ctDefault = 0,
    ctGregorian = 1,
    ctGregorianUS = 2,
    ctJapan = 3,
    ctTaiwan = 4,
    ctKorea = 5,
    ctHijri = 6,
    ctThai = 7,
    ctHebrew = 8,
    ctGregorianMiddleEastFrench = 9,
    ctGregorianArabic = 10,
    ctGregorianXlitEnglish = 11,
    ctGregorianXlitFrench = 12,
    ctLunarJapanese = 14,
    ctLunarChinese = 15,
    ctSaka = 16,
    ctLunarKorean = 20,
  }
  
  /// <summary>
  /// These are bit flags, so a weekly pattern can combine days. For example, Monday plus Wednesday
  /// is 2 | 8 = 10.
  /// </summary>
  
  public enum rdoDaysOfWeek {
    olSunday = 1,
    olMonday = 2,
    olTuesday = 4,
    olWednesday = 8,
    olThursday = 16,
    olFriday = 32,
    olSaturday = 64,
  }
  
  
  public enum rdoMailRecipientType {
    olOriginator = 0,
    olTo = 1,
    olCC = 2,
    olBCC = 3,
  }
  
  
  public enum rdoRecurrenceEndKind {
    rekNoEndDate = 0,
    rekEndNever = 0,
    rekEndAfterOccurrences = 1,
    rekEndByDate = 2,
  }
  
  /// <summary>
  /// Value 4 is not defined here. A value outside this set still casts without error, so a switch
  /// over it needs a default branch.
  /// </summary>
  
  public enum rdoRecurrenceType {
    olRecursDaily = 0,
    olRecursWeekly = 1,
    olRecursMonthly = 2,
    olRecursMonthNth = 3,
    olRecursYearly = 5,
    olRecursYearNth = 6,
  }
  
  
  public enum rdoResponseStatus {
    olResponseNone = 0,
    olResponseOrganized = 1,
    olResponseTentative = 2,
    olResponseAccepted = 3,
    olResponseDeclined = 4,
    olResponseNotResponded = 5,
  }
  
  
  public enum rdoUserPropertyType {
    olOutlookInternal = 0,
    olText = 1,
    olNumber = 3,
    olDateTime = 5,
    olYesNo = 6,
    olDuration = 7,
    olKeywords = 11,
    olPercent = 12,
    olCurrency = 14,
    olFormula = 18,
    olCombination = 19,
    olInteger = 20,
  }

  /// <summary>
  /// MAPI property tags by name, as the callers use them. PR_FtCn is the tag under which the stand-in gives a
  /// message's modification time in tables.
  /// </summary>
  public enum MAPITags {
    PR_SUBJECT = 0x0037001E,
    PR_MESSAGE_CLASS = 0x001A001E,
    PR_Sensitivity = 0x00360003,
    PR_SENT_REPRESENTING_NAME = 0x0042001E,
    PR_SENT_REPRESENTING_EMAIL_ADDRESS = 0x0065001E,
    PR_HASATTACH = 0x0E1B000B,
    PR_INSTANCE_KEY = 0x0FF60102,
    PR_STORE_RECORD_KEY = 0x0FFA0102,
    PR_STORE_ENTRYID = 0x0FFB0102,
    PR_ENTRYID = 0x0FFF0102,
    PR_CREATOR_NAME = 0x3FF8001E,
    PR_CREATOR_ENTRYID = 0x3FF90102,
    PR_RECIPIENT_DISPLAY_NAME = 0x5FF6001F,
    PR_RECIPIENT_FLAGS = 0x5FFD0003,
    PR_RECIPIENT_TRACKSTATUS = 0x5FFF0003,
    PR_LONGTERM_ENTRYID_FROM_TABLE = 0x66700102,
    PR_FtCn = 0x68200040,
  }
}

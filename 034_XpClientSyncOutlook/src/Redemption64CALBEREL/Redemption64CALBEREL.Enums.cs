/*
 * Declares interop enums for a MAPI wrapper library. Restriction kinds and relational operators
 * are used to build MAPI search restrictions, and the other enums hold busy status, calendar,
 * recurrence, recipient, response and user-property codes. Each type carries a TypeIdentifier
 * attribute with the same type-library GUID and a scoped name, so the runtime can treat it as
 * equivalent to that library's type of the same name. The numbers pass across the COM boundary
 * unchanged, so renumbering a member changes what the library receives.
 */
namespace Redemption64CALBEREL {
  
  
  [System.Runtime.InteropServices.GuidAttribute("a6474d44-b18c-4a43-9a40-81c9be0eb8c6")]
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.PropsRelop")]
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
  
  [System.Runtime.InteropServices.GuidAttribute("d73d6e97-1ba2-41a7-9476-879f7db808c0")]
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.RestrictionKind")]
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
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoBusyStatus")]
  public enum rdoBusyStatus {
    olFree = 0,
    olTentative = 1,
    olBusy = 2,
    olOutOfOffice = 3,
    olWorkingElsewhere = 4,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoCalendarType")]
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
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoDaysOfWeek")]
  public enum rdoDaysOfWeek {
    olSunday = 1,
    olMonday = 2,
    olTuesday = 4,
    olWednesday = 8,
    olThursday = 16,
    olFriday = 32,
    olSaturday = 64,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoMailRecipientType")]
  public enum rdoMailRecipientType {
    olOriginator = 0,
    olTo = 1,
    olCC = 2,
    olBCC = 3,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoRecurrenceEndKind")]
  public enum rdoRecurrenceEndKind {
    rekNoEndDate = 0,
    rekEndAfterOccurrences = 1,
    rekEndByDate = 2,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoRecurrenceType")]
  public enum rdoRecurrenceType {
    olRecursDaily = 0,
    olRecursWeekly = 1,
    olRecursMonthly = 2,
    olRecursMonthNth = 3,
    olRecursYearly = 5,
    olRecursYearNth = 6,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoResponseStatus")]
  public enum rdoResponseStatus {
    olResponseNone = 0,
    olResponseOrganized = 1,
    olResponseTentative = 2,
    olResponseAccepted = 3,
    olResponseDeclined = 4,
    olResponseNotResponded = 5,
  }
  
  [System.Runtime.InteropServices.TypeIdentifierAttribute("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption64CALBEREL.rdoUserPropertyType")]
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
}

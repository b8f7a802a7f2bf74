using System;

namespace UMSMAPICalWrapper
{
    /// <summary>
    /// Wrapper of MAPI's RecurFrequency; the values are the codes of the blob.
    /// The callers' versions know the same values under their own names, listed after the wrapper's.
    /// </summary>
    public enum CalRecurFrequency
    {
        UDEF = 0,
        ORB_DAILY = 0x200A,
        ORB_WEEKLY = 0x200B,
        ORB_MONTHLY = 0x200C,
        ORB_YEARLY = 0x200D,
        ERB_END = 0x2021,
        ERB_AFTERNOCCUR = 0x2022,
        ERB_NOEND = 0x2023,

        rfNone = UDEF, rfDaily = ORB_DAILY, rfWeekly = ORB_WEEKLY, rfMonthly = ORB_MONTHLY, rfYearly = ORB_YEARLY,
        calFrequencyDaily = ORB_DAILY, calFrequencyWeekly = ORB_WEEKLY, calFrequencyMonthly = ORB_MONTHLY, calFrequencyYearly = ORB_YEARLY,
        KCalDaily = ORB_DAILY, KCalWeekly = ORB_WEEKLY, KCalMonthly = ORB_MONTHLY, KCalYearly = ORB_YEARLY,
        calRecurFrequency_daily = ORB_DAILY, calRecurFrequency_weekly = ORB_WEEKLY, calRecurFrequency_monthly = ORB_MONTHLY, calRecurFrequency_yearly = ORB_YEARLY,
    }//end of CalRecurFrequency

    /// <summary>
    /// Wrapper of MAPI's PatternType; 0 to 4 and 10 to 12 are the codes of the blob.
    /// The year types come from no blob; they only give the callers' own year cases a value of their own.
    /// </summary>
    public enum CalPatternType
    {
        Minute = 0, //the daily period counts minutes
        Week = 1,
        Month = 2,
        MonthNth = 3,
        MonthEnd = 4,
        HjMonth = 10,
        HjMonthNth = 11,
        HjMonthEnd = 12,
        ptYear,
        ptYearNth,
        ptYearEnd,

        ptDay = Minute, ptWeek = Week, ptMonth = Month, ptMonthNth = MonthNth, ptMonthEnd = MonthEnd,
        calDay = Minute, calWeek = Week, calMonth = Month, calMonthNth = MonthNth, calMonthEnd = MonthEnd,
        calHjMonth = HjMonth, calHjMonthNth = HjMonthNth, calHjMonthEnd = HjMonthEnd,
        PT_DAY = Minute, PT_WEEK = Week, PT_MONTH = Month, PT_MONTHNTH = MonthNth, PT_MONTHEND = MonthEnd,
        PT_HJMONTH = HjMonth, PT_HJMONTHNTH = HjMonthNth, PT_HJMONTHEND = HjMonthEnd,
        calPatternType_day = Minute, calPatternType_week = Week, calPatternType_month = Month, calPatternType_monthNth = MonthNth,
        calPatternType_monthEnd = MonthEnd, calPatternType_HjMonth = HjMonth, calPatternType_HjMonthNth = HjMonthNth,
        calPatternType_yearly = ptYear,
    }//end of CalPatternType

    /// <summary>
    /// Wrapper of MAPI's FirstDOW, 0 = Sunday to 6 = Saturday.
    /// </summary>
    public enum CalFirstDOW
    {
        Sunday = 0,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,

        fwdSun = Sunday, fwdMon = Monday, fwdTue = Tuesday, fwdWed = Wednesday, fwdThu = Thursday, fwdFri = Friday, fwdSat = Saturday,
        calSunday = Sunday, calMonday = Monday, calTuesday = Tuesday, calWednesday = Wednesday, calThursday = Thursday, calFriday = Friday, calSaturday = Saturday,
        KCalSunday = Sunday, KCalMonday = Monday, KCalTuesday = Tuesday, KCalWednesday = Wednesday, KCalThursday = Thursday, KCalFriday = Friday, KCalSaturday = Saturday,
        DOW_SUNDAY = Sunday, DOW_MONDAY = Monday, DOW_TUESDAY = Tuesday, DOW_WEDNESDAY = Wednesday, DOW_THURSDAY = Thursday, DOW_FRIDAY = Friday, DOW_SATURDAY = Saturday,
    }//end of CalFirstDOW

    /// <summary>
    /// MAPI's EndType codes as CalRecurrencePattern.EndType holds them.
    /// </summary>
    public enum CalEndType
    {
        endtype_enddate = 0x2021,
        endtype_count = 0x2022,
    }//end of CalEndType
}// end of namespace UMSMAPICalWrapper

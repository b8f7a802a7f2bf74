/*
 * Declares three enums that describe calendar recurrence: how a series ends, how often it repeats,
 * and which pattern shape it uses.
 */
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using System.Security.Cryptography;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
  public enum  CalendarRecurrenceEndType
  {
    NoEndDate = 0, 
    EndAfterOccurrences = 1, 
    EndAfterDate = 2, 
  }
  public enum CalendarRecurrenceFrequency
  {
    Undefined = 0, 
    Daily = 1, 
    Weekly = 2, 
    Monthly = 3, 
    Yearly = 4, 
  }
  public enum CalendarRecurrencePatternType
  {
    Day = 0, 
    Week = 1, 
    Month = 2, 
    MonthNth = 3, 
    MonthEnd = 4, 
    /// <summary>
    /// Numbering jumps from 4 to 10, leaving a gap between the first pattern group and the Hj
    /// group.
    /// </summary>
    HjMonth = 10, 
    HjMonthNth = 11, 
    HjMonthEnd = 12, 
  }
}

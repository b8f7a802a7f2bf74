/*
 * Holds one time period for the UMS PA configuration, carried by DataContract serialization: a
 * category, identifier and name, lists of appointment-status identifiers and weekdays, and two
 * one-table DataSets of date ranges and time ranges. The constructor creates both lists and calls
 * InitListDate and InitListTime, which build the tables that the Add and Clear methods later use.
 * The Add methods append rows by column position, so they depend on the column order set in those
 * initializers. Dates and times are stored as formatted strings, not as DateTime or TimeSpan
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPATimePeriod : ATVisualParamObject, ICFGUMSPATimePeriod
  {
    [DataMember]
    private String guid;

    [DataMember]
    private String name;

    public CFGUMSPATimePeriod()
    {
      AvailableTimePeriods = null;
      Category = Categories.Unknown;
      Guid = null;
      ListAppointmentStatus = new List<String>();
      ListDayOfWeek = new List<DayOfWeek>();
      Name = null;

      InitListDate();
      InitListTime();
    }

    [DataMember]
    public Dictionary<String, CFGUMSPAVisualObject> AvailableTimePeriods { get; set; }

    [DataMember]
    public Categories Category { get; set; }

    public String Guid
    {
      get { return guid; }
      set
      {
        if (value == null)
        {
          guid = ATGuid.EmptyGuid().ToString();
        }
        else
        {
          guid = value.Trim();
        }
      }
    }

    [DataMember]
    public List<String> ListAppointmentStatus { get; private set; }

    [DataMember]
    public DataSet ListDate { get; set; }

    [DataMember]
    public List<DayOfWeek> ListDayOfWeek { get; private set; }

    [DataMember]
    public DataSet ListTime { get; set; }

    public String Name
    {
      get { return name; }
      set
      {
        if (value == null)
        {
          name = "";
        }
        else
        {
          name = value.Trim();
        }
      }
    }

    /// <summary>
    /// Entries are appended as given, with no trimming or duplicate check.
    /// </summary>
    public void AddAppointmentStatus(String appointmentStatusGuid)
    {
      ListAppointmentStatus.Add(appointmentStatusGuid);
    }

    public void AddDate(DateTime startDate, DateTime endDate, Boolean repeat, CultureInfo cultureInfo)
    {
      // Each date uses the culture's short date pattern ("d"). DateTime.MinValue is written as an
      // empty string, so either end of the range may be stored empty.
      ListDate.Tables[0].Rows.Add(new Object[] { (startDate.Equals(DateTime.MinValue) ? String.Empty : startDate.ToString("d", cultureInfo)), (endDate.Equals(DateTime.MinValue) ? String.Empty : endDate.ToString("d", cultureInfo)), repeat });
    }

    public void AddDayOfWeek(DayOfWeek dayOfWeek)
    {
      ListDayOfWeek.Add(dayOfWeek);
    }

    public void AddTime(TimeSpan startTime, TimeSpan endTime)
    {
      // Only the Hours and Minutes components are used, each padded to two digits. For example, 9
      // h 5 min gives '09:05', and 26 h 30 min gives '02:30' because the day part is dropped.
      // TimeSpan.MinValue becomes an empty string.
      int endHour = endTime.Hours;
      int endMinute = endTime.Minutes;
      int startHour = startTime.Hours;
      int startMinute = startTime.Minutes;

      ListTime.Tables[0].Rows.Add(new Object[] { (startTime.Equals(TimeSpan.MinValue) ? String.Empty : (startHour < 10 ? "0" + startHour.ToString() : startHour.ToString()) + ":" + (startMinute < 10 ? "0" + startMinute.ToString() : startMinute.ToString())), (endTime.Equals(TimeSpan.MinValue) ? String.Empty : (endHour < 10 ? "0" + endHour.ToString() : endHour.ToString()) + ":" + (endMinute < 10 ? "0" + endMinute.ToString() : endMinute.ToString())) });
    }

    public void ClearListAppointmentStatus()
    {
      ListAppointmentStatus.Clear();
    }

    public void ClearListDate()
    {
      // DataSet.Clear removes every row, including the empty row the initializer adds, but keeps
      // the columns; ClearListTime does the same for times.
      ListDate.Clear();
    }

    public void ClearListDayOfWeek()
    {
      ListDayOfWeek.Clear();
    }

    public void ClearListTime()
    {
      ListTime.Clear();
    }

    private void InitListDate()
    {
      DataSet dataSet = new DataSet();
      DataTable dataTable = dataSet.Tables.Add();

      dataTable.Columns.Add("StartDate", typeof(System.String));
      dataTable.Columns.Add("EndDate", typeof(System.String));
      dataTable.Columns.Add("Repeat", typeof(bool));

      // A new period therefore starts with one empty date row whose Repeat is false.
      dataTable.Rows.Add(new Object[] { String.Empty, String.Empty, false });

      ListDate = dataSet;
    }

    private void InitListTime()
    {
      DataSet dataSet = new DataSet();
      DataTable dataTable = dataSet.Tables.Add();

      dataTable.Columns.Add("StartTime", typeof(System.String));
      dataTable.Columns.Add("EndTime", typeof(System.String));

      dataTable.Rows.Add(new Object[] { String.Empty, String.Empty });

      ListTime = dataSet;
    }

    public override String ToString()
    {
      return Name;
    }

    [DataContract]
    public enum Categories
    {
      [EnumMember]
      ListAppointmentStatus,
      [EnumMember]
      ListDate,
      [EnumMember]
      ListDayOfWeek,
      [EnumMember]
      ListTime,
      [EnumMember]
      Unknown
    }
  }
}

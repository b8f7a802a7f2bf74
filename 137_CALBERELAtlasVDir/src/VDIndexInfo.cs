/*
 * Wraps a string dictionary of index scan statistics, keyed by the public constants, and turns it
 * into display rows. Readers treat a missing key as zero: GetInfo returns "0" and the numeric
 * readers return 0. CreateFormattedInfoStrings builds a table with three rows of label and value,
 * or a single cell when no statistics exist. Whether the ongoing delta adjustment key is present
 * switches the labels between a delta-query view and a periodic scan view.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using System.Data.SqlTypes;
  using System.Collections.Specialized;

  [Serializable]
  public class VDIndexInfo
  {
    #region public keys

    public const string LAST_SCAN_DATE = "LAST_SCAN_DATE";
    public const string ONGOING_DELTA_ADJUSTMENT_IN_MINUTES = "ONGOING_DELTA_ADJUSTMENT_IN_MINUTES";
    public const string LAST_SCAN_DURATION = "LAST_SCAN_DURATION";
    public const string LAST_SCAN_CONTACT_COUNT = "LAST_SCAN_CONTACT_COUNT";

    public const string CURRENT_SCAN_DATE = "CURRENT_SCAN_DATE";
    public const string CURRENT_SCAN_DURATION = "CURRENT_SCAN_DURATION";
    public const string CURRENT_SCAN_CONTACT_COUNT = "CURRENT_SCAN_CONTACT_COUNT";

    public const string NEXT_SCAN_DATE = "NEXT_SCAN_DATE";

    #endregion public keys

    /// <summary>
    /// This is the dictionary passed to the constructor, not a copy, so SetInfo writes into the
    /// caller's instance; StringDictionary lowercases keys, so lookups ignore case.
    /// </summary>
    private StringDictionary m_stats;

    public VDIndexInfo() : this(new StringDictionary())
    {

    }
    public VDIndexInfo(StringDictionary a_stats)
    {
      m_stats = a_stats;
    }

    public string GetInfo(string a_key)
    {
      // A missing key yields "0" rather than null.
      if (!m_stats.ContainsKey(a_key)) {
        return "0";
      }
      return m_stats[a_key];
    }

    public double GetInfoAsDouble(string a_key)
    {
      double result = 0;
      if (m_stats.ContainsKey(a_key)) {
        // Text that does not parse leaves the result at 0, because TryParse sets its out value to
        // 0 on failure; parsing uses the current culture.
        double.TryParse(m_stats[a_key], out result);
      }
      return result;
    }

    public string GetInfoAsNumberString(string a_key)
    {
      // The format "0" rounds to a whole number, so 1234.6 gives "1235".
      return GetInfoAsDouble(a_key).ToString("0");
    }

    public void SetInfo(string a_key, string a_value)
    {
      // A null or empty key is ignored without storing anything.
      if (String.IsNullOrEmpty(a_key)) {
        return;
      }
      // An empty value is stored as "0", which matches the zero default of the readers.
      if (String.IsNullOrEmpty(a_value)) {
        a_value = "0";
      }
      m_stats[a_key] = a_value;
    }

    public  void SetInfo(string a_key, object a_value)
    {
      // The value must not be null; its ToString supplies the stored text.
      SetInfo(a_key, a_value.ToString());
    }

    public bool IsIndexAvailable
    {
      get
      {
        // Returns true whatever the statistics hold.
        return true;
      }   
    }

    #region GetFormatted methods

    private string GetInfoAsFormattedNumberString(string a_key)
    {
      // The cast truncates toward zero, and the format groups positive numbers only: 12345.9
      // becomes "12,345" in en-US, and -1234 becomes "-1234".
      long value = (long) GetInfoAsDouble(a_key);
      return value.ToString("#,#;-#;0");
    }

    private string GetFormattedDuration(string a_key)
    {
      const double MILLIS_TO_SEC = 1000;
      const long SECONDS_TO_MIN = 60;

      // The stored duration is in milliseconds: 125400 becomes 125 seconds, which is 2 minutes and
      // 5 seconds.
      long seconds = (long) (GetInfoAsDouble(a_key)/MILLIS_TO_SEC);
      long minutes = seconds/SECONDS_TO_MIN;
      seconds = seconds%SECONDS_TO_MIN;

      return VDirCltResX.Ids_IndexInfo_DurationMinSec(minutes, seconds); 
    }

    /// <summary>
    /// Creates an array of formatted key-value strings.
    /// </summary>
    public string[,] CreateFormattedInfoStrings()
    {
      // Row 0 describes the last scan, row 1 the next or running scan, and row 2 the contact
      // counts; column 0 holds the label and column 1 the value.
      string[,] values = new string[3,2];

      // Without any statistics, the result is a 1x1 array holding only the no-information text, so
      // its shape differs from the normal 3x2 table.
      if (m_stats.Count == 0) {
        values = new string[1,1];
        values[0, 0] = VDirCltResX.Ids_IndexInfo_NoInformation;
        return values;
      }

      if (IsDeltaQueryAdapter()) {
        values[0, 0] = VDirCltResX.Ids_IndexInfo_completeConstruction;
      }
      else {
        values[0, 0] = VDirCltResX.Ids_IndexInfo_lastUpdate;
      }
      // A missing last scan date, or one whose text equals SqlDateTime.MinValue's text, shows as
      // no index; the check compares strings.
      if (!m_stats.ContainsKey(LAST_SCAN_DATE) || (GetInfo(LAST_SCAN_DATE) == SqlDateTime.MinValue.ToString())) {
        values[0, 1] = VDirCltResX.Ids_IndexInfo_NoIndex;
      } else {
        values[0, 1] =
          String.Format("{0} {1}      {2} {3}",
            GetInfo(LAST_SCAN_DATE),
            VDirCltResX.Ids_IndexInfo_Clock,
            VDirCltResX.Ids_IndexInfo_Duration,
            GetFormattedDuration(LAST_SCAN_DURATION));
      }

      // Row 1 is chosen in priority order: ongoing delta adjustment, then a running scan, then a
      // scheduled next scan, then the no-next-scan text.
      if (m_stats.ContainsKey(ONGOING_DELTA_ADJUSTMENT_IN_MINUTES)) {
        values[1, 0] = VDirCltResX.Ids_IndexInfo_nextUpdate;
        values[1, 1] = VDirCltResX.Ids_IndexInfo_ContinuousDeltaAdjustment(GetInfo(ONGOING_DELTA_ADJUSTMENT_IN_MINUTES));
      }
      else if (m_stats.ContainsKey(CURRENT_SCAN_DATE)) {
        values[1, 0] = VDirCltResX.Ids_IndexInfo_runningUpdate;
        values[1, 1] = String.Format("{0} {1}", GetInfo(CURRENT_SCAN_DATE), VDirCltResX.Ids_IndexInfo_Clock);
      }
      else if (m_stats.ContainsKey(NEXT_SCAN_DATE)) {
        values[1, 0] = VDirCltResX.Ids_IndexInfo_nextUpdate;
        if (GetInfo(NEXT_SCAN_DATE) == SqlDateTime.MinValue.ToString()) {
          values[1, 1] = VDirCltResX.Ids_IndexInfo_NoNextScan;
        } else {
          values[1, 1] = String.Format("{0} {1}", GetInfo(NEXT_SCAN_DATE), VDirCltResX.Ids_IndexInfo_Clock);
        }
      }
      else {
        values[1, 0] = VDirCltResX.Ids_IndexInfo_nextUpdate;
        values[1, 1] = VDirCltResX.Ids_IndexInfo_NoNextScan;
      }

      // When a current count exists, the delta-query view shows the last count alone, while the
      // other view shows "current of last".
      if (m_stats.ContainsKey(CURRENT_SCAN_CONTACT_COUNT)) {
        if (IsDeltaQueryAdapter()) {
          values[2, 0] = VDirCltResX.Ids_IndexInfo_contactsInIndex;
          values[2, 1] = GetInfoAsFormattedNumberString(LAST_SCAN_CONTACT_COUNT);
        }
        else {
          values[2, 0] = VDirCltResX.Ids_IndexInfo_contactsUpdated;
          values[2, 1] = VDirCltResX.Ids_IndexInfo_ContactsOfContacts(
            GetInfoAsFormattedNumberString(CURRENT_SCAN_CONTACT_COUNT),
            GetInfoAsFormattedNumberString(LAST_SCAN_CONTACT_COUNT));
        }
      }
      else {
        values[2, 0] = VDirCltResX.Ids_IndexInfo_contactsInIndex;
        values[2, 1] = GetInfoAsFormattedNumberString(LAST_SCAN_CONTACT_COUNT);
      }
      return values;
    }

    #endregion

    /// <summary>
    /// The presence of the ongoing delta adjustment key alone marks a delta-query adapter.
    /// </summary>
    private bool IsDeltaQueryAdapter()
    {
      return m_stats.ContainsKey(ONGOING_DELTA_ADJUSTMENT_IN_MINUTES);
    }
  }
}

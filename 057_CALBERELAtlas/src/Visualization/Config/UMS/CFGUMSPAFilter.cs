/*
 * Holds one call-number filter for the UMS PA configuration: an identifier, a display name, a
 * category and a one-table DataSet of call numbers with optional extension ranges, all marked for
 * DataContract serialization. The constructor builds that table, and AddCallNumber and
 * ClearCallNumbers then work on it, filling its three string columns by position. Guid and Name
 * normalize their input in their setters. AvailableFilters starts as null until a caller supplies
 * the selectable filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAFilter : ATVisualParamObject, ICFGUMSPAFilter
  {
    [DataMember]
    private String guid;

    [DataMember]
    private String name;

    public CFGUMSPAFilter()
    {
      AvailableFilters = null;
      Category = Categories.Unknown;
      Guid = null;
      Name = null;

      InitListCallNumbers();
    }

    [DataMember]
    public Dictionary<String, CFGUMSPAVisualObject> AvailableFilters { get; set; }

    [DataMember]
    public Categories Category { get; set; }

    public String Guid
    {
      get { return guid; }
      set
      {
        // A null Guid is stored as the text of ATGuid.EmptyGuid(), so after construction the
        // property holds that text rather than null; other values are trimmed.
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
    public DataSet ListCallNumbers { get; set; }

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

    public void AddCallNumber(String callNumber)
    {
      // Each argument is trimmed and null becomes an empty string, giving CallNumber,
      // CallNumberExtensionFrom and CallNumberExtensionTo in that order.
      ListCallNumbers.Tables[0].Rows.Add(new Object[] { (callNumber == null ? String.Empty : callNumber.Trim()), String.Empty, String.Empty });
    }

    public void AddCallNumber(String callNumber, String callNumberExtensionFrom, String callNumberExtensionTo)
    {
      ListCallNumbers.Tables[0].Rows.Add(new Object[] { (callNumber == null ? String.Empty : callNumber.Trim()), (callNumberExtensionFrom == null ? String.Empty : callNumberExtensionFrom.Trim()), (callNumberExtensionTo == null ? String.Empty : callNumberExtensionTo.Trim()) });
    }

    public void ClearCallNumbers()
    {
      // DataSet.Clear removes the rows of every table, including the empty row seeded by the
      // constructor, but keeps the columns.
      ListCallNumbers.Clear();
    }

    private void InitListCallNumbers()
    {
      DataSet dataSet = new DataSet();
      DataTable dataTable = dataSet.Tables.Add();

      dataTable.Columns.Add("CallNumber", typeof(System.String));
      dataTable.Columns.Add("CallNumberExtensionFrom", typeof(System.String));
      dataTable.Columns.Add("CallNumberExtensionTo", typeof(System.String));

      // A new filter therefore starts with one row of empty strings, so the row count is 1 before
      // any AddCallNumber call.
      dataTable.Rows.Add(new Object[] { String.Empty, String.Empty, String.Empty });

      ListCallNumbers = dataSet;
    }

    public override String ToString()
    {
      return Name;
    }

    [DataContract]
    public enum Categories
    {
      [EnumMember]
      AllCalls,
      [EnumMember]
      ListEqual,
      [EnumMember]
      ListNotStartsWith,
      [EnumMember]
      ListRange,
      [EnumMember]
      ListStartsWith,
      [EnumMember]
      SuppressedCalls,
      [EnumMember]
      Unknown
    }
  }
}

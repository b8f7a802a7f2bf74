/*
 * Carries the data for deleting time periods: the selectable periods, a DataSet of periods to keep
 * and a category typed with CFGUMSPATimePeriod.Categories. The constructor sets the category to
 * Unknown and leaves both collections null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPATimePeriodDelete : ATVisualParamObject, ICFGUMSPATimePeriod
  {
    public CFGUMSPATimePeriodDelete()
    {
      AvailableTimePeriods = null;
      TimePeriodsToKeep = null;
      Category = CFGUMSPATimePeriod.Categories.Unknown;
    }

    [DataMember]
    public Dictionary<String, CFGUMSPAVisualObject> AvailableTimePeriods { get; set; }

    [DataMember]
    public CFGUMSPATimePeriod.Categories Category { get; set; }

    [DataMember]
    public DataSet TimePeriodsToKeep { get; set; }

    public override String ToString()
    {
      return "CFGUMSPATimePeriodDelete";
    }
  }
}

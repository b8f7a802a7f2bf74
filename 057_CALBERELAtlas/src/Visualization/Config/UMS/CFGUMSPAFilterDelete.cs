/*
 * Carries the data for deleting call-number filters, holding the selectable filters and a DataSet
 * of those to keep, which the constructor leaves null; ToString returns a fixed label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
  [DataContract]
  public class CFGUMSPAFilterDelete : ATVisualParamObject, ICFGUMSPAFilter
  {
    public CFGUMSPAFilterDelete()
    {
      FiltersToKeep = null;
    }

    [DataMember]
    public Dictionary<String, CFGUMSPAVisualObject> AvailableFilters { get; set; }

    [DataMember]
    public DataSet FiltersToKeep { get; set; }

    public override String ToString()
    {
      return "CFGUMSPAFilterDelete";
    }
  }
}
